using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    public class AuthenticationTests
    {
        private readonly string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Authentication.exe");
        private readonly string clients = Path.Combine(Hosts.Data, "clients.txt");

        [Fact]
        public void Start_EndsAtOnceWhenTheClientIsAuthenticated()
        {
            File.WriteAllText(clients, "OTHER\n" + Hosts.ClientId + "\n");
            Assert.Equal(0, Hosts.Run(exe, "", 30));
            Assert.Contains("group=selectandcheck&client_id=" + Hosts.ClientId, Hosts.Requests());
        }

        [Fact]
        public void Form1_ShowsTheClientIdAndItsButtonRegistersThisComputer()
        {
            // clients.txt 是資料夾時伺服器無法登記，回應不是 OK
            File.Delete(clients);
            Directory.CreateDirectory(clients);
            var form = new Authentication.Form1();
            form.Show();
            Label label = form.Controls.OfType<Label>().Single();
            Assert.Contains(Hosts.ClientId, label.Text);
            string before = label.Text;
            form.Controls.OfType<Button>().Single().PerformClick();
            Assert.False(form.IsDisposed);
            Assert.NotEqual(before, label.Text);
            Assert.Contains(Hosts.ClientId, label.Text);

            Directory.Delete(clients);
            File.WriteAllText(clients, "OTHER\n");
            form.Controls.OfType<Button>().Single().PerformClick();
            Assert.True(form.IsDisposed);
            Assert.Contains(Hosts.ClientId + "\n", File.ReadAllText(clients));
        }

        [Fact]
        public void Start_EndsAfterTenTriesWithNoClientId()
        {
            const string key = @"SOFTWARE\WOW6432Node\Microsoft\TalteVikUuid";
            using (RegistryKey uuid = Registry.LocalMachine.OpenSubKey(key, true))
            {
                uuid.DeleteValue("ClientID");
            }
            try
            {
                var started = DateTime.Now;
                Assert.Equal(0, Hosts.Run(exe, "", 150));
                Assert.True(DateTime.Now - started > TimeSpan.FromSeconds(95));
            }
            finally
            {
                using (RegistryKey uuid = Registry.LocalMachine.OpenSubKey(key, true))
                {
                    uuid.SetValue("ClientID", Hosts.ClientId);
                }
            }
        }
    }
}

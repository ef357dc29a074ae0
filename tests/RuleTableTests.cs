using System;
using System.IO;
using Common;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    /// <summary>GCB 規則表：使用者或電腦原則、作業系統與 Office 的表、MSS 與服務設定</summary>
    public class RuleTableTests
    {
        private const string Services = @"SYSTEM\CurrentControlSet\Services";
        private const string Office = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Office\ClickToRun\Configuration";
        private readonly UserOrMachine scope = new UserOrMachine();
        private readonly WinOS winos = new WinOS();

        [Fact]
        public void User_IsTrueInsideEachTablesRangeOnly()
        {
            Assert.Equal(new[] { false, true, true, false }, Scope(scope.User, "x_gpo_default_ie11", 148, 149, 154, 155));
            Assert.Equal(new[] { false, true, true, false }, Scope(scope.User, "x_gpo_default_ie8", 110, 111, 115, 116));
            Assert.Equal(new[] { false, true, true, false, false, true, true, false },
                Scope(scope.User, "x_gpo_default_server2016", 186, 187, 189, 190, 294, 295, 299, 300));
            Assert.Equal(new[] { false, true, true, false }, Scope(scope.User, "x_gpo_default_windows10", 300, 301, 312, 313));
            Assert.Equal(new[] { false, true, true, false }, Scope(scope.User, "x_gpo_default_windows8", 288, 289, 301, 302));
            Assert.Equal(new[] { false, true, true, false }, Scope(scope.User, "x_gpo_default_windows7", 226, 227, 234, 235));
            Assert.Equal(new[] { false, true, true, false }, Scope(scope.User, "x_gpo_default_word2016", 14, 15, 44, 45));
            Assert.Equal(new[] { false, true, true, false }, Scope(scope.User, "x_gpo_default_excel2016", 14, 15, 56, 57));
            Assert.Equal(new[] { false, false }, Scope(scope.User, "x_gpo_default_chrome", 150, 301));
        }

        private static bool[] Scope(Func<string, int, bool> rule, string table, params int[] items)
        {
            return Array.ConvertAll(items, i => rule(table, i));
        }

        [Fact]
        public void GCBDelFor105_DropsWindows7And8ItemsOnly()
        {
            Assert.Equal(new[] { false, true, true, false }, Scope(scope.GCBDelFor105, "x_gpo_default_windows7", 240, 241, 246, 247));
            Assert.Equal(new[] { false, true, true, false }, Scope(scope.GCBDelFor105, "x_gpo_default_windows8", 334, 335, 340, 341));
            Assert.False(scope.GCBDelFor105("x_gpo_default_windows10", 241));
        }

        [Fact]
        public void CheckOS_IsTrueForTheOperatingSystemTables()
        {
            foreach (string os in new[] { "server2008", "server2012", "server2016", "windows7", "windows8", "windows10" })
            {
                Assert.True(winos.CheckOS("x_gpo_default_" + os));
            }
            Assert.False(winos.CheckOS("x_gpo_default_server2016DCServer"));
            Assert.False(winos.CheckOS("x_gpo_default_word2016"));
        }

        [Fact]
        public void CheckOffice_NeedsEveryReleaseIdToBeAnOffice2016One()
        {
            try
            {
                Registry.SetValue(Office, "ProductReleaseIds", "ProPlusRetail");
                Assert.True(winos.CheckOffice("x_gpo_default_word2016"));
                Registry.SetValue(Office, "ProductReleaseIds", "HomeStudentRetail,ProfessionalRetail");
                Assert.True(winos.CheckOffice("x_gpo_default_outlook2016"));
                Assert.False(winos.CheckOffice("x_gpo_default_chrome"));
                Registry.SetValue(Office, "ProductReleaseIds", "ProPlusRetail,VisioProRetail");
                Assert.False(winos.CheckOffice("x_gpo_default_excel2016"));
                Registry.SetValue(Office, "ProductReleaseIds", "-1");
                Assert.False(winos.CheckOffice("x_gpo_default_word2016"));
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Microsoft\Office", false);
            }
        }

        [Fact]
        public void CheckAllTable_MatchesTheTableToTheProductAndVersion()
        {
            Assert.True(winos.CheckAllTable("x_gpo_default_edge", "Windows7"));
            Assert.True(winos.CheckAllTable("x_gpo_default_server2016DNSServer", "Server2016"));
            Assert.False(winos.CheckAllTable("x_gpo_default_server2016", "Server2012"));
            Assert.True(winos.CheckAllTable("x_gpo_default_windows10", "Windows10"));
            Assert.False(winos.CheckAllTable("x_gpo_default_windows10", "Windows8"));
            Assert.True(winos.CheckAllTable("x_gpo_default_ie11", "Windows10", "9.11.19041.0"));
            Assert.False(winos.CheckAllTable("x_gpo_default_ie11", "Windows10"));
            Assert.True(winos.CheckAllTable("x_gpo_default_ie8", "Windows7", "8.0.7601"));
            Assert.False(winos.CheckAllTable("x_gpo_default_unknown", "Windows10"));
        }

        [Fact]
        public void GetMss_MapsTheNamedSettingAndClearsAnUnknownOne()
        {
            var mss = new MSS();
            string key = @"MACHINE\System\CurrentControlSet\Services\Tcpip6\Parameters", value = "TcpMaxDataRetransmissions", data = "", type = "";
            Assert.True(mss.GetMss("", false, ref key, ref value, ref data, ref type));
            Assert.Equal(@"MACHINE\System\CurrentControlSet\Services\Tcpip6\Parameters\TcpMaxDataRetransmissions", key);
            Assert.Equal("4,3", data);
            key = "Tcpip";
            value = "DisableIPSourceRouting";
            Assert.True(mss.GetMss("", false, ref key, ref value, ref data, ref type));
            Assert.Equal(@"MACHINE\System\CurrentControlSet\Services\Tcpip\Parameters\DisableIPSourceRouting", key);
            value = "Unknown";
            Assert.False(mss.GetMss("", false, ref key, ref value, ref data, ref type));
            Assert.Equal(new[] { "", "", "", "" }, new[] { key, value, data, type });
            Assert.Equal(18, mss.MSSCount("Server2016"));
        }

        [Fact]
        public void GetMss2And2016_DifferWhereTheBaselinesDo()
        {
            var mss = new MSS();
            Assert.True(mss.GetMss2("14", out bool ok, out string key, out string value, out string data, out string type));
            Assert.Equal("1,\"5\"", data);
            Assert.True(mss.GetMss2016("14", out ok, out key, out value, out data, out type));
            Assert.Equal("1,\"0\"", data);
            mss.GetMss2("18", out ok, out key, out value, out data, out type);
            Assert.Equal("DisableSavePassword", value);
            mss.GetMss2016("18", out ok, out key, out value, out data, out type);
            Assert.Equal(@"MACHINE\Software\Policies\Microsoft\Windows\Skydrive\DisableFileSync", key);
            Assert.False(mss.GetMss2016("19", out ok, out key, out value, out data, out type));
            Assert.Equal("", key);
            Assert.True(new OtherGPO().Pol("LDAPServerIntegrity"));
            Assert.False(new OtherGPO().Pol("LDAPClientIntegrity"));
        }

        [Fact]
        public void ServiceExistsAndOSRole_LookInTheServicesKey()
        {
            // Mono 的登錄檔以小寫保存機碼名稱，所以服務名稱用小寫
            Registry.LocalMachine.CreateSubKey(Services + @"\testrolesvc").Close();
            try
            {
                Assert.True(new Service().ServiceExists("testrolesvc"));
                Assert.False(new Service().ServiceExists("nosuchrolesvc"));
                Assert.True(winos.OSRole("TestRoleSvc"));
                Assert.False(winos.OSRole("NoSuchRoleSvc"));
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(Services + @"\testrolesvc");
            }
        }

        [Fact]
        public void GCBJsonSService_WritesStartOfListedServicesOnly()
        {
            string[] names = { "BITS", "W32Time", "TestOtherSvc", "ALG" };
            foreach (string name in names)
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Services + @"\" + name))
                {
                    key.SetValue("Start", 2, RegistryValueKind.DWord);
                }
            }
            string json = Path.Combine(Hosts.TempDir(), "services.json");
            File.WriteAllText(json, "[" +
                "{\"Reg\":\"SYSTEM\\\\CurrentControlSet\\\\Services\",\"Value\":\"BITS\",\"Reg_type\":\"4\",\"Original\":\"4\"}," +
                "{\"Reg\":\"SYSTEM\\\\CurrentControlSet\\\\Services\",\"Value\":\"W32Time\",\"Reg_type\":\"0\",\"Original\":\"4\"}," +
                "{\"Reg\":\"SYSTEM\\\\CurrentControlSet\\\\Services\",\"Value\":\"TestOtherSvc\",\"Reg_type\":\"4\",\"Original\":\"4\"}," +
                "{\"Reg\":\"SYSTEM\\\\CurrentControlSet\\\\Services\",\"Value\":\"ALG\",\"Reg_type\":\"4\",\"Original\":\"-1\"}]");
            try
            {
                winos.GCBJsonSService(json);
                Assert.Equal(4, Start("BITS"));
                Assert.Equal(2, Start("W32Time"));
                Assert.Equal(2, Start("TestOtherSvc"));
                Assert.Null(Registry.GetValue(@"HKEY_LOCAL_MACHINE\" + Services + @"\ALG", "Start", null));
            }
            finally
            {
                foreach (string name in names)
                {
                    Registry.LocalMachine.DeleteSubKeyTree(Services + @"\" + name);
                }
            }
        }

        private static int Start(string service)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(Services + @"\" + service))
            {
                return Convert.ToInt32(key.GetValue("Start"));
            }
        }
    }
}

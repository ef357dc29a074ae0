using System;
using System.IO;
using System.Text;
using Common;
using Xunit;

namespace Tests
{
    /// <summary>Writer_log、Read_CT、Apply 與 .NET 版本：安裝資料夾中的 log 與設定</summary>
    public class LogTests
    {
        private readonly Writer_log writer = new Writer_log();
        private readonly string today = DateTime.Now.ToString("yyyy-MM-dd");

        [Fact]
        public void Log_AppendsInTheLogFilesOwnEncoding()
        {
            writer.Log("第一行", "LogTest");
            Assert.Contains("【LogTest】 第一行", Hosts.Log());

            File.WriteAllText(Hosts.RunLog, "A UTF-16 log\r\n", Encoding.Unicode);
            try
            {
                writer.Log("第二行", "LogTest");
                Assert.EndsWith("【LogTest】 第二行\r\n".Replace("\r\n", Environment.NewLine), File.ReadAllText(Hosts.RunLog, Encoding.Unicode));
            }
            finally
            {
                File.Delete(Hosts.RunLog);
            }
        }

        [Fact]
        public void Whethertolock_CreatesAMissingFileAndFindsItFree()
        {
            string file = Path.Combine(Hosts.TempDir(), "new.log");
            Assert.True(writer.Whethertolock(file));
            Assert.True(File.Exists(file));
        }

        [Fact]
        public void Log_GivesUpWhenRunProcessLogCannotBeOpened()
        {
            // 執行中的 mono 程式檔無法以讀寫開啟，就像被別的行程鎖住的 RunProcess.log
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LockedLogTest.exe");
            Hosts.Compile("class P { static void Main() { new Common.Writer_log().Log(\"locked\", \"LockTest\"); } }", exe);
            writer.Log("before", "LogTest");
            string log = File.ReadAllText(Hosts.RunLog);
            File.Delete(Hosts.RunLog);
            Assert.Equal(0, Hosts.Start("ln", "-s " + System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName + " " + Hosts.RunLog, 10));
            try
            {
                Assert.Equal(0, Hosts.Run(exe, "", 120));
            }
            finally
            {
                File.Delete(Hosts.RunLog);
                File.WriteAllText(Hosts.RunLog, log);
            }
        }

        [Fact]
        public void FileLength_RotatesRunProcessLogAbove50000KB()
        {
            string rotated = writer.path + "RunProcess - " + today + ".log";
            writer.Log("small", "LogTest");
            writer.FileLength();
            Assert.True(File.Exists(Hosts.RunLog));

            using (var fs = new FileStream(Hosts.RunLog, FileMode.Open))
            {
                fs.SetLength(50001L * 1024);
            }
            try
            {
                writer.FileLength();
                Assert.False(File.Exists(Hosts.RunLog));
                Assert.True(File.Exists(rotated));
            }
            finally
            {
                File.Delete(rotated);
            }
        }

        [Fact]
        public void FileLengthOfAName_RotatesOncePerDay()
        {
            string log = writer.path + "GCB.log", rotated = writer.path + "GCB - " + today + ".log";
            File.WriteAllBytes(log, new byte[0]);
            using (var fs = new FileStream(log, FileMode.Open))
            {
                fs.SetLength(50001L * 1024);
            }
            try
            {
                Assert.True(writer.FileLength("GCB"));
                Assert.False(File.Exists(log));
                Assert.True(File.Exists(rotated));

                File.Copy(rotated, log);
                Assert.True(writer.FileLength("GCB"));
                Assert.True(File.Exists(log));
                Assert.Contains("【GCB】 無法備份 GCB.log", Hosts.Log());
            }
            finally
            {
                File.Delete(log);
                File.Delete(rotated);
            }
        }

        [Fact]
        public void Inf_AppendsALine()
        {
            string file = Path.Combine(Hosts.TempDir(), "inf.txt");
            writer.Inf(file, "a=1");
            writer.Inf(file, "b=2");
            Assert.Equal(new[] { "a=1", "b=2" }, File.ReadAllLines(file));
        }

        [Fact]
        public void ReadCT_ReadsWhatTheInstallerWrote()
        {
            var read = new Read_CT("ReadTest");
            Assert.EndsWith("/agent/", read.Path());
            Assert.Equal(Hosts.Ip, read.GetIP());
            Assert.Equal(Hosts.Ip, read.GetVANSIP());
            Assert.True(read.Client_id_Reg());
            Assert.Equal(Hosts.ClientId, read.Client_idFunc());
            Assert.True(Guid.TryParse(read.UUIDFunc(), out Guid uuid));
            Assert.Contains("【ReadTest】 用戶ID：" + Hosts.ClientId, Hosts.Log());

            string when = Path.Combine(Hosts.TempDir(), "when.txt");
            File.WriteAllText(when, "時間 10:00", Encoding.Unicode);
            Assert.Equal("時間 10:00", read.ReadFile(when));
            Assert.NotEqual("", read.ReadFile(when + ".missing"));
        }

        [Fact]
        public void LinkError_IsNGForAnErrorReply()
        {
            var apply = new Apply(null);
            foreach (string reply in new[] { "", null, "<b>Fatal error</b>: x", "<b>Parse error</b>: x", "<b>Warning</b>: x", "<b>Notice</b>: x", "SQLSTATE[HY000] [2002]" })
            {
                Assert.Equal("NG", apply.LinkError(reply));
            }
            Assert.Equal("OK", apply.LinkError("[{\"Id\":\"1\"}]"));
            Assert.Equal("OK", apply.LinkError("Warning"));
        }

        [Fact]
        public void Exit_LogsTheStepAndEndsTheProgram()
        {
            // Sub 找不到 GOGO_GPO.R 時經 Apply.Exit 結束程式
            string dir = Hosts.TempDir(), exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ExitTest.exe");
            Hosts.Compile("class P { static void Main(string[] a) { Common.StringEncrypt.Sub(a[0], \"x\", \"txt\"); System.Environment.Exit(3); } }", exe);
            Assert.Equal(0, Hosts.Run(exe, "\"" + dir + "\"", 30));
            Assert.Contains("【no_name】 R 確認：異常錯誤！", Hosts.Log());
        }

        [Fact]
        public void Get45PlusFromRegistry_LogsTheVersionOrThatItIsMissing()
        {
            const string ndp = @"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full";
            new Framework_versions().Get45PlusFromRegistry();
            Assert.Contains("【.Net】 .NET Framework Version 4.5 or later is not detected.", Hosts.Log());
            using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(ndp))
            {
                key.SetValue("Release", 528040);
                key.SetValue("Version", "4.8.03761");
            }
            try
            {
                new Framework_versions().Get45PlusFromRegistry();
                Assert.Contains("【.Net】 .NET Framework Version：4.8.03761", Hosts.Log());
            }
            finally
            {
                Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Microsoft\NET Framework Setup");
            }
        }
    }
}

using System;
using System.Diagnostics;
using System.IO;
using Common;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// 測試共用：stand-in 主機的資料夾、安裝資料夾與 RunProcess.log
    /// </summary>
    static class Hosts
    {
        public const string Ip = "http://127.0.0.1";
        public const string NoServer = "http://127.0.0.1:1";
        public const string ClientId = "TEST-CLIENT-01";
        public static readonly string Data = Environment.GetEnvironmentVariable("HOSTS_DATA");
        public static readonly string Install = new Read_CT("test").Path();
        public static readonly string RunLog = Install + "bin/TalteVikLog/RunProcess.log";

        /// <summary>伺服器上的檔案（資料夾不存在則建立）</summary>
        public static void Serve(string path, string content)
        {
            string file = Path.Combine(Data, path);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, content);
        }

        public static string Requests()
        {
            string file = Path.Combine(Data, "requests.log");
            return File.Exists(file) ? File.ReadAllText(file) : "";
        }

        public static string Log()
        {
            return File.ReadAllText(RunLog);
        }

        public static string TempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "security-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>在另一個 mono 行程執行程式，回傳結束代碼（逾時則為 -1）</summary>
        public static int Run(string exe, string arguments, int seconds)
        {
            return Start("mono", "\"" + exe + "\" " + arguments, seconds);
        }

        public static int Start(string program, string arguments, int seconds)
        {
            var info = new ProcessStartInfo(program, arguments) { UseShellExecute = false };
            using (Process process = Process.Start(info))
            {
                if (!process.WaitForExit(seconds * 1000))
                {
                    process.Kill();
                    return -1;
                }
                return process.ExitCode;
            }
        }

        /// <summary>用 mcs 把一段 C# 編成 exe（可使用 Common.dll）</summary>
        public static void Compile(string source, string exe)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            string cs = exe + ".cs";
            File.WriteAllText(cs, source);
            Assert.Equal(0, Start("mcs", "-out:\"" + exe + "\" -r:\"" + Path.Combine(dir, "Common.dll") + "\" \"" + cs + "\"", 120));
        }
    }

    /// <summary>在自己的暫存資料夾中執行的測試（目前資料夾即是它）</summary>
    public abstract class InTempDir : IDisposable
    {
        private readonly string cwd = Environment.CurrentDirectory;
        protected readonly string dir = Hosts.TempDir();

        protected InTempDir()
        {
            Environment.CurrentDirectory = dir;
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = cwd;
        }
    }
}

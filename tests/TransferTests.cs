using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Common;
using Xunit;

namespace Tests
{
    /// <summary>下載、上傳與壓縮，在暫存資料夾中執行</summary>
    public class TransferTests : InTempDir
    {
        [Fact]
        public void Download_SavesTheExeInTheCurrentFolder()
        {
            Hosts.Serve("gcbexe/tool.exe", "tool");
            string path = new FileDownload("dl").Download(Hosts.Ip, "tool", "工具");
            Assert.Equal("tool", File.ReadAllText(Path.Combine(dir, "tool.exe")));
            Assert.Equal(dir + "\\tool.exe", path);
            Assert.Contains("GET " + Hosts.Ip + ":9000/gcbexe/tool.exe", Hosts.Requests());
            Assert.Equal("NG", new FileDownload("dl").Download(Hosts.Ip, "none", "工具"));
        }

        [Fact]
        public void DownloadJson_SavesTheFileOrGivesNG()
        {
            Hosts.Serve("gcbexe/rules.json", "[]");
            new FileDownload("dl").DownloadJson(Hosts.Ip, "rules.json", "規則");
            Assert.Equal("[]", File.ReadAllText(Path.Combine(dir, "rules.json")));
            Assert.Equal("NG", new FileDownload("dl").DownloadJson(Hosts.Ip, "none.json", "規則"));
        }

        [Fact]
        public void FTPDownload_SavesAndStartsTheExe()
        {
            Directory.CreateDirectory(Path.Combine(Hosts.Data, "ftp", "chromegpo"));
            Hosts.Compile("class P { static void Main() { System.IO.File.WriteAllText(\"started.txt\", \"ok\"); } }",
                Path.Combine(Hosts.Data, "ftp", "chromegpo", "gpo.exe"));
            new FileDownload("ftp").FTPDownload("127.0.0.1", "gpo");
            Assert.True(File.Exists(Path.Combine(dir, "gpo.exe")));
            for (int i = 0; i < 100 && !File.Exists(Path.Combine(dir, "started.txt")); i++)
            {
                Thread.Sleep(200);
            }
            Assert.True(File.Exists(Path.Combine(dir, "started.txt")));
        }

        [Fact]
        public void UpJsonlog_UploadsIntoANewFolderAndDeletesTheFile()
        {
            string folder = "/home/taltevik/json" + Guid.NewGuid().ToString("N");
            File.WriteAllText(Path.Combine(dir, "up.json"), "{\"a\":1}");
            new SSH("ssh").UpJsonlog(Hosts.Ip, folder, Path.Combine(dir, "up.json"));
            Assert.Equal("{\"a\":1}", File.ReadAllText(folder + "/up.json"));
            Assert.False(File.Exists(Path.Combine(dir, "up.json")));

            // 記下的主機金鑰不同時不連線，檔案留在本機
            string knownHosts = Hosts.Install + "bin/known_hosts";
            Assert.StartsWith("127.0.0.1 ssh-", File.ReadAllText(knownHosts));
            File.WriteAllText(knownHosts, "127.0.0.1 ssh-rsa AAAAB3NzaC1yc2EAAAADAQABAAAAgQC7\n");
            try
            {
                File.WriteAllText(Path.Combine(dir, "up.json"), "{\"a\":2}");
                new SSH("ssh").UpJsonlog(Hosts.Ip, folder, Path.Combine(dir, "up.json"));
                Assert.Equal("{\"a\":1}", File.ReadAllText(folder + "/up.json"));
                Assert.True(File.Exists(Path.Combine(dir, "up.json")));
            }
            finally
            {
                File.Delete(knownHosts);
            }
        }

        [Fact]
        public void UpRunProcesslog_UploadsACopyNamedAfterClientAndHost()
        {
            // C:\Program Files\… 在 Mono 下是目前資料夾中的 C: 資料夾
            string logs = Path.Combine(dir, "C:", "Program Files", "TalteVik", "Desktop", "bin", "TalteVikLog");
            Directory.CreateDirectory(logs);
            File.WriteAllText(Path.Combine(logs, "RunProcess.log"), "run process");
            new SSH("ssh").UpRunProcesslog(Hosts.Ip, "C-UP", "host1", "ssh");
            Assert.Equal("run process", File.ReadAllText("/home/taltevik/RunProcess/C-UP_host1.log"));
        }

        [Fact]
        public void Runzip_RunsSevenZipOnlyWhenGCBExists()
        {
            File.WriteAllText(Path.Combine(dir, "a.txt"), "zip me");
            string archive = Path.Combine(dir, "a.7z");
            new Zip("zip").Runzip(Hosts.Install, "a -y ", archive + " " + Path.Combine(dir, "a.txt"), "壓縮");
            Assert.True(File.Exists(archive));

            new Zip("zip").Runzip(dir + "/", "a -y ", Path.Combine(dir, "b.7z") + " " + Path.Combine(dir, "a.txt"), "壓縮");
            Assert.False(File.Exists(Path.Combine(dir, "b.7z")));
            Assert.Contains("【zip】 找不到檔案", Hosts.Log());

            new Zip("zip").Runzip(Hosts.Install, "x -y ", Path.Combine(dir, "missing.7z"), "解壓");
            Assert.Contains("【zip】 無法解壓", Hosts.Log());
            Assert.DoesNotContain("解壓完畢", Hosts.Log());
        }

        [Fact]
        public async Task Runzip_ReturnsWhenSevenZipPrintsMoreThanAPipeHolds()
        {
            // 500 個檔案的詳細清單約 85 KB
            Directory.CreateDirectory(Path.Combine(dir, "many"));
            for (int i = 0; i < 500; i++)
            {
                File.WriteAllText(Path.Combine(dir, "many", "file" + i + ".txt"), "x");
            }
            string archive = Path.Combine(dir, "many.7z");
            new Zip("zip").Runzip(Hosts.Install, "a -y ", archive + " " + Path.Combine(dir, "many"), "壓縮");
            Task list = Task.Run(() => new Zip("zip").Runzip(Hosts.Install, "l -slt ", archive, "列出"));
            Assert.Same(list, await Task.WhenAny(list, Task.Delay(60000)));
            Assert.Contains("【zip】 列出完畢", Hosts.Log());
        }
    }
}

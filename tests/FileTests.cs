using System;
using System.IO;
using System.Text;
using System.Web;
using Common;
using Xunit;

namespace Tests
{
    /// <summary>檔案編碼、策略檔掃描與加解密，在暫存資料夾中執行</summary>
    public class FileTests : InTempDir
    {
        private Encoding TypeOf(params byte[] bytes)
        {
            string file = Path.Combine(dir, "encoding.txt");
            File.WriteAllBytes(file, bytes);
            return new EncodingType().GetType(file);
        }

        [Fact]
        public void EncodingType_ReadsUtf8Utf16OrTheDefault()
        {
            Assert.Same(Encoding.UTF8, TypeOf(Encoding.UTF8.GetBytes("用戶ID")));
            Assert.Same(Encoding.UTF8, TypeOf(0xEF, 0xBB, 0xBF, 0x41));
            Assert.Same(Encoding.UTF8, TypeOf());
            Assert.Same(Encoding.BigEndianUnicode, TypeOf(0xFE, 0xFF, 0x00, 0x41));
            Assert.Same(Encoding.Unicode, TypeOf(0xFF, 0xFE, 0x41, 0x00));
            Assert.Same(Encoding.Unicode, TypeOf(0xFF, 0xFE, 0x62, 0x00));
            Assert.Same(Encoding.BigEndianUnicode, TypeOf(0xFE, 0xFF, 0x4E, 0x2D));
            Assert.Same(Encoding.Default, TypeOf(0x41, 0xE9, 0x41));
            Assert.Throws<Exception>(() => TypeOf(0x41, 0xE4, 0xB8));
        }

        [Fact]
        public void RegPol_GivesTheValueAfterTheKeyAndValueLines()
        {
            File.WriteAllLines(Path.Combine(dir, "pol.txt"), new[]
            {
                @"Software\Policies\A", "ValueA", "DWORD:1",
                @"Software\Policies\B", "ValueB", "SZ:About:blank",
                @"Software\Policies\C", "SpynetReporting", "DELETE",
                @"Software\Policies\D", "ValueD", "\\n              ",
            });
            var scan = new ScanPol();
            Assert.Equal("1", scan.RegPol(@"software\policies\a", "ValueA", "pol"));
            Assert.Equal("About:blank", scan.RegPol(@"Software\Policies\B", "ValueB", "pol"));
            Assert.Equal("DELETE", scan.RegPol(@"Software\Policies\C", "**del.SpynetReporting", "pol"));
            Assert.Equal("", scan.RegPol(@"Software\Policies\D", "ValueD", "pol"));
            Assert.Equal("-1", scan.RegPol(@"Software\Policies\A", "valuea", "pol"));
            Assert.Equal("-1", scan.RegPol(@"Software\Policies\E", "ValueA", "pol"));
            Assert.Equal("-1", scan.RegPol(@"Software\Policies\A", "ValueA", "missing"));
            Assert.False(scan.PolString("SpynetReporting", "**del.NoFirsttimeprompt"));
        }

        [Fact]
        public void AesAndDes_RoundTrip()
        {
            string aes = StringEncrypt.AesEncryptBase64("用戶ID=C-1", "金鑰");
            Assert.NotEqual("用戶ID=C-1", aes);
            Assert.Equal("用戶ID=C-1", StringEncrypt.AesDecryptBase64(aes, "金鑰"));
            Assert.NotEqual("用戶ID=C-1", StringEncrypt.AesDecryptBase64(aes, "other"));

            string des = StringEncrypt.EncryptDES("client id=C-1&x");
            Assert.Matches("^[0-9A-F]+$", des);
            Assert.Equal(HttpUtility.UrlEncode("client id=C-1&x"), StringEncrypt.DecryptDES(des));
        }

        [Fact]
        public void AddThenSub_EncryptsAFileAndRestoresIt()
        {
            File.WriteAllText(Path.Combine(dir, "registry.txt"), "登錄檔內容");
            StringEncrypt.Add(dir, "registry", "txt");
            Assert.False(File.Exists(Path.Combine(dir, "registry.txt")));
            Assert.NotEqual("登錄檔內容", File.ReadAllText(Path.Combine(dir, "GOGO_GPO.R")));
            StringEncrypt.Sub(dir, "registry", "txt");
            Assert.Equal("登錄檔內容", File.ReadAllText(Path.Combine(dir, "registry.txt")));
            Assert.False(File.Exists(Path.Combine(dir, "GOGO_GPO.R")));

            File.WriteAllText(Path.Combine(dir, "rules.json"), "[]");
            StringEncrypt.Add(dir, "rules", "json");
            StringEncrypt.Sub(dir, "rules", "json");
            Assert.Equal("[]", File.ReadAllText(Path.Combine(dir, "GOGO_GPO.json")));
        }

        [Fact]
        public void EncodeBinThenDncodeBin_RoundTripsOrGivesNG()
        {
            StringEncrypt.EncodeBin(dir, "rules", "[{\"Id\":\"用戶\"}]");
            Assert.Equal("[{\"Id\":\"用戶\"}]", StringEncrypt.DncodeBin(dir, "rules"));
            Assert.Equal("NG", StringEncrypt.DncodeBin(dir, "missing"));
        }

        [Fact]
        public void IsFileLocked_WhileAnotherStreamHoldsTheFile()
        {
            string file = Path.Combine(dir, "locked.txt");
            File.WriteAllText(file, "x");
            using (new FileStream(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                Assert.True(Other.IsFileLocked(file));
            }
            Assert.False(Other.IsFileLocked(file));
        }
    }
}

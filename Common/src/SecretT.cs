/*
 * Provides string and file encryption helpers, lookup tables of registry settings, and readers for
 * an agent's install location, config file and registry identity. StringEncrypt has three
 * independent schemes: AES with a key derived by hashing, DES for short strings shown as hex, and
 * DES over whole files. Add and Sub encrypt and decrypt through one fixed intermediate file per
 * directory. EncryptDES is also used across the file to encrypt paths and exception messages
 * before they reach Writer_log. MSS maps a setting name or a number from "1" to "18" to a registry
 * path, value name and data string. Read_CT locates the install folder through the registry and
 * reads Agentcfg.ct and the client ID keys under it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using Common;
using System.Web;

namespace Common
{
    /// <summary>
    /// Holds only static members, so the DES key, DES IV, file-cipher password and the shared
    /// logger are shared by every caller in the process.
    /// </summary>
    public class StringEncrypt
    {

        #region AES

        /// <summary>
        /// Returns Base64 text on success; any exception is written to the console and the empty
        /// string is returned instead, so callers cannot tell an error apart from encrypting to
        /// nothing.
        /// </summary>
        public static string AesEncryptBase64(string SourceStr, string CryptoKey)
        {
            string Encode = "";
            try
            {
                AesCryptoServiceProvider AES = new AesCryptoServiceProvider();
                MD5CryptoServiceProvider Md5Hash = new MD5CryptoServiceProvider();
                SHA256CryptoServiceProvider Sha256Hash = new SHA256CryptoServiceProvider();

                //透過Key取得256位元的byte陣列
                byte[] byAES_KEY = Sha256Hash.ComputeHash(Encoding.UTF8.GetBytes(CryptoKey));
                //透過Key取得128位元的byte陣列
                byte[] byAES_IV = Md5Hash.ComputeHash(Encoding.UTF8.GetBytes(CryptoKey));

                // The key is the 32-byte SHA-256 of the UTF-8 CryptoKey, giving AES-256, and the
                // IV is the 16-byte MD5 of the same text, which is exactly one AES block; because
                // both come only from CryptoKey, the same source and key always produce the same
                // Base64 output.
                AES.Key = byAES_KEY;
                AES.IV = byAES_IV;

                //將價密字串轉透過utf8轉為byte陣列
                byte[] byAES_SourceArr = System.Text.Encoding.UTF8.GetBytes(SourceStr);
                //透過密鑰加密來源字串，產生快取記憶體區域
                using (MemoryStream ms = new MemoryStream())
                {
                    //透過快取記憶體建立加密串流
                    using (CryptoStream cs = new CryptoStream(ms, AES.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        //將矩陣資料寫入串流(加密)
                        cs.Write(byAES_SourceArr, 0, byAES_SourceArr.Length);
                        // The final padded block is written only at FlushFinalBlock, so ms.ToArray
                        // must come after it; reading earlier would drop the last block.
                        cs.FlushFinalBlock();
                        //透過轉換Tostring轉為Base64格式
                        Encode = Convert.ToBase64String(ms.ToArray());
                    }

                }
                return Encode;
            }
            catch (Exception e)
            {
                // A null SourceStr or CryptoKey makes GetBytes throw and ends here, as does any
                // provider failure; Encode is still empty at this point.
                Console.WriteLine(e.Message);
                return Encode;
            }
        }

        /// <summary>
        /// Reverses AesEncryptBase64 and must get the same CryptoKey, since key and IV are derived
        /// from it in the same way; failures return the empty string after writing the message to
        /// the console.
        /// </summary>
        public static string AesDecryptBase64(string SourceStr, string CryptoKey)
        {

            string Decode = "";
            try
            {
                AesCryptoServiceProvider AES = new AesCryptoServiceProvider();
                MD5CryptoServiceProvider Md5Hash = new MD5CryptoServiceProvider();
                SHA256CryptoServiceProvider Sha256Hash = new SHA256CryptoServiceProvider();

                byte[] byAES_KEY = Sha256Hash.ComputeHash(Encoding.UTF8.GetBytes(CryptoKey));
                byte[] byAES_IV = Md5Hash.ComputeHash(Encoding.UTF8.GetBytes(CryptoKey));
                AES.Key = byAES_KEY;
                AES.IV = byAES_IV;

                // Text that is not valid Base64 throws FormatException here and the method returns
                // "".
                byte[] byAES_SourceArr = Convert.FromBase64String(SourceStr);

                using (MemoryStream ms = new MemoryStream())
                {
                    using (CryptoStream cs = new CryptoStream(ms, AES.CreateDecryptor(), CryptoStreamMode.Write))
                    {

                        cs.Write(byAES_SourceArr, 0, byAES_SourceArr.Length);
                        // A wrong key or damaged ciphertext usually throws at this call when the
                        // padding is checked, so the decoded text is never assigned and "" is
                        // returned.
                        cs.FlushFinalBlock();
                        Decode = System.Text.Encoding.UTF8.GetString(ms.ToArray());
                    }

                }
                return Decode;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return Decode;
            }
        }
        #endregion
        #region PgpAdd/PgpSub
        /// <summary>
        /// PGP檔案加密
        /// </summary>
        /// <param name="path">路徑</param>
        /// <param name="name">檔名</param>
        /// <param name="Extension">副檔名</param>
        public static void Add(string path, string name, string Extension)
        {


            // Encrypts path\name.Extension with DES into path\GOGO_GPO.R, then deletes the source
            // file once it can be opened; the output name does not depend on name, so two
            // encryptions in the same directory overwrite each other.
            FileStream fs1 = null;
            FileStream fs2 = null;
            CryptoStream cStream = null;

            try
            {
                string TxtPath = path + "\\" + name + "." + Extension;
                // Builds the 8-byte DES key from characters 0 to 5 of StrPwd followed by
                // characters 0 and 1 again, so StrPwd needs at least six characters; each char is
                // cast to byte, keeping only its low 8 bits, and the same array is passed as both
                // key and IV below.
                byte[] key = new byte[] { (byte)StrPwd[0], (byte)StrPwd[1], (byte)StrPwd[2], (byte)StrPwd[3], (byte)StrPwd[4], (byte)StrPwd[5], (byte)StrPwd[0], (byte)StrPwd[1] };


                // 開啟要加密的檔案與服務
                fs1 = new FileStream(TxtPath, FileMode.Open, FileAccess.Read);
                // OpenOrCreate keeps old bytes of an existing file, so SetLength(0) is what stops
                // a longer earlier output from leaving a trailing remnant.
                fs2 = new FileStream(path + "\\GOGO_GPO.R", FileMode.OpenOrCreate, FileAccess.Write);
                fs2.SetLength(0);

                byte[] buffer = new byte[1024];  //此為加密的緩衝區
                int readfs1 = 0; //從加密檔案的讀取時，每次讀取的長度
                long cLen = fs1.Length;  //加密的檔案資料的長度
                DES des = new DESCryptoServiceProvider();

                cStream = new CryptoStream(fs2, des.CreateEncryptor(key, key), CryptoStreamMode.Write);

                // Copies in 1024-byte chunks until the bytes read reach the length taken before
                // the loop; for a 2500-byte file the reads return 1024, 1024 and 452.
                while (readfs1 < cLen)
                {
                    int len = fs1.Read(buffer, 0, 1024);            //由加密檔案讀取資料，並將結果放到 "buffer" 中
                    cStream.Write(buffer, 0, len);       //把 "buffer" 中的資料寫入加密資料檔
                    readfs1 = readfs1 + len;
                }


                // Closing cStream first flushes the final padded DES block into fs2; closing fs2
                // before it would lose that block.
                cStream.Close();
                fs2.Close();
                fs1.Close();

                // IsFileOccupied returns true whenever the file cannot be opened for read and
                // write, so this loop retries every 50 seconds, logging the encrypted path each
                // time, until that open succeeds.
                while (IsFileOccupied(TxtPath))
                {
                    Writer_log.Log("檔案已被佔用，等待系統解鎖" + EncryptDES(TxtPath), "GOGO_GPO");
                    System.Threading.Thread.Sleep(50 * 1000);
                }
                File.Delete(TxtPath);
            }
            catch (Exception ex)
            {
                // Errors are only logged, with the message encrypted by EncryptDES, and are not
                // rethrown, so the caller gets no signal that encryption failed.
                Writer_log.Log("異常錯誤A！" + EncryptDES(ex.Message), "GOGO_GPO");
            }
            finally
            {
                // 出錯時也關閉檔案，檔案才不會一直被鎖住
                if (fs1 != null) { fs1.Close(); }
                // Runs on success too; closing an already closed FileStream has no effect, so the
                // double close is harmless.
                if (fs2 != null) { fs2.Close(); }
            }
        }
        /// <summary>
        /// PGP解密
        /// </summary>
        /// <param name="path">解密路徑</param>
        /// <param name="name">檔名</param>
        /// <param name="Extension">副檔名</param>
        public static void Sub(string path, string name, string Extension)
        {

            // Decrypts path\GOGO_GPO.R produced by Add, using the same StrPwd-derived key and IV,
            // and writes the plain text beside it.
            FileStream fs1 = null; //開啟要解密的檔案
            FileStream fs2 = null;  //建立解密資料檔並輸入處理的方式
            CryptoStream cStream = null; //用 fs2 來建立 cStream
            string copy = path + "\\GOGO_GPO.R";
            try
            {
                byte[] key = new byte[] { (byte)StrPwd[0], (byte)StrPwd[1], (byte)StrPwd[2], (byte)StrPwd[3], (byte)StrPwd[4], (byte)StrPwd[5], (byte)StrPwd[0], (byte)StrPwd[1] };

                fs1 = new FileStream(copy, FileMode.Open, FileAccess.Read);
                // The output name strips the two characters ".R" and adds the given extension:
                // with path C:\p and Extension inf, copy is C:\p\GOGO_GPO.R and fileName becomes
                // C:\p\GOGO_GPO.inf.
                string fileName = copy.Substring(0, copy.Length - 2) + "." + Extension;

                fs2 = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.Write);
                fs2.SetLength(0);

                byte[] buffer = new byte[1024];  //此為解密的緩衝區

                int Decrypt = 0; //解密讀取的位元數
                long cLen = fs1.Length;  //解密的檔案長度
                DES des = new DESCryptoServiceProvider();

                cStream = new CryptoStream(fs2, des.CreateDecryptor(key, key), CryptoStreamMode.Write);

                // Same chunked loop as Add; the decryptor checks padding when cStream closes, so a
                // wrong key usually throws at the Close call rather than during the writes.
                while (Decrypt < cLen)
                {
                    int len = fs1.Read(buffer, 0, 1024);
                    cStream.Write(buffer, 0, len);
                    Decrypt = Decrypt + len;
                }

                cStream.Close();
                fs1.Close();
                fs2.Close();
                //刪除檔案Start

                while (IsFileOccupied(copy))
                {
                    Writer_log.Log("檔案已被佔用，等待系統解鎖" + EncryptDES(copy), "GOGO_GPO");
                    System.Threading.Thread.Sleep(50 * 1000);
                }
                // The encrypted file is removed only after the locked-file wait, so a failed
                // decryption leaves it in place for another attempt.
                File.Delete(copy);
                // Only for the name "registry" is the result renamed to path\registry.Extension;
                // for any other name the plain text stays under the GOGO_GPO name and name is
                // otherwise not used.
                if (name == "registry")
                {
                    File.Copy(fileName, path + "\\" + name + "." + Extension, true);
                    File.Delete(fileName);
                }
                //刪除檔案End
            }
            catch (Exception ex)
            {
                // Failures are handed to Apply.Exit with the DES-encrypted message instead of
                // being logged here.
                Apply apply = new Apply(null);
                apply.Exit("異常錯誤！" + EncryptDES(ex.Message), false, "R 確認", null, null);
            }

        }

        /// <summary>
        /// PGP判斷是否被使用
        /// </summary>
        /// <param name="filePath">檔案</param>
        /// <returns></returns>
        public static bool IsFileOccupied(string filePath)
        {
            // Opens the file with _lopen in read-write mode without denying sharing; any failure,
            // including a missing file or a sharing conflict, returns HFILE_ERROR, so true means
            // only that this open did not succeed.
            IntPtr vHandle = _lopen(filePath, OF_READWRITE | OF_SHARE_DENY_NONE);

            CloseHandle(vHandle);

            if (vHandle == HFILE_ERROR)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Flag values passed to _lopen; HFILE_ERROR is the handle value compared against to detect
        /// a failed open.
        /// </summary>
        public const int OF_READWRITE = 0x00000002;
        public const int OF_SHARE_DENY_NONE = 0x00000040;
        public static readonly IntPtr HFILE_ERROR = new IntPtr(-1);

        /// <summary>
        /// PGP判斷是否被使用
        /// </summary>
        /// <param name="lpPathName">存放文件的路徑</param>
        /// <param name="iReadWrite">開啟模式</param>
        /// <returns></returns>
        [DllImport("kernel32.dll")]
        public static extern IntPtr _lopen(string lpPathName, int iReadWrite);


        /// <summary>
        /// PGP判斷是否被使用
        /// </summary>
        /// <param name="hObject"></param>
        /// <returns></returns>
        [DllImport("kernel32.dll")]
        public static extern bool CloseHandle(IntPtr hObject);


        #endregion
        #region DES
        //加密字原始字串
        public static string EncryptDES(string original)
        {
            // URL-encodes the text first so it is plain ASCII, encrypts it with DES using the
            // ASCII bytes of key and iv, which must be exactly 8 bytes each, and returns the
            // ciphertext as uppercase hex; any exception returns its message instead, which cannot
            // be told apart from a real result by type.
            try
            {
                DESCryptoServiceProvider descsp = new DESCryptoServiceProvider();
                byte[] inputByteArray = Encoding.ASCII.GetBytes(HttpUtility.UrlEncode(original));
                descsp.Key = Encoding.ASCII.GetBytes(key); //密鑰
                descsp.IV = Encoding.ASCII.GetBytes(iv); // 偏移向量
                ICryptoTransform encrypto = descsp.CreateEncryptor();
                byte[] tmpt = encrypto.TransformFinalBlock(inputByteArray, 0, inputByteArray.Length);

                // BitConverter gives text such as "0A-FF" for the bytes 0x0A and 0xFF; removing
                // the dashes leaves "0AFF", so the output is two hex digits per byte and, after
                // padding to 8-byte blocks, always a multiple of 16 characters long.
                return BitConverter.ToString(tmpt).Replace("-", string.Empty);
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
        //解密加密後的字符串
        public static string DecryptDES(string hexString)
        {
            // Undoes EncryptDES; the returned text is still the URL-encoded form that was
            // encrypted, since no decoding is done here, and on any error the exception message is
            // returned.
            try
            {
                DESCryptoServiceProvider descsp = new DESCryptoServiceProvider();
                descsp.Key = Encoding.ASCII.GetBytes(key);
                descsp.IV = Encoding.ASCII.GetBytes(iv);

                //先从16进制转成2进制
                var inputBytes = new byte[hexString.Length / 2];
                // Reads two hex digits per byte; Length / 2 rounds down, so a trailing odd
                // character is ignored, and a non-hex pair throws FormatException, which makes the
                // method return the message.
                for (int x = 0; x < hexString.Length / 2; x++)
                {
                    inputBytes[x] = byte.Parse(hexString[x * 2] + "" + hexString[x * 2 + 1], System.Globalization.NumberStyles.HexNumber);
                }

                ICryptoTransform descrypto = descsp.CreateDecryptor();

                return Encoding.ASCII.GetString(descrypto.TransformFinalBlock(inputBytes, 0, inputBytes.Length));
            }
            catch (Exception ex1)
            {
                return ex1.Message;
            }
        }
        #endregion

        #region bin
        /// <summary>
        /// Writes Jsonadd to TalteVikPath\File.bin with BinaryWriter, which stores a length prefix
        /// followed by the UTF-8 bytes; FileMode.Create replaces any existing file. Inside this
        /// method the name File refers to the string parameter, not System.IO.File.
        /// </summary>
        public static void EncodeBin(string TalteVikPath, string File, string Jsonadd)
        {
            using (FileStream fs = new FileStream(TalteVikPath + "\\" + File + ".bin", FileMode.Create))
            {
                BinaryWriter writer = new BinaryWriter(fs);
                writer.Write(Jsonadd);
                if (writer != null)
                {
                    writer.Close();
                    writer.Dispose();
                }

                if (fs != null)
                {
                    fs.Close();
                    fs.Dispose();
                }
            }
        }
        /// <summary>
        /// bin檔解碼
        /// </summary>
        /// <param name="TalteVikPath">路徑</param>
        /// <param name="File">檔名</param>
        /// <returns></returns>
        public static string DncodeBin(string TalteVikPath, string File)
        {
            // Reads back the single length-prefixed string written by EncodeBin; a missing, short
            // or unreadable file returns "NG", so a stored value of "NG" looks the same as a
            // failure.
            var m_path = TalteVikPath + "\\" + File + ".bin";
            string Jsonadd = string.Empty;
            var OJsonadd = string.Empty;

            try
            {
                using (FileStream fs = new FileStream(m_path, FileMode.Open, FileAccess.Read))  //打开文件           
                {
                    using (BinaryReader reader = new BinaryReader(fs))   //读入二进制文本
                    {
                        OJsonadd = reader.ReadString();
                        // Rebuilds the string one character at a time, so Jsonadd ends up equal to
                        // the text that ReadString returned.
                        for (int i = 0; i < OJsonadd.Length; i++)
                        {
                            char c = OJsonadd[i];
                            Jsonadd += c.ToString();
                        }
                        if (reader != null)
                        {
                            reader.Close();
                            reader.Dispose();
                        }
                        if (fs != null)
                        {
                            fs.Close();
                            fs.Dispose();
                        }
                        OJsonadd = Jsonadd;
                    }
                }
            }
            catch (Exception)
            {
                Jsonadd = "NG";
            }
            return Jsonadd;
        }
        #endregion
        /// <summary>
        /// Shared logger used by Add and Add/Sub error paths; the log name they pass is "GOGO_GPO".
        /// </summary>
        public static Writer_log Writer_log = new Writer_log();
        /// <summary>
        /// ASCII text of key and iv become the DES key and IV for EncryptDES and DecryptDES, and
        /// StrPwd supplies the characters of the Add/Sub file key; changing any of them makes data
        /// encrypted earlier unreadable.
        /// </summary>
        private static readonly string key = "KEY_HERE";
        private static readonly string iv = "IV__HERE";
        private static readonly string StrPwd = "PWDHERE";



    }
    #region MSS
    /// <summary>
    /// Maps a setting to a registry path, value name, data string and type; Data starts with the
    /// same number as Type, then a comma and the value, with string values wrapped in quotes.
    /// </summary>
    public class MSS
    {
        #region MssCount
        /// <summary>
        /// Returns 18 for every os argument, which matches the numbered cases "1" to "18" in
        /// GetMss2 and GetMss2016.
        /// </summary>
        public int MSSCount(string os)
        {
            var index = os.IndexOf("Server2016");
            return 18;
        }
        #endregion
        #region GetMss
        /// <summary>
        /// Chooses the case from Value, not from str, and overwrites Key, Value, Data and Type
        /// through ref; Mss is passed by value, so setting it does not reach the caller and the
        /// return value is the only result. An unknown Value clears all four strings to "" and
        /// returns false.
        /// </summary>
        public bool GetMss(string str, bool Mss, ref string Key, ref string Value, ref string Data, ref string Type)
        {
            Mss = false;
            switch (Value)
            {
                case "TcpMaxDataRetransmissions":
                    // For the first two settings the incoming Key is inspected: any Key containing
                    // Tcpip6, ignoring case, selects the Tcpip6 path and every other Key selects
                    // the Tcpip path; the remaining cases ignore the incoming Key.
                    if (Key.IndexOf("Tcpip6", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        Key = @"MACHINE\System\CurrentControlSet\Services\Tcpip6\Parameters\TcpMaxDataRetransmissions";
                    }
                    else
                    {
                        Key = @"MACHINE\System\CurrentControlSet\Services\Tcpip\Parameters\TcpMaxDataRetransmissions";
                    }
                    Value = "TcpMaxDataRetransmissions";
                    Data = "4,3";
                    Type = "4";
                    Mss = true;
                    break;
                case "DisableIPSourceRouting":
                    if (Key.IndexOf("Tcpip6", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        Key = @"MACHINE\System\CurrentControlSet\Services\Tcpip6\Parameters\DisableIPSourceRouting";
                    }
                    else
                    {
                        Key = @"MACHINE\System\CurrentControlSet\Services\Tcpip\Parameters\DisableIPSourceRouting";
                    }
                    Value = "DisableIPSourceRouting";
                    Data = "4,2";
                    Type = "4";
                    Mss = true;
                    break;
                case "PerformRouterDiscovery":

                    Key = @"MACHINE\System\CurrentControlSet\Services\Tcpip\Parameters\PerformRouterDiscovery";
                    Value = "PerformRouterDiscovery";
                    Data = "4,0";
                    Type = "4";
                    Mss = true;
                    break;
                case "KeepAliveTime":
                    Key = @"MACHINE\System\CurrentControlSet\Services\Tcpip\Parameters\KeepAliveTime";
                    Value = "KeepAliveTime";
                    Data = "4,300000";
                    Type = "4";
                    Mss = true;
                    break;
                case "EnableICMPRedirect":
                    Key = @"MACHINE\System\CurrentControlSet\Services\Tcpip\Parameters\EnableICMPRedirect";
                    Value = "EnableICMPRedirect";
                    Data = "4,0";
                    Type = "4";
                    Mss = true;
                    break;
                case "EnableDeadGWDetect":
                    Key = @"MACHINE\System\CurrentControlSet\Services\Tcpip\Parameters\EnableDeadGWDetect";
                    Value = "EnableDeadGWDetect";
                    Data = "4,0";
                    Type = "4";
                    Mss = true;
                    break;
                case "NoNameReleaseOnDemand":
                    Key = @"MACHINE\System\CurrentControlSet\Services\Netbt\Parameters\NoNameReleaseOnDemand";
                    Value = "NoNameReleaseOnDemand";
                    Data = "4,1";
                    Type = "4";
                    Mss = true;
                    break;
                case "Hidden":
                    Key = @"MACHINE\System\CurrentControlSet\Services\Lanmanserver\Parameters\Hidden";
                    Value = "Hidden";
                    Data = "4,1";
                    Type = "4";
                    Mss = true;
                    break;
                case "NoDefaultExempt":
                    Key = @"MACHINE\System\CurrentControlSet\Services\IPSEC\NoDefaultExempt";
                    Value = "NoDefaultExempt";
                    Data = "4,1";
                    Type = "4";
                    Mss = true;
                    break;
                case "WarningLevel":
                    Key = @"MACHINE\SYSTEM\CurrentControlSet\Services\Eventlog\Security\WarningLevel";
                    Value = "WarningLevel";
                    Data = "4,90";
                    Type = "4";
                    Mss = true;
                    break;
                case "SafeDllSearchMode":
                    Key = @"MACHINE\SYSTEM\CurrentControlSet\Control\Session Manager\SafeDllSearchMode";
                    Value = "SafeDllSearchMode";
                    Data = "4,1";
                    Type = "4";
                    Mss = true;
                    break;
                case "ScreenSaverGracePeriod":
                    Key = @"MACHINE\Software\Microsoft\Windows NT\CurrentVersion\Winlogon\ScreenSaverGracePeriod";
                    Value = "ScreenSaverGracePeriod";
                    Data = "1,\"5\"";
                    Type = "1";
                    Mss = true;
                    break;
                case "AutoAdminLogon":
                    Key = @"MACHINE\Software\Microsoft\Windows NT\CurrentVersion\Winlogon\AutoAdminLogon";
                    Value = "AutoAdminLogon";
                    Data = "1,\"0\"";
                    Type = "1";
                    Mss = true;
                    break;
                case "AutoReboot":
                    Key = @"MACHINE\SYSTEM\CurrentControlSet\Control\CrashControl\AutoReboot";
                    Value = "AutoReboot";
                    Data = "4,1";
                    Type = "4";
                    Mss = true;
                    break;
                case "AutoShareServer":
                    Key = @"MACHINE\System\CurrentControlSet\Services\LanmanServer\Parameters\AutoShareServer";
                    Value = "AutoShareServer";
                    Data = "4,1";
                    Type = "4";
                    Mss = true;
                    break;
                case "DisableSavePassword":
                    Key = @"MACHINE\SYSTEM\CurrentControlSet\Services\RasMan\Parameters\DisableSavePassword";
                    Value = "DisableSavePassword";
                    Data = "4,1";
                    Type = "4";
                    Mss = true;
                    break;
                default:
                    Key = "";
                    Value = "";
                    Data = "";
                    Type = "";
                    Mss = false;
                    break;
            }
            return Mss;

        }
        #endregion
        #region GetMss2
        /// <summary>
        /// Same table as GetMss but chosen by the text of str, "1" to "18", with the Tcpip6 and
        /// Tcpip versions of the first two settings as separate numbers; out parameters must be
        /// assigned on every path, which is why the default case sets them all to "" and returns
        /// false.
        /// </summary>
        public bool GetMss2(string str, out bool Mss, out string Key, out string Value, out string Data, out string Type)
        {
            Mss = false;
            switch (str)
            {
                case "1":
                    Key = @"MACHINE\System\CurrentControlSet\Services\Tcpip6\Parameters\TcpMaxDataRetransmissions";
                    Value = "TcpMaxDataRetransmissions";
                    Data = "4,3";
                    Type = "4";
                    Mss = true;
                    break;
                case "2":
                    Key = @"MACHINE\System\CurrentControlSet\Services\Tcpip\Parameters\TcpMaxDataRetransmissions";
                    Value = "TcpMaxDataRetransmissions";
                    Data = "4,3";
                    Type = "4";
                    Mss = true;
                    break;
                case "3":
                    Key = @"MACHINE\System\CurrentControlSet\Services\Tcpip6\Parameters\DisableIPSourceRouting";
                    Value = "DisableIPSourceRouting";
                    Data = "4,2";
                    Type = "4";
                    Mss = true;
                    break;
                case "4":
                    Key = @"MACHINE\System\CurrentControlSet\Services\Tcpip\Parameters\DisableIPSourceRouting";
                    Value = "DisableIPSourceRouting";
                    Data = "4,2";
                    Type = "4";
                    Mss = true;
                    break;
                case "5":
                    Key = @"MACHINE\System\CurrentControlSet\Services\Tcpip\Parameters\PerformRouterDiscovery";
                    Value = "PerformRouterDiscovery";
                    Data = "4,0";
                    Type = "4";
                    Mss = true;
                    break;
                case "6":
                    Key = @"MACHINE\System\CurrentControlSet\Services\Tcpip\Parameters\KeepAliveTime";
                    Value = "KeepAliveTime";
                    Data = "4,300000";
                    Type = "4";
                    Mss = true;
                    break;
                case "7":
                    Key = @"MACHINE\System\CurrentControlSet\Services\Tcpip\Parameters\EnableICMPRedirect";
                    Value = "EnableICMPRedirect";
                    Data = "4,0";
                    Type = "4";
                    Mss = true;
                    break;
                case "8":
                    Key = @"MACHINE\System\CurrentControlSet\Services\Tcpip\Parameters\EnableDeadGWDetect";
                    Value = "EnableDeadGWDetect";
                    Data = "4,0";
                    Type = "4";
                    Mss = true;
                    break;
                case "9":
                    Key = @"MACHINE\System\CurrentControlSet\Services\Netbt\Parameters\NoNameReleaseOnDemand";
                    Value = "NoNameReleaseOnDemand";
                    Data = "4,1";
                    Type = "4";
                    Mss = true;
                    break;
                case "10":
                    Key = @"MACHINE\System\CurrentControlSet\Services\Lanmanserver\Parameters\Hidden";
                    Value = "Hidden";
                    Data = "4,1";
                    Type = "4";
                    Mss = true;
                    break;
                case "11":
                    Key = @"MACHINE\System\CurrentControlSet\Services\IPSEC\NoDefaultExempt";
                    Value = "NoDefaultExempt";
                    Data = "4,1";
                    Type = "4";
                    Mss = true;
                    break;
                case "12":
                    Key = @"MACHINE\SYSTEM\CurrentControlSet\Services\Eventlog\Security\WarningLevel";
                    Value = "WarningLevel";
                    Data = "4,90";
                    Type = "4";
                    Mss = true;
                    break;
                case "13":
                    Key = @"MACHINE\SYSTEM\CurrentControlSet\Control\Session Manager\SafeDllSearchMode";
                    Value = "SafeDllSearchMode";
                    Data = "4,1";
                    Type = "4";
                    Mss = true;
                    break;
                case "14":
                    Key = @"MACHINE\Software\Microsoft\Windows NT\CurrentVersion\Winlogon\ScreenSaverGracePeriod";
                    Value = "ScreenSaverGracePeriod";
                    Data = "1,\"5\"";
                    Type = "1";
                    Mss = true;
                    break;
                case "15":
                    Key = @"MACHINE\Software\Microsoft\Windows NT\CurrentVersion\Winlogon\AutoAdminLogon";
                    Value = "AutoAdminLogon";
                    Data = "1,\"0\"";
                    Type = "1";
                    Mss = true;
                    break;
                case "16":
                    Key = @"MACHINE\SYSTEM\CurrentControlSet\Control\CrashControl\AutoReboot";
                    Value = "AutoReboot";
                    Data = "4,1";
                    Type = "4";
                    Mss = true;
                    break;
                case "17":
                    Key = @"MACHINE\System\CurrentControlSet\Services\LanmanServer\Parameters\AutoShareServer";
                    Value = "AutoShareServer";
                    Data = "4,1";
                    Type = "4";
                    Mss = true;
                    break;
                case "18":
                    Key = @"MACHINE\SYSTEM\CurrentControlSet\Services\RasMan\Parameters\DisableSavePassword";
                    Value = "DisableSavePassword";
                    Data = "4,1";
                    Type = "4";
                    Mss = true;
                    break;
                default:
                    Key = "";
                    Value = "";
                    Data = "";
                    Type = "";
                    Mss = false;
                    break;
            }
            return Mss;

        }
        #endregion
        #region GetMss2016
        /// <summary>
        /// Same numbering as GetMss2, with data that differs in cases "5", "7" and "14" and a
        /// different setting in case "18"; callers choose between the two tables themselves.
        /// </summary>
        public bool GetMss2016(string str, out bool Mss, out string Key, out string Value, out string Data, out string Type)
        {
            Mss = false;
            switch (str)
            {
                case "1":
                    Key = @"MACHINE\System\CurrentControlSet\Services\Tcpip6\Parameters\TcpMaxDataRetransmissions";
                    Value = "TcpMaxDataRetransmissions";
                    Data = "4,3";
                    Type = "4";
                    Mss = true;
                    break;
                case "2":
                    Key = @"MACHINE\System\CurrentControlSet\Services\Tcpip\Parameters\TcpMaxDataRetransmissions";
                    Value = "TcpMaxDataRetransmissions";
                    Data = "4,3";
                    Type = "4";
                    Mss = true;
                    break;
                case "3":
                    Key = @"MACHINE\System\CurrentControlSet\Services\Tcpip6\Parameters\DisableIPSourceRouting";
                    Value = "DisableIPSourceRouting";
                    Data = "4,2";
                    Type = "4";
                    Mss = true;
                    break;
                case "4":
                    Key = @"MACHINE\System\CurrentControlSet\Services\Tcpip\Parameters\DisableIPSourceRouting";
                    Value = "DisableIPSourceRouting";
                    Data = "4,2";
                    Type = "4";
                    Mss = true;
                    break;
                case "5":
                    Key = @"MACHINE\System\CurrentControlSet\Services\Tcpip\Parameters\PerformRouterDiscovery";
                    Value = "PerformRouterDiscovery";
                    // Data here is "4,1" where GetMss2 uses "4,0" for the same value.
                    Data = "4,1";
                    Type = "4";
                    Mss = true;
                    break;
                case "6":
                    Key = @"MACHINE\System\CurrentControlSet\Services\Tcpip\Parameters\KeepAliveTime";
                    Value = "KeepAliveTime";
                    Data = "4,300000";
                    Type = "4";
                    Mss = true;
                    break;
                case "7":
                    Key = @"MACHINE\System\CurrentControlSet\Services\Tcpip\Parameters\EnableICMPRedirect";
                    Value = "EnableICMPRedirect";
                    // Also "4,1" here against "4,0" in GetMss2.
                    Data = "4,1";
                    Type = "4";
                    Mss = true;
                    break;
                case "8":
                    Key = @"MACHINE\System\CurrentControlSet\Services\Tcpip\Parameters\EnableDeadGWDetect";
                    Value = "EnableDeadGWDetect";
                    Data = "4,0";
                    Type = "4";
                    Mss = true;
                    break;
                case "9":
                    Key = @"MACHINE\System\CurrentControlSet\Services\Netbt\Parameters\NoNameReleaseOnDemand";
                    Value = "NoNameReleaseOnDemand";
                    Data = "4,1";
                    Type = "4";
                    Mss = true;
                    break;
                case "10":
                    Key = @"MACHINE\System\CurrentControlSet\Services\Lanmanserver\Parameters\Hidden";
                    Value = "Hidden";
                    Data = "4,1";
                    Type = "4";
                    Mss = true;
                    break;
                case "11":
                    Key = @"MACHINE\System\CurrentControlSet\Services\IPSEC\NoDefaultExempt";
                    Value = "NoDefaultExempt";
                    Data = "4,1";
                    Type = "4";
                    Mss = true;
                    break;
                case "12":
                    Key = @"MACHINE\SYSTEM\CurrentControlSet\Services\Eventlog\Security\WarningLevel";
                    Value = "WarningLevel";
                    Data = "4,90";
                    Type = "4";
                    Mss = true;
                    break;
                case "13":
                    Key = @"MACHINE\SYSTEM\CurrentControlSet\Control\Session Manager\SafeDllSearchMode";
                    Value = "SafeDllSearchMode";
                    Data = "4,1";
                    Type = "4";
                    Mss = true;
                    break;
                case "14":
                    Key = @"MACHINE\Software\Microsoft\Windows NT\CurrentVersion\Winlogon\ScreenSaverGracePeriod";
                    Value = "ScreenSaverGracePeriod";
                    // The quoted value is "0" here, while GetMss and GetMss2 use "5".
                    Data = "1,\"0\"";
                    Type = "1";
                    Mss = true;
                    break;
                case "15":
                    Key = @"MACHINE\Software\Microsoft\Windows NT\CurrentVersion\Winlogon\AutoAdminLogon";
                    Value = "AutoAdminLogon";
                    Data = "1,\"0\"";
                    Type = "1";
                    Mss = true;
                    break;
                case "16":
                    Key = @"MACHINE\SYSTEM\CurrentControlSet\Control\CrashControl\AutoReboot";
                    Value = "AutoReboot";
                    Data = "4,1";
                    Type = "4";
                    Mss = true;
                    break;
                case "17":
                    Key = @"MACHINE\System\CurrentControlSet\Services\LanmanServer\Parameters\AutoShareServer";
                    Value = "AutoShareServer";
                    Data = "4,1";
                    Type = "4";
                    Mss = true;
                    break;
                case "18":
                    // Number "18" points at DisableFileSync in this table instead of the
                    // DisableSavePassword setting used by GetMss2.
                    Key = @"MACHINE\Software\Policies\Microsoft\Windows\Skydrive\DisableFileSync";
                    Value = "DisableFileSync";
                    Data = "4,1";
                    Type = "4";
                    Mss = true;
                    break;
                default:
                    Key = "";
                    Value = "";
                    Data = "";
                    Type = "";
                    Mss = false;
                    break;
            }
            return Mss;

        }
        #endregion

    }
    #endregion
    #region OtherGPO
    /// <summary>
    /// Holds a single name check.
    /// </summary>
    public class OtherGPO
    {
        #region OtherTest
        /// <summary>
        /// Returns true only for the exact, case-sensitive name LDAPServerIntegrity and false for
        /// every other name, including null.
        /// </summary>
        public bool Pol(string Name)
        {
            bool Test = false;
            if (Name == "LDAPServerIntegrity")
            {
                Test = true;
                return Test;
            }
            return Test;
        }
        #endregion
    }
    #endregion
    #region Read_When
    /// <summary>
    /// Reads the agent's install folder, config values and registry identity, and logs to the log
    /// name given at construction.
    /// </summary>
    public class Read_CT
    {
        /// <summary>
        /// Name passed to Writer_log.Log by Client_id_Reg and ReadVANS.
        /// </summary>
        private string filelog = string.Empty;

        public Read_CT(string filelog)
        {
            this.filelog = filelog;
        }
        #region ReadClientId
        // Global Var.
        private string client_id = string.Empty;
        /// <summary>
        /// client_id and UUID are filled only by Client_id_Reg, so Client_idFunc and UUIDFunc
        /// return empty strings until it has run.
        /// </summary>
        private string UUID = string.Empty;

        public string Client_idFunc()
        { return client_id; }
        public string UUIDFunc()
        { return UUID; }
        #endregion
        #region ReadTxt
        // Read File
        private string Readtxt(string filepath)
        {
            // Reads the whole file with the system default encoding and parses it as a JSON object
            // whose values are all strings; a missing file, bad JSON or a missing ServerURL entry
            // returns the exception message in place of the URL.
            string ServerURL = null;
            try
            {
                using (var fs = new System.IO.FileStream(filepath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
                {
                    string input = new System.IO.StreamReader(fs, System.Text.Encoding.Default).ReadToEnd();
                    System.Web.Script.Serialization.JavaScriptSerializer js = new System.Web.Script.Serialization.JavaScriptSerializer();
                    ServerURL = js.Deserialize<Dictionary<string, string>>(input)["ServerURL"];
                }
            }
            catch (Exception e)
            {

                Console.WriteLine("出錯了 = " + e.Message);
                ServerURL = e.Message;
            }
            return ServerURL;
        }
        #endregion
        #region ReadVANS
        /// <summary>
        /// Reads the VANS entry from the same JSON layout as Readtxt; if it cannot be read, the
        /// process waits 5 seconds and ends with exit code 0, and on success the finally block logs
        /// the value DES-encrypted.
        /// </summary>
        private string ReadVANS(string filepath)
        {
            string VANS = null;
            try
            {
                using (var fs = new System.IO.FileStream(filepath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
                {
                    string input = new System.IO.StreamReader(fs, System.Text.Encoding.Default).ReadToEnd();
                    System.Web.Script.Serialization.JavaScriptSerializer js = new System.Web.Script.Serialization.JavaScriptSerializer();
                    VANS = js.Deserialize<Dictionary<string, string>>(input)["VANS"];
                }


            }
            catch (Exception)
            {
                Console.WriteLine("取不到 VANS IP，程式關閉。");
                System.Threading.Thread.Sleep(5 * 1000);
                Environment.Exit(0);
            }
            finally
            {
                Writer_log Writer_log = new Writer_log();
                Writer_log.Log(StringEncrypt.EncryptDES(VANS), filelog);
            }
            return VANS;
        }
        #endregion
        #region Get_Server_IP
        /// <summary>
        /// Path() is joined directly to bin\Agentcfg.ct, so the install location must end with a
        /// backslash; if it is missing, Path returns "-1" and the path becomes "-1bin\Agentcfg.ct",
        /// which fails to open.
        /// </summary>
        public string GetIP()
        {
            return Readtxt(Path() + "bin\\Agentcfg.ct");
        }
        #endregion
        #region GetVansIP
        /// <summary>
        /// Uses the same config file as GetIP, but a read failure ends the process instead of
        /// returning a message.
        /// </summary>
        public string GetVANSIP()
        {
            return ReadVANS(Path() + "bin\\Agentcfg.ct");
        }
        #endregion
        #region Path
        /// <summary>
        /// Registry.GetValue returns the "-1" default when the value is missing and null when the
        /// uninstall key itself is missing; the ?? turns both cases into "-1".
        /// </summary>
        public string Path()
        {
            // IS 控制台
            //HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall

            return (Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\TalteVik_Desktop_is1", "InstallLocation", "-1") ?? "-1").ToString();

        }
        #endregion
        #region Client_id_Reg

        /// <summary>
        /// Reads ClientID and UUID from the TalteVikUuid key and stores them for Client_idFunc and
        /// UUIDFunc, returning true only when both were read.
        /// </summary>
        public bool Client_id_Reg()
        {
            Writer_log Writer_log = new Writer_log();
            Microsoft.Win32.RegistryKey localKey = Microsoft.Win32.Registry.LocalMachine;

            //64機叔
            Microsoft.Win32.RegistryKey query = localKey.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\TalteVikUuid");
            //電腦名稱
            Writer_log.Log("電腦名稱：" + Environment.MachineName, filelog);
            // 是否為 64機叔
            if (Environment.Is64BitOperatingSystem == false)
            {
                // On a 32-bit OS the WOW6432Node key is closed and the plain SOFTWARE path is
                // opened in its place; on a 64-bit OS the WOW6432Node key is used.
                if (query != null) { query.Close(); }
                query = localKey.OpenSubKey(@"SOFTWARE\Microsoft\TalteVikUuid");
                Writer_log.Log("此電腦為 32 位元", filelog);
            }
            else
            {
                Writer_log.Log("此電腦為 64 位元", filelog);
            }
            try
            {
                // 取值
                client_id = query.GetValue("ClientID").ToString();
                // If the key is missing, query is null and GetValue throws; if a value is missing,
                // ToString on null throws. ClientID is assigned before UUID is read, so a missing
                // UUID can leave client_id set while the method returns false.
                UUID = query.GetValue("UUID").ToString();
                Writer_log.Log("用戶ID：" + client_id, filelog);
            }
            catch (Exception e)
            {
                Console.WriteLine("找不到電腦 client_id 原因" + e.Message);
                Writer_log.Log("找不到電腦ID ;" + StringEncrypt.EncryptDES(e.Message), filelog);
                return false;
            }
            finally
            {
                if (query != null) { query.Close(); }
                if (localKey != null)
                {
                    localKey.Dispose();
                    localKey.Close();
                }
            }
            return true;

        }
        #endregion
        #region ReadFile
        /// <summary>
        /// 取得時間檔
        /// </summary>
        /// <param name="filepath">路徑</param>
        /// <returns></returns>
        public string ReadFile(string filepath)
        {
            // Returns the whole file text using the encoding chosen by EncodingType.GetType from
            // the path; any failure returns the exception message in place of the contents.
            string when = string.Empty;
            try
            {


                using (var fs = new System.IO.FileStream(filepath, System.IO.FileMode.Open,
                   System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
                {
                    var encodingType = new EncodingType();
                    Encoding Code = encodingType.GetType(filepath);

                    when = new System.IO.StreamReader(fs, Code).ReadToEnd();

                }


            }
            catch (Exception e)
            {

                Console.WriteLine("出錯了 = " + e.Message);
                when = e.Message;
            }
            return when;
        }
        #endregion


    }
    #endregion

}

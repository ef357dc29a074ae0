/*
 * IsFileLocked reports whether another handle holds a file by trying to open it for writing with
 * no sharing allowed.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Common
{
    public class Other
    {
        public static Writer_log Writer_log = new Writer_log();
         /// <summary>
         /// An open that succeeds is closed at once and yields false. For an IOException, the low
         /// 16 bits of the HRESULT give the Win32 code, e.g. 0x80070020 &amp; 0xFFFF = 32. Any
         /// other exception, such as denied access, is logged under "no_name" and also yields
         /// false.
         /// </summary>
         public static Boolean IsFileLocked(String file)
        {
            try
            {
                using (File.Open(file, FileMode.Open, FileAccess.Write, FileShare.None)){ }
            }
            catch (IOException e)
            {
                // 32 = ERROR_SHARING_VIOLATION，33 = ERROR_LOCK_VIOLATION；找不到檔案等其他錯誤不算鎖住
                int errorCode = Marshal.GetHRForException(e) & 0xFFFF;
                return errorCode == 32 || errorCode == 33;
            }
            catch (Exception ex)
            {
                Writer_log.Log(ex.Message, "no_name");
                return false;
            }
            return false;
        }
    }
}

using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Common
{
    public class Other
    {
        public static Writer_log Writer_log = new Writer_log();
         public static Boolean IsFileLocked(String file)
        {
            try
            {
                using (File.Open(file, FileMode.Open, FileAccess.Write, FileShare.None)){ }
            }
            catch (IOException e)
            {
                Marshal.GetHRForException(e);
                return true;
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

/*
 * Reports the installed .NET Framework 4.x version by reading the NDP v4 Full key from the 32-bit
 * view of HKEY_LOCAL_MACHINE. A Release value there is taken as proof of 4.5 or later, and then
 * the Version value is logged under the ".Net" log name; otherwise a not-detected message is
 * logged.
 */
using Microsoft.Win32;

namespace Common
{
    public class Framework_versions: Writer_log
    {
        public void Get45PlusFromRegistry()
        {
            using (RegistryKey ndpKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey("SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\v4\\Full\\"))
            {
                if (ndpKey != null && ndpKey.GetValue("Release") != null)
                {
                    Log(".NET Framework Version：" + ndpKey.GetValue("Version").ToString(), ".Net");
                }
                else
                {
                    Log(".NET Framework Version 4.5 or later is not detected.", ".Net");
                }
            }
        }
    }
}

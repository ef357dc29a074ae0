/*
 * Decides which baseline tables apply to this machine and applies service start settings from a
 * JSON file. CheckOS, CheckOffice and CheckAllTable compare a table name with GCBTableName member
 * names; CheckOffice also consults the installed Office releases, and CheckAllTable also the
 * product name and version. ChechService is a fixed allow-list of service names, and
 * GCBJsonSService reads GCB entries, keeps those whose Value is on that list, and writes or
 * deletes the Start value under each entry's registry key. OSRole and IsOffice2016 read live
 * system state; the other checks use only their arguments.
 */
using Microsoft.Win32;
using System;
using System.Web.Script.Serialization;
using System.ServiceProcess;
using static Common.Apply;
using System.Text;
using System.IO;

namespace Common {
    public class WinOS {
        /// <summary>
        /// Only the table name is tested: true for the server 2008/2012/2016 and Windows 7/8/10
        /// default tables, whatever system the code runs on. Enum ToString yields the member name,
        /// so TableField must match it exactly, case included; null or any other name gives false.
        /// </summary>
        public Boolean CheckOS(String TableField) {
            if (TableField == GCBTableName.x_gpo_default_server2008.ToString())
            {
                return true;
            }
            else if (TableField == GCBTableName.x_gpo_default_server2012.ToString())
            {
                return true;
            }
            else if (TableField == GCBTableName.x_gpo_default_server2016.ToString())
            {
                return true;
            }
            else if (TableField == GCBTableName.x_gpo_default_windows7.ToString())
            {
                return true;
            }
            else if (TableField == GCBTableName.x_gpo_default_windows8.ToString())
            {
                return true;
            }
            else if (TableField == GCBTableName.x_gpo_default_windows10.ToString())
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// For the four Office 2016 tables the answer comes from IsOffice2016 and so depends on
        /// this machine's registry; any other table name gives false without reading the registry.
        /// </summary>
        public Boolean CheckOffice(String TableField)
        {
            if (TableField == GCBTableName.x_gpo_default_excel2016.ToString())
            {
                return IsOffice2016();
            }
            else if (TableField == GCBTableName.x_gpo_default_word2016.ToString())
            {
                return IsOffice2016();
            }
            else if (TableField == GCBTableName.x_gpo_default_outlook2016.ToString())
            {
                return IsOffice2016();
            }
            else if (TableField == GCBTableName.x_gpo_default_powerpoint2016.ToString())
            {
                return IsOffice2016();
            }
            return false;
        }
        /// <summary>
        /// Reads the Click-to-Run ProductReleaseIds value and splits it on commas; every listed id
        /// must be one of the four retail ids below for a true result. Example:
        /// "ProPlusRetail,HomeStudentRetail" gives true, while "ProPlusRetail,VisioProRetail" stops
        /// at the second id with false. Spaces are not trimmed, so "ProPlusRetail,
        /// HomeStudentRetail" also gives false.
        /// </summary>
        public static Boolean IsOffice2016()
        {
            String[] OfficeVersion = new String[] { "HomeStudentRetail", "HomeBusinessRetail", "ProfessionalRetail", "ProPlusRetail" };
            // A missing key makes GetValue return null and a missing value returns the "-1"
            // default; both become "-1", which is not in the list, so the result is false.
            String[] ProductReleaseIds = (Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Office\ClickToRun\Configuration", "ProductReleaseIds", "-1") ?? "-1").ToString().Split(',');
            // Starts true and drops to false at the first id outside the list; Split always yields
            // at least one element, so the loop body runs at least once.
            Boolean b = true;
            foreach (String productReleaseID in ProductReleaseIds)
            {
                if (Array.IndexOf(OfficeVersion, productReleaseID) < 0)
                {
                    b = false;
                    break;
                }
            }
            return b;
        }
        /// <summary>
        /// Tests run in order and the first true one wins; a table that matches none returns false.
        /// The edge, chrome, firefox and Office 2016 tables pass for any product and version, while
        /// the Windows and server tables need the matching ProductName from GCBSupportName.
        /// </summary>
        public Boolean CheckAllTable(String TableField, String ProductName, String productVersion = "123")
        {
            if (TableField == GCBTableName.x_gpo_default_edge.ToString())
            {
                return true;
            }
            // Server2016 accepts five tables: the base one plus the DC, DNS, file and web server
            // variants, and Server2012 below accepts the same five kinds for 2012. Example:
            // ProductName Server2012 with the server2016 table matches none of these checks and
            // falls through to false.
            if (ProductName == GCBSupportName.Server2016.ToString())
            {
                if (TableField == GCBTableName.x_gpo_default_server2016.ToString())
                    return true;
            }
            if (ProductName == GCBSupportName.Server2016.ToString())
            {
                if (TableField == GCBTableName.x_gpo_default_server2016DCServer.ToString())
                    return true;
            }
            if (ProductName == GCBSupportName.Server2016.ToString())
            {
                if (TableField == GCBTableName.x_gpo_default_server2016DNSServer.ToString())
                    return true;
            }
            if (ProductName == GCBSupportName.Server2016.ToString())
            {
                if (TableField == GCBTableName.x_gpo_default_server2016FileServer.ToString())
                    return true;
            }
            if (ProductName == GCBSupportName.Server2016.ToString())
            {
                if (TableField == GCBTableName.x_gpo_default_server2016WebServer.ToString())
                    return true;
            }
            if (ProductName == GCBSupportName.Server2012.ToString())
            {
                if (TableField == GCBTableName.x_gpo_default_server2012.ToString())
                    return true;
            }
            if (ProductName == GCBSupportName.Server2012.ToString())
            {
                if (TableField == GCBTableName.x_gpo_default_server2012DCServer.ToString())
                    return true;
            }
            if (ProductName == GCBSupportName.Server2012.ToString())
            {
                if (TableField == GCBTableName.x_gpo_default_server2012DNSServer.ToString())
                    return true;
            }
            if (ProductName == GCBSupportName.Server2012.ToString())
            {
                if (TableField == GCBTableName.x_gpo_default_server2012FileServer.ToString())
                    return true;
            }
            if (ProductName == GCBSupportName.Server2012.ToString())
            {
                if (TableField == GCBTableName.x_gpo_default_server2012WebServer.ToString())
                    return true;
            }
            // Server2008, Windows7, Windows8 and Windows10 each accept only their single base
            // table.
            if (ProductName == GCBSupportName.Server2008.ToString())
            {
                if (TableField == GCBTableName.x_gpo_default_server2008.ToString())
                    return true;
            }
            if (ProductName == GCBSupportName.Windows7.ToString())
            {
                if (TableField == GCBTableName.x_gpo_default_windows7.ToString())
                    return true;
            }
            if (ProductName == GCBSupportName.Windows8.ToString())
            {
                if (TableField == GCBTableName.x_gpo_default_windows8.ToString())
                    return true;
            }
            if (ProductName == GCBSupportName.Windows10.ToString())
            {
                if (TableField == GCBTableName.x_gpo_default_windows10.ToString())
                    return true;
            }
            // The IE tables need productVersion to contain a marker: "9.11." for ie11 and "8.0."
            // for ie8, so "9.11.1234.0" passes for ie11. The default "123" contains neither, so
            // callers that omit the version never get true for these two tables.
            if (TableField == GCBTableName.x_gpo_default_ie11.ToString())
            {
                if (productVersion.IndexOf("9.11.") >= 0)
                    return true;
            }
            if (TableField == GCBTableName.x_gpo_default_ie8.ToString())
            {
                if (productVersion.IndexOf("8.0.") >= 0)
                    return true;
            }
            // From here on the table name alone decides; unlike CheckOffice, the Office 2016
            // tables below do not look at the installed Office release.
            if (TableField == GCBTableName.x_gpo_default_chrome.ToString())
            {
                return true;
            }
            if (TableField == GCBTableName.x_gpo_default_firefox.ToString())
            {
                return true;
            }
            if (TableField == GCBTableName.x_gpo_default_excel2016.ToString())
            {
                return true;
            }
            if (TableField == GCBTableName.x_gpo_default_word2016.ToString())
            {
                return true;
            }
            if (TableField == GCBTableName.x_gpo_default_powerpoint2016.ToString())
            {
                return true;
            }
            if (TableField == GCBTableName.x_gpo_default_outlook2016.ToString())
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Looks for any installed service whose ServiceName equals Role, ignoring case under
        /// invariant rules; Role must not be null because Equals is called on it. The service list
        /// is read fresh from the system on every call.
        /// </summary>
        public bool OSRole(String Role)
        {
            ServiceController[] services = ServiceController.GetServices();
            foreach (var service in services)
            {
                if (Role.Equals(service.ServiceName, StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Exact, case-sensitive allow-list of service names: a name among the cases gives true,
        /// and any other name or null gives false. GCBJsonSService uses it to decide which entries
        /// it may change, so adding or removing a case changes which registry keys that method
        /// touches.
        /// </summary>
        public bool ChechService(string name)
        {
            bool result = false;
            // Each case only sets result and breaks; the cases share no other logic, so their
            // order has no effect.
            switch (name)
            {
                case "ADWS":
                    result = true;
                    break;
                case "AeLookupSvc":
                    result = true;
                    break;
                case "ALG":
                    result = true;
                    break;
                case "AllUserInstallAgent":
                    result = true;
                    break;
                case "apphostsvc":
                    result = true;
                    break;
                case "AppIDSvc":
                    result = true;
                    break;
                case "Appinfo":
                    result = true;
                    break;
                case "AppMgmt":
                    result = true;
                    break;
                case "aspnet_state":
                    result = true;
                    break;
                case "AudioEndpointBuilder":
                    result = true;
                    break;
                case "AudioSrv":
                    result = true;
                    break;
                case "BFE":
                    result = true;
                    break;
                case "BITS":
                    result = true;
                    break;
                case "BrokerInfrastructure":
                    result = true;
                    break;
                case "Browser":
                    result = true;
                    break;
                case "CertPropSvc":
                    result = true;
                    break;
                // This name includes version and platform text, so only that exact string matches
                // it.
                case "clr_optimization_v2.0.50727_i64":
                    result = true;
                    break;
                case "ComSysApp":
                    result = true;
                    break;
                case "CryptSvc":
                    result = true;
                    break;
                case "DcomLaunch":
                    result = true;
                    break;
                case "ddpsvc":
                    result = true;
                    break;
                case "ddpvssvc":
                    result = true;
                    break;
                case "defragsvc":
                    result = true;
                    break;
                case "DeviceAssociationService":
                    result = true;
                    break;
                case "DeviceInstall":
                    result = true;
                    break;
                case "Dfs":
                    result = true;
                    break;
                case "DFSR":
                    result = true;
                    break;
                case "DHCP":
                    result = true;
                    break;
                case "DNS":
                    result = true;
                    break;
                case "Dnscache":
                    result = true;
                    break;
                case "dot3svc":
                    result = true;
                    break;
                case "DPS":
                    result = true;
                    break;
                case "DsmSvc":
                    result = true;
                    break;
                case "EapHost":
                    result = true;
                    break;
                case "EFS":
                    result = true;
                    break;
                case "eventlog":
                    result = true;
                    break;
                case "EventSystem":
                    result = true;
                    break;
                case "fdPHost":
                    result = true;
                    break;
                case "FDResPub":
                    result = true;
                    break;
                case "FontCache":
                    result = true;
                    break;
                case "fssagent":
                    result = true;
                    break;
                case "gpsvc":
                    result = true;
                    break;
                case "hidserv":
                    result = true;
                    break;
                case "hkmsvc":
                    result = true;
                    break;
                case "IKEEXT":
                    result = true;
                    break;
                case "iphlpsvc":
                    result = true;
                    break;
                case "IsmServ":
                    result = true;
                    break;
                case "kdc":
                    result = true;
                    break;
                case "KeyIso":
                    result = true;
                    break;
                case "KPSSVC":
                    result = true;
                    break;
                case "KtmRm":
                    result = true;
                    break;
                case "LanmanServer":
                    result = true;
                    break;
                case "LanmanWorkstation":
                    result = true;
                    break;
                case "lltdsvc":
                    result = true;
                    break;
                case "lmhosts":
                    result = true;
                    break;
                case "LSM":
                    result = true;
                    break;
                case "MMCSS":
                    result = true;
                    break;
                case "MpsSvc":
                    result = true;
                    break;
                case "MSDTC":
                    result = true;
                    break;
                case "MSiSCSI":
                    result = true;
                    break;
                case "msiserver":
                    result = true;
                    break;
                case "napagent":
                    result = true;
                    break;
                case "NcaSvc":
                    result = true;
                    break;
                case "Netlogon":
                    result = true;
                    break;
                case "Netman":
                    result = true;
                    break;
                case "netprofm":
                    result = true;
                    break;
                case "nettcpportsharing":
                    result = true;
                    break;
                case "NlaSvc":
                    result = true;
                    break;
                case "nsi":
                    result = true;
                    break;
                case "NTDS":
                    result = true;
                    break;
                case "NtFrs":
                    result = true;
                    break;
                case "PerfHost":
                    result = true;
                    break;
                case "pla":
                    result = true;
                    break;
                case "PlugPlay":
                    result = true;
                    break;
                case "PolicyAgent":
                    result = true;
                    break;
                case "Power":
                    result = true;
                    break;
                case "PrintNotify":
                    result = true;
                    break;
                case "ProfSvc":
                    result = true;
                    break;
                case "RasAuto":
                    result = true;
                    break;
                case "RasMan":
                    result = true;
                    break;
                case "RemoteAccess":
                    result = true;
                    break;
                case "RemoteRegistry":
                    result = true;
                    break;
                case "RPCEptMapper":
                    result = true;
                    break;
                case "RpcLocator":
                    result = true;
                    break;
                case "RpcSs":
                    result = true;
                    break;
                case "RSoPProv":
                    result = true;
                    break;
                case "sacsvr":
                    result = true;
                    break;
                case "SamSs":
                    result = true;
                    break;
                case "SCardSvr":
                    result = true;
                    break;
                case "Schedule":
                    result = true;
                    break;
                case "SCPolicySvc":
                    result = true;
                    break;
                case "seclogon":
                    result = true;
                    break;
                case "SENS":
                    result = true;
                    break;
                case "SessionEnv":
                    result = true;
                    break;
                case "SharedAccess":
                    result = true;
                    break;
                case "ShellHWDetection":
                    result = true;
                    break;
                case "SNMPTRAP":
                    result = true;
                    break;
                case "Spooler":
                    result = true;
                    break;
                case "sppsvc":
                    result = true;
                    break;
                case "srmreports":
                    result = true;
                    break;
                case "srmsvc":
                    result = true;
                    break;
                case "SSDPSRV":
                    result = true;
                    break;
                case "SstpSvc":
                    result = true;
                    break;
                case "svsvc":
                    result = true;
                    break;
                case "swprv":
                    result = true;
                    break;
                case "SysMain":
                    result = true;
                    break;
                case "TapiSrv":
                    result = true;
                    break;
                case "TermService":
                    result = true;
                    break;
                case "Themes":
                    result = true;
                    break;
                case "THREADORDER":
                    result = true;
                    break;
                case "TrkWks":
                    result = true;
                    break;
                case "TrustedInstaller":
                    result = true;
                    break;
                case "UALSVC":
                    result = true;
                    break;
                case "UI0Detect":
                    result = true;
                    break;
                case "UmRdpService":
                    result = true;
                    break;
                case "upnphost":
                    result = true;
                    break;
                case "VaultSvc":
                    result = true;
                    break;
                case "vds":
                    result = true;
                    break;
                case "vmicheartbeat":
                    result = true;
                    break;
                case "vmickvpexchange":
                    result = true;
                    break;
                case "vmicrdv":
                    result = true;
                    break;
                case "vmicshutdown":
                    result = true;
                    break;
                case "vmictimesync":
                    result = true;
                    break;
                case "vmicvss":
                    result = true;
                    break;
                case "VSS":
                    result = true;
                    break;
                case "W32Time":
                    result = true;
                    break;
                case "w3svc":
                    result = true;
                    break;
                case "was":
                    result = true;
                    break;
                case "WcsPlugInService":
                    result = true;
                    break;
                case "WdiServiceHost":
                    result = true;
                    break;
                case "WdiSystemHost":
                    result = true;
                    break;
                case "Wecsvc":
                    result = true;
                    break;
                case "wercplsupport":
                    result = true;
                    break;
                case "WerSvc":
                    result = true;
                    break;
                case "WinHttpAutoProxySvc":
                    result = true;
                    break;
                case "Winmgmt":
                    result = true;
                    break;
                case "WinRM":
                    result = true;
                    break;
                case "WinTarget":
                    result = true;
                    break;
                case "wmiApSrv":
                    result = true;
                    break;
                case "wmsvc":
                    result = true;
                    break;
                case "WPDBusEnum":
                    result = true;
                    break;
                case "WSService":
                    result = true;
                    break;
                case "wuauserv":
                    result = true;
                    break;
                case "wudfsvc":
                    result = true;
                    break;
                // The final entry; it is matched in the same exact way as the service names above.
                case "DisableFileSync":
                    result = true;
                    break;
            }


            return result;
        }

        /// <summary>
        /// Reads a JSON array of GCB from JsonFile and, for each entry whose Value passes
        /// ChechService, opens HKLM\Reg\Value for writing and changes its Start value. Example: Reg
        /// "A\B", Value "Spooler", Reg_type "4", Original "3" opens HKLM\A\B\Spooler and sets Start
        /// to 3 as a DWord; Original "-1" deletes Start instead. Entries with Reg_type "0", or
        /// whose key is missing, are left untouched.
        /// </summary>
        public void GCBJsonSService(String JsonFile)
        {
            //讀檔、反json
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            GCB[] gcbs;
            // FileShare.ReadWrite lets the file be read while another process still has it open
            // for writing; the stream is closed before any registry change starts.
            using (FileStream fileStream = new FileStream(JsonFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                StreamReader reader = new StreamReader(fileStream, Encoding.UTF8);
                // JSON keys map to GCB property names, including those inherited from GCBexception
                // such as Reg.
                gcbs = serializer.Deserialize<GCB[]>(reader.ReadToEnd());
            }
            // Registry.LocalMachine is a shared root and is not closed here; only the subkeys
            // opened below are.
            RegistryKey hklm = Registry.LocalMachine;
            // Each entry is handled on its own: a failure in one is caught inside the loop and
            // processing moves on to the next.
            foreach (GCB data in gcbs)
            {
                if (ChechService(data.Value))
                {
                    RegistryKey key = null;
                    try
                    {
                        // Opening for write needs rights on the key; a refusal raises an
                        // exception, which the empty catch below takes, so that entry is skipped
                        // without a log line.
                        key = hklm.OpenSubKey(data.Reg + @"\" + data.Value, true);
                        RegistryValueKind _type = RegistryValueKind.DWord;
                        // Reg_type selects the value kind: "1" or "2" String, "3" Binary, "4"
                        // DWord, and anything else except "0", null included, MultiString.
                        if (key != null && data.Reg_type != "0")
                        {
                            if (data.Reg_type == "1" || data.Reg_type == "2")
                            {
                                _type = RegistryValueKind.String;
                            }
                            else if (data.Reg_type == "3")
                            {
                                _type = RegistryValueKind.Binary;
                            }
                            else if (data.Reg_type == "4")
                            {
                                _type = RegistryValueKind.DWord;
                            }
                            else
                            {
                                _type = RegistryValueKind.MultiString;
                            }
                            // DeleteValue with one argument throws when Start is absent; that
                            // exception is caught below like any other.
                            if (data.Original == "-1")
                            {
                                key.DeleteValue("Start");
                            }
                            else
                            {
                                // Original is passed as a string and SetValue converts it to the
                                // chosen kind; a string that does not fit that kind throws and
                                // leaves the value as it was.
                                key.SetValue("Start", data.Original, _type);
                            }
                        }

                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        // Closing in finally releases the handle whether the write succeeded,
                        // threw or was never attempted.
                        if (key != null) { key.Close(); }
                    }
                }
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Net;
using System.Windows.Forms;
using Microsoft.Win32;
using System.IO;
using System.Text;
using System.Web.Script.Serialization;

namespace Authentication
{
    static class Program
    {
        public static readonly string IP = GetIP(WPath());
        /// <summary>
        /// 應用程式的主要進入點。
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            if (args.Length >= 0)
            {
                int ct = 0; //次數
                bool isEXIT = false;

                if (isEXIT == true)
                {
                    Environment.Exit(0);
                }

                string ClientID = string.Empty;
                do
                {
                    ClientID = ClientID_x64();
                    
                    if (string.IsNullOrEmpty(ClientID) || ClientID == "-1") {
                        ClientID = ClientID_x32();
                    }

                    if (string.IsNullOrEmpty(ClientID) || ClientID == "-1")
                    {
                        //無法讀取則等待10秒
                        System.Threading.Thread.Sleep(10000);
                        ct++;
                    }
                    else
                    {
                        //若能讀取，則可跳出迴圈執行認證作業
                        isEXIT = true;
                    }

                } while (! isEXIT && ct < 10);

                if (ct >= 10)
                {
                    Environment.Exit(0);
                }

                bool authenticated = RegisterAPI_check("selectandcheck", ClientID);
                if (authenticated)
                {
                    Environment.Exit(0);
                }
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }

        public static bool RegisterAPI_check(string group, string ClientID)
        {
            string response = string.Empty;
            try
            {
                WebClient wc = new WebClient();
                response = wc.DownloadString(IP + ":8080/site/api/t/Authentication.php?group=" + group + "&client_id=" + ClientID);
                if (response == "OK")
                {
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public static string ClientID_x64()
        {
            string key = @"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Microsoft\TalteVikUuid";//64位

            return (Registry.GetValue(key, "ClientID", "-1") ?? "-1").ToString();//讀取ClientID，若無則預設為-1
        }

        public static string ClientID_x32()
        {
            string key = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\TalteVikUuid";//32位

            return (Registry.GetValue(key, "ClientID", "-1") ?? "-1").ToString();//讀取ClientID，若無則預設為-1
        }

        public static string GetIP(string installPath)
        {
            return Readtxt(installPath + @"bin\Agentcfg.ct");
        }

        public static string WPath()
        {
            string key = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\TalteVik_Desktop_is1";

            return (Registry.GetValue(key, "InstallLocation", "-1") ?? "-1").ToString();//讀取InstallLocation，若無則預設為-1
        }

        private static string Readtxt(string filepath)
        {
            string contents = null;

            try
            {
                using (FileStream fs = new FileStream(filepath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    using (StreamReader sr = new StreamReader(fs, Encoding.Default))
                    {
                        string strContent = sr.ReadToEnd();

                        JavaScriptSerializer serializer = new JavaScriptSerializer();
                        Dictionary<string, string> dict = serializer.Deserialize<Dictionary<string, string>>(strContent);
                        contents = dict["ServerURL"];
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("出錯了 = " + e.Message);
                contents = e.Message;
            }

            return contents;
        }
    }
}

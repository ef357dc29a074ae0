/*
 * Fetches files from a server on port 9000 or over FTP into the process's working directory,
 * logging each step through the inherited Log method under the log name given to the constructor.
 * Download and DownloadJson use WebClient over the gcbexe path and report failure by returning the
 * string "NG" rather than throwing, so callers must test for that value before using the result as
 * a path. FTPDownload reads a file into memory, writes it to disk and then hands it to RP, which
 * starts it as a process; neither method tells the caller about failure except through the log.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Net;

namespace Common
{
    public class FileDownload : Writer_log
    {
        /// <summary>
        /// Captured once when the object is built, so later changes to Environment.CurrentDirectory
        /// do not move where files are saved.
        /// </summary>
        private readonly String Currentpath = Environment.CurrentDirectory;

        private readonly String Logname;
        public FileDownload(String Logname)
        {
            this.Logname = Logname;
        }
        /// <summary>
        /// ip is prefixed as it stands, so it must carry any scheme the URL needs. Name "tool"
        /// gives ip + ":9000/gcbexe/tool.exe", saved as Currentpath\tool.exe, and that full path is
        /// returned; DownloadFile overwrites an existing file of that name.
        /// </summary>
        public String Download(String ip, String name, String comment)
        {
            String exeLocation = ip + ":9000/gcbexe/";
            String fileName = name + ".exe";
            // The URL is passed through StringEncrypt.EncryptDES before logging, so the log holds
            // its output rather than the plain address.
            Log(comment + " 下載開始 " + StringEncrypt.EncryptDES(exeLocation + fileName), Logname);
            WebClient Client = new WebClient();
            String downloadURL = exeLocation + fileName;
            try
            {
                Client.DownloadFile(downloadURL, Currentpath + "\\" + fileName);
                Log(comment + " 下載完畢", Logname);
            }
            catch (Exception e)
            {
                Log("無法下載 " + fileName + " 原因 " + "伺服器異常，找不到位置；" + StringEncrypt.EncryptDES(e.Message), Logname);
                // Returned from inside catch; the finally block still disposes the client before
                // the method exits.
                return "NG";
            }
            finally
            {
                if (Client != null)
                {
                    Client.Dispose();
                }
            }

            return Currentpath + "\\" + fileName;
        }

        /// <summary>
        /// Unlike Download, name is used with no extension added, so it must already include one,
        /// for example "rules.json". The local path is returned on success and is replaced with
        /// "NG" on failure.
        /// </summary>
        public String DownloadJson(String ip, String name, String comment)
        {
            String exeLocation = ip + ":9000/gcbexe/";
            WebClient Client = new WebClient();
            String downloadURL = exeLocation + name;
            Log(comment + " 下載開始" + "; " + StringEncrypt.EncryptDES(downloadURL), Logname);
            String filePath = Currentpath + "\\" + name;
            try
            {
                Client.DownloadFile(downloadURL, filePath);
                Log(StringEncrypt.EncryptDES(filePath), Logname);
                Log(comment + " 下載完畢", Logname);
            }
            catch (Exception e)
            {
                Log("無法確認規則，原因->" + "伺服器異常，找不到位置；" + StringEncrypt.EncryptDES(e.Message), Logname);
                filePath = "NG";
            }
            finally
            {
                if (Client != null)
                {
                    Client.Dispose();
                }
            }

            return filePath;
        }

        /// <summary>
        /// Returns nothing, so callers can tell success from failure only through the log; any
        /// exception from the download or the file write lands in the catch below and is logged
        /// with its full text.
        /// </summary>
        public void FTPDownload(String ip, String name)
        {
            Log("ftp://" + ip + "/" + name + ".exe", Logname);
            try
            {
                using (WebClient request = new WebClient())
                {
                    //如果需要驗證的話，就輸入登入帳密，若ftp不需要登入可以註解掉。
                    request.Credentials = new NetworkCredential("<FTP_USER>", "<FTP_PASSWORD>");

                    //連線到ftp下載檔案
                    byte[] buffer = request.DownloadData("ftp://" + ip + "/chromegpo/" + name + ".exe");

                    Log("ftp://" + ip + "/" + name + ".exe", Logname);

                    //使用DownloadData存到記憶體後，用FileStream存取檔案
                    using (FileStream fileStream = System.IO.File.Create(Currentpath + "\\" + name + ".exe"))
                    {
                        // DownloadData holds the whole file in memory and it is written in one
                        // call; File.Create above truncates any earlier copy with the same name.
                        fileStream.Write(buffer, 0, buffer.Length);
                    }
                    Log("下載完成", Logname);
                    //執行下載的檔案
                    RP(Currentpath, name);
                }
            }
            catch (Exception ex)
            {
                Log("目前無法下載 " + name + " 原因 " + ex.ToString(), Logname);
            }

        }
        /// <summary>
        /// Starts address\name.exe with Process.Start; ".exe" is appended here, so name must be
        /// passed without it. Start failures, such as a missing file, are logged rather than
        /// thrown.
        /// </summary>
        public void RP(String address, String name)
        {

            try
            {
                Process.Start(address + "\\" + name + ".exe");
            }
            catch (Exception ex)
            {
                Log("Run " + name + " = Error : " + ex.ToString(), Logname);
            }
        }
    }
}

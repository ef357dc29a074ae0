/*
 * Uploads local files to a remote host over SFTP on port 22, then deletes the local copy.
 * UpRunProcesslog copies the shared run log to a per-client name, uploads it to a fixed remote
 * folder, and calls itself again on failure. UpJsonlog uploads a caller-given file into a
 * caller-given remote folder. Both accept the server only through KnownHost, which pins the first
 * key seen for each IP in a known_hosts file, and both report through the shared Writer_log,
 * encrypting some messages with DES first.
 */
using System;
using System.IO;
using System.Threading;
using Renci.SshNet;
using Renci.SshNet.Common;

namespace Common
{
    public class SSH
    {
        /// <summary>
        /// These are static, so every SSH instance shares one logger and one path source.
        /// </summary>
        public static Writer_log Writer_log = new Writer_log();
        public static Read_CT read_CT = new Read_CT("SSH");

        //項目路徑
        public static string TalteVikPath = read_CT.Path() + @"bin\";

        /// <summary>
        /// Counts recursive attempts of UpRunProcesslog for this instance.
        /// </summary>
        private int Retries;
        public string filelog = string.Empty;

        public SSH(string Logname)
        {
            filelog = Logname;
        }


        /// <summary>上傳RunProcess.log</summary>
        /// <param name="serverip"></param>
        /// <param name="client_id"></param>
        /// <param name="hostname"></param>
        /// <param name="logname"></param>
        public void UpRunProcesslog(string serverip, string client_id, string hostname, string logname)
        {
            // The first seven characters of serverip are dropped to leave the host. Input shorter
            // than seven characters makes Remove throw before the try, so no retry happens.
            string IP = serverip.Remove(0, 7);
            string Winuploadfile = @"C:\Program Files\TalteVik\Desktop\bin\TalteVikLog\RunProcess.log";
            // The uploaded copy is named client_id_hostname.log, so each client gets its own
            // remote file.
            string UpLog = @"C:\Program Files\TalteVik\Desktop\bin\TalteVikLog\" + client_id + "_" + hostname + ".log";
            try
            {
                using (SftpClient sftp = new SftpClient(IP, 22, "taltevik", "<ssh-password>"))
                {
                    // This handler runs during Connect, and a false result from KnownHost makes
                    // the connection fail.
                    sftp.HostKeyReceived += (sender, e) => e.CanTrust = KnownHost(IP, e);
                    try
                    {
                        sftp.Connect();
                    }
                    catch (Exception e)
                    {
                        // A failed Connect is only logged. The next SFTP call on the unconnected
                        // client throws into the outer catch, which starts a retry.
                        Writer_log.Log(StringEncrypt.EncryptDES("IP:" + IP) + "連線失敗B，原因：" + e.Message, filelog);
                    }
                    if (!sftp.Exists(@"/home/taltevik/RunProcess"))
                    {
                        sftp.CreateDirectory(@"/home/taltevik/RunProcess");//建立路徑
                    }
                    sftp.ChangeDirectory(@"/home/taltevik/RunProcess/");
                    // The upload reads this copy, not RunProcess.log itself, and any earlier copy
                    // with the same name is overwritten.
                    File.Copy(Winuploadfile, UpLog, true);
                    Thread.Sleep(2000);
                    using (var file = new FileStream(UpLog, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
                    {
                        sftp.BufferSize = 4 * 1024;
                        sftp.UploadFile(file, Path.GetFileName(UpLog));
                    }
                }
                // Retries is reset only after a successful upload, so the limit of ten applies to
                // consecutive failures of one upload.
                Retries = 0;
                bool IsError = false;
                // Deleting the local copy is retried every 10 seconds with no limit, so a copy
                // that stays locked keeps the method here.
                do
                {
                    try
                    {
                        File.Delete(UpLog);
                        IsError = false;
                    }
                    catch (Exception)
                    {
                        IsError = true;
                        Thread.Sleep(10000);
                    }
                }
                while (IsError);
            }
            catch (Exception e)
            {
                Writer_log.Log(e.Message, filelog);
                // Retries 在上傳成功後歸零，所以每次上傳最多重試十次
                if (Retries < 10)
                {
                    Retries = Retries + 1;
                    // The retry runs inside this catch, and each level's finally also logs a
                    // closing line, so a failing upload writes one such line per attempt.
                    UpRunProcesslog(serverip, client_id, hostname, logname);
                }
            }
            finally
            {
                Writer_log.Log("拜~~~!", filelog);
            }
        }


        /// <summary>上傳Json</summary>
        /// <param name="serverip"></param>
        /// <param name="Linuxworkingdirectory"></param>
        /// <param name="Winuploadfile"></param>
        public void UpJsonlog(string serverip, string Linuxworkingdirectory, string Winuploadfile)
        {
            // Errors in this method go to the "UpLoad" log rather than filelog, and unlike
            // UpRunProcesslog it makes no retry.
            string IP = serverip.Remove(0, 7);
            try
            {
                using (SftpClient sftp = new SftpClient(IP, 22, "taltevik", "<ssh-password>"))
                {
                    sftp.HostKeyReceived += (sender, e) => e.CanTrust = KnownHost(IP, e);
                    try
                    {
                        sftp.Connect();
                    }
                    catch (Exception e) { Writer_log.Log("連線失敗A，原因：" + e.Message, filelog); }
                    // CreateDirectory makes only the last path level, so the parent directories
                    // must already exist remotely.
                    if (!sftp.Exists(Linuxworkingdirectory)) { sftp.CreateDirectory(Linuxworkingdirectory); }//建立路徑

                    sftp.ChangeDirectory(Linuxworkingdirectory + "/");
                    using (var file = new FileStream(Winuploadfile, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
                    {
                        sftp.BufferSize = 4 * 1024;
                        sftp.UploadFile(file, Path.GetFileName(Winuploadfile));
                    }

                }
                bool IsError = false;
                do
                {
                    try
                    {
                        // This deletes the caller's own file after upload, and it waits in
                        // 10-second steps without limit while the file is locked.
                        if (File.Exists(Winuploadfile)) { File.Delete(Winuploadfile); }
                        IsError = false;
                    }
                    catch (Exception error)
                    {
                        Console.WriteLine("等待上傳中...");
                        Writer_log.Log(StringEncrypt.EncryptDES("A:" + error.Message), "UpLoad");
                        IsError = true;
                        Thread.Sleep(10000);
                    }

                }
                while (IsError);
            }
            catch (Exception e) { Console.WriteLine(StringEncrypt.EncryptDES(e.Message)); Writer_log.Log(StringEncrypt.EncryptDES("B:" + e.Message), "UpLoad"); }
        }

        /// <summary>主機金鑰：第一次連線時記進 known_hosts，之後只信任同一把金鑰</summary>
        private static bool KnownHost(string IP, HostKeyEventArgs e)
        {
            string known = TalteVikPath + "known_hosts";
            // Each entry is one line of the form "IP keytype base64key".
            string line = IP + " " + e.HostKeyName + " " + Convert.ToBase64String(e.HostKey);
            string saved = File.Exists(known) ? Array.Find(File.ReadAllLines(known), l => l.StartsWith(IP + " ")) : null;
            if (saved == null) { File.AppendAllText(known, line + Environment.NewLine); }
            // An unseen host is recorded and trusted. A recorded host is trusted only when the
            // whole line matches, so a changed key or key type is refused until its line is
            // removed.
            return saved == null || saved == line;
        }
    }
}

/*
 * Appends timestamped lines to a shared RunProcess.log and also offers plain appends and
 * size-based rollover. Log first calls Whethertolock, which creates the file if missing and probes
 * it with the Win32 _lopen call up to six times, ten seconds apart. Log then detects the file's
 * encoding through EncodingType so that appended text matches it. Whethertolock calls back into
 * Log when the probed file is not RunProcess.log, and both FileLength methods report failures
 * through Log. Most errors are written to the console rather than thrown.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Text;
using System.Threading;

namespace Common
{
    // 最好做成 Single 形式，避免出現鎖死的狀況
    public class Writer_log
    {
        // 自定義例外訊息
        public class MyException : Exception
        {
            public MyException(string message) : base(message)
            {
            }
        }

        /// <summary>
        /// The path below is built from this once per instance and ends with a backslash, so file
        /// names are appended to it directly.
        /// </summary>
        public static Read_CT read_CT = new Read_CT("");

        // 取得log目錄
        public readonly string path = read_CT.Path() + @"bin\TalteVikLog" + @"\";

        // 接收寫進來資料
        [Conditional("DEBUG")]
        public void ShowConsole(string Message)
        {
            // The Conditional attribute drops calls to ShowConsole unless DEBUG is defined, so
            // this line runs only in debug builds.
            Console.WriteLine(Message);
        }

        // 宣告使用Windows Kernel 32 來執行不可修改 & 不可刪除功能
        public const Int32 OF_READWRITE = 2;
        public const Int32 OF_SHARE_DENY_NONE = 0x40;
        /// <summary>
        /// _lopen returns -1 when the file cannot be opened, and the probe loop compares against
        /// this value.
        /// </summary>
        public readonly IntPtr HFILE_ERROR = new IntPtr(-1);

        [DllImport("kernel32.dll")]
        public static extern IntPtr _lopen(string lpPathName, int iReadWrite);

        [DllImport("kernel32.dll")]
        public static extern bool CloseHandle(IntPtr hObject);


        public void Log(string str, string name = "no_name")
        {
            try
            {
                //取得log的路徑
                string tTemp = path + "RunProcess.log";

                // 確認RunProcess.log處於可正常寫入
                if (Whethertolock(tTemp, "Log"))
                {
                    // 確認檔案編碼類型
                    EncodingType encodingType = new EncodingType();
                    // The whole log is read on every call to detect its encoding, so each write
                    // costs time in proportion to the file size.
                    Encoding sEncoding = encodingType.GetType(tTemp);

                    using (StreamWriter sw = new StreamWriter(tTemp, true, sEncoding))
                    {
                        //取出系統現在時間
                        string tNow = DateTime.Now.ToString();
                        try
                        {
                            sw.WriteLine(tNow + " 【" + name + "】 " + str);
                        }
                        catch (IOException ex)
                        {
                            Console.WriteLine("Error reading from {0}. Message = {1}", path, ex.Message);
                        }
                        finally { sw.Flush(); sw.Dispose(); sw.Close(); }
                    }
                }
                else { Console.WriteLine("Log 咬住了"); }
            }
            catch (Exception e) { Console.WriteLine(e.Message); }
        }

        /// <summary>
        /// 檢測檔案是否解除鎖住狀態。
        /// </summary>
        /// <param name="FilePath"></param>
        /// <returns></returns>
        public bool Whethertolock(string FilePath, string Logname = "no_name")
        {
            //用來判斷RunProcess.log 有沒有被鎖住，因為RunProcess.log是 Read&Write的關係 所以不用特別開啟
            if (!File.Exists(FilePath)) { File.WriteAllText(FilePath, ""); }

            bool Judge = true;
            // Count tracks failed opens; after the sixth failure the loop stops with Judge false.
            int Count = 0;

            do
            {
                IntPtr vHandle = _lopen(FilePath, OF_READWRITE | OF_SHARE_DENY_NONE); //判斷RunProcess.log是否是可正常開啟。
                // 鎖住的是 RunProcess.log 本身時不能再寫 Log（Log 會再呼叫這裡），只顯示在主控台
                if (vHandle == HFILE_ERROR) { Judge = false; Count++; if (FilePath == path + "RunProcess.log") { Console.WriteLine("等待解鎖。"); } else { Log("等待解鎖。", Logname); } Thread.Sleep(10000); }
                else { Judge = true; }
                // A successful probe handle is closed right away, so the probe does not hold the
                // file during the following write.
                CloseHandle(vHandle);  // 關閉 RunProcess.log Handle
            }
            while (!Judge && Count <= 5);

            // A false result makes Log skip the write and print a message instead.
            return Judge;
        }

        //這是在同一個Log檔備份用
        public void FileLength()
        {
            string tTemp = path + "RunProcess.log";
            if (File.Exists(tTemp))
            {
                FileInfo fi = new FileInfo(tTemp);

                try
                {
                    // Integer division means rollover starts above 50,000 KB. For example, a
                    // 51,200,000-byte file gives exactly 50000 and is kept, while one more KB
                    // gives 50001 and is moved.
                    if ((fi.Length / 1024) > 50000)
                    {
                        string tNow = DateTime.Now.ToString("yyyy-MM-dd");
                        // The backup name carries only the date, so a second rollover on the same
                        // day finds the target present, and MoveTo throws into the catch.
                        fi.MoveTo(path + "RunProcess - " + tNow + ".log");
                    }
                }
                catch (Exception e) { Log("無法備份 RunProcess.log，因為 " + e.Message); }
            }
        }

        public void Inf(string filepath, string str)
        {
            // Inf creates the file if needed and appends str as is, with no timestamp, lock probe
            // or encoding detection.
            if (!File.Exists(filepath)) { File.WriteAllText(filepath, ""); }
            using (StreamWriter sw = new StreamWriter(filepath, true))
            {

                try { sw.WriteLine(str); }
                catch (IOException ex)
                {
                    Console.WriteLine("Error reading from {0}. Message = {1}", path, ex.Message);
                }
                finally { sw.Flush(); sw.Dispose(); sw.Close(); }
            }
        }

        public bool FileLength(string name)
        {
            string filepath = path + name + ".log";
            if (File.Exists(filepath))
            {
                FileInfo fi = new FileInfo(filepath);

                try
                {
                    if ((fi.Length / 1024) > 50000)
                    {
                        string tNow = DateTime.Now.ToString("yyyy-MM-dd");
                        // Here the log is copied and then deleted. Because overwrite is false, an
                        // existing same-day backup makes CopyTo throw, and the original stays in
                        // place.
                        fi.CopyTo(path + name + " - " + tNow + ".log", false);
                        fi.Delete();

                    }
                }
                catch (Exception e) { Log("無法備份 " + name + ".log，因為 " + e.Message, name); }
            }
            // Returns true in every case, including when the backup failed.
            return true;
        }
    }
}

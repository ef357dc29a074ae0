/*
 * Runs 7za.exe from a given folder as a hidden child process with the given arguments and polls it
 * once a second until it exits. The comment text is woven into each log line to name the
 * operation. If the GCB folder is missing under that folder, only a not-found message is logged.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Common
{
    public class Zip
    {
        /// <summary>
        /// A static logger shared by every Zip instance.
        /// </summary>
        public static Writer_log Writer_log = new Writer_log();
        public string filelog = string.Empty;

        public Zip(string Logname)
        {
            filelog = Logname;
        }

        public void Runzip(string TaltevikPath, string parameter, string tmppath, string comment)
        {
            // The GCB folder must exist under TaltevikPath before anything runs.
            if (Directory.Exists(TaltevikPath + @"GCB"))
            {
                Process cmd = null;
                try
                {
                    cmd = new Process();
                    // TaltevikPath must end with a backslash, since names are joined directly onto
                    // it.
                    cmd.StartInfo.FileName = TaltevikPath + @"7za.exe";
                    // parameter and tmppath are joined with no separator, so any space must
                    // already end parameter.
                    cmd.StartInfo.Arguments = parameter + tmppath;
                    cmd.StartInfo.UseShellExecute = false;         // 是否使用外殼程式執行此程式。
                    cmd.StartInfo.RedirectStandardInput = true;    // 接受來之應用程式的輸入。
                    // 輸出在背景讀掉，輸出很多時管線才不會塞滿而卡住 7za
                    cmd.StartInfo.RedirectStandardOutput = true;   // 由應用程式寫入的文字是否write 到 Process.StandardOutput 資料流中。
                    cmd.StartInfo.RedirectStandardError = true;    // 是否寫入 Process.StandardError 資料流 存放應用程式的錯誤訊息。
                    cmd.StartInfo.CreateNoWindow = true;           // 不開啟新視窗
                    cmd.Start();
                    // The reads start right after Start. No data handlers are attached here, so
                    // the redirected text is read and dropped.
                    cmd.BeginOutputReadLine();
                    cmd.BeginErrorReadLine();
                    do
                    {
                        // Every pass while 7za runs writes one log line, so a long run logs about
                        // once per second.
                        if (!cmd.HasExited)
                        {
                            cmd.Refresh();
                            if (cmd.Responding) { Writer_log.Log(comment + "確認中", filelog); }
                            else { Writer_log.Log("沒在" + comment, filelog); }
                        }
                    } while (!cmd.WaitForExit(1000));
                    // 結束代碼不是 0 表示 7za 失敗
                    if (cmd.ExitCode == 0) { Writer_log.Log(comment + "完畢", filelog); }
                    else { Writer_log.Log("無法" + comment + ",7za 結束代碼 " + cmd.ExitCode, filelog); }
                }
                catch (Exception ex) { Writer_log.Log("無法" + comment + "," + ex.Message, filelog); }
                finally
                {
                    // cmd stays null if the Process constructor throws. Close releases the handle
                    // without stopping 7za.
                    if (cmd != null)
                    {
                        cmd.Close();
                    }
                }
            }
            else { Writer_log.Log("找不到檔案", filelog); }
        }
    }
}

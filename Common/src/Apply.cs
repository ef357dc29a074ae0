using System;

namespace Common
{
    /// <summary>
    /// 套用 GCB 規則時共用的表名、支援的作業系統，以及伺服器回應的檢查與結束程式。
    /// </summary>
    public class Apply : Writer_log
    {
        public enum GCBTableName
        {
            x_gpo_default_chrome,
            x_gpo_default_edge,
            x_gpo_default_firefox,
            x_gpo_default_ie11,
            x_gpo_default_ie8,
            x_gpo_default_server2008,
            x_gpo_default_server2012,
            x_gpo_default_server2012DCServer,
            x_gpo_default_server2012DNSServer,
            x_gpo_default_server2012FileServer,
            x_gpo_default_server2012WebServer,
            x_gpo_default_server2016,
            x_gpo_default_server2016DCServer,
            x_gpo_default_server2016DNSServer,
            x_gpo_default_server2016FileServer,
            x_gpo_default_server2016WebServer,
            x_gpo_default_windows10,
            x_gpo_default_windows8,
            x_gpo_default_windows7,
            x_gpo_default_word2016,
            x_gpo_default_excel2016,
            x_gpo_default_outlook2016,
            x_gpo_default_powerpoint2016
        }

        public enum GCBSupportName
        {
            Server2008,
            Server2012,
            Server2016,
            Windows7,
            Windows8,
            Windows10
        }

        private readonly Taltevik taltevik;

        public Apply(Taltevik taltevik)
        {
            this.taltevik = taltevik;
        }

        /// <summary>
        /// 伺服器回應是否為錯誤（空白、PHP 錯誤訊息或資料庫連線錯誤）：錯誤回 NG，否則 OK
        /// </summary>
        public string LinkError(String response)
        {
            string[] errors = { "<b>Fatal error</b>", "<b>Parse error</b>", "<b>Warning</b>", "<b>Notice</b>", "SQLSTATE[" };
            if (string.IsNullOrEmpty(response))
            {
                return "NG";
            }
            foreach (string error in errors)
            {
                if (response.Contains(error))
                {
                    return "NG";
                }
            }
            return "OK";
        }

        /// <summary>
        /// 記錄在哪個步驟出錯後結束程式（第二、四、五個參數此處未使用）
        /// </summary>
        public void Exit(String message, Boolean option, String step, String extra1, String extra2)
        {
            Log(step + "：" + message, taltevik == null ? "no_name" : taltevik.Filelog);
            Environment.Exit(0);
        }
    }
}

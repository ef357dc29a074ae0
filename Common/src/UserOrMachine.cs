/*
 * Maps a table name and an item index to a yes/no answer using fixed, inclusive index ranges per
 * table. Table is compared against the string form of Apply.GCBTableName values, so a table with
 * no range, or an unrecognised name, always yields false. User has ranges for seven tables, and
 * GCBDelFor105 only for the windows7 and windows8 tables.
 */
namespace Common
{
    public class UserOrMachine
    {
        /// <summary>
        /// 判斷是否為使用者原則
        /// </summary>
        public bool User(string Table, int i)
        {
            bool answer = false;
            // Branches with empty bodies leave answer false. They still match their table, so no
            // later branch is tried.
            if (Table == Apply.GCBTableName.x_gpo_default_chrome.ToString())
            {
            }
            else if (Table == Apply.GCBTableName.x_gpo_default_edge.ToString())
            {
            }
            else if (Table == Apply.GCBTableName.x_gpo_default_firefox.ToString())
            {
            }
            else if (Table == Apply.GCBTableName.x_gpo_default_ie11.ToString())
            {
                // Ranges include both ends: for ie11, i = 149 and i = 154 give true, while 148 and
                // 155 give false.
                if (i >= 149 && i <= 154)
                {
                    answer = true;
                }
            }
            else if (Table == Apply.GCBTableName.x_gpo_default_ie8.ToString())
            {
                if (i >= 111 && i <= 115)
                {
                    answer = true;
                }
            }
            else if (Table == Apply.GCBTableName.x_gpo_default_server2008.ToString())
            {
            }
            else if (Table == Apply.GCBTableName.x_gpo_default_server2012.ToString())
            {
            }
            else if (Table == Apply.GCBTableName.x_gpo_default_server2012DCServer.ToString())
            {
            }
            else if (Table == Apply.GCBTableName.x_gpo_default_server2012DNSServer.ToString())
            {
            }
            else if (Table == Apply.GCBTableName.x_gpo_default_server2012FileServer.ToString())
            {
            }
            else if (Table == Apply.GCBTableName.x_gpo_default_server2012WebServer.ToString())
            {
            }
            else if (Table == Apply.GCBTableName.x_gpo_default_server2016.ToString())
            {
                // && binds tighter than ||, so this reads as two separate ranges. i = 188 or i =
                // 297 gives true, while i = 200 gives false.
                if (i >= 187 && i <= 189 || i >= 295 && i <= 299)
                {
                    answer = true;
                }
            }
            else if (Table == Apply.GCBTableName.x_gpo_default_server2016DCServer.ToString())
            {
            }
            else if (Table == Apply.GCBTableName.x_gpo_default_server2016DNSServer.ToString())
            {
            }
            else if (Table == Apply.GCBTableName.x_gpo_default_server2016FileServer.ToString())
            {
            }
            else if (Table == Apply.GCBTableName.x_gpo_default_server2016WebServer.ToString())
            {
            }
            else if (Table == Apply.GCBTableName.x_gpo_default_windows10.ToString())
            {
                // windows10 covers 301 through 312, so 305 gives true and 313 gives false.
                if (i >= 301 && i <= 312)
                {
                    answer = true;
                }
            }
            else if (Table == Apply.GCBTableName.x_gpo_default_windows8.ToString())
            {
                // The windows8 range ends at 301, the index where the windows10 range starts, but
                // each range applies only to its own table.
                if (i >= 289 && i <= 301)
                {
                    answer = true;
                }
            }
            else if (Table == Apply.GCBTableName.x_gpo_default_windows7.ToString())
            {
                if (i >= 227 && i <= 234)
                {
                    answer = true;
                }
            }
            else if (Table == Apply.GCBTableName.x_gpo_default_word2016.ToString())
            {
                // word2016 and excel2016 share the lower bound 15 but end at 44 and 56, so i = 50
                // is true only for excel2016.
                if (i >= 15 && i <= 44)
                {
                    answer = true;
                }
            }
            else if (Table == Apply.GCBTableName.x_gpo_default_excel2016.ToString())
            {
                if (i >= 15 && i <= 56)
                {
                    answer = true;
                }
            }
            return answer;
        }
        
        /// <summary>
        /// 驗證Code是否要刪除正規檢查清單
        /// </summary>
        public bool GCBDelFor105(string Table, int i)
        {
            bool answer = false;
            // Only the windows7 and windows8 tables have ranges here; every other table returns
            // false regardless of i.
            if (Table == Apply.GCBTableName.x_gpo_default_windows7.ToString())
            {
                if (i >= 241 && i <= 246)
                {
                    answer = true;
                }
            }
            else if (Table == Apply.GCBTableName.x_gpo_default_windows8.ToString())
            {
                // The range is inclusive, so 335 and 340 give true for windows8. These ranges are
                // separate from the ones User checks for the same tables.
                if (i >= 335 && i <= 340)
                {
                    answer = true;
                }
            }
            return answer;
        }
    }
}

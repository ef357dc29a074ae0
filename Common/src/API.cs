/*
 * Wraps the HTTP calls a client makes to a server whose base address the caller passes in, plus a
 * TCP reachability probe. Each method builds its URL by appending a fixed path and query to that
 * base and sends one request. Any exception becomes a fallback value: false for CheckAPI, "NG" for
 * UserRuleList and PostAPI, a prefixed message for GetBaseAPI, or only a log entry for APIGG.
 * Logging goes through Log, inherited from Writer_log. UserRuleList and PostAPI also pass the
 * response body to Apply.LinkError, and an "NG" verdict from it replaces the body. No state is
 * kept between calls.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Web;

namespace Common
{
    public class API : Writer_log
    {
        /// <summary>
        /// 測試 Http API 是否正常
        /// </summary>
        public bool CheckAPI(string ip, bool change, string filelog = "no_name")//用來測試 Api 連線是否正常的
        {
            //change==false查詢策略版本 true查詢 server是否上線
            string url = string.Empty;
            // change picks the endpoint. With base X, true gives X/api/checkserver and false gives
            // X/site/gpoOutput/gpojson.php, and either must answer with a boolean body.
            if (change == true)
            {
                url = ip + "/api/checkserver";
            }
            else
            {
                url = ip + "/site/gpoOutput/gpojson.php";//查詢策略版本
            }
            

            bool status = false;

            try
            {
                //如果回應了就回應 true
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
                // A two-second limit means an unreachable server yields false quickly instead of
                // blocking the caller.
                req.Timeout = 2000;
                req.Method = "GET";
                // The response is closed so that its connection goes back to the pool.
                using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())//會 request 一個
                {
                    Stream respStream = resp.GetResponseStream();
                    Encoding ec = Encoding.GetEncoding("utf-8");
                    // bool.Parse accepts "true" or "false" in any letter case, with surrounding
                    // whitespace. Any other body throws FormatException, and the empty catch turns
                    // that into the default false, just as it does for timeouts and HTTP errors.
                    status = bool.Parse((new StreamReader(respStream, ec)).ReadToEnd());//解析回應的值是 true 或 false
                }
            }
            catch (Exception) { }
            return status;
        }

        /// <summary>
        /// 通知 api 伺服器設定失敗
        /// </summary>
        public void APIGG(String Ip, String Client_id, String TableField, String Action, String Data, string filelog = "no_name")
        {
            string url = string.Empty;
            // 值先做 URL 編碼，'&'、'=' 或 '#' 才不會切斷查詢字串
            url = Ip + "/api/pcsetfail?client_id=" + HttpUtility.UrlEncode(Client_id) + "&TableField=" + HttpUtility.UrlEncode(TableField) + "&Action=" + HttpUtility.UrlEncode(Action) + "&Data=" + HttpUtility.UrlEncode(Data);
            // The URL is logged through StringEncrypt.EncryptDES before sending, so the log holds
            // the result of that call rather than the plain query.
            Log(StringEncrypt.EncryptDES(url), filelog);
            try
            {
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
                req.Timeout = 1000000;
                req.Method = "GET";
                req.KeepAlive = false;
                req.ServicePoint.Expect100Continue = false;
                req.ServicePoint.UseNagleAlgorithm = false;
                req.ServicePoint.ConnectionLimit = 65500;
                req.AllowWriteStreamBuffering = false;
                req.Proxy = null;
                HttpWebResponse resp = (HttpWebResponse)req.GetResponse();//會 request 一個
                Stream respStream = resp.GetResponseStream();
                Encoding ec = Encoding.GetEncoding("utf-8");
                // The body is read and discarded. The method only signals the server and returns
                // nothing, so a failure shows only as the log entry written in the catch.
                new StreamReader(respStream, ec).ReadToEnd();
                resp.Close();
                req.Abort();
                resp.Close();
            }
            catch (Exception e)
            {
                Log("無法 Check APIGG 伺服器" + e.Message, filelog);
            }
        }

        /// <summary>
        /// 判斷使用者是否有自訂規則
        /// </summary>
        public string UserRuleList(string ip, string TableField, string url, string client_id, string Layerheight, string group_id = null)
        {
            //自訂項目名稱變更此區也需套用
            string url_ = string.Empty;
            string return_ = string.Empty;//回傳值
            // Only the name gpolayer takes the /site/api/ PHP route. Any other name becomes a
            // /rule/ path: url "abc" gives ip/rule/abc?client_id=...&tname=TableField.
            if (url == "gpolayer")
            {
                // Layerheight "0" omits group_id. For Layerheight "2" and group_id "5", the query
                // ends in &Layerheight=2&tname=T&group_id=5. A null group_id concatenates as an
                // empty string, leaving group_id= with no value.
                if (Layerheight == "0")
                {
                    url_ = ip + "/site/api/" + url + ".php?client_id=" + client_id + "&Layerheight=" + Layerheight + "&tname=" + TableField;
                }
                else
                {
                    url_ = ip + "/site/api/" + url + ".php?client_id=" + client_id + "&Layerheight=" + Layerheight + "&tname=" + TableField + "&group_id=" + group_id;
                }
            }
            else
            {
                url_ = ip + "/rule/" + url + "?client_id=" + client_id+ "&tname=" + TableField;
            }

            Log(StringEncrypt.EncryptDES(url_),"no_name");
            try
            {
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url_);
                req.Timeout = 1000000;
                req.Method = "GET";
                req.KeepAlive = false;
                req.ServicePoint.Expect100Continue = false;
                req.ServicePoint.UseNagleAlgorithm = false;
                req.ServicePoint.ConnectionLimit = 65500;
                req.AllowWriteStreamBuffering = true;
                req.Proxy = null;
                using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())//會 request 一個
                {
                    Stream respStream = resp.GetResponseStream();
                    Encoding ec = Encoding.GetEncoding("utf-8");
                    return_ = new StreamReader(respStream, ec).ReadToEnd();
                }
                // The body is handed to Apply.LinkError. Only an "NG" answer from it changes the
                // result; otherwise the raw body goes back to the caller.
                Apply Apply_Link = new Apply(null);
                string error = Apply_Link.LinkError(return_);
                if (error == "NG")
                {
                    return_ = error;
                }
            }
            catch (Exception e)
            {
                if (url == "gpolayer")
                {
                    Log("無法 Check 用戶端規則層級，" + e.Message, "no_name");
                }
                else
                {
                    Log("無法 Check 用戶自定義清單，" + e.Message, "no_name");
                }
                // Callers get "NG" both for connection failures and for bodies that LinkError
                // rejects, so the return value alone does not tell the two apart.
                return_ = "NG";//無法連線
            }
            return return_;
        }

        /// <summary>
        /// 通知 api 伺服器
        /// </summary>
        public String PostAPI(String client_id, String ip, String sqltable, String action)
        {
            String return_ = "";
            using (var wb = new WebClient())
            {
                try
                {
                    var url = ip + "/api/aftersetting";
                    wb.Encoding = UTF8Encoding.UTF8;
                    // The values are sent as a form-encoded POST body, so WebClient encodes them
                    // and no manual URL encoding is needed.
                    var data = new NameValueCollection
                    {
                        { "client_id", client_id },
                        { "action", action },
                        { "tname", sqltable }
                    };
                    var response = wb.UploadValues(url, "POST", data);
                    return_ = UTF8Encoding.UTF8.GetString(response);
                    Apply Apply_Link = new Apply(null);
                    string error = Apply_Link.LinkError(return_);
                    if (error == "NG")
                    {
                        return_ = error;
                    }
                }
                catch (Exception e)
                {
                    Log("aftersetting 無法連線伺服器(請確認後台否有將此電腦加入群組)，" + e.Message, "no_name");
                    return_ = "NG";
                }
                finally
                {
                    // finally runs after the catch, so the logged feedback is the body, or "NG"
                    // when the request failed or LinkError rejected the body.
                    Log("client = " + client_id + "，action = " + action + "，API 回饋 = " + return_, "no_name");
                }
            }
            return return_;
        }

        /// <summary>
        /// url is the full URL. The result is either the raw body or a string starting with
        /// "GetBaseAPI NG:", so callers must check that prefix.
        /// </summary>
        public string GetBaseAPI(string url)
        {
            var result = string.Empty;
            try
            {
                var req = (HttpWebRequest)WebRequest.Create(url);
                req.Timeout = 30000;
                req.Method = "GET";
                req.ContentType = "application/json";
                req.Headers.Set("Pragma", "no-cache");
                using (var resp = (HttpWebResponse)req.GetResponse())//會 request 一個
                {
                    var respStream = resp.GetResponseStream();
                    var ec = Encoding.GetEncoding("utf-8");
                    result = (new StreamReader(respStream, ec)).ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                result = "GetBaseAPI NG:" + ex.Message;
            }
            return result;

        }

        public bool PingHost(string hostUri, int portNumber)//檢查ip是否有通
        {
            try
            {
                // The TcpClient constructor opens the connection, so reaching the return means the
                // port accepted it, and the using block closes it at once. Only SocketException
                // maps to false; other exceptions, such as one for an out-of-range port number,
                // propagate to the caller.
                using (var client = new System.Net.Sockets.TcpClient(hostUri, portNumber))
                    return true;
            }
            catch (System.Net.Sockets.SocketException)
            {
                return false;
            }
        }
    }
}

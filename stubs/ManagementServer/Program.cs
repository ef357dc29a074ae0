// Stand-in for the management server, over HTTP on 127.0.0.1 at the ports the agent names:
// 80 (API), 8080 (Authentication.php) and 9000 (gcbexe downloads).
//   mono ManagementServer.exe <data folder>
// Each request (method, URL, form body) is appended to <data>/requests.log.
//   /site/api/t/Authentication.php  group=selectandcheck: OK when client_id is a line of
//                                   <data>/clients.txt, else NG; group=insert: adds it, OK
//   /api/checkserver                true
//   /api/pcsetfail, POST /api/aftersetting   OK
//   any other GET                   the file <data>/<URL path>, or 404
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

static class ManagementServer
{
    static string data;

    static void Main(string[] args)
    {
        data = Path.GetFullPath(args[0]);
        var listener = new HttpListener();
        foreach (int port in new[] { 80, 8080, 9000 })
        {
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }
        listener.Start();
        Console.WriteLine("listening on 127.0.0.1:80, 8080, 9000; data in " + data);
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            try
            {
                Answer(context);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
            }
            finally
            {
                context.Response.Close();
            }
        }
    }

    static void Answer(HttpListenerContext context)
    {
        HttpListenerRequest request = context.Request;
        string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
        File.AppendAllText(Path.Combine(data, "requests.log"),
            request.HttpMethod + " " + request.Url + (body.Length > 0 ? " " + body : "") + "\n");

        string path = request.Url.AbsolutePath;
        string group = request.QueryString["group"];
        string client = request.QueryString["client_id"];
        string clients = Path.Combine(data, "clients.txt");
        if (path == "/site/api/t/Authentication.php" && group == "selectandcheck")
        {
            bool known = File.Exists(clients) && File.ReadAllLines(clients).Contains(client);
            Send(context, known ? "OK" : "NG");
        }
        else if (path == "/site/api/t/Authentication.php" && group == "insert")
        {
            File.AppendAllText(clients, client + "\n");
            Send(context, "OK");
        }
        else if (path == "/api/checkserver")
        {
            Send(context, "true");
        }
        else if (path == "/api/pcsetfail" || (path == "/api/aftersetting" && request.HttpMethod == "POST"))
        {
            Send(context, "OK");
        }
        else
        {
            string file = Path.Combine(data, Uri.UnescapeDataString(path).TrimStart('/'));
            if (request.HttpMethod == "GET" && File.Exists(file) && Path.GetFullPath(file).StartsWith(data))
            {
                byte[] bytes = File.ReadAllBytes(file);
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            else
            {
                context.Response.StatusCode = 404;
            }
        }
    }

    static void Send(HttpListenerContext context, string text)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(text);
        context.Response.ContentLength64 = bytes.Length;
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
    }
}

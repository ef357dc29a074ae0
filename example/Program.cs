using System;
using Common;

namespace Example
{
    static class Program
    {
        static void Main()
        {
            string ip = new Read_CT("Example").GetIP();
            bool online = new API().CheckAPI(ip, true);
            new Writer_log().Log("伺服器是否上線：" + online, "Example");
            Console.WriteLine(online);
        }
    }
}

// Stand-in for SQL Server, used because SQL Server cannot run here: a small TDS listener that
// answers the client library's calls and runs each of them on MariaDB.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace SqlServerStandIn
{
    public static class Program
    {
        public static async Task<int> Main(string[] args)
        {
            int port = 1433;
            string mariaDb = "Server=127.0.0.1;Port=3306;Database=ShuttleMobile;User ID=shuttle;Password=shuttle";
            bool log = false;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--port" && i + 1 < args.Length)
                    port = int.Parse(args[++i]);
                else if (args[i] == "--mariadb" && i + 1 < args.Length)
                    mariaDb = args[++i];
                else if (args[i] == "--log")
                    log = true;
                else
                {
                    Console.Error.WriteLine("usage: SqlServer [--port 1433] [--mariadb \"Server=...;Database=...;User ID=...;Password=...\"] [--log]");
                    return 2;
                }
            }

            var backend = new MariaDbBackend(mariaDb, log);
            // Listens only on the loopback address, whereas SQL Server can accept connections on
            // any network interface.
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + port);

            while (true)
            {
                TcpClient client = await listener.AcceptTcpClientAsync();
                _ = Task.Run(() => new TdsSession(client, backend).RunAsync());
            }
        }
    }
}

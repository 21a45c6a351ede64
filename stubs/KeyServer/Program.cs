/*
 * Console start of the HKP key server stand-in (see HkpServer.cs).
 * Usage: KeyServer.exe <port> [key folder]   (the key folder defaults to ./keys)
 * Point the add-in's key server setting at hkp://127.0.0.1:<port>.
 */
using System;
using System.Threading;

namespace KeyServer
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            int port;
            if (args.Length < 1 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: KeyServer.exe <port> [key folder]");
                return 2;
            }
            using (var server = new HkpServer(port, args.Length > 1 ? args[1] : "keys"))
            {
                var stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                server.Start();
                Console.WriteLine("HKP key server stand-in on hkp://127.0.0.1:{0}", port);
                stop.WaitOne();
            }
            return 0;
        }
    }
}

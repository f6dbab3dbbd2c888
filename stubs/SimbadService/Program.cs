// Stand-in for the SIMBAD script service: starts SimbadServer on 127.0.0.1.
// Usage: mono SimbadService.exe [port]   (default 8080)
using System;
using System.IO;
using System.Threading;

namespace SimbadService
{
    static class Program
    {
        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
            var table = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "objects.txt");
            var server = new SimbadServer(table);
            server.Start(port);
            Console.WriteLine("SIMBAD stand-in listening on http://127.0.0.1:{0}/simbad/sim-script", server.Port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}

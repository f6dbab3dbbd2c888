// Stand-in ACR controller: starts AcrServer on 127.0.0.1:5006.
// Usage: mono AcrStandIn.exe
using System;
using System.Threading;

namespace AcrStandIn
{
    static class Program
    {
        static void Main()
        {
            var server = new AcrServer();
            server.Start();
            Console.WriteLine("ACR controller stand-in listening on 127.0.0.1:{0}", AcrServer.Port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}

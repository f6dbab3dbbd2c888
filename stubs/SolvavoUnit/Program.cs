// Stand-in SOLVAVO unit: answers as the focuser and rotator boards on the given serial line.
// Usage: mono SolvavoUnit.exe /path/to/pty
using System;
using System.Threading;

namespace SolvavoUnit
{
    static class Program
    {
        static void Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.WriteLine("Usage: SolvavoUnit.exe <serial port or pseudo-terminal>");
                return;
            }
            var boards = new SolvavoBoards(args[0]);
            boards.Start();
            Console.WriteLine("SOLVAVO stand-in answering on " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}

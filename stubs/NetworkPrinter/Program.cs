// Stand-in network printer, run from a shell (see StandInPrinter.cs for what it is).
// Usage: mono NetworkPrinter.exe [--address 127.0.0.1] [--out DIR] [--status N] [--error N] [--sysdescr TEXT]
// Ports 515, 9100 and 161 need root. Received jobs are written to DIR (default: ./received).
// Runs until Enter is pressed or standard input closes.
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace NetworkPrinter
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int at = Array.IndexOf(args, "--address");
            var printer = new StandInPrinter(at >= 0 && at + 1 < args.Length ? IPAddress.Parse(args[at + 1]) : IPAddress.Loopback);
            string outDir = "received";
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--address": break;
                    case "--out": outDir = args[i + 1]; break;
                    case "--status": printer.PrinterStatus = int.Parse(args[i + 1]); break;
                    case "--error": printer.DetectedErrorState = byte.Parse(args[i + 1]); break;
                    case "--sysdescr": printer.SysDescr = args[i + 1]; break;
                    default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
                }
            }
            Directory.CreateDirectory(outDir);
            int count = 0;
            printer.Log = line => Console.WriteLine("printer: " + line);
            printer.JobReceived = job =>
            {
                int n = Interlocked.Increment(ref count);
                string stem = Path.Combine(outDir, string.Format("{0:D3}-{1}", n, job.Protocol.ToLowerInvariant()));
                if (job.ControlFile != null) File.WriteAllBytes(stem + "-" + job.ControlFileName, job.ControlFile);
                if (job.Data != null) File.WriteAllBytes(stem + (job.DataFileName != null ? "-" + job.DataFileName : ".prn"), job.Data);
            };
            printer.Start();
            Console.WriteLine("Press Enter to stop.");
            Console.ReadLine();
            printer.Stop();
            return 0;
        }
    }
}

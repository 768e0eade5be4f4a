// Example of the 001 Spooler library (Fit.Windows.Client.Spooler): adds a printer at 127.0.0.1,
// prints a file by LPR and by RAW, watches the printer's status by SNMP and prints the events.
// Start the stand-in printer first (stubs/NetworkPrinter, as root), then:
//   mono SpoolerExample.exe [FILE]
using System;
using System.Collections;
using System.IO;
using System.Threading;
using Fit.Windows.Client.Logging;
using Fit.Windows.Client.Spooler;

namespace SpoolerExample
{
    public static class Program
    {
        /// <summary>
        /// Returns 0 only when both print results arrive within 30 seconds and both succeed.
        /// Otherwise it returns 1.
        /// </summary>
        public static int Main(string[] args)
        {
            string file = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "spooler-example.txt");
            // With no argument, a small temporary text file ending in a form feed is written and
            // printed instead.
            if (args.Length == 0)
                File.WriteAllText(file, "Hello from the Spooler example.\r\n\f");

            ILogger logger = new ConsoleLogger();
            var spooler = new Spooler(logger);
            // The count of 2 matches the two DoPrint calls below, and each PrintResult signals
            // once.
            var done = new CountdownEvent(2);
            int failures = 0;
            spooler.PrintResult += (s, e) =>
            {
                Console.WriteLine("PrintResult: doc {0} [{1}] on {2}: {3}", e.DocNo, e.DocName, e.PrinterName, e.ResultStatus);
                // Any status other than PRINT_RESULT_SUCCESS counts as a failure. Interlocked
                // keeps the count correct if results arrive on different threads.
                if (e.ResultStatus != PrintResultStatus.PRINT_RESULT_SUCCESS) Interlocked.Increment(ref failures);
                done.Signal();
            };
            // The status code is shown as four hex digits, for example 3 prints as 0x0003.
            spooler.PrinterStatusChange += (s, e) =>
                Console.WriteLine("PrinterStatusChange: {0} status 0x{1:X4}", e.PrinterName, e.StatusCode);

            // one printer sent to by LPR and watched by SNMP, and one sent to by RAW
            spooler.AddPrinter(new Printer(new Hashtable
            {
                { "PrinterName", "LPR-PRINTER" }, { "PrintProtocol", PrinterConstants.PRINT_PROTOCOL_LPR },
                { "IpAdder", "127.0.0.1" }, { "QueueName", "lp" }, { "ConnectionTimeoutSec", 5 },
                { "WatchStatus", true }, { "StatusProtocol", PrinterConstants.STATUS_PROTOCOL_HOST_RESOURCE_MIB },
                { "StatusIntervalSec", 1 }, { "StatusTimeoutSec", 2 },
            }, logger));
            // This printer has no WatchStatus entry, unlike the LPR one, so only the first
            // printer's status is shown changing.
            spooler.AddPrinter(new Printer(new Hashtable
            {
                { "PrinterName", "RAW-PRINTER" }, { "PrintProtocol", PrinterConstants.PRINT_PROTOCOL_RAW },
                { "IpAdder", "127.0.0.1" }, { "ConnectionTimeoutSec", 5 },
            }, logger));

            // Jobs are registered before printing. The DoPrint calls then select them, one by
            // DocNo 1 and one by DocName "by-raw".
            spooler.AddJob(new Job(new Hashtable { { "DocNo", 1 }, { "DocName", "by-lpr" }, { "UserName", Environment.UserName } }, logger));
            spooler.AddJob(new Job(new Hashtable { { "DocNo", 2 }, { "DocName", "by-raw" }, { "UserName", Environment.UserName } }, logger));
            // Each call opens its own read stream on the same file.
            spooler.DoPrint(1, "LPR-PRINTER", File.OpenRead(file));
            spooler.DoPrint("by-raw", "RAW-PRINTER", File.OpenRead(file));

            // On timeout, Wait returns false and the run goes on to report status. The exit code
            // then becomes 1.
            bool finished = done.Wait(TimeSpan.FromSeconds(30));
            // With a one-second status interval, this pause lets about two more polls fire before
            // the final read.
            Thread.Sleep(2000); // a few more status polls
            Console.WriteLine("LPR-PRINTER status now 0x{0:X4}", spooler.GetPrinterStatus("LPR-PRINTER"));
            // The printer status is read before Dispose, while the spooler still holds it.
            spooler.Dispose();
            return finished && failures == 0 ? 0 : 1;
        }

        /// <summary>Writes warnings and errors to the console; drops the rest.</summary>
        private class ConsoleLogger : ILogger
        {
            /// <summary>
            /// Debug and Info messages are discarded, so only warnings and worse reach the console.
            /// </summary>
            public void Debug(string message) { }
            public void Debug(string message, Exception exception) { }
            public void Info(string message) { }
            public void Info(string message, Exception exception) { }
            public void Warn(string message) { Console.WriteLine("warn: " + message); }
            /// <summary>
            /// Only the exception's Message is appended, not its stack trace.
            /// </summary>
            public void Warn(string message, Exception exception) { Console.WriteLine("warn: " + message + " " + exception.Message); }
            public void Error(string message) { Console.WriteLine("error: " + message); }
            public void Error(string message, Exception exeption) { Console.WriteLine("error: " + message + " " + exeption.Message); }
            public void Fatal(string message) { Console.WriteLine("fatal: " + message); }
            /// <summary>
            /// Close and LoggerDispose do nothing because this logger holds no resources.
            /// </summary>
            public void Close() { }
            public void LoggerDispose() { }
        }
    }
}

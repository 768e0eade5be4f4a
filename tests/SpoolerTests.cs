/*
 * Drives the Spooler end to end through its public API, sending jobs to a StandInPrinter on
 * loopback and checking both what the spooler reports and what the printer received. Each test
 * gets a fresh Spooler and printer from the constructor, and Dispose tears both down. Results
 * arrive asynchronously: PrintResult and PrinterStatusChange events are pushed into blocking
 * collections that tests drain with timeouts, while WaitJob polls the printer's job list. Tests
 * that need a listening printer call Start before printing; the refused-connection test leaves it
 * stopped. AddPrinter fills a property table with short timeouts so that failure cases finish
 * quickly.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Fit.Windows.Client.Logging;
using Fit.Windows.Client.Spooler;
using NetworkPrinter;
using Xunit;

namespace Tests
{
    using Printer = Fit.Windows.Client.Spooler.Printer; // 003 (Module.dll) has a namespace Printer
    /// <summary>
    /// 001 Spooler through its public API against the stand-in network printer
    /// (stubs/NetworkPrinter) on 127.0.0.1: LPR 515, RAW 9100, SNMP 161 (needs root).
    /// </summary>
    public class SpoolerTests : IDisposable
    {
        private readonly ILogger _log = new QuietLogger();
        private readonly Spooler _spooler;
        private readonly StandInPrinter _printer = new StandInPrinter(IPAddress.Loopback);
        /// <summary>
        /// The events may fire on spooler threads, so BlockingCollection hands them to the test
        /// thread. TryTake with a timeout turns a missing event into an assertion failure instead
        /// of a hang.
        /// </summary>
        private readonly BlockingCollection<LprPrintEventArgs> _results = new BlockingCollection<LprPrintEventArgs>();
        private readonly BlockingCollection<int> _statuses = new BlockingCollection<int>();

        public SpoolerTests()
        {
            _spooler = new Spooler(_log);
            // The handlers are attached before any printer or job exists, so no early event is
            // missed.
            _spooler.PrintResult += (s, e) => _results.Add(e);
            _spooler.PrinterStatusChange += (s, e) => _statuses.Add(e.StatusCode);
        }

        public void Dispose()
        {
            _spooler.Dispose();
            _printer.Dispose();
        }

        /// <summary>
        /// more is read as key then value pairs that overwrite the defaults, so it needs an even
        /// length. For example, "TcpTimeoutSecForCommandPhase", 3 replaces the default of 1.
        /// </summary>
        private Printer AddPrinter(string name, int protocol, params object[] more)
        {
            var props = new Hashtable
            {
                { "PrinterName", name }, { "PrintProtocol", protocol }, { "IpAdder", "127.0.0.1" }, { "QueueName", "lp" },
                { "ConnectionTimeoutSec", 1 }, { "ConnectionRetryIntervalSec", 1 }, { "TcpTimeoutSecForCommandPhase", 1 },
                { "SendTimeoutSecForDataPhase", 2 }, { "ReceiveTimeoutSecForDataEnd", 2 },
            };
            for (int i = 0; i < more.Length; i += 2) props[more[i]] = more[i + 1];
            var printer = new Printer(props, _log);
            _spooler.AddPrinter(printer);
            return printer;
        }

        /// <summary>
        /// The job is registered with AddJob before DoPrint looks it up by docNo. The returned bool
        /// is DoPrint's immediate answer, while the final outcome arrives later through
        /// PrintResult.
        /// </summary>
        private bool Print(int docNo, string docName, string printerName, byte[] data, long receivedLength = 0, string trackId = null)
        {
            var job = new Job(new Hashtable { { "DocNo", docNo }, { "DocName", docName }, { "UserName", "user1" } }, _log);
            job.ReceivedLength = receivedLength;
            job.TrackID = trackId;
            _spooler.AddJob(job);
            return _spooler.DoPrint(docNo, printerName, new MemoryStream(data));
        }

        /// <summary>
        /// Waits up to 15 seconds for the next PrintResult, which is longer than the configured
        /// timeouts and retry intervals. Results are taken in order, so a test that expects two
        /// must call this twice.
        /// </summary>
        private LprPrintEventArgs Result()
        {
            LprPrintEventArgs e;
            Assert.True(_results.TryTake(out e, 15000), "no PrintResult");
            return e;
        }

        /// <summary>
        /// Seeding Random with the length makes the bytes the same on every run for a given size;
        /// only the first byte is overwritten.
        /// </summary>
        private static byte[] Data(int length)
        {
            var data = new byte[length];
            new Random(length).NextBytes(data);
            data[0] = (byte)'A'; // not a print data tag nor a gzip signature
            return data;
        }

        /// <summary>
        /// The printer records jobs on its own threads, so this polls every 20 ms for up to 250
        /// tries, about five seconds. done selects the state the test needs, such as data fully
        /// received.
        /// </summary>
        private static ReceivedJob WaitJob(StandInPrinter printer, Func<ReceivedJob, bool> done)
        {
            for (int i = 0; i < 250; i++)
            {
                var job = printer.Jobs.FirstOrDefault(done);
                if (job != null) return job;
                Thread.Sleep(20);
            }
            throw new TimeoutException("the stand-in printer got no such job");
        }

        [Fact]
        public void LprJobArrivesWholeWithWellFormedControlFile()
        {
            _printer.Start();
            AddPrinter("LPR1", PrinterConstants.PRINT_PROTOCOL_LPR);
            byte[] data = Data(150000);

            Assert.True(Print(1, "請求書", "LPR1", data));

            var result = Result();
            Assert.Equal(PrintResultStatus.PRINT_RESULT_SUCCESS, result.ResultStatus);
            Assert.Equal(1, result.DocNo);
            var job = WaitJob(_printer, j => j.Data != null);
            Assert.Equal("lp", job.Queue);
            Assert.Equal(data, job.Data);
            string host = Dns.GetHostName();
            // The job number must differ from "000" and is then reused to build the expected
            // control and data file names.
            Assert.NotEqual("000", job.JobNumber);
            Assert.Equal("cfA" + job.JobNumber + host, job.ControlFileName);
            Assert.Equal("dfA" + job.JobNumber + host, job.DataFileName);
            // The control file is split on newlines with empty entries dropped, so a trailing
            // newline adds no element. Each expected line uses the local host name, which also
            // ends the file names.
            Assert.Equal(
                new[] { "H" + host, "J請求書", "Puser1", "N請求書", "l" + job.DataFileName, "U" + job.DataFileName },
                Encoding.Default.GetString(job.ControlFile).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));
            // After a successful print the job no longer exists in the spooler.
            Assert.False(_spooler.ExistsJob(1));
        }

        [Fact]
        public void FastLprJobAlreadyReceivedArrivesWhole()
        {
            _printer.Start();
            AddPrinter("FAST1", PrinterConstants.PRINT_PROTOCOL_LPR_FAST);
            byte[] data = Data(150000); // more than one 64 KB buffer

            // Passing data.Length as receivedLength marks the whole stream as already received
            // before the fast LPR send starts.
            Assert.True(Print(8, "fast", "FAST1", data, data.Length));

            Assert.Equal(PrintResultStatus.PRINT_RESULT_SUCCESS, Result().ResultStatus);
            Assert.Equal(data, WaitJob(_printer, j => j.Data != null).Data);
        }

        [Fact]
        public void RawJobArrivesWhole()
        {
            _printer.Start();
            AddPrinter("RAW1", PrinterConstants.PRINT_PROTOCOL_RAW);
            byte[] data = Data(100000);

            Assert.True(Print(2, "raw", "RAW1", data));

            Assert.Equal(PrintResultStatus.PRINT_RESULT_SUCCESS, Result().ResultStatus);
            // A RAW job has no control file, so it is matched by protocol and completion rather
            // than by Data alone.
            Assert.Equal(data, WaitJob(_printer, j => j.Protocol == "RAW" && j.Complete).Data);
        }

        [Fact]
        public void LprJobRefusedByNackIsSentAgain()
        {
            _printer.Start();
            // The printer refuses exactly one job, and a retry interval of 0 lets the resend start
            // at once. One success result together with NacksSent of 1 shows that the resend
            // happened.
            _printer.NackNextJobs(1);
            AddPrinter("LPR2", PrinterConstants.PRINT_PROTOCOL_LPR).NackRetryIntervalSec = 0;
            byte[] data = Data(5000);

            Print(3, "again", "LPR2", data);

            Assert.Equal(PrintResultStatus.PRINT_RESULT_SUCCESS, Result().ResultStatus);
            Assert.Equal(1, _printer.NacksSent);
            Assert.Equal(data, WaitJob(_printer, j => j.Data != null).Data);
        }

        [Fact]
        public void StatusPollingReportsTheStandInsStatus()
        {
            _printer.DetectedErrorState = 0x20; // lowToner while idle
            _printer.Start();
            AddPrinter("ST1", PrinterConstants.PRINT_PROTOCOL_LPR,
                "WatchStatus", true, "StatusProtocol", 1, "StatusIntervalSec", 1, "StatusTimeoutSec", 1);

            int status;
            // Ten seconds covers several 1-second polling intervals.
            Assert.True(_statuses.TryTake(out status, 10000), "no PrinterStatusChange");
            Assert.Equal(StatusCode.PRINTER_STATUS_TONER_NEAR_EMPTY, status);
            Assert.Equal(StatusCode.PRINTER_STATUS_TONER_NEAR_EMPTY, _spooler.GetPrinterStatus("ST1"));
            Assert.Equal(_printer.SysDescr, _spooler.GetPrinter("ST1").SysDescr);

            // a printer that stops answering is reported as unknown, and polling goes on
            _printer.SnmpSilent = true;
            Assert.True(_statuses.TryTake(out status, 10000), "no PrinterStatusChange after silence");
            Assert.Equal(StatusCode.PRINTER_STATUS_UNKNOWN, status);
        }

        [Theory]
        [InlineData(PrinterConstants.PRINT_PROTOCOL_LPR)]
        [InlineData(PrinterConstants.PRINT_PROTOCOL_RAW)]
        public void RefusedConnectionReportsFailure(int protocol)
        {
            // the stand-in is not started: nothing listens on 127.0.0.1
            AddPrinter("OFF", protocol);

            // The return value is ignored here; failure is checked only through PrintResult.
            Print(4, "refused", "OFF", Data(100));

            Assert.Equal(PrintResultStatus.PRINT_RESULT_FAILURE, Result().ResultStatus);
        }

        [Fact]
        public void SilentPrinterTimesOutAndReportsFailure()
        {
            _printer.AckDelayMs = 5000; // longer than TcpTimeoutSecForCommandPhase
            _printer.Start();
            AddPrinter("SLOW", PrinterConstants.PRINT_PROTOCOL_LPR);

            Print(5, "slow", "SLOW", Data(100));

            Assert.Equal(PrintResultStatus.PRINT_RESULT_FAILURE, Result().ResultStatus);
        }

        [Fact]
        public void CancelledJobReportsInterruptAndIsRemovedByLprm()
        {
            // A 400 ms ack delay under a 3-second command timeout keeps the job in progress long
            // enough to cancel it before any timeout fires.
            _printer.AckDelayMs = 400;
            _printer.Start();
            AddPrinter("CAN", PrinterConstants.PRINT_PROTOCOL_LPR_AND_LPRM, "TcpTimeoutSecForCommandPhase", 3);

            Print(6, "cancel", "CAN", Data(1000));
            var job = WaitJob(_printer, j => j.ControlFile != null);
            // CancelJob runs on a pool thread, so a hang fails the test after 10 seconds instead
            // of blocking it.
            Assert.True(System.Threading.Tasks.Task.Run(() => _spooler.CancelJob(6, "CAN")).Wait(10000), "CancelJob did not return");

            var result = Result();
            Assert.Equal(PrintResultStatus.PRINT_RESULT_INTERRUPT, result.ResultStatus);
            Assert.Equal(6, result.DocNo);
            // The job was cut off before its data arrived, and the single LPRM request carries the
            // queue, the user and the job number.
            Assert.Null(job.Data);
            Assert.Equal(new[] { "lp user1 " + job.JobNumber }, _printer.RemoveRequests);
            Assert.True(job.Removed);
            Assert.False(_spooler.ExistsJob(6));
        }

        [Fact]
        public void CancelledJobOnXeroxPrinterReportsInterrupt()
        {
            _printer.SysDescr = "FUJI XEROX stand-in";
            _printer.Start();
            AddPrinter("XRX", PrinterConstants.PRINT_PROTOCOL_LPR_FAST);

            // only the first 64 KB buffer has been received, so the data phase waits for more
            Print(9, "xerox", "XRX", Data(150000), 64 * 1024, "track1");
            WaitJob(_printer, j => j.ControlFile != null);
            // The pause lets the spooler reach the data phase, where it waits for the bytes not
            // yet received, before the cancel is issued.
            Thread.Sleep(500);
            Assert.True(System.Threading.Tasks.Task.Run(() => _spooler.CancelJob(9, "XRX")).Wait(10000), "CancelJob did not return");

            Assert.Equal(PrintResultStatus.PRINT_RESULT_INTERRUPT, Result().ResultStatus);
        }

        [Fact]
        public void PrintToUnregisteredPrinterReportsFailure()
        {
            // With no such printer, DoPrint returns false at once but still raises a failure
            // result carrying the DocNo.
            Assert.False(Print(7, "nowhere", "NOPRINTER", Data(10)));

            var result = Result();
            Assert.Equal(PrintResultStatus.PRINT_RESULT_FAILURE, result.ResultStatus);
            Assert.Equal(7, result.DocNo);

            // by name, for a job that was never added
            Assert.False(_spooler.DoPrint("nosuchjob", "NOPRINTER", new MemoryStream(Data(10))));
            // The string overload also looks up a job that does not exist and likewise yields a
            // failure result.
            Assert.Equal(PrintResultStatus.PRINT_RESULT_FAILURE, Result().ResultStatus);
        }

        /// <summary>
        /// Discards every message so the tests produce no log output.
        /// </summary>
        private class QuietLogger : ILogger
        {
            public void Debug(string message) { }
            public void Debug(string message, Exception exception) { }
            public void Info(string message) { }
            public void Info(string message, Exception exception) { }
            public void Warn(string message) { }
            public void Warn(string message, Exception exception) { }
            public void Error(string message) { }
            public void Error(string message, Exception exeption) { }
            public void Fatal(string message) { }
            public void Close() { }
            public void LoggerDispose() { }
        }
    }
}

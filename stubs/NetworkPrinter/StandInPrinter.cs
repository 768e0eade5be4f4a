// STAND-IN NETWORK PRINTER (not a real printer, not part of the product).
// A printer is a device that cannot be had here, so this small program plays one on a local
// address for the 001 Spooler's tests and example:
//   - LPR (RFC 1179) on TCP 515: answers "receive a printer job" (02) and its subcommands with a
//     zero byte, stores each job's control file and data file; "remove jobs" (05) marks the named
//     job numbers as removed and closes the connection.
//   - RAW on TCP 9100: stores the whole stream of each connection as one job.
//   - SNMP GET on UDP 161, v1 or v2c as the request says: answers sysDescr.0,
//     hrPrinterStatus.1 and hrPrinterDetectedErrorState.1 from the status it holds.
// It can also NACK job requests, delay its acks and stay silent on SNMP, so that error paths
// can be tried. Tests use the StandInPrinter class in-process; Program runs it from a shell.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace NetworkPrinter
{
    /// <summary>One job as the stand-in printer received it.</summary>
    public class ReceivedJob
    {
        /// <summary>"LPR" or "RAW".</summary>
        public string Protocol { get; internal set; }
        /// <summary>LPR queue name (null for RAW).</summary>
        public string Queue { get; internal set; }
        /// <summary>Name given in the control-file subcommand, for example "cfA001host".</summary>
        public string ControlFileName { get; internal set; }
        /// <summary>Control file bytes (without the closing zero byte).</summary>
        public byte[] ControlFile { get; internal set; }
        /// <summary>Name given in the data-file subcommand, for example "dfA001host".</summary>
        public string DataFileName { get; internal set; }
        /// <summary>Data file bytes (LPR) or the whole stream (RAW).</summary>
        public byte[] Data { get; internal set; }
        /// <summary>The connection has ended.</summary>
        public bool Complete { get; internal set; }
        /// <summary>A "remove jobs" request named this job.</summary>
        public bool Removed { get; internal set; }

        /// <summary>Three-digit job number from the control file name, or null.</summary>
        public string JobNumber
        {
            get
            {
                return ControlFileName != null && ControlFileName.Length >= 6 ? ControlFileName.Substring(3, 3) : null;
            }
        }
    }

    /// <summary>The stand-in printer: LPR 515, RAW 9100 and SNMP 161 on one address.</summary>
    public class StandInPrinter : IDisposable
    {
        private readonly IPAddress _address;
        private readonly int _lprPort, _rawPort, _snmpPort;
        private TcpListener _lpr, _raw;
        private UdpClient _snmp;
        private volatile bool _running;
        private readonly List<ReceivedJob> _jobs = new List<ReceivedJob>();
        private readonly List<string> _removeRequests = new List<string>();
        private readonly List<TcpClient> _clients = new List<TcpClient>();
        private int _nackCount;

        /// <summary>sysDescr.0</summary>
        public string SysDescr { get; set; }
        /// <summary>hrPrinterStatus.1 (3 idle, 4 printing, 5 warmup, 1 other).</summary>
        public int PrinterStatus { get; set; }
        /// <summary>First octet of hrPrinterDetectedErrorState.1 (128 lowPaper ... 1 serviceRequested).</summary>
        public byte DetectedErrorState { get; set; }
        /// <summary>Milliseconds to wait before each LPR ack.</summary>
        public int AckDelayMs { get; set; }
        /// <summary>While true, SNMP requests get no answer.</summary>
        public bool SnmpSilent { get; set; }
        /// <summary>Number of LPR job requests refused with a NACK.</summary>
        public int NacksSent { get; private set; }
        /// <summary>Called with each line this printer logs.</summary>
        public Action<string> Log { get; set; }
        /// <summary>Called when a job's connection has ended.</summary>
        public Action<ReceivedJob> JobReceived { get; set; }

        public StandInPrinter(IPAddress address) : this(address, 515, 9100, 161) { }

        public StandInPrinter(IPAddress address, int lprPort, int rawPort, int snmpPort)
        {
            _address = address;
            _lprPort = lprPort;
            _rawPort = rawPort;
            _snmpPort = snmpPort;
            SysDescr = "Stand-in network printer";
            PrinterStatus = 3;
            Log = s => { };
            JobReceived = j => { };
        }

        /// <summary>Refuse the next <paramref name="count"/> LPR job requests with a NACK.</summary>
        public void NackNextJobs(int count)
        {
            lock (_jobs) _nackCount = count;
        }

        /// <summary>Snapshot of the jobs received so far.</summary>
        public List<ReceivedJob> Jobs
        {
            get { lock (_jobs) return _jobs.ToList(); }
        }

        /// <summary>Snapshot of the "remove jobs" requests: "queue agent jobnumbers".</summary>
        public List<string> RemoveRequests
        {
            get { lock (_jobs) return _removeRequests.ToList(); }
        }

        public void Start()
        {
            _running = true;
            _lpr = Listen(_lprPort);
            _raw = Listen(_rawPort);
            _snmp = new UdpClient(new IPEndPoint(_address, _snmpPort));
            StartThread(() => AcceptLoop(_lpr, ServeLpr));
            StartThread(() => AcceptLoop(_raw, ServeRaw));
            StartThread(SnmpLoop);
            Log(string.Format("listening on {0}: LPR {1}, RAW {2}, SNMP {3}", _address, _lprPort, _rawPort, _snmpPort));
        }

        public void Stop()
        {
            if (!_running) return;
            _running = false;
            _lpr.Stop();
            _raw.Stop();
            _snmp.Close();
            lock (_clients)
            {
                foreach (var c in _clients) c.Close();
                _clients.Clear();
            }
        }

        public void Dispose()
        {
            Stop();
        }

        private TcpListener Listen(int port)
        {
            var listener = new TcpListener(_address, port);
            listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            listener.Start();
            return listener;
        }

        private static void StartThread(ThreadStart body)
        {
            new Thread(body) { IsBackground = true }.Start();
        }

        private void AcceptLoop(TcpListener listener, Action<NetworkStream> serve)
        {
            while (_running)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                lock (_clients) _clients.Add(client);
                StartThread(() =>
                {
                    try { serve(client.GetStream()); }
                    catch (Exception e) { Log("connection ended: " + e.Message); }
                    finally
                    {
                        client.Close();
                        lock (_clients) _clients.Remove(client);
                    }
                });
            }
        }

        // ---- RAW ----

        private void ServeRaw(NetworkStream s)
        {
            var job = new ReceivedJob { Protocol = "RAW" };
            lock (_jobs) _jobs.Add(job);
            var data = new MemoryStream();
            s.CopyTo(data);
            job.Data = data.ToArray();
            job.Complete = true;
            Log(string.Format("RAW job: {0} bytes", job.Data.Length));
            JobReceived(job);
        }

        // ---- LPR ----

        private void ServeLpr(NetworkStream s)
        {
            int command = s.ReadByte();
            if (command < 0) return;
            string operand = ReadLine(s);
            if (command == 0x05)
            {
                // remove jobs: queue agent [jobnumber...]
                string[] parts = operand.Split(' ');
                lock (_jobs)
                {
                    _removeRequests.Add(operand);
                    foreach (var j in _jobs.Where(j => j.Protocol == "LPR" && parts.Skip(2).Contains(j.JobNumber)))
                        j.Removed = true;
                }
                Log("LPR remove jobs: " + operand);
                return;
            }
            if (command != 0x02)
            {
                Log(string.Format("LPR command {0} not served", command));
                return;
            }
            lock (_jobs)
            {
                if (_nackCount > 0)
                {
                    _nackCount--;
                    NacksSent++;
                    s.WriteByte(1);
                    Log("LPR job request refused (NACK)");
                    return;
                }
            }
            var job = new ReceivedJob { Protocol = "LPR", Queue = operand };
            lock (_jobs) _jobs.Add(job);
            Ack(s, 0);
            try
            {
                while (true)
                {
                    int sub = s.ReadByte();
                    if (sub < 0) break;
                    string line = ReadLine(s);
                    if (sub == 0x01)
                    {
                        Ack(s, 0);
                        continue;
                    }
                    // 02/03: "<count> <name>"
                    int space = line.IndexOf(' ');
                    long count;
                    string name = space > 0 ? line.Substring(space + 1) : null;
                    bool ok = (sub == 0x02 || sub == 0x03) && space > 0 && long.TryParse(line.Substring(0, space), out count)
                        && name.Length > 3 && name.StartsWith(sub == 0x02 ? "cfA" : "dfA");
                    if (!ok)
                    {
                        Log(string.Format("LPR bad subcommand {0} [{1}]", sub, line));
                        Ack(s, 1);
                        return;
                    }
                    count = long.Parse(line.Substring(0, space));
                    Ack(s, 0);
                    byte[] body = ReadExact(s, count);
                    int end = s.ReadByte();
                    if (end != 0)
                    {
                        Log(string.Format("LPR {0}: byte after {1} counted bytes is {2}, not 0", name, count, end));
                        Ack(s, 1);
                        return;
                    }
                    if (sub == 0x02)
                    {
                        job.ControlFileName = name;
                        job.ControlFile = body;
                    }
                    else
                    {
                        job.DataFileName = name;
                        job.Data = body;
                    }
                    Log(string.Format("LPR {0}: {1} bytes", name, body.Length));
                    Ack(s, 0);
                }
            }
            finally
            {
                job.Complete = true;
                JobReceived(job);
            }
        }

        private void Ack(NetworkStream s, byte value)
        {
            if (AckDelayMs > 0) Thread.Sleep(AckDelayMs);
            s.WriteByte(value);
        }

        private static string ReadLine(Stream s)
        {
            var bytes = new List<byte>();
            int b;
            while ((b = s.ReadByte()) >= 0 && b != '\n') bytes.Add((byte)b);
            return Encoding.UTF8.GetString(bytes.ToArray());
        }

        private static byte[] ReadExact(Stream s, long count)
        {
            var buf = new byte[count];
            int off = 0;
            while (off < count)
            {
                int n = s.Read(buf, off, (int)Math.Min(count - off, 65536));
                if (n <= 0) throw new EndOfStreamException("connection closed inside a file");
                off += n;
            }
            return buf;
        }

        // ---- SNMP (BER) ----

        private const string OidSysDescr = "1.3.6.1.2.1.1.1.0";
        private const string OidPrinterStatus = "1.3.6.1.2.1.25.3.5.1.1.1";
        private const string OidErrorState = "1.3.6.1.2.1.25.3.5.1.2.1";

        private void SnmpLoop()
        {
            while (_running)
            {
                IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                byte[] request;
                try { request = _snmp.Receive(ref from); }
                catch (Exception) { if (!_running) return; continue; }
                if (SnmpSilent) continue;
                try
                {
                    byte[] response = SnmpAnswer(request);
                    _snmp.Send(response, response.Length, from);
                }
                catch (Exception e)
                {
                    Log("SNMP request not understood: " + e.Message);
                }
            }
        }

        /// <summary>Builds the GetResponse for a get (or get-next) request, in the request's version.</summary>
        private byte[] SnmpAnswer(byte[] request)
        {
            int pos = 0;
            var message = ReadTlv(request, ref pos, 0x30);
            int p = message.Item2;
            var version = ReadTlv(request, ref p, 0x02);
            var community = ReadTlv(request, ref p, 0x04);
            int pduTag = request[p];
            var pdu = ReadTlv(request, ref p, -1);
            int q = pdu.Item2;
            var requestId = ReadTlv(request, ref q, 0x02);
            ReadTlv(request, ref q, 0x02); // error-status
            ReadTlv(request, ref q, 0x02); // error-index
            var list = ReadTlv(request, ref q, 0x30);
            bool v1 = Slice(request, version)[0] == 0;

            int errorStatus = 0, errorIndex = 0, index = 0;
            var bindings = new List<byte>();
            int r = list.Item2;
            while (r < list.Item2 + list.Item1)
            {
                index++;
                var bind = ReadTlv(request, ref r, 0x30);
                int b = bind.Item2;
                var oid = ReadTlv(request, ref b, 0x06);
                byte[] oidBytes = Slice(request, oid);
                byte[] value = pduTag == 0xA0 ? Value(DecodeOid(oidBytes)) : null;
                if (value == null)
                {
                    if (v1)
                    {
                        // noSuchName, and the request's NULL value is sent back
                        if (errorStatus == 0)
                        {
                            errorStatus = 2;
                            errorIndex = index;
                        }
                        value = new byte[] { 0x05, 0x00 };
                    }
                    else
                    {
                        // noSuchObject (get) or endOfMibView (get-next)
                        value = new byte[] { (byte)(pduTag == 0xA0 ? 0x80 : 0x82), 0x00 };
                    }
                }
                bindings.AddRange(Tlv(0x30, Tlv(0x06, oidBytes).Concat(value).ToArray()));
            }

            byte[] body = Tlv(0x02, Slice(request, requestId))
                .Concat(Tlv(0x02, new[] { (byte)errorStatus }))
                .Concat(Tlv(0x02, new[] { (byte)errorIndex }))
                .Concat(Tlv(0x30, bindings.ToArray())).ToArray();
            byte[] all = Tlv(0x02, Slice(request, version))
                .Concat(Tlv(0x04, Slice(request, community)))
                .Concat(Tlv(0xA2, body)).ToArray();
            return Tlv(0x30, all);
        }

        private byte[] Value(string oid)
        {
            switch (oid)
            {
                case OidSysDescr:
                    return Tlv(0x04, Encoding.UTF8.GetBytes(SysDescr ?? ""));
                case OidPrinterStatus:
                    return Tlv(0x02, Integer(PrinterStatus));
                case OidErrorState:
                    return Tlv(0x04, new[] { DetectedErrorState });
                default:
                    return null;
            }
        }

        private static byte[] Integer(int value)
        {
            var bytes = BitConverter.GetBytes(value).Reverse().ToList();
            while (bytes.Count > 1 && ((bytes[0] == 0 && bytes[1] < 0x80) || (bytes[0] == 0xFF && bytes[1] >= 0x80)))
                bytes.RemoveAt(0);
            return bytes.ToArray();
        }

        private static string DecodeOid(byte[] b)
        {
            var parts = new List<long> { b[0] / 40, b[0] % 40 };
            long sub = 0;
            for (int i = 1; i < b.Length; i++)
            {
                sub = (sub << 7) | (long)(b[i] & 0x7F);
                if ((b[i] & 0x80) == 0)
                {
                    parts.Add(sub);
                    sub = 0;
                }
            }
            return string.Join(".", parts);
        }

        /// <summary>Reads one TLV at pos: returns (length, content offset) and moves pos past it.</summary>
        private static Tuple<int, int> ReadTlv(byte[] data, ref int pos, int expectedTag)
        {
            int tag = data[pos++];
            if (expectedTag >= 0 && tag != expectedTag)
                throw new InvalidDataException(string.Format("tag {0:X2} where {1:X2} was expected", tag, expectedTag));
            int len = data[pos++];
            if ((len & 0x80) != 0)
            {
                int n = len & 0x7F;
                len = 0;
                for (int i = 0; i < n; i++) len = (len << 8) | data[pos++];
            }
            var result = Tuple.Create(len, pos);
            pos += len;
            return result;
        }

        private static byte[] Slice(byte[] data, Tuple<int, int> tlv)
        {
            var result = new byte[tlv.Item1];
            Array.Copy(data, tlv.Item2, result, 0, tlv.Item1);
            return result;
        }

        private static byte[] Tlv(int tag, byte[] content)
        {
            var result = new List<byte> { (byte)tag };
            int len = content.Length;
            if (len < 0x80)
                result.Add((byte)len);
            else if (len < 0x100)
                result.AddRange(new byte[] { 0x81, (byte)len });
            else
                result.AddRange(new byte[] { 0x82, (byte)(len >> 8), (byte)len });
            result.AddRange(content);
            return result.ToArray();
        }
    }
}

/*
 * Queries an SNMP agent over UDP by building get and getnext request packets byte by byte in ASN.1
 * BER form and parsing the reply by hand. Get and GetNext fill _snmpOid with one SnmpOid per
 * requested OID, and CreateCommandPacket encodes them into _commandPacket. SendPacket sends the
 * packet to port 161, waits for one datagram and passes it to AnaryzeReceivedData, which walks the
 * fields with GetField and writes each returned value back into its SnmpOid. _snmpOid and
 * _commandPacket are rewritten on every call, so requests on one instance must not overlap. Bytes
 * are held as sbyte throughout, and ToByteArray and ToSByteArray convert them at the socket
 * boundary.
 */
using System;
using System.Linq;

using Fit.Windows.Client.Logging;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Fit.Windows.Client.Spooler
{
    /// <summary>
    /// The agent address, version, community and the encoding passed on to each SnmpOid are fixed
    /// at construction. The other fields change with every request.
    /// </summary>
    public class Snmp : SpoolerConstants
    {
        /// <summary>
        /// Request ID counter. Because it is static, all instances share it, and GetNextSeqNo
        /// advances it.
        /// </summary>
        private static int _seqNo = 0;
        /// <summary>
        /// クラスのログ出力に利用する。各メソッドが共通で違和感がない識別子を指定
        /// </summary>
        private string _info;
        /// <summary>
        /// 対象接続先IPアドレス設定項目
        /// </summary>
        private IPAddress _agent;
        /// <summary>
        /// OIDs for the current request, in request order. The reply's variable bindings are
        /// matched to them by position, not by comparing OIDs.
        /// </summary>
        private SnmpOid[] _snmpOid;
        /// <summary>
        /// Encoded request that CreateCommandPacket builds and SendPacket sends. It is null until
        /// the first request.
        /// </summary>
        private sbyte[] _commandPacket;
        /// <summary>
        /// SNMPバージョン指定。送信時はバージョンを-1して送信する。 v1 ->0 v2c->1
        /// </summary>
        private int _version = 1;
        /// <summary>
        /// 使用コミュニティ名　public等
        /// </summary>
        private string _community = "public";
        /// <summary>
        /// Handed to every SnmpOid that Get and GetNext create.
        /// </summary>
        private Encoding _enco;


        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="info"> 表示用IDは呼び出し元から指定</param>
        /// <param name="agent">対象AgentのIPアドレス</param>
        /// <param name="logger"> ILogger。アプリケーションから渡される</param>
        /// <param name="enco">Encoding</param>
        public Snmp(string info, IPAddress agent, ILogger logger, Encoding enco)
        {
            string m = string.Format("Snmp[{0}] : Constructer : ", info);
            // Defaults are set first: version 1, sent as 0, and the community from C_SNMP_PUBLIC.
            // The other constructors chain to this one and then override version, community or
            // both.
            _version = 1;
            _community = C_SNMP_PUBLIC;
            _snmpOid = null;
            _commandPacket = null;
            
            _info = info;
            _agent = agent;
            Logger = logger;
            _enco = enco;
            Logger.Debug(string.Format("{0}info[{1}] agent=[{2}]", m, info, agent));
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="info"> 表示用IDは呼び出し元から指定</param>
        /// <param name="agent">対象AgentのIPアドレス</param>
        /// <param name="logger"> ILogger。アプリケーションから渡される</param>
        /// <param name="enco">Encoding</param>
        /// <param name="version">SNMPバージョン指定。送信時は-1して送信する v1 ->0 v2c->1</param>
        public Snmp(string info, IPAddress agent, ILogger logger, Encoding enco, int version)
            : this(info, agent, logger, enco)
        {
            _version = version;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="info"> 表示用IDは呼び出し元から指定</param>
        /// <param name="agent">対象AgentのIPアドレス</param>
        /// <param name="logger"> ILogger。アプリケーションから渡される</param>
        /// <param name="enco">Encoding</param>
        /// <param name="community">使用コミュニティ名　public等</param>
        public Snmp(string info, IPAddress agent, ILogger logger, Encoding enco, string community)
            : this(info, agent, logger, enco)
        {
            _community = community;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="info"> 表示用IDは呼び出し元から指定</param>
        /// <param name="agent">対象AgentのIPアドレス</param>
        /// <param name="logger"> ILogger。アプリケーションから渡される</param>
        /// <param name="enco">Encoding</param>
        /// <param name="version">SNMPバージョン指定。送信時は-1して送信する v1 ->0 v2c->1</param>
        /// <param name="community">使用コミュニティ名　public等</param>
        public Snmp(string info, IPAddress agent, ILogger logger, Encoding enco, int version, string community)
            : this(info, agent, logger, enco, version)
        {
            // Chains through the version constructor, so both the version and the community
            // replace the defaults.
            _community = community;
        }

        public ILogger Logger { get; private set; }

        /// <summary>
        /// データの先頭に長さ情報を付加する
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="len"></param>
        /// <returns></returns>
        private sbyte[] addLength(sbyte[] obj, int len)
        {
            // Prefixes the first len bytes of obj with a BER length. Under 128 the length is one
            // byte; from 128 to 255 it is the marker 0x81 plus one byte; larger values use 0x82
            // plus two bytes, high byte first. For example, len 40 gives 0x28, len 200 gives 0x81
            // 0xC8, and len 300 gives 0x82 0x01 0x2C, each followed by the data. Any bytes of obj
            // past len are dropped.
            sbyte[] dataArray;

            if (len < 128)
            {
                dataArray = new sbyte[len + 1];
                dataArray[0] = (sbyte)len;
                Array.Copy(obj, 0, dataArray, 1, len);
            }
            else if (len < 256)
            {
                dataArray = new sbyte[len + 2];
                dataArray[0] = unchecked((sbyte)0x81);
                dataArray[1] = (sbyte)len;
                Array.Copy(obj, 0, dataArray, 2, len);
            }
            else
            {
                dataArray = new sbyte[len + 3];
                dataArray[0] = unchecked((sbyte)0x82);
                dataArray[1] = (sbyte)(len >> 8);
                dataArray[2] = (sbyte)(len & 0x00FF);
                Array.Copy(obj, 0, dataArray, 3, len);
            }

            return dataArray;
        }

        /// <summary>
        /// Advances the shared counter and wraps from 255 back to 1, so IDs cycle through 1 to 254.
        /// The cast to sbyte keeps the bit pattern, so 200 goes out as the byte 0xC8.
        /// </summary>
        sbyte GetNextSeqNo
        {
            get
            {
                lock (this)
                {
                    try
                    {
                        _seqNo++;
                        if (_seqNo == 0xFF)
                        {
                            _seqNo = 1;
                        }
                    }
                    catch (Exception)
                    {
                    }
                    return (sbyte)_seqNo;
                }
            }
        }

        /// <summary>
        /// commandPacketを生成する
        /// </summary>
        /// <param name="cmdType"></param>
        private void CreateCommandPacket(sbyte cmdType)
        {
            // Builds the packet from the inside out. Version, community and command tag go into
            // message; request ID, error status, error index and the varbind-list tag go into pdu.
            // Each varbind is a 0x30 tag plus a length-prefixed OID and NULL value. Each inner
            // block is length-prefixed with addLength and copied into its parent at the offset
            // saved just after the parent's tag. The result is then wrapped as 0x30 plus a length
            // in packet.
            string m = string.Format("Snmp[{0}] : createCommandPacket : ", _info);
            int ptr = 0;
            sbyte[] message = new sbyte[0x800];

            // コミュニティ名
            sbyte[] community = ToSByteArray(System.Text.Encoding.UTF8.GetBytes(_community));
            // バージョン
            message[ptr++] = SnmpOid.DataTypeInteger;
            message[ptr++] = 0x01;
            message[ptr++] = (sbyte)(_version - 1);
            // コミュニティ名
            message[ptr++] = SnmpOid.DataTypeOctetString;
            // The community length is written as a single short-form byte, so this layout holds
            // only for names under 128 UTF-8 bytes.
            message[ptr++] = (sbyte)(community.Length);
            for (int i = 0; i < community.Length; i++)
            {
                message[ptr++] = community[i];
            }
            //コマンドタイプ
            message[ptr++] = cmdType;
            // Position just after the command tag, where the length-prefixed PDU is later copied.
            int pduOffset = ptr;
            ptr = 0;

            // RequestID
            sbyte[] pdu = new sbyte[0x800];
            pdu[ptr++] = SnmpOid.DataTypeInteger;
            pdu[ptr++] = 0x01;
            // The request ID is always one content byte, taken from GetNextSeqNo.
            pdu[ptr++] = GetNextSeqNo;
            // Error-status エラー状態
            pdu[ptr++] = SnmpOid.DataTypeInteger;
            pdu[ptr++] = 0x01;
            pdu[ptr++] = 0; //NO ERROR
            // Error-Index エラー位置
            pdu[ptr++] = SnmpOid.DataTypeInteger;
            pdu[ptr++] = 0x01;
            pdu[ptr++] = 0; //No Error
            // バインド変数リスト 
            pdu[ptr++] = 0x30;   //Sequence
            int varbindListOffset = ptr; // バインド変数リストの挿入位置を保存
            ptr = 0;

            // バインド変数
            sbyte[] varbindList = new sbyte[0x400];
            for (int i = 0; i < _snmpOid.Length; i++)
            {
                // OidBytes is copied unchanged ahead of a NULL value (tag plus zero length), then
                // the pair gets its own length and a 0x30 tag. A 10-byte OID gives a 12-byte body,
                // 13 bytes with its length and 14 with the tag.
                sbyte[] oidByte = _snmpOid[i].OidBytes;

                var oidByteLength = oidByte.Length;
                sbyte[] varbind = new sbyte[oidByteLength + 2];
                Array.Copy(oidByte, 0, varbind, 0, oidByteLength);
                varbind[oidByteLength + 0] = SnmpOid.DataTypeNull;
                varbind[oidByteLength + 1] = 0x00;
                varbind = addLength(varbind, oidByteLength + 2);

                varbindList[ptr++] = 0x30;
                for (int j = 0; j < varbind.Length; j++)
                {
                    varbindList[ptr++] = varbind[j];
                }
            }
            // The length is read from ptr because varbindList is a fixed 0x400 buffer. Without it, the
            // whole buffer would be copied.
            varbindList = addLength(varbindList, ptr);
            ptr = varbindListOffset;
            for (int i = 0; i < varbindList.Length; i++)
            {
                pdu[ptr++] = varbindList[i];
            }
            // pdu is a 0x800 buffer, but only the first ptr bytes, up to the end of the copied
            // varbind list, are length-prefixed.
            pdu = addLength(pdu, ptr);
            ptr = pduOffset;
            for (int i = 0; i < pdu.Length; i++)
            {
                message[ptr++] = pdu[i];
            }

            // 送信パケット長
            message = addLength(message, ptr);

            // plimaryStructure ASN-1
            ptr = 0;
            // The fixed 0x800 and 0x400 buffers set a hard size limit. A request whose parts do
            // not fit throws IndexOutOfRangeException while being copied.
            sbyte[] packet = new sbyte[0x800];
            packet[ptr++] = 0x30; // ASN-1=Sequence
            for (int i = 0; i < message.Length; i++)
            {
                packet[ptr++] = message[i];
            }

            //送信コマンドパケットの生成
            _commandPacket = new sbyte[ptr];
            // Only the ptr bytes actually written are kept, so _commandPacket has the exact length
            // sent on the wire.
            System.Array.Copy(packet, 0, _commandPacket, 0, ptr);

            Logger.Debug(HexDump(m + "cmdPacket : ", _commandPacket));
        }

        /// <summary>
        /// フィールドの種別と長さを取得する
        /// </summary>
        /// <param name="data"></param>
        /// <param name="op"></param>
        private void GetField(sbyte[] data, int[] op)
        {
            // op works as a cursor. On entry op[0] is the read position, and it ends just past the
            // header. op[1] receives the tag as an unsigned value from 0 to 255, op[2] the content
            // length, and op[3] the offset where the content starts. Callers step into a field by
            // setting op[0] to op[3], or skip it by advancing op[3] past its content.
            string m = string.Format("Snmp[{0}] : GetField : ", _info);

            // Sequence
            op[1] = data[op[0]];
            if (op[1] < 0x00)
            {
                // sbyte tags above 0x7F arrive negative. Masking and adding 0x80 restores the
                // unsigned value, so -94 becomes 0x22 + 0x80 = 0xA2.
                op[1] = (data[op[0]] & 0x7f) + 0x80;
            }
            op[0]++;

            // A set high bit means a long-form length: the low bits count the length bytes that
            // follow, read big-endian. For example, 0x82 0x01 0x2C gives 300 with content three
            // bytes later, while the short form 0x05 gives 5 after one byte.
            if ((data[op[0]] & 0x80) == 0x80)
            {
                int fieldLen = (data[op[0]++] & 0x7f);
                op[2] = 0x00;
                for (int i = 0; i < fieldLen; i++)
                {
                    int b = data[op[0]++];
                    if (b < 0x00)
                    {
                        b = (b & 0x7f) + 0x80;
                    }
                    op[2] = (op[2] << 8) + b;
                }
            }
            else
            {
                op[2] = (data[op[0]++] & 0x7f);
            }
            op[3] = op[0];

            StringBuilder dispBuff = new StringBuilder();
            dispBuff.Append("Seq=[");
            // Formats for the log only: the tag as two hex digits, and the length as two digits
            // or, above 0xFF, as four.
            string hex2 = '0' + System.Convert.ToString(op[1], 0x10);
            dispBuff.Append(hex2.Substring(hex2.Length - 2));
            dispBuff.Append("] len=[");
            if (op[2] > 0xFF)
            {
                hex2 = "000" + System.Convert.ToString(op[2], 0x10);
                dispBuff.Append(hex2.Substring(hex2.Length - 4));
            }
            else
            {
                hex2 = '0' + System.Convert.ToString(op[2], 0x10);
                dispBuff.Append(hex2.Substring(hex2.Length - 2));
            }
            dispBuff.Append("]");
            Logger.Debug(string.Format("{0}buff=[{1}]", m, dispBuff.ToString()));
        }

        /// <summary>
        ///  受信データの解析
        /// </summary>
        /// <param name="data"></param>
        private void AnaryzeReceivedData(sbyte[] data)
        {
            // Walks the reply in the same order the request was built: outer sequence, version,
            // community, command tag, request ID, error status, error index, then the varbind
            // list. For the outer sequence, the command tag and the varbind list it steps into the
            // content by setting op[0] to op[3]. For the scalar fields it reads op[2] bytes and
            // advances op[3].
            string m = string.Format("Snmp[{0}] : AnaryzeReceivedData : ", _info);
            int[] op = new int[4];
            op[0] = 0x00;

            // Sequence
            GetField(data, op);
            op[0] = op[3];

            // version
            GetField(data, op);
            int vers = 0x00;
            for (int i = 0; i < op[2]; i++)
            {
                vers = (vers << 8) + data[op[3]++];
            }
            // Incremented to match the _version convention, so a wire value of 0 is logged as
            // version 1.
            vers++;
            Logger.Debug(string.Format("{0}version=[{1}]", m, vers));
            op[0] = op[3];

            // community
            GetField(data, op);
            sbyte[] commu = new sbyte[op[2]];
            for (int i = 0; i < op[2]; i++)
            {
                commu[i] = data[op[3]++];
            }
            // The community and the command type are decoded only for the debug log.
            string str_commu = new string(Encoding.Default.GetChars(ToByteArray(commu)));
            Logger.Debug(string.Format("{0}community ID=[{1}]", m, str_commu));
            op[0] = op[3];

            // コマンドタイプ
            GetField(data, op);
            int cmd = op[1];
            System.Text.StringBuilder dispBuff = new System.Text.StringBuilder();
            dispBuff.Append("cmd=[");
            switch (cmd)
            {
                case 0xA0:
                    {
                        dispBuff.Append("get-request]");
                    }
                    break;
                case 0xA1:
                    {
                        dispBuff.Append("getnext-request]");
                    }
                    break;
                case 0xA2:
                    {
                        dispBuff.Append("get-respons]");
                    }
                    break;
                case 0xA3:
                    {
                        dispBuff.Append("set-request]");
                    }
                    break;
                case 0xA4:
                    {
                        dispBuff.Append("trap]");
                    }
                    break;
                default:
                    break;
            }
            Logger.Debug(string.Format("{0}buff=[{1}]", m, dispBuff.ToString()));

            // request ID
            op[0] = op[3];
            GetField(data, op);
            int seqNo = 0x00;
            for (int i = 0; i < op[2]; i++)
            {
                seqNo = (seqNo << 8) + data[op[3]++];
            }
            // The request ID is only logged.
            Logger.Debug(string.Format("{0}resSeqNo=[{1}]", m, seqNo));
            op[0] = op[3];

            // Error Status
            GetField(data, op);
            int err = 0x00;
            for (int i = 0; i < op[2]; i++)
            {
                err = (err << 8) + data[op[3]++];
            }
            Logger.Debug(string.Format("{0}numOfErr=[{1}]", m, err));
            // Any nonzero error status throws SnmpObjectNotFoundException before any SnmpOid has
            // been updated.
            if (err > 0)
            {
                // エラー   例外送出
                throw new SnmpObjectNotFoundException("not support?");
            }
            op[0] = op[3];

            // Error Index
            GetField(data, op);
            int errIdx = 0x00;
            for (int i = 0; i < op[2]; i++)
            {
                errIdx = (errIdx << 8) + data[op[3]++];
            }
            Logger.Debug(string.Format("{0}errIdx=[{1}]", m, errIdx));
            op[0] = op[3];

            // Resource oids
            GetField(data, op);
            // One varbind is read per requested OID, so the reply must carry at least that many,
            // in the same order. The first GetField enters the varbind sequence and the second
            // reads the OID field.
            for (int i = 0; i < _snmpOid.Length; i++)
            {
                // length
                op[0] = op[3];
                GetField(data, op);
                op[0] = op[3];
                GetField(data, op);

                //Resource oid
                sbyte[] val1 = new sbyte[op[2]];
                for (int j = 0; j < op[2]; j++)
                {
                    val1[j] = data[op[3]++];
                }
                Logger.Debug(HexDump(m + "Resp oid : ", val1));

                // value
                op[0] = op[3];
                GetField(data, op);
                sbyte[] val2 = new sbyte[op[2]];
                for (int j = 0; j < op[2]; j++)
                {
                    //末尾のValue部分
                    val2[j] = data[op[3]++];
                }
                Logger.Debug(HexDump(m + "Resp val : ", val2));

                // get value
                _snmpOid[i].SetBytesValue(val1, op[1], val2);
            }
        }

        /// <summary>
        ///  コマンドパケットを送りレスポンスパケットを受信する
        /// </summary>
        /// <param name="timeoutSec"> int　タイムアウト（秒)</param>
        private void SendPacket(int timeoutSec)
        {
            // Uses a new UdpClient for each call, sends _commandPacket and waits up to timeoutSec
            // for a single datagram. Only SnmpObjectNotFoundException passes through unchanged;
            // any other failure, including a receive timeout, becomes an IOException that wraps
            // the original.
            string m = string.Format("Snmp[{0}] : SendPacket : ", _info);
            try
            {
                UdpClient sc = new UdpClient();
                //ipSt.port:161固定
                PacketSupport outPacket = new PacketSupport(ToByteArray(_commandPacket), _commandPacket.Length, new IPEndPoint(_agent, 161));
                // Receive blocks for at most timeoutSec seconds, then throws.
                sc.Client.ReceiveTimeout = timeoutSec * 1000;

                Send(sc, outPacket);
                sbyte[] inbuff = new sbyte[0x800];
                PacketSupport inPacket = new PacketSupport(ToByteArray(inbuff), 0x800);
                Receive(sc, out inPacket);

                // 受信データ長分を取り出す
                inbuff = ToSByteArray(inPacket.Data);
                // Exactly inPacket.Length bytes are copied into respData, which is the array
                // AnaryzeReceivedData parses.
                sbyte[] respData = new sbyte[inPacket.Length];
                for (int i = 0; i < inPacket.Length; i++)
                {
                    respData[i] = inbuff[i];
                }
                Logger.Debug(HexDump(m + "Resp packet : ", respData));

                // The client is closed before parsing, so a parse error cannot leave the socket
                // open.
                sc.Close();
                sc = null;

                AnaryzeReceivedData(respData);
            }
            catch (SnmpObjectNotFoundException)
            {
                throw;
            }
            catch (Exception e)
            {
                // 応答なし・受信エラーは呼び出し元へIOExceptionで通知する
                throw new System.IO.IOException(e.Message, e);
            }
        }

        /// <summary>
        /// パケットの受信
        /// </summary>
        /// <param name="tempClient"></param>
        /// <param name="packet"></param>
        private static void Receive(UdpClient tempClient, out PacketSupport packet)
        {
            // UdpClient.Receive fills in this any-address endpoint with the sender's address,
            // which is then stored on the packet. Any failure is rethrown as a plain Exception
            // carrying only the message, and SendPacket turns that into an IOException.
            var anyIp = new IPEndPoint(IPAddress.Any, 0);

            PacketSupport tempPacket;
            try
            {
                byte[] tempByteArray = tempClient.Receive(ref anyIp);
                tempPacket = new PacketSupport(tempByteArray, tempByteArray.Length);
                tempPacket.IPEndPoint = anyIp;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            packet = tempPacket;
        }

        /// <summary>
        /// パケットの送信
        /// </summary>
        /// <param name="tempClient">送信用のUDPClient</param>
        /// <param name="packet">送信するパケット</param>
        private static void Send(UdpClient tempClient, PacketSupport packet)
        {
            // Sends the first Length bytes of Data to the packet's endpoint as one datagram.
            tempClient.Send(packet.Data, packet.Length, packet.IPEndPoint);
        }
        /// <summary>
        /// Formats 16 bytes per line. Each line starts with header, then two-digit hex values, then
        /// an ASCII column in brackets. A short last line is padded with three spaces per missing
        /// byte.
        /// </summary>
        private static string HexDump(string header, sbyte[] data)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            for (int i = 0; i < data.Length; i += 0x10)
            {
                string asc = "[";
                if (!string.IsNullOrEmpty(header))
                {
                    sb.Append(header);
                }
                for (int j = 0; j < 0x10; j++)
                {
                    if ((i + j) < data.Length)
                    {
                        // Negative sbytes convert to eight hex digits, so -94 gives ffffffa2 and
                        // the last two digits keep a2. The leading '0' pads single-digit values.
                        string val2 = '0' + System.Convert.ToString((int)data[i + j], 0x10);
                        sb.Append(val2.Substring(val2.Length - 2) + " ");
                        // Bytes from 0x80 to 0xFF are negative here, so they also print as '.',
                        // along with control bytes below 0x20.
                        if (data[i + j] < 0x20)
                        {
                            asc += '.';
                        }
                        else
                        {
                            asc += ((char)data[i + j]).ToString();
                        }
                    }
                    else
                    {
                        sb.Append("   ");
                    }
                }

                sb.Append(asc);
                sb.Append("]\n");
            }
            return sb.ToString();
        }

        /// <summary>
        /// byte[] をsbyte[]に変換する、
        /// </summary>
        /// <param name="byteArray"></param>
        /// <returns></returns>
        private static sbyte[] ToSByteArray(byte[] byteArray)
        {
            // Converts each value while keeping its bit pattern, so 255 becomes -1. Null stays
            // null.
            sbyte[] retByte = null;
            if (byteArray != null)
            {
                retByte = new sbyte[byteArray.Length];
                for (int i = 0; i < byteArray.Length; i++)
                {
                    // byteとsbyteは値の範囲、符号の有無は違うが、データの形態は同じなのでキャスト
                    retByte[i] = (sbyte)byteArray[i];
                }
            }
            return retByte;
        }

        /// <summary>
        /// sbyteクラスのインスタンスを、byteクラスのインスタンスに変換する。
        /// </summary>
        /// <param name="sbyteArray">変換するsbyte[]の配列</param>
        /// <returns>変換後のbyte[]</returns>
        public static byte[] ToByteArray(sbyte[] sbyteArray)
        {
            // Converts each value while keeping its bit pattern, so -1 becomes 255. Null gives
            // null. SendPacket uses it to turn the request into a byte array for the socket.
            byte[] retByte = null;

            if (sbyteArray != null)
            {
                retByte = new byte[sbyteArray.Length];
                for (int iLp = 0; iLp < sbyteArray.Length; iLp++)
                {
                    // byteとsbyteは値の範囲、符号の有無は違うが、データの形態は同じなのでキャスト
                    retByte[iLp] = (byte)sbyteArray[iLp];
                }
            }
            return retByte;
        }


        /// <summary>
        /// 要求パケット送信
        /// getコマンドで要求を送信し、レスポンスを受信する。
        /// </summary>
        /// <param name="oid">状態取得したいOID</param>
        /// <param name="timeoutSec">タイムアウト設定時間（秒）</param>
        /// <returns>状態取得結果</returns>
        public virtual SnmpOid Get(string oid, int timeoutSec)
        {
            // Wraps the single OID in an array and returns the first entry of the filled array.
            string[] oids = new string[1];
            oids[0] = oid;
            Get(oids, timeoutSec);
            return _snmpOid[0];
        }

        /// <summary>
        /// 要求パケット送信
        /// getコマンドで要求を送信し、レスポンスを受信する。
        /// </summary>
        /// <param name="oid">状態取得したいOID（配列対応）</param>
        /// <param name="timeoutSec">タイムアウト設定時間（秒）</param>
        /// <returns>状態取得結果</returns>
        public virtual SnmpOid[] Get(string[] oid, int timeoutSec)
        {
            // Replaces _snmpOid, so SnmpOid objects returned by earlier calls are not updated by
            // later ones.
            _snmpOid = new SnmpOid[oid.Length];
            for (int i = 0; i < oid.Length; i++)
            {
                _snmpOid[i] = new SnmpOid(oid[i], Logger, _enco);
            }
            CreateCommandPacket(PrinterConstants.SnmpCmdGet);
            SendPacket(timeoutSec);
            return _snmpOid;
        }

        /// <summary>
        /// 要求パケット送信
        /// getnextコマンドで要求を送信し、レスポンスを受信する。
        /// </summary>
        /// <param name="oid">状態取得したいOID</param>
        /// <param name="timeoutSec">タイムアウト設定時間（秒）</param>
        /// <returns>状態取得結果</returns>
        public SnmpOid GetNext(string oid, int timeoutSec)
        {
            // getnext uses the same packet layout with one varbind. The reply's OID bytes are
            // passed to SetBytesValue along with its value.
            _snmpOid = new SnmpOid[1];
            _snmpOid[0] = new SnmpOid(oid, Logger, _enco);
            CreateCommandPacket(PrinterConstants.SnmpCmdGetNext);
            SendPacket(timeoutSec);
            return _snmpOid[0];
        }
    }

    /// <summary>
    /// Thrown by AnaryzeReceivedData when the agent reports a nonzero error status. SendPacket
    /// rethrows it unchanged, so callers can tell it apart from the IOException raised for timeouts
    /// and receive errors.
    /// </summary>
    [Serializable]
    public class SnmpObjectNotFoundException : Exception
    {
        public SnmpObjectNotFoundException()
        {
        }
        public SnmpObjectNotFoundException(string message)
            : base(message)
        {
        }
    }
}

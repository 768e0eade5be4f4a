/*
 * Converts SNMP object identifiers between three forms: text with a name prefix, dotted numeric
 * text, and BER-encoded bytes. It also decodes a value received for an OID. The second constructor
 * expands a leading name through the objectIdentifiers table and checks that the result is digits
 * and dots under 1.3.6.1. It then encodes the OID with ToBytes. SetBytesValue works the other way:
 * it decodes received OID content bytes to text, re-encodes them, and reads the value bytes by
 * their BER tag. NamedOid builds the named form, lazily in OidNamedString or at once in
 * SetBytesValue. Bytes are kept as sbyte, and ToByteArray turns them into byte arrays for APIs
 * that need them.
 */
using System;
using System.Linq;
using System.Text;
using Fit.Windows.Client.Logging;

namespace Fit.Windows.Client.Spooler
{
    /// <summary>
    /// SNMPのオブジェクト識別子をハンドリングします。
    /// </summary>
    /// <remarks>
    /// <br>Update history : 2012/01/27</br>
    /// <br>Revision      : 1.39</br>
    /// </remarks>
    /// <seealso cref="Fit.Windows.Client.Spooler.Printer"/>
    public class SnmpOid
    {
        #region 定数
        /// <summary>
        /// Each row holds a name, its definition as a parent name plus one arc, and the full
        /// numeric OID. ExtractOid matches column 0 and rewrites the OID with column 1, repeating
        /// until a digit leads. NamedOid matches column 2 to choose a name. The row count is taken
        /// as Length / 3 because Length on a rectangular array counts every cell.
        /// </summary>
        private static readonly String[,] objectIdentifiers = new string[,] 
        {
            { "iso",                "1",            "1"             },
            { "internet",           "iso.3.6.1",    "1.3.6.1"       },
            { "directory",          "internet.1",   "1.3.6.1.1"     },
            { "mgmt",               "internet.2",   "1.3.6.1.2."    },
            { "mib-2",              "mgmt.1",       "1.3.6.1.2.1"   },
            { "system",             "mib-2.1",      "1.3.6.1.2.1.1" },
            { "sysDescr",           "system.1",     "1.3.6.1.2.1.1.1"},
            { "experimental",       "internet.3",   "1.3.6.1.3"     },
            { "private",            "internet.4",   "1.3.6.1.4"     },
            { "enterprises",        "private.1",    "1.3.6.1.4.1"   },
            { "RicohPrivateMIB",    "enterprises.367", "1.3.6.1.4.1.367" },
            { "security",           "internet.5",   "1.3.6.1.5"     },
            { "snmpV2",             "internet.6",   "1.3.6.1.6"     },
            { "snmpDomains",        "snmpV2.1",     "1.3.6.1.6.1"   },
            { "snmpProxys",         "snmpV2.2",     "1.3.6.1.6.2"   },
            { "snmpModules",        "snmpV2.3",     "1.3.6.1.6.3" },
        };
        private PrinterConstants prtConst = new PrinterConstants();

        #endregion

        #region ローカル変数
        /// <summary>
        /// The OID is kept in three text forms: as passed in, with a name put in place of its
        /// longest known prefix, and fully numeric. The named form stays null until OidNamedString
        /// or SetBytesValue fills it.
        /// </summary>
        private String _oidOriginalString;	   //"iso.3.6..."
        private String _oidNamedString;		   //"internet..." 取得時生成
        private String _oidExtractedString;	   //"1.3.6..." 
        /// <summary>
        /// The BER encoding of the numeric OID from ToBytes, including tag and length.
        /// </summary>
        private sbyte[] _oidBytes;

        /// <summary>
        /// Only SetBytesValue fills the value fields. It first resets the int, bit count and string
        /// fields, so nothing from an earlier call carries over. Which field means anything depends
        /// on _oValueType.
        /// </summary>
        private int _oValueType;
        private sbyte[] _oValueBytes;
        private int _oValueInt;
        private int _oValueValidBits;	       // bitstring type only
        private String _oValueString;	       // octetstring type only
        private String _oValueOidNamedString;  // objectidentifier type only
        private String _oValueOidExtractedString; // objectidentifier type only
        /// <summary>
        /// Decodes octet-string values in SetBytesValue. It is given by whoever calls the
        /// constructor.
        /// </summary>
        private Encoding _enco;

        #endregion

        #region プロパティ

        /// <summary>
        /// Loggerインスタンスを取得または設定します。
        /// </summary>
        public ILogger Logger { get; private set; }

        /// <summary>
        /// 元のOID文字列を取得します。
        /// </summary>
        /// <value> 例1: iso.3.6.1.2.1.1.1.0、例2: 1.3.6.1.2.1.1.1.0</value>
        public virtual String OidOriginalString
        {
            get
            {
                return _oidOriginalString;
            }
        }

        /// <summary>
        /// 名前付きのOID文字列を取得します。
        /// </summary>
        /// <value> 例:  iso.3.6.1.2.1.1.1.0</value>
        public virtual String OidNamedString
        {
            get
            {
                // Computed once from the numeric form and then cached. It needs
                // _oidExtractedString to have been set by the second constructor or by
                // SetBytesValue, because NamedOid reads that field directly.
                if (_oidNamedString == null)
                    _oidNamedString = NamedOid(_oidExtractedString);
                return _oidNamedString;
            }
        }

        /// <summary>
        /// 正規化されたOID文字列を取得します。
        /// </summary>
        /// <value> 例:  1.3.6.1.2.1.1.1.0</value>
        public virtual String OidExtractedString
        {
            get
            {
                return _oidExtractedString;
            }
        }

        /// <summary>
        /// 内部形式のバイトストリームを取得します。
        /// </summary>
        /// <value> バイト配列</value>
        public virtual sbyte[] OidBytes
        {
            get
            {
                return _oidBytes;
            }
        }

        /// <summary>
        /// OIDに割り当てられたデータの型を取得します。
        /// </summary>
        /// <value> 戻り値が</value>
        /// <list type="table">
        /// <listheader><term>型</term><description>型名 { DataTypeInteger, DataTypeBitString,
        /// DataTypeOctetString, DataTypeNull, DataTypeObjectIdentifier };</description></listheader>
        /// </list>
        /// <br>2:0x02:"Integer", 3:0x03:"BitString",  4:0x04:"OctetString", 5:0x05:"Null",
        /// 	6:0x06:"ObjectIdentifier",  </br>
        public virtual int OValueType
        {
            get
            {
                return _oValueType;
            }
        }

        /// <summary>
        /// OIDに割り当てられた生データを取得します。
        /// </summary>
        /// <value> バイト配列</value>
        public virtual sbyte[] OValueBytes
        {
            get
            {
                return _oValueBytes;
            }
        }

        /// <summary>
        /// OIDに割り当てられた整数値を取得します。
        /// </summary>
        /// <value> 整数値</value>
        public virtual int OValueInt
        {
            get
            {
                return _oValueInt;
            }
        }

        /// <summary>
        /// OIDに割り当てられた文字列値を取得します。
        /// </summary>
        /// <value> 正規化されたOID文字列</value>
        public virtual String OValueString
        {
            get
            {
                return _oValueString;
            }
        }

        /// <summary>
        /// OIDに割り当てられた名前付きのOID文字列値を取得します。
        /// </summary>
        /// <value> 名前付きのOID文字列</value>
        public virtual String OValueOidNamedString
        {
            get
            {
                return _oValueOidNamedString;
            }
        }

        /// <summary>
        /// OIDに割り当てられた正規化されたOID文字列値を取得します。
        /// </summary>
        /// <value> 正規化されたOID文字列</value>
        public virtual String OValueOidExtractedString
        {
            get
            {
                return _oValueOidExtractedString;
            }
        }

        #endregion

        // Description: コンストラクタ
        /// <summary>
        /// 指定したデバッグ出力処理で<see cref="SnmpOid"/>クラスの新しいインスタンスを生成初期化します。
        /// </summary>
        /// <param name="logger">デバッグ出力処理</param>
        public SnmpOid(ILogger logger, Encoding enco)
        {
            // An instance built here has no OID until SetBytesValue is called. The logger must not
            // be null, because it is used at once.
            const String WHERE = "SnmpOid : Constructor : ";
            this.Logger = logger;
            _enco = enco;
            Logger.Debug(WHERE + "debugmode=[on]");
            return;
        }

        // Description: コンストラクタ
        /// <summary>
        /// 指定したパラメータで<see cref="SnmpOid"/>クラスの新しいインスタンスを生成初期化します。
        /// </summary>
        /// <param name="oid">変更となるオブジェクト識別子(OID)文字列。</param>
        /// <param name="logger">デバッグ出力処理</param>
        public SnmpOid(String oid, ILogger logger, Encoding enco)
        {
            // Rejects empty input and a leading or trailing dot before expansion. ExtractOid
            // indexes oid[0], and a trailing dot would leave an empty arc for Int32.Parse in
            // ToBytes.
            if (oid == null || oid.Length == 0)
                throw new ArgumentException("Object ID is NULL!");
            if (oid[0] == '.')
                throw new ArgumentException("Invalid object ID(1)!");
            if (oid[oid.Length - 1] == '.')
                throw new ArgumentException("Invalid object ID!");

            _oidOriginalString = oid;
            // An input that starts with a digit is returned unexpanded and unchecked, so the
            // character check below runs on the expanded string.
            _oidExtractedString = ExtractOid(_oidOriginalString);

            this.Logger = logger;
            _enco = enco;
            // Only digits and dots pass, so for example "1.3.6.1.x" throws here.
            for (int i = 0; i < _oidExtractedString.Length; i++)
            {
                if (_oidExtractedString[i] < '0' || _oidExtractedString[i] > '9')
                {
                    if (_oidExtractedString[i] != '.')
                        throw new ArgumentException("Invalid object ID!(2)");
                }
            }
            if (!_oidExtractedString.StartsWith("1.3.6.1."))
                throw new ArgumentException("Invalid object ID!");

            _oidBytes = ToBytes(_oidExtractedString);

            return;
        }

        // Description: 名前付きの oid を数値形式に展開する
        // @param oid
        // @return 
        // @throws Exception
        private String ExtractOid(String oid)
        {
            if (oid[0] >= '0' && oid[0] <= '9')
                return oid;

            try
            {
                // With no dot, IndexOf returns -1 and Substring throws
                // ArgumentOutOfRangeException. That exception is caught below, so the method ends
                // in the ArgumentException at the end. Names are compared case-insensitively under
                // the current culture.
                String ctrl = oid.Substring(0, oid.IndexOf('.'));
                String rest = oid.Substring(oid.IndexOf('.'));
                for (int i = 0; i < objectIdentifiers.Length / 3; i++)
                {
                    if (ctrl.Equals(objectIdentifiers[i, 0], StringComparison.CurrentCultureIgnoreCase))
                        return ExtractOid(objectIdentifiers[i, 1] + rest);
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                new ArgumentException("comma can't found!");
            }
            // Reached when the first label is unknown or has no dot.
            throw new ArgumentException("uum. I don't know [" + oid + "]");
        }

        // Description: oid を適した名称付きに変換する
        // @param oid
        // @return 
        private String NamedOid(String oid)
        {
            // Picks the table row whose numeric OID plus a dot is the longest prefix of oid, and
            // replaces that prefix with the row's name. Example: iso, internet, mib-2, system and
            // sysDescr all match "1.3.6.1.2.1.1.1.0". sysDescr is the longest, giving
            // "sysDescr.0".
            int index = -1;
            String normalString;
            for (int i = 0; i < objectIdentifiers.Length / 3; i++)
            {
                // The added dot keeps "1.3.6.1.2.1.1" from matching "1.3.6.1.2.1.10...", so only
                // whole arcs count.
                if (oid.StartsWith(objectIdentifiers[i, 2] + "."))
                {
                    if (index == -1)
                        index = i;
                    else
                    {
                        // Only a strictly longer match replaces the current one, so among matches
                        // of equal length the earlier row is kept.
                        if (objectIdentifiers[i, 2].Length > objectIdentifiers[index, 2].Length)
                            index = i;
                    }
                }
            }
            // With no match, the numeric string is returned as it is.
            if (index == -1)
            {
                normalString = oid;
            }
            else
            {
                int len = objectIdentifiers[index, 2].Length;
                normalString = objectIdentifiers[index, 0];
                // Substring(len) keeps the leading dot of the remaining arcs, so the name joins
                // them with a dot.
                normalString += oid.Substring(len);
            }
            return normalString;
        }

        // Description: oidStr を bytes 形式に変更
        // @param oidStr
        // @return 
        // @throws Exception
        private sbyte[] ToBytes(String oidStr)
        {
            // Content bytes are built in a 256-byte scratch array. Content longer than that throws
            // IndexOutOfRangeException.
            int index = 0;
            sbyte[] tmpOid = new sbyte[256];
            tmpOid[index++] = (sbyte)(0x2b);
            tmpOid[index++] = (sbyte)(0x06);
            tmpOid[index++] = (sbyte)(0x01);
            int size;
            sbyte[] octets;
            // Index 8 is just past "1.3.6.1.". Each pass parses one arc. The loop ends after the
            // last arc, because IndexOf then finds no dot and to becomes -1.
            int from = 8;
            int to = 8;
            while (to > 0)
            {
                to = oidStr.IndexOf('.', from);
                int i;
                if (to < 0)
                {
                    i = Int32.Parse(oidStr.Substring(from));
                }
                else
                {
                    i = Int32.Parse(oidStr.Substring(from,
                       (to) - (from)));
                }
                // Each arc is written in base 128, highest 7-bit group first, with the top bit set
                // on every byte except the last. Example: 367 is above 127, so it becomes (367 >>
                // 7) | 0x80 = 0x82, then 367 & 0x7F = 0x6F. The sbyte cast keeps only the low 8
                // bits of each shifted value.
                if (i > 16383)
                {
                    tmpOid[index++] = (sbyte)((i >> 14) | 0x80);
                    tmpOid[index++] = (sbyte)((i >> 7) | 0x80);
                    tmpOid[index++] = (sbyte)(i & 0x7F);
                }
                else if (i > 127)
                {
                    tmpOid[index++] = (sbyte)((i >> 7) | 0x80);
                    tmpOid[index++] = (sbyte)(i & 0x7F);
                }
                else
                {
                    tmpOid[index++] = (sbyte)i;
                }
                from = to + 1;
            }
            // Puts tag 0x06 and the content length in front. The length takes one byte when size
            // is at most 127. Otherwise it takes two bytes holding size in 7-bit groups, with the
            // top bit set on the first.
            size = index; index = 0;
            if (size > 127)
            {
                octets = new sbyte[3 + size];
                octets[index++] = (sbyte)DataTypeObjectIdentifier;
                octets[index++] = (sbyte)((size >> 7) | 0x80);
                octets[index++] = (sbyte)(size & 0x7F);
            }
            else
            {
                octets = new sbyte[2 + size];
                octets[index++] = (sbyte)DataTypeObjectIdentifier;
                octets[index++] = (sbyte)(size);
            }
            // Copies only the used part of the scratch array after the header.
            for (int i = 0; i < size; i++)
            {
                octets[index++] = tmpOid[i];
            }
            return octets;
        }

        // Description: SbyteをByteに変更
        public static byte[] ToByteArray(sbyte[] sbyteArray)
        {
            // Null input returns null. Each sbyte is reinterpreted bit for bit, so -1 becomes 255.
            byte[] bytes = null;
            if (sbyteArray != null)
            {
                bytes = new byte[sbyteArray.Length];
                for (int i = 0; i < sbyteArray.Length; i++)
                {
                    bytes[i] = (byte)sbyteArray[i];
                }
            }
            return bytes;
        }

        // @param oid
        // @param type
        // @param data
        public void SetBytesValue(sbyte[] oid, int type, sbyte[] data)
        {
            // oid holds OID content bytes without tag and length, type is the value's BER tag
            // byte, and data is the value content. The first content byte is skipped and taken to
            // mean 1.3, matching the 0x2B that ToBytes writes.
            const String WHERE = "SnmpOid : setBytesValue : ";
            StringBuilder sb = new StringBuilder("1.3");
            int subid = 0;
            int octet;
            StringBuilder debugStr;
            String tmpstr;

            for (int i = 1; i < oid.Length; i++)
            {
                // Turns the signed byte into the range 0 to 255 before testing the continuation
                // bit.
                if (oid[i] < 0)
                    octet = ((oid[i] & 0x7f) + 128);
                else
                    octet = oid[i];
                // A byte with the top bit set continues a multi-byte arc. Example: 0x82 then 0x6F
                // gives 2 << 7 = 256, then 256 + 0x6F = 367, which matches the encoding in
                // ToBytes.
                if ((octet & 0x80) == 0x80)
                {
                    subid <<= 7; // shift previous digits up 7 bits
                    octet &= 0x7F;
                    subid += (octet << 7); // place bottom 7 bits read into subid
                }
                else
                {
                    // last byte
                    subid += octet;
                    sb.Append("." + subid);
                    subid = 0; // reset it
                }
            }
            // Rebuilds both text forms and the encoded bytes from the decoded OID, replacing
            // whatever the constructor set. Logger must not be null, because it is used just
            // below.
            _oidExtractedString = sb.ToString();
            _oidNamedString = NamedOid(sb.ToString());
            _oidBytes = ToBytes(_oidExtractedString);
            Logger.Debug(String.Format("{0}extracted Oid=[{1}]", WHERE, _oidExtractedString));
            Logger.Debug(String.Format("{0}named Oid=[{1}]", WHERE, _oidNamedString));

            // data is copied, so later changes to the caller's array do not reach OValueBytes. A
            // null data throws here.
            _oValueBytes = new sbyte[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                _oValueBytes[i] = data[i];
            }
            _oValueInt = 0;
            _oValueValidBits = 0;
            _oValueString = null;
            _oValueOidNamedString = null;
            _oValueOidExtractedString = null;
            debugStr = new StringBuilder();
            // Only the low five bits, the tag number, choose the case, so class and constructed
            // bits in type are ignored. The default case stores type unmasked.
            int sntype = type & 0x1F;
            switch (sntype)
            {
                case (DataTypeInteger):
                    _oValueType = DataTypeInteger;
                    // A negative first byte starts the value at -1 so the shifts sign-extend.
                    // Example: data 0xFF 0x38 gives -1, then -256 + 255 = -1, then -256 + 56 =
                    // -200.
                    if (data.Length > 0 && data[0] < 0)
                        _oValueInt = -1;
                    for (int i = 0; i < data.Length; i++)
                    {
                        // The integer is built big-endian from a sign-extended start, with each
                        // byte then taken as unsigned, and more than four bytes overflows.
                        _oValueInt <<= 8;
                        if (data[i] < 0)
                            _oValueInt += (data[i] & 0x7f) + 128;
                        else
                            _oValueInt += data[i];
                    }
                    Logger.Debug(String.Format("{0}DataType:Integer value=[{1}]", WHERE, _oValueInt));
                    break;
                case (DataTypeBitString):
                    _oValueType = DataTypeBitString;
                    // The first content byte counts the unused bits in the last byte. Example:
                    // data 0x03 0xA0 gives (2 - 1) * 8 - 3 = 5 valid bits. Empty data throws
                    // IndexOutOfRangeException here.
                    _oValueValidBits = ((data.Length - 1) * 8) - data[0]; // octet 0th is valid bits
                    debugStr.Append("DataType:BitString value=[");
                    for (int i = 1; i < data.Length; i++)
                    {
                        // Adding a leading "0" and keeping the last two characters pads single hex
                        // digits. It also trims the ffffff sign fill that Convert.ToString gives
                        // for negative bytes. So 0x0A prints "0a" and -96 prints "a0".
                        tmpstr = "0" + Convert.ToString((int)data[i], 16);
                        debugStr.Append(tmpstr.Substring(tmpstr.Length - 2));
                    }
                    debugStr.Append(String.Format("] ValidBits=[{0}]", _oValueValidBits));
                    Logger.Debug(String.Format("{0}DataType:BitString value=[{1}]", WHERE, debugStr.ToString()));
                    break;
                case (DataTypeOctetString):
                    _oValueType = DataTypeOctetString;
                    // Decoded with the encoding passed to the constructor.
                    _oValueString = _enco.GetString(ToByteArray(data));
                    Logger.Debug(String.Format("{0}DataType:OctetString value=[{1}]", WHERE, _oValueString));
                    break;
                case (DataTypeNull):
                    _oValueType = DataTypeNull;
                    // A null value keeps no bytes, so OValueBytes is null for this type.
                    _oValueBytes = null;
                    Logger.Debug(String.Format("{0}DataType:Null", WHERE));
                    break;
                case (DataTypeObjectIdentifier):
                    _oValueType = DataTypeObjectIdentifier;
                    // Uses the same base-128 decoding as the OID above, applied to the value
                    // bytes. OValueString stays null for this type.
                    sb = new StringBuilder("1.3");
                    subid = 0;
                    for (int i = 1; i < data.Length; i++)
                    {
                        if (data[i] < 0)
                            octet = ((data[i] & 0x7f) + 128);
                        else
                            octet = data[i];
                        if ((octet & 0x80) == 0x80)
                        {
                            subid <<= 7; // shift previous digits up 7 bits
                            octet &= 0x7F;
                            subid += (octet << 7); // place bottom 7 bits read into subid
                        }
                        else
                        {
                            // last byte
                            subid += octet;
                            sb.Append("." + subid);
                            subid = 0; // reset it
                        }
                    }
                    _oValueOidExtractedString = sb.ToString();
                    _oValueOidNamedString = NamedOid(sb.ToString());
                    if (_oValueOidNamedString.Equals(_oValueOidExtractedString))
                    {
                        Logger.Debug(String.Format("{0}DataType:ObjectIdentifier value=[{1}]", WHERE, _oValueOidExtractedString));
                        Logger.Debug(String.Format("{0}DataType:ObjectIdentifier value=[{1}({2})]",
                              WHERE, _oValueOidNamedString, _oValueOidExtractedString));
                    }
                    break;
                default:
                    // For unknown tags the full type byte is kept, and only OValueBytes holds the
                    // value.
                    _oValueType = type;
                    debugStr.Append("DataType:Unknown type=[");
                    tmpstr = "0" + Convert.ToString(type, 16);
                    debugStr.Append(tmpstr.Substring(tmpstr.Length - 2));
                    debugStr.Append("] value=[");
                    for (int i = 0; i < data.Length; i++)
                    {
                        tmpstr = "0" + Convert.ToString((int)data[i], 16);
                        debugStr.Append(tmpstr.Substring(tmpstr.Length - 2));
                    }
                    debugStr.Append("]");
                    Logger.Debug(String.Format("{0}DataType:Unknown value=[{1}]", WHERE, debugStr.ToString()));
                    break;
            }
            return;
        }

        /// <summary>
        /// These are the BER universal tag numbers for INTEGER, BIT STRING, OCTET STRING, NULL and
        /// OBJECT IDENTIFIER. ToBytes writes 0x06 as the OID tag, and SetBytesValue compares tag
        /// numbers against these.
        /// </summary>
        public const int DataTypeInteger = 0x02;
        public const int DataTypeBitString = 0x03;
        public const int DataTypeOctetString = 0x04;
        public const int DataTypeNull = 0x05;
        public const int DataTypeObjectIdentifier = 0x06;
    }
}

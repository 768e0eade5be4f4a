/*
 * Declares the Win32 entry points and interop layouts used for printing. Spooler calls from
 * winspool.drv open printers, enumerate them and their jobs, query paper capabilities, edit
 * DEVMODE data and write raw bytes. GDI calls from gdi32.dll create printer device contexts,
 * bracket documents and pages, and replay enhanced metafiles. user32.dll calls adjust window
 * styles, icons and system menus, and kernel32.dll calls format error text and handle global
 * memory. Every import sets SetLastError, so Marshal.GetLastWin32Error is meaningful right after a
 * failing call. The class is unsafe because ResetDC takes a raw DEVMODE pointer.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Fit.Windows.Client.Print
{
    /// <summary>
    /// 印刷処理で利用する Win32 API (winspool.drv, gdi32.dll, user32.dll, kernel32.dll) の宣言です。
    /// </summary>
    /// <remarks>
    /// 文字列を扱う API は Unicode 版 (末尾 W) のエントリポイントを呼び出します。
    /// </remarks>
    public static unsafe class Win32Wrapper
    {
        #region 定数

        /// <summary>DocumentProperties: 出力バッファに DEVMODE を書き込む</summary>
        public const int DM_OUT_BUFFER = 2;
        /// <summary>DocumentProperties: ドライバのプロパティダイアログを表示する</summary>
        public const int DM_IN_PROMPT = 4;
        /// <summary>DocumentProperties: 入力バッファの DEVMODE を取り込む</summary>
        public const int DM_IN_BUFFER = 8;

        /// <summary>ダイアログの OK</summary>
        public const int IDOK = 1;

        /// <summary>DEVMODE.dmPaperSize: ユーザー定義の用紙 (DMPAPER_USER)</summary>
        public const short DMPAPER_USER = 256;

        /// <summary>エラーコード: ファイルが見つからない (既定のプリンタが無い)</summary>
        public const int ERROR_FILE_NOT_FOUND = 2;
        /// <summary>エラーコード: バッファが不足している</summary>
        public const int ERROR_INSUFFICIENT_BUFFER = 122;

        /// <summary>GetWindowLong/SetWindowLong: 拡張ウィンドウスタイル</summary>
        public const int GWL_EXSTYLE = -20;

        /// <summary>SetWindowPos: サイズを変えない</summary>
        public const uint SWP_NOSIZE = 0x0001;
        /// <summary>SetWindowPos: 位置を変えない</summary>
        public const uint SWP_NOMOVE = 0x0002;
        /// <summary>SetWindowPos: Z オーダーを変えない</summary>
        public const uint SWP_NOZORDER = 0x0004;
        /// <summary>SetWindowPos: フレームの変更を通知する</summary>
        public const uint SWP_FRAMECHANGED = 0x0020;

        /// <summary>ウィンドウのアイコンを設定するメッセージ</summary>
        public const uint WM_SETICON = 0x0080;

        /// <summary>RemoveMenu: 位置で指定する</summary>
        public const uint MF_BYPOSITION = 0x0400;
        /// <summary>RemoveMenu: 削除する (コマンド ID で指定)</summary>
        public const uint MF_REMOVE = 0x1000;

        /// <summary>システムメニュー: サイズ変更</summary>
        public const uint SC_SIZE = 0xF000;
        /// <summary>システムメニュー: 最小化</summary>
        public const uint SC_MINIMIZE = 0xF020;
        /// <summary>システムメニュー: 最大化</summary>
        public const uint SC_MAXIMIZE = 0xF030;
        /// <summary>システムメニュー: 元のサイズに戻す</summary>
        public const uint SC_RESTORE = 0xF120;

        #endregion

        #region 列挙型

        /// <summary>
        /// EnumPrinters の列挙対象
        /// </summary>
        [Flags]
        public enum PrinterEnumFlags : uint
        {
            /// <summary>
            /// Combining both flags lists local printers plus the user's network printer
            /// connections.
            /// </summary>
            PRINTER_ENUM_LOCAL = 0x00000002,
            PRINTER_ENUM_CONNECTIONS = 0x00000004,
        }

        /// <summary>
        /// DeviceCapabilities の取得項目
        /// </summary>
        public enum DeviceCapabilitiesFlags : ushort
        {
            /// <summary>用紙の番号一覧 (WORD 配列)</summary>
            DC_PAPERS = 2,
            /// <summary>用紙の寸法一覧 (POINT 配列、0.1mm 単位)</summary>
            DC_PAPERSIZE = 3,
            /// <summary>給紙ビンの番号一覧 (WORD 配列)</summary>
            DC_BINS = 6,
            /// <summary>給紙ビンの名前一覧 (24 文字固定長)</summary>
            DC_BINNAMES = 12,
        }

        /// <summary>
        /// JOB_INFO_1.Status のビット
        /// </summary>
        [Flags]
        public enum JOB_STATUS
        {
            /// <summary>
            /// Several bits can be set at once, for example 0x18 is SPOOLING and PRINTING together,
            /// so test with a bitwise AND rather than equality.
            /// </summary>
            PAUSED = 0x00000001,
            ERROR = 0x00000002,
            DELETING = 0x00000004,
            SPOOLING = 0x00000008,
            PRINTING = 0x00000010,
            OFFLINE = 0x00000020,
            PAPEROUT = 0x00000040,
            PRINTED = 0x00000080,
            DELETED = 0x00000100,
            BLOCKED_DEVQ = 0x00000200,
            USER_INTERVENTION = 0x00000400,
            RESTART = 0x00000800,
            COMPLETE = 0x00001000,
            RETAINED = 0x00002000,
            RENDERING_LOCALLY = 0x00004000,
        }

        /// <summary>
        /// DEVMODE.dmFields のビット (DM_*)
        /// </summary>
        [Flags]
        public enum DM : uint
        {
            /// <summary>
            /// Each bit marks the DEVMODE member of the same name as valid. DocumentProperties and
            /// drivers ignore members whose bit is clear.
            /// </summary>
            Orientation = 0x00000001,
            PaperSize = 0x00000002,
            /// <summary>
            /// PaperLength and PaperWidth refer to dmPaperLength and dmPaperWidth, in tenths of a
            /// millimetre, and take effect with DMPAPER_USER.
            /// </summary>
            PaperLength = 0x00000004,
            PaperWidth = 0x00000008,
            Scale = 0x00000010,
            DefaultSource = 0x00000200,
            Duplex = 0x00001000,
        }

        #endregion

        #region 構造体

        /// <summary>
        /// StartDoc に渡すドキュメント情報
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public class DOCINFO
        {
            /// <summary>
            /// cbSize must hold the marshalled size of this class (Marshal.SizeOf) before StartDoc
            /// is called. DOCINFO is a class, so it is passed by reference.
            /// </summary>
            public int cbSize;
            public string lpszDocName;
            /// <summary>
            /// A null value sends output to the device, and a file name redirects it to that file.
            /// </summary>
            public string lpszOutput;
            public string lpszDatatype;
            public int fwType;
        }

        /// <summary>
        /// StartDocPrinter (レベル 1) に渡すドキュメント情報 (Unicode 版の DOC_INFO_1W として渡します)
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public class DOCINFOA
        {
            /// <summary>
            /// Despite the name, the strings marshal as UTF-16 because of CharSet.Unicode, which
            /// matches StartDocPrinterW at level 1.
            /// </summary>
            public string pDocName;
            public string pOutputFile;
            public string pDataType;
        }

        /// <summary>
        /// 矩形
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            /// <summary>
            /// PlayEnhMetaFile stretches the metafile to fit this rectangle, given in logical units
            /// of the target DC.
            /// </summary>
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        /// <summary>
        /// OpenPrinter に渡す既定値
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct PRINTER_DEFAULTS
        {
            /// <summary>
            /// Pointers rather than strings let callers pass IntPtr.Zero for the data type or
            /// DEVMODE. DesiredAccess holds the access rights requested.
            /// </summary>
            public IntPtr pDatatype;
            public IntPtr pDevMode;
            public uint DesiredAccess;
        }

        /// <summary>
        /// プリンタ情報 (レベル 2)。文字列は取り出した値を保持します。
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct PRINTER_INFO_2
        {
            /// <summary>
            /// Suited to Marshal.PtrToStructure, which copies each string out, so the values
            /// outlive the spooler buffer.
            /// </summary>
            public string pServerName;
            public string pPrinterName;
            public string pShareName;
            public string pPortName;
            public string pDriverName;
            public string pComment;
            public string pLocation;
            /// <summary>
            /// Stays a raw pointer into the buffer that GetPrinter or EnumPrinters filled, and is
            /// valid only while that buffer is allocated.
            /// </summary>
            public IntPtr pDevMode;
            public string pSepFile;
            public string pPrintProcessor;
            public string pDatatype;
            public string pParameters;
            public IntPtr pSecurityDescriptor;
            public int Attributes;
            public int Priority;
            public int DefaultPriority;
            public int StartTime;
            public int UntilTime;
            public int Status;
            public int cJobs;
            public int AveragePPM;
        }

        /// <summary>
        /// プリンタ情報 (レベル 2) をバッファ上のまま読むための形。文字列はポインタのままです。
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct PRINTER_INFO_2_TMP
        {
            /// <summary>
            /// Same layout as PRINTER_INFO_2, 13 pointers followed by 8 DWORDs, so Marshal.SizeOf
            /// gives the element stride of an EnumPrinters array. Strings are then read on demand
            /// with Marshal.PtrToStringUni.
            /// </summary>
            public IntPtr pServerName;
            public IntPtr pPrinterName;
            public IntPtr pShareName;
            public IntPtr pPortName;
            public IntPtr pDriverName;
            public IntPtr pComment;
            public IntPtr pLocation;
            public IntPtr pDevMode;
            public IntPtr pSepFile;
            public IntPtr pPrintProcessor;
            public IntPtr pDatatype;
            public IntPtr pParameters;
            public IntPtr pSecurityDescriptor;
            public uint Attributes;
            public uint Priority;
            public uint DefaultPriority;
            public uint StartTime;
            public uint UntilTime;
            public uint Status;
            public uint cJobs;
            public uint AveragePPM;
        }

        /// <summary>
        /// ジョブ情報 (レベル 1)
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct JOB_INFO_1
        {
            /// <summary>
            /// Sequential layout of JOB_INFO_1. Submitted holds the SYSTEMTIME words in the order
            /// year, month, day of week, day, hour, minute, second, milliseconds.
            /// </summary>
            public uint JobId;
            public string pPrinterName;
            public string pMachineName;
            public string pUserName;
            public string pDocument;
            public string pDatatype;
            public string pStatus;
            /// <summary>
            /// Holds JOB_STATUS bits, which can be combined.
            /// </summary>
            public uint Status;
            public uint Priority;
            public uint Position;
            public uint TotalPages;
            public uint PagesPrinted;
            /// <summary>SYSTEMTIME (WORD × 8)</summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public ushort[] Submitted;
        }

        /// <summary>
        /// デバイスモード (DEVMODEW、プリンタ用の共用体メンバ)
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct DEVMODE
        {
            /// <summary>
            /// The fixed 32-character fields occupy 64 bytes. On the way to native code ByValTStr
            /// keeps at most 31 characters plus the terminator.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string dmDeviceName;
            public ushort dmSpecVersion;
            public ushort dmDriverVersion;
            /// <summary>
            /// dmSize covers only this public part. dmDriverExtra bytes of private driver data
            /// follow it, so a full copy needs a buffer of dmSize + dmDriverExtra bytes, and
            /// marshalling only this struct drops that data.
            /// </summary>
            public ushort dmSize;
            public ushort dmDriverExtra;
            /// <summary>
            /// Holds DM bits saying which of the members below the driver should honour.
            /// </summary>
            public DM dmFields;
            public short dmOrientation;
            /// <summary>
            /// Holds a DMPAPER_* number, or a driver-specific one. DMPAPER_USER (256) switches to
            /// dmPaperWidth and dmPaperLength.
            /// </summary>
            public short dmPaperSize;
            /// <summary>
            /// dmPaperLength and dmPaperWidth are in tenths of a millimetre.
            /// </summary>
            public short dmPaperLength;
            public short dmPaperWidth;
            public short dmScale;
            public short dmCopies;
            public short dmDefaultSource;
            public short dmPrintQuality;
            public short dmColor;
            public short dmDuplex;
            public short dmYResolution;
            public short dmTTOption;
            public short dmCollate;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string dmFormName;
            /// <summary>
            /// From here on the members belong to displays or to later DEVMODE versions, and are
            /// kept so the layout and dmSize match DEVMODEW.
            /// </summary>
            public ushort dmLogPixels;
            public uint dmBitsPerPel;
            public uint dmPelsWidth;
            public uint dmPelsHeight;
            public uint dmDisplayFlags;
            public uint dmDisplayFrequency;
            public uint dmICMMethod;
            public uint dmICMIntent;
            public uint dmMediaType;
            public uint dmDitherType;
            public uint dmReserved1;
            public uint dmReserved2;
            public uint dmPanningWidth;
            public uint dmPanningHeight;
        }

        #endregion

        #region winspool.drv

        /// <summary>
        /// The handle returned must be released with ClosePrinter. This overload passes a filled
        /// PRINTER_DEFAULTS.
        /// </summary>
        [DllImport("winspool.drv", EntryPoint = "OpenPrinterW", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
        public static extern bool OpenPrinter(string pPrinterName, out IntPtr phPrinter, ref PRINTER_DEFAULTS pDefault);

        /// <summary>
        /// This overload accepts IntPtr.Zero when no defaults are wanted.
        /// </summary>
        [DllImport("winspool.drv", EntryPoint = "OpenPrinterW", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
        public static extern bool OpenPrinter(string pPrinterName, out IntPtr phPrinter, IntPtr pDefault);

        /// <summary>
        /// 既定値を数値 (0 = 既定値なし) で渡す OpenPrinter です。ポインタ幅で呼び出します。
        /// </summary>
        public static bool OpenPrinter(string pPrinterName, out IntPtr phPrinter, int pDefault)
        {
            // new IntPtr(int) widens to pointer size, so 0 becomes a null pointer on both 32- and
            // 64-bit processes.
            return OpenPrinter(pPrinterName, out phPrinter, new IntPtr(pDefault));
        }

        [DllImport("winspool.drv", EntryPoint = "ClosePrinter", ExactSpelling = true, SetLastError = true)]
        public static extern bool ClosePrinter(IntPtr hPrinter);

        /// <summary>
        /// Level must be 1 to match the DOC_INFO_1 layout. The return value is the job ID, or 0 on
        /// failure.
        /// </summary>
        [DllImport("winspool.drv", EntryPoint = "StartDocPrinterW", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
        public static extern int StartDocPrinter(IntPtr hPrinter, int Level, [In] DOCINFOA pDocInfo);

        [DllImport("winspool.drv", EntryPoint = "EndDocPrinter", ExactSpelling = true, SetLastError = true)]
        public static extern bool EndDocPrinter(IntPtr hPrinter);

        /// <summary>
        /// Valid only between StartDocPrinter and EndDocPrinter. pcWritten can be less than cbBuf,
        /// so callers should compare the two.
        /// </summary>
        [DllImport("winspool.drv", EntryPoint = "WritePrinter", ExactSpelling = true, SetLastError = true)]
        public static extern bool WritePrinter(IntPtr hPrinter, IntPtr pBuf, int cbBuf, out int pcWritten);

        /// <summary>
        /// Used in two calls. A first call with cbBuf 0 fails with ERROR_INSUFFICIENT_BUFFER and
        /// sets pcbNeeded, then the buffer is allocated and the call repeated.
        /// </summary>
        [DllImport("winspool.drv", EntryPoint = "GetPrinterW", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
        public static extern bool GetPrinter(IntPtr hPrinter, uint Level, IntPtr pPrinter, uint cbBuf, out uint pcbNeeded);

        /// <summary>
        /// Uses the same two-call sizing. pcReturned gives the number of structures, and the
        /// strings they point to lie later in the same buffer.
        /// </summary>
        [DllImport("winspool.drv", EntryPoint = "EnumPrintersW", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
        public static extern bool EnumPrinters(PrinterEnumFlags Flags, string Name, uint Level, IntPtr pPrinterEnum, uint cbBuf, ref uint pcbNeeded, ref uint pcReturned);

        /// <summary>
        /// pcchBuffer counts characters including the terminator. Too small a buffer gives
        /// ERROR_INSUFFICIENT_BUFFER with the needed count, and a missing default printer gives
        /// ERROR_FILE_NOT_FOUND.
        /// </summary>
        [DllImport("winspool.drv", EntryPoint = "GetDefaultPrinterW", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
        public static extern bool GetDefaultPrinter(StringBuilder pszBuffer, ref int pcchBuffer);

        /// <summary>
        /// Returns a BOOL as an int, nonzero on success, and is sized in two calls like GetPrinter.
        /// </summary>
        [DllImport("winspool.drv", EntryPoint = "GetJobW", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
        public static extern int GetJob(IntPtr hPrinter, int JobId, int Level, IntPtr pJob, int cbBuf, ref int pcbNeeded);

        /// <summary>
        /// fMode 0 returns the full DEVMODE size in bytes. DM_OUT_BUFFER writes the output,
        /// DM_IN_BUFFER merges the input's flagged fields, and DM_IN_PROMPT shows the driver
        /// dialog, returning IDOK when confirmed. Negative values mean failure.
        /// </summary>
        [DllImport("winspool.drv", EntryPoint = "DocumentPropertiesW", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
        public static extern int DocumentProperties(IntPtr hWnd, IntPtr hPrinter, string pDeviceName, IntPtr pDevModeOutput, IntPtr pDevModeInput, int fMode);

        /// <summary>
        /// [Out] copies the filled bytes back into the managed array, and [In] only sends the input
        /// array.
        /// </summary>
        [DllImport("winspool.drv", EntryPoint = "DocumentPropertiesW", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
        public static extern int DocumentProperties(IntPtr hWnd, IntPtr hPrinter, string pDeviceName, [Out] byte[] pDevModeOutput, [In] byte[] pDevModeInput, int fMode);

        /// <summary>
        /// A null pOutput returns the entry count and -1 signals failure. DC_PAPERSIZE fills 8-byte
        /// POINTs in tenths of a millimetre, and DC_BINNAMES fills 24-character name slots.
        /// </summary>
        [DllImport("winspool.drv", EntryPoint = "DeviceCapabilitiesW", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
        public static extern int DeviceCapabilities(string pDevice, string pPort, DeviceCapabilitiesFlags fwCapability, IntPtr pOutput, IntPtr pDevMode);

        /// <summary>
        /// Fits the WORD lists from DC_PAPERS and DC_BINS. The array must already hold as many
        /// items as the counting call returned.
        /// </summary>
        [DllImport("winspool.drv", EntryPoint = "DeviceCapabilitiesW", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
        public static extern int DeviceCapabilities(string pDevice, string pPort, DeviceCapabilitiesFlags fwCapability, [Out] ushort[] pOutput, IntPtr pDevMode);

        #endregion

        #region gdi32.dll

        /// <summary>
        /// lpInitData may point to a DEVMODE that sets up the context. The returned DC must be
        /// released with DeleteDC.
        /// </summary>
        [DllImport("gdi32.dll", EntryPoint = "CreateDCW", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
        public static extern IntPtr CreateDC(string lpszDriver, string lpszDevice, string lpszOutput, IntPtr lpInitData);

        /// <summary>
        /// Creates an information context, which can be queried with GetDeviceCaps but not drawn
        /// on.
        /// </summary>
        [DllImport("gdi32.dll", EntryPoint = "CreateICW", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
        public static extern IntPtr CreateIC(string lpszDriver, string lpszDevice, string lpszOutput, IntPtr lpInitData);

        [DllImport("gdi32.dll", EntryPoint = "DeleteDC", ExactSpelling = true, SetLastError = true)]
        public static extern bool DeleteDC(IntPtr hdc);

        /// <summary>
        /// Returns a job ID greater than 0 on success. Each page must then be wrapped in StartPage
        /// and EndPage before EndDoc closes the job.
        /// </summary>
        [DllImport("gdi32.dll", EntryPoint = "StartDocW", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
        public static extern int StartDoc(IntPtr hdc, [In] DOCINFO lpdi);

        [DllImport("gdi32.dll", EntryPoint = "EndDoc", ExactSpelling = true, SetLastError = true)]
        public static extern int EndDoc(IntPtr hdc);

        [DllImport("gdi32.dll", EntryPoint = "StartPage", ExactSpelling = true, SetLastError = true)]
        public static extern int StartPage(IntPtr hdc);

        [DllImport("gdi32.dll", EntryPoint = "EndPage", ExactSpelling = true, SetLastError = true)]
        public static extern int EndPage(IntPtr hdc);

        /// <summary>
        /// nIndex takes GDI indexes such as HORZRES (8) or LOGPIXELSX (88).
        /// </summary>
        [DllImport("gdi32.dll", EntryPoint = "GetDeviceCaps", ExactSpelling = true, SetLastError = true)]
        public static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

        /// <summary>
        /// Applies a new DEVMODE to an existing printer DC, for example to change paper between
        /// pages. It returns the DC, or null on failure.
        /// </summary>
        [DllImport("gdi32.dll", EntryPoint = "ResetDCW", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
        public static extern IntPtr ResetDC(IntPtr hdc, void* lpInitData);

        /// <summary>
        /// nSize is the byte count of lpData. The returned handle has to be freed with
        /// DeleteEnhMetaFile.
        /// </summary>
        [DllImport("gdi32.dll", EntryPoint = "SetEnhMetaFileBits", ExactSpelling = true, SetLastError = true)]
        public static extern IntPtr SetEnhMetaFileBits(int nSize, byte[] lpData);

        /// <summary>
        /// Returns nonzero on success.
        /// </summary>
        [DllImport("gdi32.dll", EntryPoint = "PlayEnhMetaFile", ExactSpelling = true, SetLastError = true)]
        public static extern int PlayEnhMetaFile(IntPtr hdc, IntPtr hemf, ref RECT lpRect);

        [DllImport("gdi32.dll", EntryPoint = "DeleteEnhMetaFile", ExactSpelling = true, SetLastError = true)]
        public static extern bool DeleteEnhMetaFile(IntPtr hemf);

        #endregion

        #region user32.dll

        /// <summary>
        /// uiFlags 0 counts GDI objects and 1 counts USER objects held by the process.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetGuiResources", ExactSpelling = true, SetLastError = true)]
        public static extern uint GetGuiResources(IntPtr hProcess, uint uiFlags);

        /// <summary>
        /// Combined with GWL_EXSTYLE it reads the extended style bits.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetWindowLongW", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
        public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        /// <summary>
        /// Returns the previous value. A zero result is only an error if GetLastWin32Error is
        /// nonzero. Frame-related style changes show only after SetWindowPos with SWP_FRAMECHANGED
        /// together with SWP_NOMOVE, SWP_NOSIZE and SWP_NOZORDER (0x27).
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SetWindowLongW", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
        public static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll", EntryPoint = "SetWindowPos", ExactSpelling = true, SetLastError = true)]
        public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

        /// <summary>
        /// For WM_SETICON, wParam 0 selects the small icon and 1 the large one, and lParam carries
        /// the icon handle.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SendMessageW", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
        public static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// With bRevert false it returns the window's menu for editing, while true restores the
        /// default menu.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetSystemMenu", ExactSpelling = true, SetLastError = true)]
        public static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        /// <summary>
        /// Returns -1 on failure. With MF_BYPOSITION, positions shift down after each removal.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetMenuItemCount", ExactSpelling = true, SetLastError = true)]
        public static extern int GetMenuItemCount(IntPtr hMenu);

        /// <summary>
        /// Without MF_BYPOSITION in uFlags, uPosition is read as a command ID such as SC_SIZE.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "RemoveMenu", ExactSpelling = true, SetLastError = true)]
        public static extern bool RemoveMenu(IntPtr hMenu, uint uPosition, uint uFlags);

        /// <summary>
        /// Redraws the menu bar so that menu changes take effect.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "DrawMenuBar", ExactSpelling = true, SetLastError = true)]
        public static extern bool DrawMenuBar(IntPtr hWnd);

        #endregion

        #region kernel32.dll

        /// <summary>
        /// Turns an error code, such as one from GetLastWin32Error, into text. nSize is the
        /// StringBuilder capacity in characters, and a return of 0 means failure.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "FormatMessageW", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
        public static extern uint FormatMessage(uint dwFlags, IntPtr lpSource, uint dwMessageId, uint dwLanguageId, StringBuilder lpBuffer, int nSize, IntPtr Arguments);

        /// <summary>
        /// Returns a pointer to the memory behind an HGLOBAL. Each lock must be paired with
        /// GlobalUnlock before the handle is freed.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GlobalLock", ExactSpelling = true, SetLastError = true)]
        public static extern IntPtr GlobalLock(IntPtr hMem);

        [DllImport("kernel32.dll", EntryPoint = "GlobalUnlock", ExactSpelling = true, SetLastError = true)]
        public static extern bool GlobalUnlock(IntPtr hMem);

        /// <summary>
        /// Returns IntPtr.Zero on success and the same handle on failure.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GlobalFree", ExactSpelling = true, SetLastError = true)]
        public static extern IntPtr GlobalFree(IntPtr hMem);

        #endregion
    }
}

/*
 * Builds the printer DEVMODE for a print job and applies it to a device context. Options read once
 * in the constructor (copy count, paper-selection mode, inch mode, registry prefix) steer every
 * later call. SetDeviceModeStructureEx gets a base DEVMODE, either the driver default or the bytes
 * the caller kept from an earlier call. It runs that DEVMODE through SetTray and then
 * SetPaperInfo, which sets paper size, scale, orientation and duplex. It then passes the result to
 * the driver through DocumentProperties and calls ResetDC with what the driver returned. Driver
 * query failures are logged and stored in ErrorInfo, and the device context passed in is returned
 * unchanged.
 */
using System;
using System.Collections;
using System.Drawing.Printing;
using System.IO;
using System.Runtime.InteropServices;
using Fit.Windows.Client.Logging;
using Fit.Windows.Client.Properties;
using Fit.Windows.Client.Util;
using Fit.Windows.Data;
using Fit.Windows.Data.Types;

namespace Fit.Windows.Client.Print
{
    partial class DmPrinterSettings
    {
        /// <summary>
        /// Copies
        /// </summary>
        private short Copies;

        /// <summary>
        /// ILogger
        /// </summary>
        public ILogger Logger { get; private set; }

        /// <summary>
        /// WinProfile
        /// </summary>
        public WinProfile Profile { get; private set; }

        /// <summary>
        /// 印刷:印刷先のプリンタのユーザー定義の用紙に対して、横長の用紙をセットできる
        /// </summary>
        public bool IsSwapXYOnDmPaperUser { get; private set; }

        /// <summary>
        /// 用紙サイズの選択方式
        /// </summary>
        public int SelectPaperMode { get; private set; }

        /// <summary>
        /// Inch float値の単位変換用
        /// </summary>
        public PrinterUnit PrinterUnit { get; private set; }

        /// <summary>
        /// ErrorInfo
        /// </summary>
        public IDictionary ErrorInfo { get; private set; }

        /// <summary>
        /// CPIに使用するレジストリのプリンタ名に付加する接頭文字
        /// </summary>
        public string CPIDefine { get; private set; }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="profile"></param>
        public DmPrinterSettings(ILogger logger, WinProfile profile)
        {
            // These defaults apply when no properties dictionary is given: no XY swap,
            // paper-selection mode 0, and sizes in tenths of a millimetre. Copies stays 0 and
            // CPIDefine stays null, so the driver's copy count and the plain printer name are
            // used.
            Logger = logger;
            Profile = profile;
            IsSwapXYOnDmPaperUser = false;
            SelectPaperMode = 0;
            PrinterUnit = PrinterUnit.TenthsOfAMillimeter;
        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="profile"></param>
        /// <param name="properties"></param>
        public DmPrinterSettings(ILogger logger, WinProfile profile, IDictionary properties)
            : this(logger, profile)
        {
            // IsSwapXYOnDmPaperUser must hold a boxed bool, because the direct cast throws for
            // anything else. The other entries go through Convert and accept any convertible
            // value.
            IsSwapXYOnDmPaperUser = (bool)properties["IsSwapXYOnDmPaperUser"];
            SelectPaperMode = Convert.ToInt32(properties["SelectPaperMode"]);

            // Inch mode switches the unit to Display, which in System.Drawing.Printing means
            // hundredths of an inch.
            if (Convert.ToBoolean(properties["IsPaperSizeInchMode"]))
            {
                PrinterUnit = PrinterUnit.Display;
            }

            // The prefix is optional. Without it CPIDefine stays null and GetOutputBin looks up
            // the tray under the bare printer name.
            if (properties.Contains("PrinterPrefix"))
            {
                CPIDefine = Convert.ToString(properties["PrinterPrefix"]);
            }

            // ConvertShort turns a missing or unparsable value into 0. A bad entry therefore
            // leaves the driver's copy count in place instead of failing construction.
            Copies = ConvertShort(properties["Copies"]);
        }

        /// <summary>
        /// Initialize DM settings. Set Tray info & Paper info.
        /// </summary>
        /// <param name="hDC"></param>
        /// <param name="lpPaperInfo"></param>
        /// <param name="hPrinter"></param>
        /// <param name="pcPrinterName"></param>
        /// <param name="buffer_devMode_in"></param>
        /// <param name="buffer_devMode_out"></param>
        /// <param name="pcPortName"></param>
        /// <param name="nTrayMode"></param>
        /// <param name="ignoreTrayInfo"></param>
        /// <param name="repeatUse"></param>
        /// <param name="hWnd"></param>
        /// <returns></returns>
        public unsafe IntPtr SetDeviceModeStructureEx(IntPtr hDC, EmfHeader lpPaperInfo, IntPtr hPrinter, string pcPrinterName, ref byte[] buffer_devMode_in, out byte[] buffer_devMode_out, string pcPortName, int nTrayMode, bool ignoreTrayInfo, bool repeatUse, IntPtr hWnd)
        {
            // Returns the device context produced by ResetDC, or the hDC passed in when a step
            // fails. buffer_devMode_in carries the DEVMODE from call to call. With repeatUse and a
            // non-null buffer it is the starting point, and after editing its public part is
            // rewritten so the next call continues from these settings. buffer_devMode_out gets
            // what the driver reported back, or a copy of the input when the driver did not return
            // IDOK.
            int iBufSize;
            int result;
            Win32Wrapper.DEVMODE pIn;
            Win32Wrapper.DEVMODE pOut;
            IntPtr hDefaultDC;
            // These three unmanaged pointers start as Zero so the frees in the branches and in the
            // finally block can tell whether anything was allocated.
            IntPtr devMode = IntPtr.Zero;
            IntPtr devModeIn = IntPtr.Zero;
            IntPtr devModeOut_t = IntPtr.Zero;
            // An out parameter must be set before any return, so it stays null on each early
            // return below.
            buffer_devMode_out = null;

            try
            {
                // DEVMODE のサイズ取得
                if (repeatUse)
                {
                    // A null buffer marks the first call of a repeated sequence: the driver
                    // default is fetched and saved into buffer_devMode_in. Later calls skip the
                    // driver query and rebuild pIn from the saved bytes.
                    if (buffer_devMode_in == null)
                    {
                        // バッファが [null] の場合最初のセットタイミングなので、現在のプリンタ設定を取得する
                        iBufSize = result = Win32Wrapper.DocumentProperties(IntPtr.Zero, hPrinter, pcPrinterName, IntPtr.Zero, IntPtr.Zero, 0);
                        // With a null output buffer and mode 0, DocumentProperties returns the
                        // byte count for the full DEVMODE, including driver-private data, or a
                        // negative value on failure.
                        if (result == -1)
                        {
                            int errorCode = Marshal.GetLastWin32Error();
                            Logger.Error(string.Format("<DocumentProperties>(1) Prn=[{0}], Error=[{1}]", pcPrinterName, Marshal.GetLastWin32Error()));
                            this.ErrorInfo = PrintJobBase.SetApiErrorInfo("DocumentProperties", errorCode);
                            return hDC;
                        }
                        // 現時点の印刷先プリンタのデフォルトのDEVMODEを取得する
                        devMode = Marshal.AllocHGlobal(iBufSize);
                        Logger.Debug(string.Format("ppDevMode:{0}", devMode));
                        // DM_OUT_BUFFER makes the driver write its current default DEVMODE into
                        // the buffer just allocated.
                        result = Win32Wrapper.DocumentProperties(IntPtr.Zero, hPrinter, pcPrinterName, devMode, IntPtr.Zero, Win32Wrapper.DM_OUT_BUFFER);
                        if (result < 0)
                        {
                            int errorCode = Marshal.GetLastWin32Error();
                            Logger.Error(string.Format("<DocumentProperties>(OUT) Prn=[{0}], Error=[{1}]", pcPrinterName, Marshal.GetLastWin32Error()));
                            this.ErrorInfo = PrintJobBase.SetApiErrorInfo("DocumentProperties", errorCode);
                            return hDC;
                        }
                        // pIn and pOut are two separate copies of the same bytes, since DEVMODE is
                        // a value type. Only pIn is edited below.
                        pIn = (Win32Wrapper.DEVMODE)Marshal.PtrToStructure(devMode, typeof(Win32Wrapper.DEVMODE));
                        pOut = (Win32Wrapper.DEVMODE)Marshal.PtrToStructure(devMode, typeof(Win32Wrapper.DEVMODE));
                        // The saved size is the public part (dmSize) plus the driver-private tail
                        // (dmDriverExtra), so the driver's own settings survive into later calls.
                        // For example, dmSize 220 and dmDriverExtra 1000 give a 1220-byte buffer.
                        int size = pIn.dmSize + pIn.dmDriverExtra;
                        buffer_devMode_in = new byte[size];
                        Logger.Debug(string.Format("buffer_devMode_in:{0}", buffer_devMode_in));
                        Marshal.Copy(devMode, buffer_devMode_in, 0, size);
                        if (devMode != IntPtr.Zero)
                        {
                            Marshal.FreeHGlobal(devMode);
                            devMode = IntPtr.Zero;
                        }
                    }
                    else
                    {
                        // 前回取得してパラメータから作成した DEVMODE
                        devMode = Marshal.AllocHGlobal(buffer_devMode_in.Length);
                        // This unmanaged copy exists only long enough to marshal the saved bytes
                        // into pIn and pOut. It is freed right after.
                        Logger.Debug(string.Format("ppDevMode:{0}", devMode));
                        Marshal.Copy(buffer_devMode_in, 0, devMode, buffer_devMode_in.Length);
                        pIn = (Win32Wrapper.DEVMODE)Marshal.PtrToStructure(devMode, typeof(Win32Wrapper.DEVMODE));
                        pOut = (Win32Wrapper.DEVMODE)Marshal.PtrToStructure(devMode, typeof(Win32Wrapper.DEVMODE));
                        if (devMode != IntPtr.Zero)
                        {
                            Marshal.FreeHGlobal(devMode);
                            devMode = IntPtr.Zero;
                        }
                    }
                }
                else
                {
                    // Without repeatUse the driver default is fetched on every call, and
                    // buffer_devMode_in is overwritten with it whatever the caller passed in.
                    iBufSize = result = Win32Wrapper.DocumentProperties(IntPtr.Zero, hPrinter, pcPrinterName, IntPtr.Zero, IntPtr.Zero, 0);
                    if (result == -1)
                    {
                        int errorCode = Marshal.GetLastWin32Error();
                        Logger.Error(string.Format("<DocumentProperties>(1) Prn=[{0}], Error=[{1}]", pcPrinterName, Marshal.GetLastWin32Error()));
                        this.ErrorInfo = PrintJobBase.SetApiErrorInfo("DocumentProperties", errorCode);
                        return hDC;
                    }
                    devModeIn = Marshal.AllocHGlobal(iBufSize);
                    Logger.Debug(string.Format("ptrIn:{0}", devModeIn));
                    result = Win32Wrapper.DocumentProperties(IntPtr.Zero, hPrinter, pcPrinterName, devModeIn, IntPtr.Zero, Win32Wrapper.DM_OUT_BUFFER);
                    if (result < 0)
                    {
                        int errorCode = Marshal.GetLastWin32Error();
                        Logger.Error(string.Format("<DocumentProperties>(OUT) Prn=[{0}], Error=[{1}]", pcPrinterName, Marshal.GetLastWin32Error()));
                        this.ErrorInfo = PrintJobBase.SetApiErrorInfo("DocumentProperties", errorCode);
                        return hDC;
                    }
                    devModeOut_t = Marshal.AllocHGlobal(iBufSize);
                    Logger.Debug(string.Format("ptrOut:{0}", devModeOut_t));
                    pIn = (Win32Wrapper.DEVMODE)Marshal.PtrToStructure(devModeIn, typeof(Win32Wrapper.DEVMODE));
                    // pOut is read from uninitialised memory here; it is overwritten later from
                    // the driver's output before use.
                    pOut = (Win32Wrapper.DEVMODE)Marshal.PtrToStructure(devModeOut_t, typeof(Win32Wrapper.DEVMODE));
                    // This uses the same size rule as the repeated path: public part plus
                    // driver-private bytes.
                    int devModeSize = pIn.dmSize + pIn.dmDriverExtra;
                    buffer_devMode_in = new byte[devModeSize];
                    Logger.Debug(string.Format("buffer_devMode_in:{0}", buffer_devMode_in));
                    Marshal.Copy(devModeIn, buffer_devMode_in, 0, devModeSize);
                    if (devModeIn != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(devModeIn);
                        devModeIn = IntPtr.Zero;
                    }
                    if (devModeOut_t != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(devModeOut_t);
                        devModeOut_t = IntPtr.Zero;
                    }
                }

                // トレイ設定
                pIn = this.SetTray(pcPrinterName, pcPortName, pIn, lpPaperInfo, ignoreTrayInfo, nTrayMode);
                // 用紙設定
                pIn = this.SetPaperInfo(pcPrinterName, pcPortName, pIn, lpPaperInfo, ignoreTrayInfo);
                // wpf printdialog から複数部印刷設定されていれば、優先させる
                if (this.Copies > 1)
                {
                    // Only a count above 1 overrides the driver. Copies of 0 or 1 keeps whatever
                    // dmCopies the base DEVMODE held.
                    pIn.dmCopies = this.Copies;
                }

                // ===== ドキュメント印刷状態情報を取得(セットした DEVMODE から取得した buffer) =================================
                OutputDevModeLog(pIn, "pIn");

                // The size is asked again with the window handle. It sizes both the unmanaged
                // buffer for pIn and the output buffer given to the driver below.
                int driverDevModeSize = Win32Wrapper.DocumentProperties(hWnd, hPrinter, pcPrinterName, IntPtr.Zero, IntPtr.Zero, 0);
                devModeIn = Marshal.AllocHGlobal(driverDevModeSize);
                // pIn is marshalled back to unmanaged memory only to get at its bytes.
                Marshal.StructureToPtr(pIn, devModeIn, true);
                // Only the first dmSize bytes are overwritten. The driver-private tail already
                // held in buffer_devMode_in is kept as the driver last gave it.
                Marshal.Copy(devModeIn, buffer_devMode_in, 0, pIn.dmSize);
                // 印刷状態を取得
                buffer_devMode_out = new byte[driverDevModeSize];
                // This is the unmanaged copy of the final DEVMODE. ResetDC reads from this
                // pointer, so it must stay allocated until the finally block.
                devModeOut_t = Marshal.AllocHGlobal(driverDevModeSize);
                // The driver merges buffer_devMode_in into its settings and writes the result to
                // buffer_devMode_out. When a window handle is given, DM_IN_PROMPT also shows the
                // driver's property dialog first.
                result = Win32Wrapper.DocumentProperties(hWnd, hPrinter, pcPrinterName, buffer_devMode_out, buffer_devMode_in, ((hWnd == IntPtr.Zero) ? 0 : Win32Wrapper.DM_IN_PROMPT) | Win32Wrapper.DM_IN_BUFFER | Win32Wrapper.DM_OUT_BUFFER);
                // Any result other than IDOK, such as a cancelled dialog or a failure, falls back
                // to the edited input. The settings built above are then still applied.
                if (result != Win32Wrapper.IDOK)
                {
                    buffer_devMode_out = (byte[])buffer_devMode_in.Clone();
                }
                Marshal.Copy(buffer_devMode_out, 0, devModeOut_t, buffer_devMode_out.Length);
                // Reading the bytes back as pOut is only for the log line that follows. The device
                // context uses the raw pointer.
                pOut = (Win32Wrapper.DEVMODE)Marshal.PtrToStructure(devModeOut_t, typeof(Win32Wrapper.DEVMODE));
                OutputDevModeLog(pOut, "pOut");
                // ==============================================================================================================

                // プリンタ情報をデバイスにセット
                if (hDC != IntPtr.Zero)
                {
                    // ResetDC applies the new DEVMODE to the existing context. On failure the
                    // error is only logged and the original hDC is returned, so printing goes on
                    // with the old settings.
                    hDefaultDC = Win32Wrapper.ResetDC(hDC, devModeOut_t.ToPointer());
                    if (hDefaultDC == IntPtr.Zero)
                    {
                        int errorCode = Marshal.GetLastWin32Error();
                        Logger.Debug(string.Format("Failed to change the paper! (ResetDC) Prn=[{0}], Code=[{1}]", pcPrinterName, errorCode));
                    }
                    else
                    {
                        hDC = hDefaultDC;
                    }
                }
            }
            finally
            {
                // Frees the two pointers reused for the driver round trip, whether the method
                // leaves by return or by exception.
                if (devModeIn != IntPtr.Zero) Marshal.FreeHGlobal(devModeIn);
                if (devModeOut_t != IntPtr.Zero) Marshal.FreeHGlobal(devModeOut_t);
            }
            return hDC;
        }

        /// <summary>
        /// Set tray info
        /// </summary>
        /// <param name="pcPrinterName"></param>
        /// <param name="pcPortName"></param>
        /// <param name="pIn"></param>
        /// <param name="lpPaperInfo"></param>
        /// <param name="ignoreTrayInfo"></param>
        /// <param name="nTrayMode"></param>
        /// <returns></returns>
        private Win32Wrapper.DEVMODE SetTray(string pcPrinterName, string pcPortName, Win32Wrapper.DEVMODE pIn, EmfHeader lpPaperInfo, bool ignoreTrayInfo, int nTrayMode)
        {
            // With ignoreTrayInfo set, the DEVMODE keeps the driver's paper source. The same flag
            // also makes SetDuplex skip duplex.
            if (!ignoreTrayInfo)
            {
                Logger.Debug(string.Format("TrayMode = {0}", nTrayMode));
                Logger.Debug(string.Format("lpPaperInfo.FeedTray={0}", lpPaperInfo.FeedTray));

                // Mode 1 treats FeedTray as a 1-based position in the driver's DC_BINS list, e.g.
                // FeedTray 2 selects bins[1]; values of 0 or beyond the list leave the source
                // unchanged.
                if (nTrayMode == 1)
                {
                    // Win DMで取得した給紙トレイ名に合わせて、プリンタがサポートしている給紙トレイを検索
                    // プリンターがサポートしているビンリストを検索
                    int iPaperSrcCnt = Win32Wrapper.DeviceCapabilities(pcPrinterName, pcPortName, Win32Wrapper.DeviceCapabilitiesFlags.DC_BINS, IntPtr.Zero, IntPtr.Zero);
                    // Asking DC_BINS with a null array returns only the bin count, which bounds
                    // FeedTray before the real list is fetched.
                    if (iPaperSrcCnt > 0 && lpPaperInfo.FeedTray > 0 && lpPaperInfo.FeedTray <= iPaperSrcCnt)
                    {
                        // プリンターが返してきたビンの情報
                        ushort[] bins = new ushort[iPaperSrcCnt];
                        // プリンターがサポートしているビンリストを取得
                        Win32Wrapper.DeviceCapabilities(pcPrinterName, pcPortName, Win32Wrapper.DeviceCapabilitiesFlags.DC_BINS, bins, IntPtr.Zero);

                        // The bin value is the driver's own code from DC_BINS. Flagging
                        // DefaultSource in dmFields makes the driver take dmDefaultSource into
                        // account.
                        pIn.dmDefaultSource = (short)bins[lpPaperInfo.FeedTray - 1];
                        pIn.dmFields |= Win32Wrapper.DM.DefaultSource;
                    }
                }
                else if (nTrayMode == 2)
                {
                    // 製品のプリンタプロパティで表現されている用紙フィード位置とプリンタドライバ獲得パラメータを変換する
                    if (lpPaperInfo.FeedTray != 0)
                    {
                        // Mode 2 takes the bin code from the profile entry Tray<n> for this
                        // printer. A result of -1 means no entry and leaves the source unchanged,
                        // and FeedTray 0 skips the lookup entirely.
                        int nTray = GetOutputBin(pcPrinterName, lpPaperInfo.FeedTray, Profile);
                        if (nTray != -1)
                        {
                            pIn.dmDefaultSource = (short)nTray;
                            pIn.dmFields |= Win32Wrapper.DM.DefaultSource;
                        }
                    }
                }
                else
                {
                    // 製品のプリンタプロパティで表現されている用紙フィード位置を、Windows Default の用紙フィード位置に変換する
                    short paperSource = this.GetPaperSource(lpPaperInfo.FeedTray);
                    // GetPaperSource maps FeedTray through a fixed table. For example, FeedTray 2
                    // gives 3, while 0, or any value above 4, gives 0 and leaves the source
                    // unchanged.
                    if (paperSource > 0)
                    {
                        // プリンターがサポートしているビンリストを検索
                        int iPaperSrcCnt = Win32Wrapper.DeviceCapabilities(pcPrinterName, pcPortName, Win32Wrapper.DeviceCapabilitiesFlags.DC_BINS, IntPtr.Zero, IntPtr.Zero);
                        if (iPaperSrcCnt > 0)
                        {
                            // プリンターが返してきたビンの情報
                            ushort[] bins = new ushort[iPaperSrcCnt];
                            // プリンターがサポートしているビンリストを取得
                            Win32Wrapper.DeviceCapabilities(pcPrinterName, pcPortName, Win32Wrapper.DeviceCapabilitiesFlags.DC_BINS, bins, IntPtr.Zero);
                            // ビン位置を調査
                            int binIndex;
                            // This is a linear search for the mapped code in the driver's bin
                            // list. binIndex ends equal to the count when the code is absent.
                            for (binIndex = 0; binIndex < iPaperSrcCnt; binIndex++)
                            {
                                if (paperSource == bins[binIndex]) break;
                            }
                            // The mapped source is applied only when the driver lists it. For
                            // example, code 3 with bins {1, 2, 7} is dropped and the driver's
                            // source stays.
                            if (binIndex != iPaperSrcCnt)
                            {
                                pIn.dmDefaultSource = paperSource;
                                pIn.dmFields |= Win32Wrapper.DM.DefaultSource;
                            }
                        }
                    }
                }
            }

            return pIn;
        }

        /// <summary>
        /// 製品のプリンタプロパティで表現されている用紙フィード位置とプリンタドライバ獲得の用紙フィード位置を変換する
        /// </summary>
        /// <param name="printerName"></param>
        /// <param name="tray"></param>
        /// <param name="profile"></param>
        /// <returns></returns>
        private int GetOutputBin(string printerName, int tray, WinProfile profile)
        {
            int result;
            // -1 is the default returned when the profile has no value, and SetTray treats it as
            // no tray mapping.
            int errValue = -1; // プリンタAPIで取得した情報が無ければエラーValueが返って来ているので変換も考慮する
            // There is one key per tray number: tray 2 reads the value named Tray2.
            string subKey = string.Format("Tray{0}", tray);

            // CPIのプリンター名で記録していたアプリがあれば、CPIのプリンター名のKeyから検索する。
            if (!string.IsNullOrEmpty(CPIDefine))
            {
                // The prefix is joined directly to the printer name with no separator, so prefix X
                // and printer P1 read the section XP1.
                string cpiPrinterName = string.Concat(CPIDefine, printerName);

                result = profile.GetProperty(cpiPrinterName, subKey, errValue);
                Logger.Debug(string.Format("cpiPrinterName=[{0}], val=[{1}]", cpiPrinterName, result));
            }
            else
            {
                // Without a prefix the section is the printer name exactly as passed to
                // SetDeviceModeStructureEx.
                result = profile.GetProperty(printerName, subKey, errValue);
                Logger.Debug(string.Format("printerName=[{0}], val=[{1}]", printerName, result));
            }

            return result;
        }

        /// <summary>
        /// Get papersource
        /// </summary>
        /// <param name="iPaperSourceCnt"></param>
        /// <param name="paperSourceTbl"></param>
        /// <returns></returns>
        private int GetPaperSourceInfo(int iPaperSourceCnt, out short[] paperSourceTbl)
        {
            // Fills a fixed table that maps the product's feed-tray numbers (the indices) to
            // paper-source codes. It returns the highest index that may be used.
            paperSourceTbl = new short[32];
            for (int idx = 0; idx < 32; idx++)
            {
                paperSourceTbl[idx] = 0;
            }

            // The incoming count is reset to 0, so the branch below runs on each call and the
            // result is 4, with the table starting {0, 1, 3, 2, 4}.
            iPaperSourceCnt = 0;
            if (iPaperSourceCnt < 1)
            {
                iPaperSourceCnt = 4;
                paperSourceTbl[0] = 0;
                paperSourceTbl[1] = 1;
                paperSourceTbl[2] = 3;
                paperSourceTbl[3] = 2;
                paperSourceTbl[4] = 4;
            }

            return iPaperSourceCnt;
        }
        /// <summary>
        /// Get papersource
        /// </summary>
        /// <param name="iDev"></param>
        /// <returns></returns>
        private short GetPaperSource(int iDev)
        {
            short result;
            // -1 makes GetPaperSourceInfo fill the table on every call. Nothing is kept between
            // calls.
            int paperSourceCount = -1;
            short[] paperSourceTable = new short[32];
            if (paperSourceCount == -1)
            {
                paperSourceCount = this.GetPaperSourceInfo(paperSourceCount, out paperSourceTable);
            }
            // Indices above the count fall back to entry 0, which is 0, so an unknown tray never
            // sets a source. For example, iDev 5 gives 0 and iDev 3 gives 2.
            if (iDev > paperSourceCount)
            {
                result = paperSourceTable[0];
            }
            else
            {
                result = paperSourceTable[iDev];
            }
            return result;
        }

        /// <summary>
        /// Set paper info
        /// </summary>
        /// <param name="pcPrinterName"></param>
        /// <param name="pcPortName"></param>
        /// <param name="pIn"></param>
        /// <param name="lpPaperInfo"></param>
        /// <param name="ignoreTrayInfo"></param>
        /// <returns></returns>
        private Win32Wrapper.DEVMODE SetPaperInfo(string pcPrinterName, string pcPortName, Win32Wrapper.DEVMODE pIn, EmfHeader lpPaperInfo, bool ignoreTrayInfo)
        {
            // - 縮小率の値.
            int[] zoomRatio = { 100, 88, 70, 67, 80, 50 };

            // -　対応する用紙
            int[] paperList = {
                        0,    // 0：A4
                        5,    // 1：A3-SRA3
                        2,    // 2：B4契約
                        2,    // 3：B4
                        2,    // 4：B4
                        2     // 5：B4
                    };

            #region プリンターに対応した用紙を指定する。

            // A reduced print replaces the requested paper with the paperList entry at the reduce
            // type's index, and the paper routine below then works from this substituted size. For
            // example, reduce value 1 picks paper 5.
            if (lpPaperInfo.Reduce != ReduceType.NotReduced)
            {
                // 縮小率にあった用紙でプリントされるようにする。
                lpPaperInfo.PaperSize = Fit.Windows.Data.Types.PaperSize.Parse(paperList[lpPaperInfo.Reduce.IntValue]);
            }

            // 紙サイズを選択する。
            if (SelectPaperMode == 0)
            {
                // Modes 0 and 1 use different selection routines. Any other SelectPaperMode leaves
                // the paper size fields as the base DEVMODE had them.
                pIn = SelectPaperSize(pcPrinterName, pcPortName, pIn, lpPaperInfo);
            }
            else if (SelectPaperMode == 1)
            {
                pIn = SelectPaperSize_Mode1(pcPrinterName, pcPortName, pIn, lpPaperInfo);
            }

            #endregion

            #region プリンターに対応したスケール調整をする。

            if (lpPaperInfo.Reduce != ReduceType.NotReduced)
            {
                // 縮小
                pIn.dmScale = (Int16)zoomRatio[lpPaperInfo.Reduce.IntValue];
                // The scale uses the same index as the paper substitution, so reduce value 2 gives
                // paper 2 at 70 percent. The Scale bit makes the driver apply dmScale.
                pIn.dmFields |= Win32Wrapper.DM.Scale;
            }

            #endregion
            // Orientation is written on every call. Duplex is written only when tray info is not
            // ignored.
            pIn = this.SetOrientation(pIn, lpPaperInfo);
            pIn = this.SetDuplex(pIn, lpPaperInfo, ignoreTrayInfo);
            return pIn;
        }

        /// <summary>
        /// Set orientation
        /// </summary>
        /// <param name="pIn"></param>
        /// <param name="lpPaperInfo"></param>
        /// <returns></returns>
        private Win32Wrapper.DEVMODE SetOrientation(Win32Wrapper.DEVMODE pIn, EmfHeader lpPaperInfo)
        {
            // Values of 0 or below give DMORIENT_PORTRAIT (1), and any positive value gives
            // DMORIENT_LANDSCAPE (2). The field is flagged either way, so the base orientation is
            // always replaced.
            if (lpPaperInfo.Orientation.IntValue <= 0)
            {
                pIn.dmOrientation = 1;
                pIn.dmFields |= Win32Wrapper.DM.Orientation;
            }
            else
            {
                pIn.dmOrientation = 2;
                pIn.dmFields |= Win32Wrapper.DM.Orientation;
            }
            return pIn;
        }

        /// <summary>
        /// Set duplex
        /// </summary>
        /// <param name="pIn"></param>
        /// <param name="lpPaperInfo"></param>
        /// <param name="ignoreTrayInfo"></param>
        /// <returns></returns>
        private Win32Wrapper.DEVMODE SetDuplex(Win32Wrapper.DEVMODE pIn, EmfHeader lpPaperInfo, bool ignoreTrayInfo)
        {
            if (!ignoreTrayInfo)
            {
                DuplexMode duplexMode = lpPaperInfo.DuplexMode;
                // DEVMODE duplex codes are 1 simplex, 2 vertical and 3 horizontal. Mode 1 and
                // modes 2 and 3 pick opposite codes for the same orientation: with orientation 0,
                // mode 1 gives 3 and mode 2 gives 2. Other mode values leave dmDuplex untouched.
                switch (duplexMode.IntValue)
                {
                    case 0:
                        pIn.dmDuplex = 1;
                        pIn.dmFields |= Win32Wrapper.DM.Duplex;
                        break;
                    case 1:
                        // Only orientation 0 counts here, so a negative orientation, which
                        // SetOrientation makes portrait, takes the else branch.
                        if (lpPaperInfo.Orientation.IntValue == 0)
                        {
                            pIn.dmDuplex = 3;
                        }
                        else
                        {
                            pIn.dmDuplex = 2;
                        }
                        pIn.dmFields |= Win32Wrapper.DM.Duplex;
                        break;
                    case 2:
                    case 3:
                        if (lpPaperInfo.Orientation.IntValue == 0)
                        {
                            pIn.dmDuplex = 2;
                        }
                        else
                        {
                            pIn.dmDuplex = 3;
                        }
                        pIn.dmFields |= Win32Wrapper.DM.Duplex;
                        break;
                }
            }
            return pIn;
        }

        /// <summary>
        /// Output DEVMODE info log
        /// </summary>
        /// <param name="devmode"></param>
        /// <param name="prefix"></param>
        private void OutputDevModeLog(Win32Wrapper.DEVMODE devmode, string prefix)
        {
            // Traces the fields this class edits, so the DEVMODE before and after the driver round
            // trip can be compared in the log.
            Logger.Debug(string.Format("{0}.dmDefaultSource = {1}", prefix, devmode.dmDefaultSource));
            Logger.Debug(string.Format("{0}.dmPaperSize     = {1}", prefix, devmode.dmPaperSize));
            Logger.Debug(string.Format("{0}.dmPaperLength   = {1}", prefix, devmode.dmPaperLength));
            Logger.Debug(string.Format("{0}.dmPaperWidth    = {1}", prefix, devmode.dmPaperWidth));
            Logger.Debug(string.Format("{0}.dmOrientation   = {1}", prefix, devmode.dmOrientation));
            Logger.Debug(string.Format("{0}.dmFields        = {1}", prefix, devmode.dmFields));
            Logger.Debug(string.Format("{0}.dmScale         = {1}", prefix, devmode.dmScale));
            Logger.Debug(string.Format("{0}.dmDuplex        = {1}", prefix, devmode.dmDuplex));

            // Each mask matches a DM_* field flag from the Win32 DEVMODE definition, so the log
            // lists the fields the DEVMODE marks as set.
            Logger.Debug("   flags=");
            if ((1 & (int)devmode.dmFields) > 0) Logger.Debug("     DM_ORIENTATION");
            if ((2 & (int)devmode.dmFields) > 0) Logger.Debug("     DM_PAPERSIZE");
            if ((4 & (int)devmode.dmFields) > 0) Logger.Debug("     DM_PAPERLENGTH");
            if ((8 & (int)devmode.dmFields) > 0) Logger.Debug("     DM_PAPERWIDTH");
            if ((16 & (int)devmode.dmFields) > 0) Logger.Debug("     DM_SCALE");
            if ((256 & (int)devmode.dmFields) > 0) Logger.Debug("     DM_COPIES");
            if ((512 & (int)devmode.dmFields) > 0) Logger.Debug("     DM_DEFAULTSOURCE");
            if ((1024 & (int)devmode.dmFields) > 0) Logger.Debug("     DM_PRINTQUALITY");
            if ((2048 & (int)devmode.dmFields) > 0) Logger.Debug("     DM_COLOR");
            if ((4096 & (int)devmode.dmFields) > 0) Logger.Debug("     DM_DUPLEX");
            if ((8192 & (int)devmode.dmFields) > 0) Logger.Debug("     DM_YRESOLUTION");
            if ((16384 & (int)devmode.dmFields) > 0) Logger.Debug("     DM_TTOPTION");
            if ((32768 & (int)devmode.dmFields) > 0) Logger.Debug("     DM_COLLATE");
            if ((65536 & (int)devmode.dmFields) > 0) Logger.Debug("     DM_FORMNAME");
            if ((131072 & (int)devmode.dmFields) > 0) Logger.Debug("     DM_LOGPIXELS");
            if ((262144 & (int)devmode.dmFields) > 0) Logger.Debug("     DM_BITSPERPEL");
            if ((524288 & (int)devmode.dmFields) > 0) Logger.Debug("     DM_PELSWIDTH");
            if ((1048576 & (int)devmode.dmFields) > 0) Logger.Debug("     DM_PELSHEIGHT");
            if ((2097152 & (int)devmode.dmFields) > 0) Logger.Debug("     DM_DISPLAYFLAGS");
            if ((4194304 & (int)devmode.dmFields) > 0) Logger.Debug("     DM_DISPLAYFREQUENCY");
            if ((8388608 & (int)devmode.dmFields) > 0) Logger.Debug("     DM_ICMMETHOD");
            if ((16777216 & (int)devmode.dmFields) > 0) Logger.Debug("     DM_ICMINTENT");
            if ((33554432 & (int)devmode.dmFields) > 0) Logger.Debug("     DM_MEDIATYPE");
            if ((67108864 & (int)devmode.dmFields) > 0) Logger.Debug("     DM_DITHERTYPE");
            if ((134217728 & (int)devmode.dmFields) > 0) Logger.Debug("     DM_PANNINGWIDTH");
            if ((268435456 & (int)devmode.dmFields) > 0) Logger.Debug("     DM_PANNINGHEIGHT");
        }

        /// <summary>
        /// Write the buffer to a file (for debugging).
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="filepath"></param>
        private void DebugBuffer(byte[] buffer, string filepath)
        {
            // FileMode.Create replaces any existing file. The buffer is written byte by byte with
            // no header, giving a raw dump.
            using (FileStream fs = new FileStream(filepath, FileMode.Create))
            {
                // bufferの内容をファイルに書き込み
                for (int i = 0; i < buffer.Length; ++i)
                {
                    fs.WriteByte(buffer[i]);
                }
            }
        }

        private short ConvertShort(object value)
        {
            // Any value Convert.ToInt16 rejects, such as text or a number outside the short range,
            // gives 0 instead of an exception.
            short result = 0;
            try { result = Convert.ToInt16(value); }
            catch (Exception)
            {
                // Nothing.
            }
            return result;
        }
    }
}

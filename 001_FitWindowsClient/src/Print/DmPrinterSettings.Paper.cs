/*
 * Fills the paper fields of a DEVMODE from an EMF page header, in one of two ways. Mode 0 maps the
 * header's PaperSize through the parallel PrintJobBase tables to a standard paper number. Sizes
 * not in the table become a user-defined paper. Mode 1 works out the paper's dimensions in tenths
 * of a millimetre and asks the printer, through DeviceCapabilities, for the closest listed paper
 * within PaperSizeTolerance. It falls back to mode 0 when no listed paper is close enough. DEVMODE
 * is a struct passed by value, so each method edits its own copy and the caller must use the
 * returned value.
 */
using System;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using Fit.Windows.Data;

namespace Fit.Windows.Client.Print
{
    partial class DmPrinterSettings
    {
        /// <summary>
        /// プリンターの用紙一覧と寸法を照合する際に一致とみなす差 (1/10 mm 単位)
        /// </summary>
        private const int PaperSizeTolerance = 10;

        /// <summary>
        /// 用紙サイズを選択する (SelectPaperMode = 0)。
        /// ヘッダーの用紙サイズに対応する定形用紙を指定し、フリーサイズはユーザー定義用紙とする。
        /// </summary>
        /// <param name="pcPrinterName"></param>
        /// <param name="pcPortName"></param>
        /// <param name="pIn"></param>
        /// <param name="lpPaperInfo"></param>
        /// <returns></returns>
        private Win32Wrapper.DEVMODE SelectPaperSize(string pcPrinterName, string pcPortName, Win32Wrapper.DEVMODE pIn, EmfHeader lpPaperInfo)
        {
            // The index found in _ToPaperSizeTable is reused for _ToPaperKindTable, so the two
            // tables must stay the same length and order. A result of -1 means the size is not a
            // standard one.
            int index = Array.IndexOf(PrintJobBase._ToPaperSizeTable, lpPaperInfo.PaperSize);
            if (index < 0)
            {
                // 定形外の用紙
                return SetUserPaperSize(pIn, lpPaperInfo);
            }

            // 定形用紙の番号を指定し、前のページのユーザー定義寸法は外す
            pIn.dmPaperSize = (short)PrintJobBase._ToPaperKindTable[index];
            // Setting the bit in dmFields is what makes the driver read dmPaperSize. A member
            // whose bit is clear is ignored.
            pIn.dmFields |= Win32Wrapper.DM.PaperSize;
            pIn.dmFields &= ~(Win32Wrapper.DM.PaperLength | Win32Wrapper.DM.PaperWidth);
            Logger.Debug(string.Format("SelectPaperSize: PaperSize=[{0}] -> dmPaperSize=[{1}]", lpPaperInfo.PaperSize.IntValue, pIn.dmPaperSize));
            return pIn;
        }

        /// <summary>
        /// 用紙サイズを選択する (SelectPaperMode = 1)。
        /// プリンターがサポートしている用紙の一覧から、寸法の一致する用紙を指定する。
        /// 一致する用紙が無い場合は SelectPaperMode = 0 と同じ選択をする。
        /// </summary>
        /// <param name="pcPrinterName"></param>
        /// <param name="pcPortName"></param>
        /// <param name="pIn"></param>
        /// <param name="lpPaperInfo"></param>
        /// <returns></returns>
        private Win32Wrapper.DEVMODE SelectPaperSize_Mode1(string pcPrinterName, string pcPortName, Win32Wrapper.DEVMODE pIn, EmfHeader lpPaperInfo)
        {
            // 用紙の寸法 (1/10 mm)
            int width;
            // All three branches below produce width and height that are handed straight to
            // FindPrinterPaper, which compares them with the printer's sizes in tenths of a
            // millimetre.
            int height;
            // Uses the same table lookup as SelectPaperSize, so a size found here gets the same
            // fallback there.
            int index = Array.IndexOf(PrintJobBase._ToPaperSizeTable, lpPaperInfo.PaperSize);
            if (index < 0)
            {
                // 定形外の用紙
                PaperSizeEx userSize = GetUserPaperSize(lpPaperInfo);
                width = userSize.Width;
                height = userSize.Height;
            }
            else if (PrinterUnit == PrinterUnit.Display)
            {
                // Inch 単位のテーブルから変換
                width = PrinterUnitConvert.Convert(PrintJobBase._PaperSizeXYTable[index][0], PrinterUnit.Display, PrinterUnit.TenthsOfAMillimeter);
                height = PrinterUnitConvert.Convert(PrintJobBase._PaperSizeXYTable[index][1], PrinterUnit.Display, PrinterUnit.TenthsOfAMillimeter);
            }
            else
            {
                // Taken for every PrinterUnit other than Display, reading the millimetre-based
                // table at the same index.
                width = PrintJobBase._PaperSizeXYTableMM[index][0];
                height = PrintJobBase._PaperSizeXYTableMM[index][1];
            }

            // Returns 0 when the printer lists no paper within tolerance, or when
            // DeviceCapabilities fails.
            short paper = FindPrinterPaper(pcPrinterName, pcPortName, width, height);
            Logger.Debug(string.Format("SelectPaperSize_Mode1: PaperSize=[{0}] Size=[{1}x{2}] -> Paper=[{3}]", lpPaperInfo.PaperSize.IntValue, width, height, paper));
            // The fallback recomputes from the header, so a failed lookup still yields a usable
            // standard or user-defined size.
            if (paper == 0)
            {
                // プリンターの一覧に無い用紙
                return SelectPaperSize(pcPrinterName, pcPortName, pIn, lpPaperInfo);
            }

            // This is the printer's own paper number from DC_PAPERS, which may be a
            // driver-specific value that does not appear in the PrintJobBase tables.
            pIn.dmPaperSize = paper;
            pIn.dmFields |= Win32Wrapper.DM.PaperSize;
            pIn.dmFields &= ~(Win32Wrapper.DM.PaperLength | Win32Wrapper.DM.PaperWidth);
            return pIn;
        }

        /// <summary>
        /// フリーサイズの用紙をユーザー定義用紙として指定する。
        /// 寸法は GetUserPaperSize により、IsSwapXYOnDmPaperUser の場合は縦横を入れ替える。
        /// </summary>
        /// <param name="pIn"></param>
        /// <param name="lpPaperInfo"></param>
        /// <returns></returns>
        private Win32Wrapper.DEVMODE SetUserPaperSize(Win32Wrapper.DEVMODE pIn, EmfHeader lpPaperInfo)
        {
            PaperSizeEx userSize = GetUserPaperSize(lpPaperInfo);
            // The casts to short keep only the low 16 bits, so a dimension above 32767 tenths of a
            // millimetre (about 3.2 m) wraps to a wrong value.
            short width = (short)userSize.Width;
            short length = (short)userSize.Height;
            // When the flag is set, the header's width goes into dmPaperLength and its height into
            // dmPaperWidth.
            if (IsSwapXYOnDmPaperUser)
            {
                short tmp = width;
                width = length;
                length = tmp;
            }

            // The driver takes the size from dmPaperWidth and dmPaperLength only when dmPaperSize
            // is DMPAPER_USER and all three field bits are set together.
            pIn.dmPaperSize = Win32Wrapper.DMPAPER_USER;
            pIn.dmPaperWidth = width;
            pIn.dmPaperLength = length;
            pIn.dmFields |= Win32Wrapper.DM.PaperSize | Win32Wrapper.DM.PaperWidth | Win32Wrapper.DM.PaperLength;
            Logger.Debug(string.Format("SetUserPaperSize: [{0}x{1}] Unit=[{2}] -> dmPaperWidth=[{3}] dmPaperLength=[{4}]", lpPaperInfo.XSizeMicronMillimeters, lpPaperInfo.YSizeMicronMillimeters, PrinterUnit, width, length));
            return pIn;
        }

        /// <summary>
        /// フリーサイズの用紙寸法。ヘッダーの用紙寸法 (1/1000 mm) を 1/10 mm にして PrinterUnit に合わせる。
        /// </summary>
        /// <param name="lpPaperInfo"></param>
        /// <returns></returns>
        private PaperSizeEx GetUserPaperSize(EmfHeader lpPaperInfo)
        {
            // Integer division truncates. For example, 210000 becomes 2100 and 297499 becomes
            // 2974.
            return new PaperSizeEx("User", lpPaperInfo.XSizeMicronMillimeters / 100, lpPaperInfo.YSizeMicronMillimeters / 100, PrinterUnit);
        }

        /// <summary>
        /// プリンターがサポートしている用紙 (DC_PAPERS / DC_PAPERSIZE) から寸法の一致する用紙番号を探す。
        /// 縦横どちらの向きでも照合し、最も差の小さい用紙を返す。無ければ 0。
        /// </summary>
        /// <param name="pcPrinterName"></param>
        /// <param name="pcPortName"></param>
        /// <param name="width">幅 (1/10 mm)</param>
        /// <param name="height">高さ (1/10 mm)</param>
        /// <returns>用紙番号 (DMPAPER_*)</returns>
        private short FindPrinterPaper(string pcPrinterName, string pcPortName, int width, int height)
        {
            // Passing a null output buffer makes DeviceCapabilities return only the number of
            // entries.
            int count = Win32Wrapper.DeviceCapabilities(pcPrinterName, pcPortName, Win32Wrapper.DeviceCapabilitiesFlags.DC_PAPERS, IntPtr.Zero, IntPtr.Zero);
            // Covers both failure (-1) and a printer that reports no papers. In both cases the
            // caller falls back to mode 0.
            if (count <= 0)
            {
                return 0;
            }

            // プリンターがサポートしている用紙番号
            ushort[] papers = new ushort[count];
            // The array must have room for count entries, which the first call supplied.
            Win32Wrapper.DeviceCapabilities(pcPrinterName, pcPortName, Win32Wrapper.DeviceCapabilitiesFlags.DC_PAPERS, papers, IntPtr.Zero);

            // 用紙の寸法 (POINT: x, y の Int32 の組)
            IntPtr pSizes = Marshal.AllocHGlobal(count * 8);
            // The try/finally frees the unmanaged buffer even if reading it throws.
            try
            {
                // sizeCount can differ from count, so the loop below reads only the entries
                // present in both lists.
                int sizeCount = Win32Wrapper.DeviceCapabilities(pcPrinterName, pcPortName, Win32Wrapper.DeviceCapabilitiesFlags.DC_PAPERSIZE, pSizes, IntPtr.Zero);
                // Comparing short side with short side and long with long makes orientation
                // irrelevant. A landscape 2970x2100 request matches a listed 2100x2970 paper.
                int shortSide = Math.Min(width, height);
                int longSide = Math.Max(width, height);
                // found stays -1 until some paper fits within tolerance on both sides.
                int found = -1;
                int foundDiff = int.MaxValue;
                for (int i = 0; i < Math.Min(count, sizeCount); i++)
                {
                    int x = Marshal.ReadInt32(pSizes, i * 8);
                    int y = Marshal.ReadInt32(pSizes, i * 8 + 4);
                    int shortDiff = Math.Abs(Math.Min(x, y) - shortSide);
                    int longDiff = Math.Abs(Math.Max(x, y) - longSide);
                    // Both sides must be within 10 (1 mm), and the smallest total difference wins.
                    // Strict less-than keeps the earliest of equal matches. For a 2100x2970
                    // request, a 2100x2969 entry scores 1 and is kept, while 2159x2794 fails
                    // because its short side is off by 59.
                    if (shortDiff <= PaperSizeTolerance && longDiff <= PaperSizeTolerance && shortDiff + longDiff < foundDiff)
                    {
                        found = i;
                        foundDiff = shortDiff + longDiff;
                    }
                }
                // The same index is used in papers because DC_PAPERS and DC_PAPERSIZE report
                // papers in the same order.
                return (found < 0) ? (short)0 : (short)papers[found];
            }
            finally
            {
                Marshal.FreeHGlobal(pSizes);
            }
        }
    }
}

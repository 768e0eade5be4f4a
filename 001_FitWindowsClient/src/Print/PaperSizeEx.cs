/*
 * Holds a named custom paper size whose Width and Height are stored in tenths of a millimetre,
 * whatever unit the caller gives. The given unit is only recorded in PrinterUnit.
 */
using System;
using System.Drawing.Printing;
using System.Text;

namespace Fit.Windows.Client.Print
{
    /// <summary>
    /// カスタム用紙サイズクラス
    /// </summary>
    class PaperSizeEx
    {
        public string Name { get; private set; }

        public int Width { get; private set; }

        public int Height { get; private set; }

        public PrinterUnit PrinterUnit { get; private set; }

        public PaperSizeEx(string name, int width, int height)
        {
            Name = name;
            Width = width;
            Height = height;
            this.PrinterUnit = PrinterUnit.TenthsOfAMillimeter;
        }

        /// <summary>
        /// This overload converts the sizes into tenths of a millimetre according to unit. The
        /// shorter constructor stores them as they come.
        /// </summary>
        public PaperSizeEx(string name, int width, int height, PrinterUnit unit)
            : this(name, width, height)
        {
            this.PrinterUnit = unit;
            // 1/10 mm 単位に変換
            double widthTenthsMm;
            double heightTenthsMm;

            switch (unit)
            {
                case PrinterUnit.Display:
                    // 幅高さ設定を３位までに切り上げし、
                    // その後小数点計算になり出る誤差を小数点切り上げの２桁までに調整。
                    widthTenthsMm = PrinterUnitConvert.Convert(Math.Ceiling(width / 2.54), unit, PrinterUnit.TenthsOfAMillimeter);
                    heightTenthsMm = PrinterUnitConvert.Convert(Math.Ceiling(height / 2.54), unit, PrinterUnit.TenthsOfAMillimeter);

                    widthTenthsMm = Math.Round(widthTenthsMm);
                    heightTenthsMm = Math.Round(heightTenthsMm);

                    break;
                case PrinterUnit.TenthsOfAMillimeter:
                    widthTenthsMm = width;
                    heightTenthsMm = height;
                    break;
                default:
                    widthTenthsMm = PrinterUnitConvert.Convert(width, unit, PrinterUnit.TenthsOfAMillimeter);
                    heightTenthsMm = PrinterUnitConvert.Convert(height, unit, PrinterUnit.TenthsOfAMillimeter);
                    break;
            }

            // The cast truncates, so results from the default branch lose any fraction: 1001
            // thousandths of an inch give 254.254 and are stored as 254.
            Width = (int)widthTenthsMm;
            Height = (int)heightTenthsMm;
        }
    }
}

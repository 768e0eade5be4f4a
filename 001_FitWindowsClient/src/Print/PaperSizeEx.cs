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

        /// <summary>
        /// Sizes from this constructor are taken as already in tenths of a millimetre.
        /// </summary>
        public PaperSizeEx(string name, int width, int height)
        {
            Name = name;
            Width = width;
            Height = height;
            this.PrinterUnit = PrinterUnit.TenthsOfAMillimeter;
        }

        public PaperSizeEx(string name, int width, int height, PrinterUnit unit)
            : this(name, width, height)
        {
            this.PrinterUnit = unit;
            // 1/10 mm 単位に変換
            double widthInch;
            double heightInch;

            switch (unit)
            {
                // Display values (hundredths of an inch) are treated as centimetre-like by
                // dividing by 2.54, rounded up to whole units, converted, then rounded; e.g. 2100
                // gives 826.77, ceiling 827, then about 2100.6, rounded to 2101.
                case PrinterUnit.Display:
                    // 幅高さ設定を３位までに切り上げし、
                    // その後小数点計算になり出る誤差を小数点切り上げの２桁までに調整。
                    double widthInchWk = (width / 2.54);
                    double heightInchWk = (height / 2.54);
                    double widthInjchWk2 = Math.Ceiling(widthInchWk);
                    double heightInchWk2 = Math.Ceiling(heightInchWk);
                    widthInch = PrinterUnitConvert.Convert(widthInjchWk2, unit, PrinterUnit.TenthsOfAMillimeter);
                    heightInch = PrinterUnitConvert.Convert(heightInchWk2, unit, PrinterUnit.TenthsOfAMillimeter);

                    widthInch = Math.Round(widthInch);
                    heightInch = Math.Round(heightInch);

                    break;
                case PrinterUnit.TenthsOfAMillimeter:
                    widthInch = width;
                    heightInch = height;
                    break;
                default:
                    widthInch = PrinterUnitConvert.Convert(width, unit, PrinterUnit.TenthsOfAMillimeter);
                    heightInch = PrinterUnitConvert.Convert(height, unit, PrinterUnit.TenthsOfAMillimeter);
                    break;
            }

            // Truncation here is exact for the rounded Display case but drops fractions for other
            // units.
            Width = (int)widthInch;
            Height = (int)heightInch;
        }
    }
}

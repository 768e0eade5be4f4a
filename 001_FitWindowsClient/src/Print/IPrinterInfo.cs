/*
 * Contract that returns printer information as a non-generic IDictionary.
 */
using System.Collections;
using System.Drawing.Printing;
using System.Drawing.Design;

namespace Fit.Windows.Client.Print
{
    interface IPrinterInfo
    {
        IDictionary GetPrinterInfo();
    }
}


/*
 * Print job contract: run or abort, both returning ClientPrintEventArgs.
 */
namespace Fit.Windows.Client.Print
{
    interface IPrintJob
    {
        ClientPrintEventArgs ExecutePrint();

        ClientPrintEventArgs AbortPrint();

        void Dispose(bool isDisposePrintData);
    }
}

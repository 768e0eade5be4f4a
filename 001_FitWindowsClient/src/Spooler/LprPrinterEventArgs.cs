/*
 * Event data for printer-level notifications: a name, two status integers and an exception.
 */
namespace Fit.Windows.Client.Spooler
{
    public class LprPrinterEventArgs : System.EventArgs
    {
        public string PrinterName
        {
            get;set;
        }

        public int printerResultStatus { get; internal set; }

        public int StatusCode
        {
            get;internal set;
        }

        public System.Exception Exception
        {
            get; internal set;
        }
    }
}

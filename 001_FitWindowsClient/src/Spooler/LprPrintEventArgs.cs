/*
 * Event data describing how one print job ended. LprThread.RunThread fills it with the status,
 * result code, document name and number, and printer name, then hands it to the Spooler's result
 * event.
 */
namespace Fit.Windows.Client.Spooler
{
    public class LprPrintEventArgs : System.EventArgs
    {
        /// <summary>
        /// プリント成否
        /// </summary>
        public PrintResultStatus ResultStatus
        {
            // The setters are internal, so code outside this assembly can only read these values.
            get; internal set;
        }
        public int ResultCode
        {
            get; internal set;
        }
        /// <summary>
        /// 印刷ドキュメント名
        /// </summary>
        public string DocName
        {
            get; internal set;
        }
        /// <summary>
        /// 印刷ドキュメント番号
        /// </summary>
        public int DocNo
        {
            get; internal set;
        }
        /// <summary>
        /// 失敗理由
        /// </summary>
        public System.Exception Exception
        {
            get; internal set;
        }

        /// <summary>
        /// プリンター名
        /// </summary>
        public string PrinterName { get; internal set; }
    }
}

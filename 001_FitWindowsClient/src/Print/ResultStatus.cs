/*
 * Print dialog outcomes; SuccessKeepJob counts as success while the job is still held.
 */
using Fit.Windows.Data;
using Fit.Windows.Data.Types;

namespace Fit.Windows.Client.Print
{
    /// <summary>印刷ダイアログの結果</summary>
    public enum ResultStatus
    {
        /// <summary>出力成功</summary>
        Success = 0,
        SuccessKeepJob,   // 出力成功(保留中はErrorにはしない)
        Error,
        DialogClosed,
        Abort,
    }
}

using System.Drawing.Printing;
using Microsoft.Win32;

namespace Fit.Windows.Client.Spooler
{
    /// <summary>印刷ジョブ終了結果通知</summary>
    public enum PrintResultStatus
    {
        /// <summary>印刷ジョブ正常終了</summary>
        PRINT_RESULT_SUCCESS = 0,

        /// <summary>印刷ジョブ異常終了</summary>
        PRINT_RESULT_FAILURE,

        /// <summary>印刷ジョブ中断終了</summary>
        PRINT_RESULT_INTERRUPT,

        /// <summary>印刷データ継続中</summary>
        PRINT_RESULT_CONTINUE,

        /// <summary>多重起動NG</summary>
        PRINT_RESULT_DUMMY
    }
}

/*
 * Configures the StandardLogger base for this module. The log file name is fixed as
 * SDPClientService.log and IsStaticLogFileName returns true. The constructor forwards settings and
 * isLogDelete and passes true as the base's second argument.
 */
using Fit.Windows.Client.Logging;
using Module.Setting;

namespace Module.Logging
{
    /// <summary>
    /// ロガー
    /// </summary>
    public class Logger : StandardLogger
    {

        /// <summary>
        /// ログファイル名
        /// </summary>
        public override string LogName
        {
            get { return "SDPClientService.log"; }
        }

        /// <summary>
        /// 固定のファイル名？
        /// </summary>
        public override bool IsStaticLogFileName
        {
            get { return true; }
        }

        public Logger(Settings settings, bool isLogDelete)
            : base(settings, true, isLogDelete)
        {

        }
    }
}

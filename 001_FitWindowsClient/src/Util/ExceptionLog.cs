/*
 * Writes an exception's message, help link, source, stack trace, target method and Data entries to
 * a logger as Error lines framed by separator lines.
 */
using System;
using System.Collections;

using Fit.Windows.Client.Logging;

namespace Fit.Windows.Client.Util
{
    public class ExceptionLog
    {
        public static void detailLog(ILogger logger, Exception ex)
        {
            // With no logger, nothing is written and no exception is raised.
            if (logger == null)
            {
                return;
            }

            logger.Error("========== Exception Information ==========");
            logger.Error(string.Format("  Message     {0}", ex.Message));
            logger.Error(string.Format("  HelpLink    {0}", ex.HelpLink));
            logger.Error(string.Format("  Source      {0}", ex.Source));
            logger.Error(string.Format("  StackTrace---\n{0}", ex.StackTrace));
            logger.Error(string.Format("  TargetSite  {0}", ex.TargetSite));
            logger.Error("  Data---");

            foreach (DictionaryEntry de in ex.Data)
            {
                // Each key is wrapped in single quotes and left-aligned in a 20-character field,
                // so a key id is written as 'id' followed by sixteen spaces.
                logger.Error(string.Format("    Key: {0,-20}      Value: {1}", "'" + de.Key.ToString() + "'", de.Value));
            }
            logger.Error("===========================================");
        }
    }
}

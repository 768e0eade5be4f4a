/*
 * Runs a print job for a stream or a data file through PrintController and turns its result into a
 * ResponseData. The Set methods fill a Hashtable of named options that is handed to the controller
 * only when DoPrintThread runs, so options must be set before DoPrint. DoPrint runs that work on a
 * new STA thread and returns a task for its result. DoPrintThread uses the stream when one was
 * given and the data path otherwise.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.IO;
using System.Collections;
using Module;
using Module.Setting;
using Module.Data;
using Fit.Windows.Client.Print;
using Fit.Windows.Client.Logging;

namespace Print
{
    // Print.cs: Printerへの印刷するクラス
    public class Print : IModule
    {
        protected ILogger _Logger;
        /// <summary>
        /// Option table shared by the setters and the controller; its keys are the option names
        /// written by the Set methods.
        /// </summary>
        private IDictionary _Props;
        private PrintController _Controller;
        private Stream _Stream;
        /// <summary>
        /// Both constructors set this false, and DoPrintThread copies it into the options as
        /// PrinterSelectDialogMode.
        /// </summary>
        private bool dialogmode;

        private string DataPath;

        /// <summary>
        /// Null until DoPrintThread has created the controller.
        /// </summary>
        public PrintController ClientCommonPrintController
        {
            get { return _Controller; }
        }

        public Print(Stream stream, Settings settings, ILogger logger)
        {
            _Logger = logger;
            _Stream = stream;

            dialogmode = false;
            Initialize(new Hashtable());
        }

        public Print(string dataPath, Settings settings, ILogger logger)
        {
            _Logger = logger;
            DataPath = dataPath;

            dialogmode = false;
            Initialize(new Hashtable());
        }

        private void Initialize(IDictionary props)
        {
            _Props = props;
        }
        public void SetPrinter(string printer)
        {
            _Props["OutputPrinterName"] = printer;
            _Logger.Debug(string.Format("Properties.OutputPrinterName:[{0}]", printer));
        }

        public void SetDocName(string docname)
        {
            _Props["DocumentName"] = docname;
            _Logger.Debug(string.Format("Properties.DocumentName:[{0}]", docname));
        }
        public void SetTrayMode(int trayMode)
        {
            _Props["TrayMode"] = trayMode;
            _Logger.Debug(string.Format("Properties.TrayMode:[{0}]", trayMode));
        }
        public void SetPrintDialogMode(int printDialogMode)
        {
            _Props["PrintDialogMode"] = printDialogMode;
            _Logger.Debug(string.Format("Properties.PrintDialogMode:[{0}]", printDialogMode));
        }
        /// <summary>
        /// Stores the normalized page list only when it parses; on failure any earlier PrintPages
        /// entry is kept and false is returned.
        /// </summary>
        public bool SetPrintPage(string printPages)
        {
            string pageNo = GetPrintPageNo(printPages, _Logger);
            if (!String.IsNullOrEmpty(pageNo))
            {
                _Props["PrintPages"] = pageNo;
                _Logger.Debug(string.Format("Properties.PrintPages:[{0}]", pageNo));
                return true;
            }
            else
            {
                return false;
            }
        }
        public void SetCopies(int copies)
        {
            _Props["Copies"] = copies;
            _Logger.Debug(string.Format("Properties.Copies:[{0}]", copies));
        }

        /// <summary>
        /// ページの印刷
        /// </summary>
        /// <returns>印刷結果</returns>
        public Task<ResponseData> DoPrint()
        {
            return StartSTATask(() => DoPrintThread());
        }

        /// <summary>
        /// Every exception, including one from the controller's constructor, becomes Print_Error
        /// with the exception message, so the task from DoPrint normally completes with a result.
        /// </summary>
        public ResponseData DoPrintThread()
        {
            ResponseData res = new ResponseData();

            _Props["PrinterSelectDialogMode"] = dialogmode;

            try
            {
                if (_Stream != null)
                {
                    _Controller = new PrintController(_Stream, _Props, _Logger);
                }
                else
                {
                    _Controller = new PrintController(DataPath, _Props, _Logger);
                }


                // Maps the controller result to a service status. Any value other than Error,
                // Abort or DialogClosed counts as success.
                ResultStatus ret = _Controller.DoPrint();
                if (ret == ResultStatus.Error)
                {
                    res.status = StatusCode.Print_Error;
                    res.statusmessage = StatusCode.Print_Error.ToString();
                }
                else if (ret == ResultStatus.Abort)
                {
                    res.status = StatusCode.Print_Abort;
                    res.statusmessage = StatusCode.Print_Abort.ToString();
                }
                else if (ret == ResultStatus.DialogClosed)
                {
                    res.status = StatusCode.Print_DialogClosed;
                    res.statusmessage = StatusCode.Print_DialogClosed.ToString();
                }
                else
                {
                    res.status = StatusCode.Success;
                }
            }
            catch (Exception e)
            {
                res.status = StatusCode.Print_Error;
                res.statusmessage = e.Message;
            }
            return res;
        }

        /// <summary> 印刷を行うにはSTAスレッドが必要なので、Taskによる非同期呼び出し用定義 </summary>
        public static Task<T> StartSTATask<T>(Func<T> func)
        {
            // Thread-pool threads cannot be switched to STA, so a dedicated thread is created, and
            // its result or exception completes the task through this source.
            var tcs = new TaskCompletionSource<T>();
            var thread = new Thread(() =>
            {
                try { tcs.SetResult(func()); }
                catch (Exception e) { tcs.SetException(e); }
            });
            thread.SetApartmentState(ApartmentState.STA);
            // The apartment state must be set before Start. The thread is a foreground thread by
            // default, so it can keep the process running until the job ends.
            thread.Start();
            return tcs.Task;
        }

        /// <summary>
        /// Expands a comma list of pages and ranges into single page numbers and returns null on
        /// any error. Example: "1-3, 5" gives range 1-3 with start 1 and end 3 - 1 = 2, adding 1, 2
        /// and 3, then 5, so the result is 1,2,3,5. Pieces that start with - or equal 0 are
        /// rejected, and so are 3-1 (negative span) and 4- (the empty end fails Convert.ToInt32).
        /// </summary>
        private String GetPrintPageNo(string pages, ILogger logger)
        {
            System.Collections.Generic.List<string> ls = new System.Collections.Generic.List<string>();
            try
            {
                string[] p = pages.Split(',');
                for (int i = 0; i < p.Length; i++)
                {
                    //文字列の前後の空白を削除する
                    if (p[i].Trim().StartsWith("-") || p[i].Trim().Equals("0"))
                    {
                        throw new Exception("GetPrintPageNo - format error");
                    }
                    else if (p[i].Contains("-"))
                    {
                        // With more than one dash, as in 2-4-6, only the first and last parts
                        // count, so pages 2 to 6 are added.
                        string[] range = p[i].Split('-');
                        int range_start = Convert.ToInt32(range[0].Trim());
                        int range_end = 0;
                        if (range_start <= 0)
                        {
                            throw new Exception("GetPrintPageNo - range_start error");
                        }
                        if (range.Length > 1)
                        {
                            range_end = Convert.ToInt32(range[range.Length - 1].Trim()) - range_start;
                        }
                        if (range_end < 0)
                        {
                            throw new Exception("GetPrintPageNo - range_end error");
                        }
                        for (int j = 0; j <= range_end; j++)
                        {
                            ls.Add((range_start + j).ToString());
                        }
                    }
                    else
                    {
                        var printpageno = 0;
                        // Empty input ends here too: splitting "" yields one empty piece, TryParse
                        // fails and the method returns null. A null input throws on Split and also
                        // returns null.
                        if (!int.TryParse(p[i].Trim(), out printpageno))
                        {
                            throw new Exception("GetPrintPageNo - number parse error");
                        }
                        ls.Add(printpageno.ToString());
                    }
                }
            }
            catch (Exception e)
            {
                logger.Debug(string.Format("{0} range=[{1}]", e.Message, pages));
                return null;
            }

            // Order and duplicates are kept, so "2,1,2" stays 2,1,2.
            return String.Join(",", ls);

        }
    }
}

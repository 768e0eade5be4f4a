/*
 * Prints EMF+ pages by drawing them with GDI+ into the printer device context. ExecutePrint logs
 * the printer and document and reads the tray mode. It then shows the WPF print dialog, fills
 * _EmfList with the chosen pages or all pages, and calls the inherited Print. DoPrintMetafile is
 * the per-page step: it wraps the device context in a Graphics, loads the page bytes as a Metafile
 * and draws it into the given rectangle. Exceptions are caught and turned into a status on the
 * returned ClientPrintEventArgs.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Fit.Windows.Client.Logging;
using Fit.Windows.Client.Properties;
using Fit.Windows.Client.Util;
using Fit.Windows.Data;

namespace Fit.Windows.Client.Print
{
    /// <summary>
    /// EMFPlusクラス
    /// </summary>
    class EmfPlusPrintJob : EmfPrintJob
    {

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="printDatas"></param>
        /// <param name="properties"></param>
        /// <param name="logger"></param>
        public EmfPlusPrintJob(IPrintData[] printDatas, IDictionary properties, ILogger logger)
            : base(printDatas, properties, logger)
        { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parser"></param>
        /// <param name="properties"></param>
        /// <param name="logger"></param>
        public EmfPlusPrintJob(PrintDataParser parser, IDictionary properties, ILogger logger)
            : base(parser, properties, logger)
        { }

        /// <summary>
        /// ExecutePrint
        /// </summary>
        /// <returns></returns>
        public override ClientPrintEventArgs ExecutePrint()
        {
            this.Logger.Debug("EmfPlusPrintJob.ExecutePrint start");
            PrintController.MemoryInfoLog(this.Logger);

            try
            {
                // プリンター名ログ
                if (!string.IsNullOrEmpty(_OutputPrinterName))
                {
                    this.Logger.Debug(string.Format("PrinterName=[{0}]", this._OutputPrinterName));
                }

                // アプリケーション名ログ
                if (!string.IsNullOrEmpty(_DocumentName))
                {
                    this.Logger.Debug(String.Format("DocumentName=[{0}]", this._DocumentName));
                }

                #region 給紙モードを取得

                // - 給紙モードを取得
                // - (GetProperty)
                _TrayMode = GetTrayMode(_Properties, _Profile, _OutputPrinterName);

                #endregion

                // 印刷実行
                if (_PrintDatas != null && _PrintDatas.Length > 0)
                {
                    // When _PrintDatas is null or empty, the dialog is skipped and Print runs with
                    // whatever _EmfList already holds.
                    if (this.ShowWpfPrintDialog(_PrintDatas, _Properties))
                    {
                        if (_PrintPages != null)
                        {
                            // 部分印刷
                            for (int i = 0; i < _PrintPages.Length; i++)
                            {
                                // _PrintPages holds 1-based page numbers, so page 3 adds
                                // _PrintDatas[2].
                                _EmfList.Add(_PrintDatas[_PrintPages[i] - 1]);
                            }
                        }
                        else
                        {
                            // 全面印刷
                            _EmfList.AddRange(_PrintDatas);
                        }
                    }
                    else
                    {
                        // A closed dialog returns at once with DialogClosed, and nothing reaches
                        // Print.
                        _ClientPrintEventArgs.ResultStatus = ResultStatus.DialogClosed;
                        return _ClientPrintEventArgs;
                    }
                }
                Print();
            }
            catch (Exception ex)
            {
                ExceptionLog.detailLog(this.Logger, ex);

                // A cancel flagged during printing is reported as Abort with a fixed message
                // instead of the caught exception.
                if (!_IsPrintCancel)
                {
                    _ClientPrintEventArgs.ResultStatus = ResultStatus.Error;
                    _ClientPrintEventArgs.ResultCode = -1;
                    _ClientPrintEventArgs.Exception = ex;
                }
                else
                {
                    _ClientPrintEventArgs.ResultStatus = ResultStatus.Abort;
                    _ClientPrintEventArgs.ResultCode = -1;
                    _ClientPrintEventArgs.Exception = new Exception(Resources.Text_ErrorMsg_Aborted);
                }
            }
            this.Logger.Debug(string.Format("EmfPlusPrintJob.ExecutePrint end / RC=[{0}]", _ClientPrintEventArgs.ResultStatus));
            return _ClientPrintEventArgs;

        }

        /// <summary>
        /// DoPrintMetafile EMF+を印刷処理
        /// </summary>
        /// <param name="hDc"></param>
        /// <param name="targetEmf"></param>
        /// <param name="rect"></param>
        /// <returns></returns>
        protected override bool DoPrintMetafile(IntPtr hDc, Emf targetEmf, Rectangle rect)
        {
            bool result = true;
            Graphics gr = null;
            MemoryStream stream = null;
            Metafile image = null;
            try
            {
                PrintController.MemoryInfoLog(this.Logger, "PrintPage EMFPlus");

                gr = Graphics.FromHdc(hDc);
                // Pixel units make rect measured in device pixels of the printer context.
                gr.PageUnit = GraphicsUnit.Pixel;

                stream = new MemoryStream(targetEmf.PrintData);
                image = new Metafile(stream);

                // The metafile is stretched to fill rect, whatever its own frame size is.
                gr.DrawImage(image, rect);
            }
            catch (Exception ex)
            {
                // The caught exception is replaced by one carrying only the printer name and its
                // message. Its type and stack trace are not kept.
                throw new Exception(string.Format("EmfPlusPrintJob.DoPrintMetafile Error... Prn=[{0}], Err=[{1}]", _OutputPrinterName, ex.Message));
            }
            finally
            {
                // Cleanup runs in every case. Disposing the Graphics leaves the printer DC owned
                // by the caller.
                if (gr != null) { gr.Dispose(); }
                if (stream != null) { stream.Close(); stream.Dispose(); stream = null; }
                if (image != null) { image.Dispose(); image = null; }
            }

            return result;
        }
    }
}

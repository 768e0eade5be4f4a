/*
 * Prints a document sent in an HTTP request and returns the outcome as an HTTP response. Print
 * builds a Print object from either a cached file path or inline data, depending on the configured
 * cache mode, and applies whichever printer, document name, dialog, tray, copy and page options
 * the request supplies. It then prints, or, if the page range is rejected, returns E_PRINT_PAGES
 * without printing. In file-cache mode the cache file is deleted after either outcome. getTrayMode
 * chooses between the request's tray mode and the default from settings.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;

using Module;
using Module.Data;
using Module.Setting;

using Print;
using Router.Response;
using Router.Request;
using Fit.Windows.Client.Logging;
using Fit.Windows.Client.Util;

namespace Router.Controller
{
    /// <summary>
    /// 印刷Controller
    /// </summary>
    class PrintController : BaseController
    {
        /// <summary>
        /// 印刷処理
        /// </summary>
        /// <param name="request">リクエスト</param>
        /// <param name="routingParams">ルーティングパラメータ</param>
        /// <param name="settings">設定情報</param>
        /// <returns>レスポンス</returns>
        public async Task<HttpResponseMessage> Print(HttpRequestMessage request,
                                                     Dictionary<string, string> routingParams,
                                                     Settings settings)
        {
            var logger = settings.GetLogger();
            logger.Debug(String.Format("PrintController.Print - start"));

            // The same cache mode value decides how the request is parsed, which Print constructor
            // is used, and whether the cache file is deleted at the end, so all three stay
            // consistent.
            var cacheMode = settings.GetProperty<int>(Constants.C_PROPERTY_CACHE_MODE);

            var param = await RequestParser.Parse(request, logger, cacheMode);

            // 印刷処理
            global::Print.Print print = null;
            // In file-cache mode the parsed request carries a path to the cached data instead of
            // the data itself.
            if ((int)CacheMode.FileCache == cacheMode)
            {
                // キャッシュモードがファイルの場合はファイル名で渡す
                print = new global::Print.Print(param.datapath, settings, logger);
            }
            else
            {
                print = new global::Print.Print(param.data, settings, logger);
            }

            // 印刷オプション設定
            bool flag = true;
            // The printer name arrives URL-encoded, so it is decoded first; when it is empty or
            // missing, the Print object's own default is kept.
            if (!string.IsNullOrEmpty(param.printer))
            {
                // 印刷プリンタ名
                print.SetPrinter(HttpUtility.UrlDecode(param.printer));
            }

            if (!string.IsNullOrEmpty(param.docname))
            {
                // 印刷ドキュメント名
                print.SetDocName(HttpUtility.UrlDecode(param.docname));
            }

            // Only positive dialog modes are applied; zero or a negative value leaves the Print
            // default untouched.
            if (0 < param.printdialogmode)
            {
                // プリンタダイアログ表示
                print.SetPrintDialogMode(param.printdialogmode);
            }

            // トレイモード
            var trayMode = this.getTrayMode(settings.GetProperty<int>(Constants.C_PROPERTY_DEFAULT_EMF_TRAY_MODE),
                                            param.traymode);
            // Unlike the other options, tray mode is always set, because getTrayMode always
            // returns a value.
            print.SetTrayMode(trayMode);

            if (0 < param.copies)
            {
                // 印刷枚数
                print.SetCopies(param.copies);
            }

            // SetPrintPage returns false for a page specification it rejects; since flag starts
            // true, a request with no page specification still prints.
            if (!string.IsNullOrEmpty(param.printpages))
            {
                // 印刷ページ
                flag = print.SetPrintPage(param.printpages);
            }

            // 印刷開始
            ResponseData response = null;
            if (flag)
            {
                response = await print.DoPrint();
            }
            else
            {
                // A rejected page specification produces an error response without calling
                // DoPrint.
                response = new ResponseData();
                response.status = StatusCode.E_PRINT_PAGES;
            }

            // The cache file is removed whether or not printing ran, so a rejected request does
            // not leave it behind.
            if ((int)CacheMode.FileCache == cacheMode)
            {
                // キャッシュファイル削除
                DeleteCacheFile(param.datapath, logger);
            }

            logger.Debug(String.Format("PrintController.Print - end status=[{0}]", Enum.GetName(typeof(StatusCode), response.status)));

            return ResponseCreator.Create(response);
        }

        /// <summary>
        /// A negative request value means no tray mode was given, so the default is used, but only
        /// when it lies between 0 and 2; otherwise 0 is returned. A request value of zero or more
        /// is returned unchecked. For example, (-1, 3) gives 0, (-1, 2) gives 2, and (any, 5) gives
        /// 5.
        /// </summary>
        private int getTrayMode(int defaultTraymode, int traymode)
        {
            if (traymode < 0)
            {
                if (defaultTraymode < 0 || 2 < defaultTraymode)
                {
                    // 無効な場合は指定しない
                    return 0;
                }
                // パラメータが設定されなかった場合はデフォルトを設定
                return defaultTraymode;
            }
            return traymode;
        }


        /// <summary>
        /// キャッシュファイル削除
        /// </summary>
        /// <param name="fileName">キャッシュファイル名</param>
        private void DeleteCacheFile(string fileName, ILogger logger)
        {
            // A failed deletion is logged as a warning and swallowed, so the print result is still
            // returned to the caller.
            try
            {
                // A cache file that no longer exists is skipped without logging anything.
                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                    logger.Debug(string.Format("delete cache file [{0}]", fileName));
                }
            }
            catch (Exception e)
            {
                logger.Warn(string.Format("failed delete cache file [{0}]", fileName));
                ExceptionLog.detailLog(logger, e);
            }
        }
    }
}

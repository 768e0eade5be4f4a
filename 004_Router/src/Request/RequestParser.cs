/*
 * Turns a multipart/form-data request body into a RequestParameter, logging the request line and
 * headers first and the parsed fields afterwards. In memory mode, MultipartFormDataParser handles
 * the whole body and the print data stays as a Stream. In file mode, a streaming parser writes
 * file parts into a temporary cache file and only that file's path is returned. Numeric fields are
 * converted leniently, with 0 or -1 standing for missing values. Any exception while reading is
 * caught, a leftover cache file is removed, and the partly filled object is still returned.
 */
using Fit.Windows.Client.Logging;
using Fit.Windows.Client.Util;
using HttpMultipartParser;
using Module.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Router.Request
{
    /// <summary>
    /// リクエストからリクエストパラメーターを解析
    /// </summary>
    internal class RequestParser : IRequestParser
    {
        /// <summary>
        /// HTTPRequestからリクエストパラメーターを解析し、変換して返す
        /// </summary>
        /// <param name="request">HTTPリクエスト</param>
        /// <param name="logger">ロガーオブジェクト</param>
        /// <returns>リクエストデータ</returns>
        public async Task<RequestParameter> Parse(HttpRequestMessage request, ILogger logger)
        {
            // Callers that do not choose a mode get the in-memory parse, which the config, log and
            // printers controllers use.
            return await Parse(request, logger, (int)Module.Data.CacheMode.MemoryCache);
        }

        /// <summary>
        /// HTTPRequestからリクエストパラメーターを解析し、変換して返す
        /// </summary>
        /// <param name="request">HTTPリクエスト</param>
        /// <param name="logger">ロガーオブジェクト</param>
        /// <param name="cacheMode">0:ファイル 1:メモリ</param>
        /// <returns>リクエストデータ</returns>
        public async Task<RequestParameter> Parse(HttpRequestMessage request, ILogger logger, int cacheMode)
        {
            //logonUserNameをログ
            LogUtil.LogonUserNameLog(logger);

            RequestLog(request, logger);
            RequestParameter param = new RequestParameter();
            // Declared outside the try so that both catch blocks can find and remove the cache
            // file created in file mode.
            string cashFileName = null;
            try
            {
                //パラメータ取得
                using (Stream stream = await request.Content.ReadAsStreamAsync())
                {
                    //メモリ上へキャッシュ
                    if (cacheMode == (int)Module.Data.CacheMode.MemoryCache)
                    {
                        // In this branch the parser reads all parts from the stream, and the file
                        // parts are then available through its Files list.
                        MultipartFormDataParser parser = new MultipartFormDataParser(stream);
                        // Null when the body has no non-empty file part named data.
                        param.data = GetFileDataFromParser(parser, "data");
                        // At most one of data and datapath is set, depending on the mode, so
                        // consumers can tell how the print data was cached.
                        param.datapath = null;
                        param.managenum = parser.GetParameterValue("managenum");
                        param.printer = parser.GetParameterValue("printer");
                        param.docname = parser.GetParameterValue("docname");
                        // A missing or unrecognised traymode becomes -1, while the numeric fields
                        // below become 0 when they are missing or are not integers.
                        param.traymode = getTrayMode(parser.GetParameterValue("traymode"));
                        param.pagenum = ConvertStringToInt(parser.GetParameterValue("pagenum"));
                        param.printdialogmode = ConvertStringToInt(parser.GetParameterValue("printdialogmode"));
                        param.config = parser.GetParameterValue("config");
                        param.traymap = parser.GetParameterValue("traymap");
                        param.js_log = parser.GetParameterValue("js_log");
                        param.printpages = parser.GetParameterValue("printpages");
                        param.copies = ConvertStringToInt(parser.GetParameterValue("copies"));
                    }
                    //ファイルへキャッシュ
                    else
                    {
                        List<ParameterPart> Parameters = new List<ParameterPart>();
                        //キャッシュファイル作成
                        cashFileName = Path.Combine(Path.GetTempPath(), "svfdirectprint_" + Path.GetRandomFileName());
                        // FileMode.Create creates the file, or truncates an existing file of the
                        // same name.
                        using (FileStream fs = new FileStream(cashFileName, FileMode.Create))
                        {
                            StreamingMultipartFormDataParser p = new StreamingMultipartFormDataParser(stream);
                            // Text parts arrive as events during Run and are kept in arrival order
                            // for GetParamData to search.
                            p.ParameterHandler += (ParameterPart parameterPart) =>
                            {
                                // Do something with the received parameter part e.g. save it to a list
                                Parameters.Add(parameterPart);
                            };
                            // The chunks of every file part, whatever its field name, are appended
                            // to the same cache file in the order they arrive.
                            p.FileHandler += (string name, string fileName, string type, string disposition, byte[] buffer, int bytes) =>
                            {
                                // Copy the file stream to a local FileStream
                                fs.Write(buffer, 0, bytes);
                            };
                            // Start the streaming parse
                            // Readメソッド 容量がFileStream上限に達するとエラーになる
                            p.Run();
                        }
                        //キャッシュファイルサイズの計算
                        FileInfo cf = new FileInfo(cashFileName);
                        // A zero-length file means the request carried no file data, so the empty
                        // file is removed; datapath below is still set to its name.
                        if (cf.Exists && cf.Length == 0)
                        {
                            cf.Delete();
                        }
                        else
                        {
                            logger.Debug(string.Format("create cache file [{0}]", cashFileName));
                        }

                        // File mode never fills data; the print data can only be reached through
                        // datapath.
                        param.data = null;
                        param.datapath = cashFileName;
                        param.managenum = GetParamData(Parameters, "managenum");
                        param.printer = GetParamData(Parameters, "printer");
                        param.docname = GetParamData(Parameters, "docname");
                        param.traymode = getTrayMode(GetParamData(Parameters, "traymode"));
                        param.pagenum = ConvertStringToInt(GetParamData(Parameters, "pagenum"));
                        param.printdialogmode = ConvertStringToInt(GetParamData(Parameters, "printdialogmode"));
                        param.config = GetParamData(Parameters , "config");
                        param.traymap = GetParamData(Parameters, "traymap");
                        param.js_log = GetParamData(Parameters, "js_log");
                        param.printpages = GetParamData(Parameters, "printpages");
                        param.copies = ConvertStringToInt(GetParamData(Parameters, "copies"));
                    }

                    // Only reached when the whole body was read; after an exception the parameters
                    // are not logged.
                    RequestParameterLog(param, logger);
                }
            }
            catch (ArgumentNullException aex)
            {
                // 通常の印刷では発生し得るが異常ではないので
                // ログ出力はしない
                if (cashFileName != null)
                {
                    // Only an empty cache file is removed here; a file that has already received
                    // data is kept.
                    FileInfo cf = new FileInfo(cashFileName);
                    if (cf.Exists && cf.Length == 0)
                    {
                        cf.Delete();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any other failure is logged with details, and the cache file is removed whatever
                // its size.
                logger.Warn(string.Format("HttpRequest parse error"));
                ExceptionLog.detailLog(logger, ex);
                if (cashFileName != null)
                {
                    FileInfo cf = new FileInfo(cashFileName);
                    if (cf.Exists)
                    {
                        cf.Delete();
                    }
                }
            }

            // After an exception, fields not yet assigned keep their defaults: null for strings
            // and 0 for ints, so traymode is then 0 rather than -1.
            return param;
        }

        /// <summary>
        /// Form-Dataがファイルの場合指定ファイルを取得する
        /// </summary>
        /// <param name="parser">parser</param>
        /// <param name="fileName">ファイル名</param>
        /// <returns>fileの内容</returns>
        private Stream GetFileDataFromParser(MultipartFormDataParser parser, string fileName)
        {
            // Scans file parts in order and returns the first one with the requested field name
            // and non-zero length, so a later non-empty part still wins over an earlier empty one.
            foreach (var file in parser.Files)
            {
                // 同じファイル名でサイズ0の場合は、printer,printdialogmode指示だけの場合
                if (file.Name == fileName && file.Data.Length > 0)
                {
                    return file.Data;
                }
            }
            return null;
        }

        /// <summary>
        /// 文字列をINTに変換
        /// </summary>
        /// <param name="pagenum">string</param>
        /// <returns>変換されたint</returns>
        private int ConvertStringToInt(string pagenum)
        {
            int page = 0;
            try
            {
                // int.Parse throws on null, on non-numeric text and on values beyond the int
                // range, and each such case ends as 0: "12" gives 12, "-3" gives -3, and "abc" or
                // "3000000000" gives 0.
                page = int.Parse(pagenum);
            }
            catch (Exception ex) { }
            return page;
        }

        /// <summary>
        /// パラメータを検索して返す
        /// </summary>
        /// <param name="paramList">リクエストパラメータ一覧</param>
        /// <param name="paramName">リクエストパラメータ名</param>
        /// <returns>リクエストパラメータ値</returns>
        private string GetParamData(List<ParameterPart> paramList, string paramName)
        {
            // Name matching is exact and case-sensitive, and if a name repeats, only the first
            // part with that name is used.
            ParameterPart param = paramList.FirstOrDefault(p => p.Name == paramName);
            if (param == null)
            {
                return null;
            }
            return param.Data;
        }

        /// <summary>
        /// リクエスト情報詳細デバックログ
        /// </summary>
        /// <param name="request">HTTPリクエスト</param>
        /// <param name="logger">ロガーオブジェクト</param>
        private void RequestLog(HttpRequestMessage request, ILogger logger)
        {
            //リクエスト情報詳細デバックログ
            logger.Debug(string.Format("== HttpRequest =="));
            logger.Debug(string.Format("Method        =[{0}]", request.Method));
            logger.Debug(string.Format("RequestUri    =[{0}]", request.RequestUri));
            // request.Headers holds only request headers; content headers such as Content-Type
            // belong to request.Content and are not listed here.
            foreach (System.Collections.Generic.KeyValuePair<string, System.Collections.Generic.IEnumerable<string>> param in request.Headers)
            {
                // Multiple values of one header are joined with commas on a single log line.
                logger.Debug(string.Format("Headers:{0} =[{1}]", param.Key, string.Join(",", param.Value)));
            }
            logger.Debug(string.Format("================="));

        }

        /// <summary>
        /// リクエストパラメーター詳細デバックログ
        /// </summary>
        /// <param name="param">リクエストパラメーター</param>
        /// <param name="logger">ロガーオブジェクト</param>
        private void RequestParameterLog(RequestParameter param, ILogger logger)
        {

            //パラメータ情報のデバッグログ
            logger.Debug(string.Format("== HttpRequest parameter =="));
            // Each field is logged only when it is set: non-null strings, a data stream, a
            // recognised traymode, and a positive pagenum or copies; printdialogmode is always
            // logged.
            if (param.data != null)
            {
                logger.Debug(string.Format("param:data.size       =[{0}]", param.data.Length));
            }
            if (param.managenum != null)
            {
                logger.Debug(string.Format("param:managenum       =[{0}]", param.managenum));
            }
            if (param.printer != null)
            {
                logger.Debug(string.Format("param:printer         =[{0}]", param.printer));
            }
            if (param.docname != null)
            {
                logger.Debug(string.Format("param:docname         =[{0}]", param.docname));
            }
            if (param.traymode >= 0)
            {
                logger.Debug(string.Format("param:traymode        =[{0}]", param.traymode));
            }
            logger.Debug(string.Format("param:printdialogmode =[{0}]", param.printdialogmode));
            if (param.pagenum > 0)
            {
                logger.Debug(string.Format("param:pagenum         =[{0}]", param.pagenum));
            }
            if (param.config != null)
            {
                logger.Debug(string.Format("param:config          =[{0}]", param.config));
            }
            if (param.traymap != null)
            {
                logger.Debug(string.Format("param:traymap         =[{0}]", param.traymap));
            }
            if (param.printpages != null)
            {
                logger.Debug(string.Format("param:printpages      =[{0}]", param.printpages));
            }
            if (param.copies > 0)
            {
                logger.Debug(string.Format("param:copies          =[{0}]", param.copies));
            }
            logger.Debug(string.Format("==========================="));
        }

        /// <summary>
        /// トレイモードに変換する
        /// </summary>
        /// <param name="traymode"></param>
        /// <returns>トレイモード-1:無し 0:標準 1:自動 2:手差し</returns>
        private int getTrayMode(string traymode)
        {
            int ret = -1;
            // Only the exact strings "0", "1" and "2" map to trays; null, " 1" or "01" all fall to
            // the default of -1.
            switch (traymode)
            {
                case "0":   // 標準トレイ
                    ret = 0;
                    break;
                case "1":   // 自動給紙トレイ
                    ret = 1;
                    break;
                case "2":   // 背面手差しトレイ
                    ret = 2;
                    break;
                default:
                    ret = -1;
                    break;
            }
            return ret;
        }
    }
}

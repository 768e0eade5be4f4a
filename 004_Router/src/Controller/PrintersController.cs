/*
 * Answers the printers request by turning three optional query flags into booleans and asking the
 * Printer class for the printer list with those details. Flags are read from the raw query string.
 * Anything that does not parse as a boolean counts as false, so a request without a query gets the
 * plain list.
 */
using Fit.Windows.Client.Logging;
using Module.Data;
using Module.Setting;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Router.Controller
{
    /// <summary>
    /// Printerを操作するクラス
    /// </summary>
    internal class PrintersController : BaseController
    {
        /// <summary>
        /// プリンター情報取得
        /// </summary>
        /// <param name="request">HTTPリクエスト</param>
        /// <param name="routingParams">パラメータ</param>
        /// <param name="settings">設定情報格納クラスインスタンス</param>
        /// <returns>HTTPレスポンス</returns>
        public async Task<HttpResponseMessage> GetPrintersInfo(HttpRequestMessage request,
                                                      System.Collections.Generic.Dictionary<string, string> routingParams, Settings settings)
        {
            ILogger logger = settings.GetLogger();
            logger.Debug(string.Format("PrintersController.GetPrintersInfo - start"));

            RequestParameter reqParam = await RequestParser.Parse(request, logger);

            // Example: ?driverName=true&trayInfo gives driverName=true and trayInfo=false, and
            // printerResol is absent.
            Dictionary<string, bool> queryDictionary = ParseQueryParamToDictionary(request.RequestUri.Query);

            bool isDriverName = false;
            // TryGetValue sets the out value to false when the key is missing, so an absent flag
            // behaves the same as false.
            queryDictionary.TryGetValue("driverName",out isDriverName);
            bool isPrinterResol = false;
            queryDictionary.TryGetValue("printerResol", out isPrinterResol);
            bool isTrayInfo = false;
            queryDictionary.TryGetValue("trayInfo", out isTrayInfo);

            // プリンター一覧を取得
            ResponseData responseData = new Printer.Printer().GetPrintersInfo(isDriverName,isPrinterResol,isTrayInfo,logger);

            logger.Debug(string.Format("PrintersController.GetPrintersInfo - end status=[{0}]",
                        System.Enum.GetName(typeof(StatusCode), responseData.status)));

            return ResponseCreator.Create(responseData);
        }

        /// <summary>
        /// クエリパラメータを連想配列に変換する
        /// </summary>
        /// <param name="query">クエリ文字列</param>
        /// <returns>パラメータ名と真偽値の連想配列</returns>
        private Dictionary<string,bool> ParseQueryParamToDictionary(string query)
        {
            Dictionary<string,bool> queryParams = new Dictionary<string, bool>();
            if(string.IsNullOrEmpty(query))
            {
                return queryParams;
            }
            // Uri.Query keeps the leading question mark, which would otherwise become part of the
            // first key.
            if(query.StartsWith("?"))
            {
                query = query.Remove(0, 1);
            }
            foreach(string param in query.Split('&'))
            {
                int separatorIndex = param.IndexOf('=');
                // A part with no equals sign is a key with an empty value; keys and values are not
                // URL-decoded, and key matching is case-sensitive.
                string key = separatorIndex < 0 ? param : param.Substring(0, separatorIndex);
                string rawValue = separatorIndex < 0 ? string.Empty : param.Substring(separatorIndex + 1);
                bool value;
                // Boolean.TryParse accepts true or false in any letter case and leaves false on
                // failure, so driverName=1 or driverName=yes means false.
                Boolean.TryParse(rawValue, out value);
                // Assigning by index lets a repeated key overwrite the earlier one:
                // driverName=true&driverName=no ends as false.
                queryParams[key] = value;
            }
            return queryParams;
        }
    }
}

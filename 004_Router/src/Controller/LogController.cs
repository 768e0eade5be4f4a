/*
 * Lets a browser-side script write a line into the application's debug log: the js_log form field
 * is parsed from the multipart body and written through the logger that Settings supplies.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Fit.Windows.Client.Logging;
using Module.Data;
using Module.Setting;

namespace Router.Controller
{
    /// <summary>
    /// Logを出力するクラス
    /// </summary>
    internal class LogController : BaseController
    {
        /// <summary>
        /// Logを出力する
        /// </summary>
        /// <param name="request">HTTPリクエスト</param>
        /// <param name="routingParams">パラメータ</param>
        /// <param name="settings">設定情報格納クラスインスタンス</param>
        /// <returns>HTTPレスポンス</returns>
        public async Task<HttpResponseMessage> Output(HttpRequestMessage request,
                                                      System.Collections.Generic.Dictionary<string, string> routingParams, Settings settings)
        {
            ILogger logger = settings.GetLogger();
            logger.Debug(string.Format("LogController.Output - start"));

            RequestParameter reqParam = await RequestParser.Parse(request, logger);

            logger.Debug(reqParam.js_log);

            // The reply is always Success, so the caller gets 200 even when the body could not be
            // parsed and js_log was null.
            ResponseData responseData = new ResponseData();
            responseData.status = StatusCode.Success;

            logger.Debug(string.Format("LogController.Output - end status=[{0}]",
                        System.Enum.GetName(typeof(StatusCode), responseData.status)));

            return ResponseCreator.Create(responseData);
        }
    }
}

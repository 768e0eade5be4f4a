/*
 * Handles configuration requests for the router. Two handlers read the multipart request body and
 * pass one text field to Settings to be saved, while a third reports the UI culture without
 * reading the body. Each handler builds a ResponseData, logs its start and the resulting status
 * name, and hands the data to ResponseCreator. ResponseCreator's status mapping then gives 200 on
 * Success and 500 otherwise.
 */
using Fit.Windows.Client.Logging;
using Module.Data;
using Module.Logging;
using Module.Setting;
using System;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;

namespace Router.Controller
{
    internal class ConfigController : BaseController
    {
        /// <summary>
        /// Takes the config form field and lets Settings merge it into the environment settings
        /// file; the status that Settings returns decides the HTTP code.
        /// </summary>
        public async Task<HttpResponseMessage> Update(HttpRequestMessage request, System.Collections.Generic.Dictionary<string, string> routingParams, Settings settings)
        {
            ILogger logger = settings.GetLogger();
            logger.Debug(string.Format("ConfigController.Update - start"));

            // Parsing uses the in-memory mode; if the body cannot be parsed, the returned object
            // still exists, but config stays null and is passed on as it is.
            RequestParameter reqParam = await RequestParser.Parse(request, logger);

            // 環境設定ファイルを更新
            ResponseData responseData = settings.SetMergeSettings(reqParam.config, logger);

            logger.Debug(string.Format("ConfigController.Update - end status=[{0}]",
                        System.Enum.GetName(typeof(StatusCode), responseData.status)));

            return ResponseCreator.Create(responseData);
        }

        /// <summary>
        /// Same flow as Update, but passes the traymap form field to Settings.SetTraymap.
        /// </summary>
        public async Task<HttpResponseMessage> UpdateTraymap(HttpRequestMessage request, System.Collections.Generic.Dictionary<string, string> routingParams, Settings settings)
        {
            ILogger logger = settings.GetLogger();
            logger.Debug(string.Format("ConfigController.UpdateTraymap - start"));

            RequestParameter reqParam = await RequestParser.Parse(request, logger);

            // 環境設定ファイルを更新
            ResponseData responseData = settings.SetTraymap(reqParam.traymap, logger);

            logger.Debug(string.Format("ConfigController.UpdateTraymap - end status=[{0}]",
                        System.Enum.GetName(typeof(StatusCode), responseData.status)));

            return ResponseCreator.Create(responseData);
        }

        /// <summary>
        /// OSのロケールを返す
        /// </summary>
        /// <param name="request">HTTPリクエスト</param>
        /// <param name="routingParams">パラメータ</param>
        /// <param name="settings">設定情報格納クラスインスタンス</param>
        /// <returns>HTTPレスポンス</returns>
        public async Task<HttpResponseMessage> GetOSLocale(HttpRequestMessage request,
                                                           System.Collections.Generic.Dictionary<string, string> routingParams,
                                                           Settings settings)
        {
            ILogger logger = settings.GetLogger();
            logger.Debug(string.Format("ConfigController.GetOSLocale - start"));

            // CurrentUICulture.Name gives a culture tag such as ja-JP, or an empty string for the
            // invariant culture; the status is always Success here.
            ResponseData responseData = new ResponseData()
            {
                status = StatusCode.Success,
                locale = CultureInfo.CurrentUICulture.Name
            };

            logger.Debug(string.Format("OS locale=[{0}]", responseData.locale));
            logger.Debug(string.Format("ConfigController.GetOSLocale - end status=[{0}]",
                        System.Enum.GetName(typeof(StatusCode), responseData.status)));

            return ResponseCreator.Create(responseData);
        }
    }
}

/*
 * Serves four rendering endpoints: preview all pages, fetch one page, delete one cache entry, and
 * delete every cache entry. Each endpoint follows the same steps. It reads the cache mode, parses
 * the request with it, and picks FileRendering for file-cache mode or MemoryRendering for any
 * other value, passing the parsed managenum. It then calls one Rendering operation, logs the
 * resulting status name and converts the ResponseData into an HTTP response through
 * ResponseCreator. A new Rendering object is built on every call, so nothing is held in this
 * controller between requests.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Threading.Tasks;

using Module;
using Module.Data;
using Module.Rendering;
using Module.Setting;

using Router.Request;
using Router.Response;

namespace Router.Controller
{
    /// <summary>
    /// 描画Controller
    /// </summary>
    class RenderingController : BaseController
    {
        /// <summary>
        /// 全ページ描画処理
        /// </summary>
        /// <param name="request">リクエスト</param>
        /// <param name="routingParams">ルーティングパラメータ</param>
        /// <param name="settings">設定情報</param>
        /// <returns>レスポンス</returns>
        public async Task<HttpResponseMessage> Render(HttpRequestMessage request,
                                                      Dictionary<string, string> routingParams,
                                                      Settings settings)
        {
            var logger = settings.GetLogger();
            logger.Debug(String.Format("RenderingController.Render - start"));

            // The cache mode is read on every request and drives both how the request body is
            // parsed and which Rendering implementation is created.
            var cacheMode = settings.GetProperty<int>(Constants.C_PROPERTY_CACHE_MODE);

            var p = await RequestParser.Parse(request, logger, cacheMode);

            Rendering rendering = null;
            // Only the FileCache value selects FileRendering; every other value, including an
            // unrecognised one, falls through to MemoryRendering.
            if ((int)CacheMode.FileCache == cacheMode)
            {
                rendering = new FileRendering(settings, logger, p.managenum);
            }
            else
            {
                rendering = new MemoryRendering(settings, logger, p.managenum);
            }

            // Both the inline data and the path are passed, so one call serves either cache mode.
            var data = rendering.CreatePreviewImageData(p.data, p.datapath);
            // Enum.GetName returns null for a status that is not a defined StatusCode, which
            // leaves the brackets in the log line empty.
            logger.Debug(String.Format("RenderingController.Render - end status=[{0}]", Enum.GetName(typeof(StatusCode), data.status)));

            return ResponseCreator.Create(data);
        }



        /// <summary>
        /// 単ページ描画処理
        /// </summary>
        /// <param name="request">リクエスト</param>
        /// <param name="routingParams">ルーティングパラメータ</param>
        /// <param name="settings">設定情報</param>
        /// <returns>レスポンス</returns>
        public async Task<HttpResponseMessage> RenderByPageNum(HttpRequestMessage request,
                                                               Dictionary<string, string> routingParams,
                                                               Settings settings)
        {
            var logger = settings.GetLogger();
            logger.Debug(String.Format("RenderingController.RenderByPageNum - start"));

            var cacheMode = settings.GetProperty<int>(Constants.C_PROPERTY_CACHE_MODE);

            // Of the parsed parameters, only managenum and pagenum are used by this endpoint.
            var p = await RequestParser.Parse(request, logger, cacheMode);

            Rendering rendering = null;
            if ((int)CacheMode.FileCache == cacheMode)
            {
                rendering = new FileRendering(settings, logger, p.managenum);
            }
            else
            {
                rendering = new MemoryRendering(settings, logger, p.managenum);
            }

            // Asks for the single page identified by pagenum rather than building preview images
            // from request data.
            var data = rendering.GetPreviewImageData(p.pagenum);

            logger.Debug(String.Format("RenderingController.RenderByPageNum - end status=[{0}]", Enum.GetName(typeof(StatusCode), data.status)));

            return ResponseCreator.Create(data);
        }



        /// <summary>
        /// キャッシュ削除処理
        /// </summary>
        /// <param name="request">リクエスト</param>
        /// <param name="routingParams">ルーティングパラメータ</param>
        /// <param name="settings">設定情報</param>
        /// <returns>レスポンス</returns>
        public async Task<HttpResponseMessage> DeleteCache(HttpRequestMessage request,
                                                           Dictionary<string, string> routingParams,
                                                           Settings settings)
        {
            var logger = settings.GetLogger();
            logger.Debug(String.Format("RenderingController.DeleteCache - start"));

            var cacheMode = settings.GetProperty<int>(Constants.C_PROPERTY_CACHE_MODE);

            // The request is parsed even though the deletion key comes from the route, because the
            // Rendering constructor takes the parsed managenum.
            var p = await RequestParser.Parse(request, logger, cacheMode);

            Rendering rendering = null;
            if ((int)CacheMode.FileCache == cacheMode)
            {
                rendering = new FileRendering(settings, logger, p.managenum);
            }
            else
            {
                rendering = new MemoryRendering(settings, logger, p.managenum);
            }

            // The key is read from the route parameters rather than the parsed body; the
            // Dictionary indexer throws KeyNotFoundException if the route supplied no managenum
            // entry.
            var data = rendering.DeleteCache(routingParams["managenum"]);
            logger.Debug(String.Format("RenderingController.DeleteCache - end status=[{0}]", Enum.GetName(typeof(StatusCode), data.status)));

            return ResponseCreator.Create(data);
        }



        /// <summary>
        /// 全キャッシュ削除処理
        /// </summary>
        /// <param name="request">リクエスト</param>
        /// <param name="routingParams">ルーティングパラメータ</param>
        /// <param name="settings">設定情報</param>
        /// <returns>レスポンス</returns>
        public async Task<HttpResponseMessage> DeleteAllCache(HttpRequestMessage request,
                                                              Dictionary<string, string> routingParams,
                                                              Settings settings)
        {
            var logger = settings.GetLogger();
            logger.Debug(String.Format("RenderingController.DeleteAllCache - start"));

            var cacheMode = settings.GetProperty<int>(Constants.C_PROPERTY_CACHE_MODE);

            // Parsing still runs here only to supply managenum to the Rendering constructor.
            var p = await RequestParser.Parse(request, logger, cacheMode);

            Rendering rendering = null;
            if ((int)CacheMode.FileCache == cacheMode)
            {
                rendering = new FileRendering(settings, logger, p.managenum);
            }
            else
            {
                rendering = new MemoryRendering(settings, logger, p.managenum);
            }

            // No key is passed, so unlike DeleteCache, nothing from the request or the route
            // selects which entries are removed.
            var data = rendering.DeleteAllCache();
            logger.Debug(String.Format("RenderingController.DeleteAllCache - end status=[{0}]", Enum.GetName(typeof(StatusCode), data.status)));

            // ResponseCreator turns the ResponseData, including its status, into the HTTP
            // response.
            return ResponseCreator.Create(data);
        }
    }
}

/*
 * Declares the REST table for the router. Each entry pairs an HTTP method and a path pattern with
 * a controller method wrapped in a RoutingDelegate. The dispatcher walks this list in order and
 * invokes the first entry whose method and pattern fit, so list order decides ties. Path segments
 * starting with a colon are placeholders, and their text is handed to the handler under the name
 * after the colon.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Module.Setting;
using Router.Controller;

namespace Router.Routing.Definition
{
    internal static class Routes
    {
        /// <summary>
        /// acec-dispatcherが対応しているREST-APIの定義
        /// </summary>
        /// <param name="settings">設定情報格納クラスインスタンス</param>
        /// <returns>routes</returns>
        public static List<RoutingDefinition> Create(Settings settings)
        {
            // One instance of each controller is created per table, and it serves every request
            // routed to it.
            var printCtrl = new PrintController();
            var renderCtrl = new RenderingController();
            var printersCtrl = new PrintersController();
            var configCtrl = new ConfigController();
            var logCtrl = new LogController();

            // Example: DELETE /print/rendering/42 reaches DeleteCache with managenum 42, while
            // DELETE /print/rendering has one segment fewer and reaches DeleteAllCache.
            List<RoutingDefinition> routes =
            new List<RoutingDefinition>
            {
                new RoutingDefinition(HttpMethod.Post, "/print", new RoutingDelegate(printCtrl.Print)),
                new RoutingDefinition(HttpMethod.Post, "/print/rendering", new RoutingDelegate(renderCtrl.Render)),
                new RoutingDefinition(HttpMethod.Delete, "/print/rendering", new RoutingDelegate(renderCtrl.DeleteAllCache)),
                new RoutingDefinition(HttpMethod.Delete, "/print/rendering/:managenum", new RoutingDelegate(renderCtrl.DeleteCache)),
                new RoutingDefinition(HttpMethod.Post, "/print/rendering/:pagenum", new RoutingDelegate(renderCtrl.RenderByPageNum)),
                new RoutingDefinition(HttpMethod.Get, "/printers", new RoutingDelegate(printersCtrl.GetPrintersInfo)),
                new RoutingDefinition(HttpMethod.Post, "/config", new RoutingDelegate(configCtrl.Update)),
                new RoutingDefinition(HttpMethod.Post, "/traymap", new RoutingDelegate(configCtrl.UpdateTraymap)),
                new RoutingDefinition(HttpMethod.Post, "/log", new RoutingDelegate(logCtrl.Output)),
                new RoutingDefinition(HttpMethod.Get, "/locale", new RoutingDelegate(configCtrl.GetOSLocale)),
            };
            return routes;
        }

        /// <summary>
        /// DELETE:/hoge を繋げるためのテスト用
        /// </summary>
        /// <param name="request">リクエスト</param>
        /// <param name="routingParams">パラメーター</param>
        /// <returns>パス実験</returns>
        private static async Task<HttpResponseMessage> Test(HttpRequestMessage request,
                                                            Dictionary<string, string> routingParams)
        {
            string body = await request.Content.ReadAsStringAsync();

            return new HttpResponseMessage()
            {
                StatusCode = HttpStatusCode.OK,
                Content = new StringContent("this is test from sdp")
            };
        }
    }
}

/*
 * Acts as the innermost HTTP handler. For each request it finds the first route whose method
 * equals the request method and whose pattern matches the URI's local path. It then extracts
 * placeholder values from the path and invokes the route's delegate with the request, those values
 * and the shared Settings. Requests with no matching route get a 404 reply without reaching any
 * controller. The route list and settings are fixed at construction and read by every request.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Module.Setting;
using Router.Routing.Definition;

namespace Router.Routing
{
    /// <summary>
    /// ルーティングマップと実行するAPIへ処理を振り分けるクラス
    /// RoutingHandlerの内部ハンドラとして使用される
    /// </summary>
    internal class RoutingDispatcher : HttpMessageHandler
    {
        /// <summary>
        /// ルーティングマップクラスインスタンス
        /// </summary>
        private List<RoutingDefinition> RoutingList { get; set; }

        /// <summary>
        /// 設定情報格納クラス
        /// </summary>
        private Settings Settings { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="routingList">ルーティングマップ</param>
        /// <param name="settings">設定情報格納クラスインスタンス</param>
        internal RoutingDispatcher(List<RoutingDefinition> routingList, Settings settings)
        {
            RoutingList = routingList;
            Settings = settings;
        }

        /// <summary>
        /// リクエストを対応するAPIへ振り分ける
        /// </summary>
        /// <param name="request">RESTからのリクエスト</param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request,
                                                               CancellationToken cancellationToken)
        {
            // The query string is not part of LocalPath, so /printers?trayInfo=true still matches
            // the /printers route.
            RoutingDefinition routing =
                RoutingList.Where(r => r.Method == request.Method)
                           .Where(r => IsMatchPath(r.Path, request.RequestUri.LocalPath))
                           .FirstOrDefault();
            if (routing == null)
            {
                return PathNotMatch();
            }
            // Only reached after IsMatchPath has succeeded, so both paths have the same segment
            // count, which CreateRoutingParams relies on.
            Dictionary<string, string> routingParams
                = CreateRoutingParams(routing.Path, request.RequestUri.LocalPath);
            // DynamicInvoke passes the three arguments by position; the result is cast with as, so
            // a delegate returning any other type yields null.
            return routing.Callback.DynamicInvoke(request, routingParams, Settings) as Task<HttpResponseMessage>;
        }

        /// <summary>
        /// ルーティングマップに一致するパスがない場合
        /// </summary>
        /// <returns>タスク</returns>
        private Task<HttpResponseMessage> PathNotMatch()
        {
            return Task.Run(() =>
            {
                return new HttpResponseMessage()
                {
                    StatusCode = HttpStatusCode.NotFound,
                    Content = new StringContent("path not found")
                };
            });
        }

        /// <summary>
        /// URIが、指定したパスと等しいか判断する
        /// ルーティングパラメーあを含んだ場合の判断も行う
        /// </summary>
        /// <param name="routingPath">ルーティングマップのパス</param>
        /// <param name="requestPath">要求されたパス</param>
        /// <returns>判断結果(true:等しい)</returns>
        private bool IsMatchPath(string routingPath, string requestPath)
        {
            // パスとメソッドが完全に合致する場合
            if (routingPath == requestPath) return true;

            // スプリット
            string[] routingPathHierarchy = routingPath.Split('/');
            // Splitting keeps empty segments: /print/rendering/3 gives an empty first entry plus
            // print, rendering and 3, and a trailing slash adds one more empty entry, so
            // /printers/ does not match /printers.
            string[] requestPathHierarchy = requestPath.Split('/');

            // 階層数が一緒か確認
            if (routingPathHierarchy.Length != requestPathHierarchy.Length) return false;

            // パスが一致しているか確認
            for (int i = 0, l = routingPathHierarchy.Length; i < l; i++)
            {
                // はじめが「:」ならスキップ
                if (routingPathHierarchy[i].StartsWith(":")) continue;

                // Literal segments compare case-sensitively, so /Printers fails; placeholder
                // segments accept any text, even an empty one, as when /print/rendering/ fills
                // :pagenum with nothing.
                if (routingPathHierarchy[i] != requestPathHierarchy[i]) return false;
            }
            return true;
        }

        /// <summary>
        /// ルーティングパスのパラメータを格納した連想配列を作成
        /// </summary>
        /// <param name="routingPath">ルーティングパス</param>
        /// <param name="requestPath">リクエストパス</param>
        /// <returns>API側で使用するパラメータ</returns>
        private Dictionary<string, string> CreateRoutingParams(string routingPath, string requestPath)
        {
            string[] routingHierarchy = routingPath.Split('/');
            string[] requestPathHierarchy = requestPath.Split('/');

            // Pairs each pattern segment with the request segment at the same index and keeps the
            // colon segments, dropping the colon from the key: /print/rendering/:pagenum with
            // /print/rendering/3 gives pagenum = 3.
            return routingHierarchy.Select((string key, int index) => new { key, value = requestPathHierarchy[index] })
                                   .Where(a => a.key.StartsWith(":"))
                                   .ToDictionary(a => a.key.Remove(0, 1), a => a.value);
        }
    }
}

using System.Net.Http;
using System.Collections.Generic;
using Module.Setting;
using System.Threading.Tasks;

namespace Router.Routing.Definition
{
    /// <summary>
    /// ルーティングで動作するデリゲート
    /// </summary>
    /// <param name="request">HTTPリクエスト</param>
    /// <param name="routingParams">ルーティングパラメータ</param>
    /// <param name="settings">設定情報</param>
    /// <returns>HTTPレスポンス</returns>
    delegate Task<HttpResponseMessage> RoutingDelegate(HttpRequestMessage request,
                                                       Dictionary<string, string> routingParams,
                                                       Settings settings);
}

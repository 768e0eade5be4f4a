/*
 * Public entry point of the router. The private constructor forces callers to use GetInstance,
 * which builds the route table and installs a RoutingDispatcher as the inner handler, so every
 * request passed to this DelegatingHandler is routed by that dispatcher.
 */
using System.Collections.Generic;
using System.Net.Http;
using Module.Setting;
using Router.Routing;
using Router.Routing.Definition;

namespace Router
{
    /// <summary>
    /// パスをルーティングするハンドラクラス
    /// </summary>
    public class RoutingHandler : DelegatingHandler
    {
        /// <summary>
        /// インスタンス化がされないように
        /// </summary>
        private RoutingHandler()
        {
        }

        /// <summary>
        /// 設定情報を持たない場合に使用
        /// </summary>
        /// <returns>ルーティングハンドラ</returns>
        public static RoutingHandler GetInstance()
        {
            // Uses a newly constructed Settings for callers that have none.
            return GetInstance(new Settings());
        }

        /// <summary>
        /// インスタンスを取得する
        /// </summary>
        /// <param name="settings">設定情報ファイルを格納するオブジェクト</param>
        /// <returns>ルーティングハンドラ</returns>
        public static RoutingHandler GetInstance(Settings settings)
        {
            List<RoutingDefinition> routingList = Routes.Create(settings);
            return new RoutingHandler()
            { InnerHandler = new RoutingDispatcher(routingList, settings) };
        }
    }
}

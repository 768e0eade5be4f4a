using System;
using System.Net.Http;

namespace Router.Routing.Definition
{
    /// <summary>
    /// ルーティング情報クラス
    /// </summary>
    internal class RoutingDefinition
    {
        /// <summary>
        /// メソッド
        /// </summary>
        internal HttpMethod Method { get; set; }

        /// <summary>
        /// パス
        /// </summary>
        internal string Path { get; set; }

        /// <summary>
        /// 実行するメソッド
        /// </summary>
        internal Delegate Callback { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="method">HTTPメソッド</param>
        /// <param name="path">パス</param>
        /// <param name="callback">実行するメソッド</param>
        public RoutingDefinition(HttpMethod method, string path, Delegate callback)
        {
            Method = method;
            Path = path;
            // Callback is only a Delegate, so its parameters are checked when DynamicInvoke runs
            // it. A callback that does not take (request, routing params, settings) fails at
            // request time, not here.
            Callback = callback;
        }
    }
}

using System.Net.Http;
using System.Threading.Tasks;

using Fit.Windows.Client.Logging;
using Router.Response;

namespace Router.Request
{
    /// <summary>
    /// HttpRequestからパラメータを取り出すためのインターフェース
    /// </summary>
    interface IRequestParser
    {
        /// <summary>
        /// リクエストからパラメータを取り出します
        /// </summary>
        /// <param name="request">リクエスト情報</param>
        /// <param name="logger">ロガー</param>
        /// <returns>リクエストパラメータ</returns>
        Task<RequestParameter> Parse(HttpRequestMessage request, ILogger logger);

        /// <summary>
        /// リクエストからパラメータを取り出します
        /// </summary>
        /// <param name="request">リクエスト情報</param>
        /// <param name="logger">ロガー</param>
        /// <param name="cacheMode">キャッシュモード</param>
        /// <returns>リクエストパラメータ</returns>
        Task<RequestParameter> Parse(HttpRequestMessage request, ILogger logger, int cacheMode);
    }
}

using System.Net;
using System.Net.Http;

using Module.Data;
using Router.Response.Param;

namespace Router.Response
{
    /// <summary>
    /// ハンドラが返却するレスポンスを作成するためのインターフェース
    /// </summary>
    interface IResponseCreator
    {
        /// <summary>
        /// ステータスコードとレスポンスパラメータからレスポンスを作成
        /// </summary>
        /// <param name="statusCode">ステータスコード</param>
        /// <param name="responseParameter">レスポンスパラメータ</param>
        /// <returns>レスポンス情報</returns>
        HttpResponseMessage Create(HttpStatusCode statusCode, ResponseParameter responseParameter);

        /// <summary>
        /// レスポンスデータからレスポンスを作成
        /// </summary>
        /// <param name="responseData">レスポンスデータ</param>
        /// <returns>レスポンス情報</returns>
        HttpResponseMessage Create(ResponseData responseData);
    }
}

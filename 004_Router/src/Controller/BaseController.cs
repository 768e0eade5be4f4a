/*
 * Gives every controller its own ResponseCreator and RequestParser, created in the protected
 * constructor, so that derived handlers can parse the multipart body and build the HTTP reply
 * without receiving either helper from outside.
 */
using Router.Request;
using Router.Response;

namespace Router.Controller
{
    /// <summary>
    /// コントローラークラスのベースクラス
    /// </summary>
    internal abstract class BaseController : IController
    {
        /// <summary>
        /// ResponseMessageを作成するクラス
        /// </summary>
        protected IResponseCreator ResponseCreator;

        /// <summary>
        /// リクエストパラメータを取得するクラス
        /// </summary>
        protected IRequestParser RequestParser;

        /// <summary>
        /// protectedのコンストラクタでnewができない
        /// </summary>
        protected BaseController()
        {
            ResponseCreator = new ResponseCreator();
            RequestParser = new RequestParser(); 
        }
    }
}

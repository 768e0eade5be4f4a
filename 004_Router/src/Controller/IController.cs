namespace Router.Controller
{
    /// <summary>
    /// コントローラークラスの共通インターフェース
    /// </summary>
    interface IController
    {
    }
}

namespace Module
{
    /// <summary>
    /// モジュール(印刷・プリンター・レンダリング)の共通インターフェース
    /// </summary>
    public interface IModule
    {
    }
}

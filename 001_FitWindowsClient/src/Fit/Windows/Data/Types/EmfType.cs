
/*
 * EMF variants: normal, compressed, and pages after the first.
 */
namespace Fit.Windows.Data.Types
{
    /// <summary>EMFタイプ</summary>
    public enum EmfType
    {
        Normal = 0,
        Compressed,
        AfterSecondPage,
    }
}

/*
 * Print data kinds: plain EMF, EMF+ and raw printer data.
 */
namespace Fit.Windows.Data.Types
{
    /// <summary>印刷データタイプ</summary>
    public enum DataType
    {
        Emf = 0,
        EmfPlus,
        RawData,
    }
}

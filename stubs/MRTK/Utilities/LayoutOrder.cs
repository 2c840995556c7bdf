// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Utilities.LayoutOrder: row- or column-major grid layout.
namespace Microsoft.MixedReality.Toolkit.Utilities
{
    public enum LayoutOrder
    {
        ColumnThenRow = 0,
        RowThenColumn,
        Horizontal,
        Vertical,
    }
}

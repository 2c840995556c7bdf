using UnityEngine;

namespace CalriNia.VeldeLin.Utilities.TypeUtils
{
    /// <summary>
    /// Scale that turns one unit of a model file into metres (Unity units).
    /// </summary>
    public static class ImportUnitConverter
    {
        public static Vector3 GetImportUnitToMeterScale(ImportUnit unit)
        {
            float metersPerUnit = unit switch
            {
                ImportUnit.Millimeter => 0.001f,
                ImportUnit.Centimeter => 0.01f,
                ImportUnit.Decimeter => 0.1f,
                ImportUnit.Meter => 1f,
                ImportUnit.Inch => 0.0254f,
                ImportUnit.Foot => 0.3048f,
                _ => 1f
            };

            return Vector3.one * metersPerUnit;
        }
    }
}

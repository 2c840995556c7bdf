/*
 * Maps a runtime value to its MetadataValueType by pattern matching, folding the evdarex string,
 * time, point and box types onto the same categories as string, DateTime, Vector3 and Bounds.
 */
using System;

namespace CalriNia.Services.MetadataProviderService
{
    public static class MetadataValueHelper
    {
        /// <summary>
        /// The argument is matched by its runtime value, not as a System.Type, so passing
        /// typeof(int) falls to default and throws; 5L, for example, yields Long.
        /// </summary>
        public static MetadataValueType GetMetadataValueTypeFromType<T>(T type)
        {
            switch (type)
            {
                case int _:
                    return MetadataValueType.Integer;
                case long _:
                    return MetadataValueType.Long;
                case float _:
                    return MetadataValueType.Float;
                case double _:
                    return MetadataValueType.Double;
                case string _:
                    return MetadataValueType.String;
                case DateTime _:
                    return MetadataValueType.DateTime;
                
                case UnityEngine.Vector3 _:
                    return MetadataValueType.Vector3;
                case UnityEngine.Bounds _:
                    return MetadataValueType.Bounds;
                
                
                case evdarex.Base_UTF16String _:
                    return MetadataValueType.String;
                case evdarex.ModelData_PropertyTable.TimeType _:
                    return MetadataValueType.DateTime;

                case evdarex.ModelData_Point _:
                    return MetadataValueType.Vector3;
                case evdarex.ModelData_Box _:
                    return MetadataValueType.Bounds;

                // Null and any unlisted type, such as bool or decimal, end here.
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, "Undefined Type \"T\" can not be parsed to a MetadataValueType until it is declared properly..");
            }
        }
    }
}

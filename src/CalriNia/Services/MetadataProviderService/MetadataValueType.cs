/*
 * Type tags a metadata value can carry alongside its text.
 */
namespace CalriNia.Services.MetadataProviderService
{
    public enum MetadataValueType
    {
        Integer, Long, Float, Double, String, DateTime, Vector3, Bounds, UTF16String, TimeType, ModelDataPoint, ModelDataBox
    }
}

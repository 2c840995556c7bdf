/*
 * Single feature kind, which the string enum converter writes in JSON as its name, Feature.
 */
using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace _Absorber.Core.Maps.ActiveFeatures
{
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum ActiveFeatureType : byte
    {
        [EnumMember(Value = "Feature")] Feature,
    }
}

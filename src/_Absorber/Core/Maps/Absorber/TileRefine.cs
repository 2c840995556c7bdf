using System.CodeDom.Compiler;
using System.Runtime.Serialization;

namespace _Absorber.Core.Maps.Absorber
{
    [GeneratedCode("NJsonSchema", "9.10.13.0 (Newtonsoft.Json v9.0.0.0)")]
    public enum TileRefine
    {
        [EnumMember(Value = "ADD")] ADD,
        [EnumMember(Value = "REPLACE")] REPLACE
    }
}

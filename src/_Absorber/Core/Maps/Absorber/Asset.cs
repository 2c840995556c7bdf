#pragma warning disable // Disable all warnings

namespace _Absorber.Core.Maps.Absorber
{
    using System = global::System;

     [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "9.10.13.0 (Newtonsoft.Json v9.0.0.0)")]
     [MemoryPack.MemoryPackableAttribute]
     public partial class Asset 
     {
         [Newtonsoft.Json.JsonPropertyAttribute("version", Required = Newtonsoft.Json.Required.Always)]
         public string Version { get; set; }
     
         [Newtonsoft.Json.JsonPropertyAttribute("extensions", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
         public System.Collections.Generic.Dictionary<string, Newtonsoft.Json.Linq.JObject> Extensions = new System.Collections.Generic.Dictionary<string, Newtonsoft.Json.Linq.JObject>();
     
         [Newtonsoft.Json.JsonPropertyAttribute("tilesetVersion", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
         public string TilesetVersion { get; set; }
        
         [MemoryPack.MemoryPackIgnoreAttribute]
         [Newtonsoft.Json.JsonPropertyAttribute("extras", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
         public Newtonsoft.Json.Linq.JObject Extras { get; set; } 
     
         public string ToJson()
         {
             return Newtonsoft.Json.JsonConvert.SerializeObject(this);
         }
     
         public static Asset FromJson(string data)
         {
             return Newtonsoft.Json.JsonConvert.DeserializeObject<Asset>(data);
         }
        
     }
}

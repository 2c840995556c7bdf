using System;
using Newtonsoft.Json.Linq;

namespace _Absorber.Core.Services.Definition
{
    /// <summary>
    /// A layer whose data comes from one of several providers, picked by the Provider enum.
    /// Data holds provider-specific settings with no fixed schema.
    /// </summary>
    public abstract class ProviderLayerDefinition<TProvider> : ExternalUrlDefinition where TProvider : Enum
    {
        public TProvider Provider { get; set; }

        public JObject Data { get; set; }
    }
}

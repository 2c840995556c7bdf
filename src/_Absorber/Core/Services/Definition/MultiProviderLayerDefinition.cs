using System;

namespace _Absorber.Core.Services.Definition
{
    /// <summary>
    /// A provider layer with a second provider (for example where edits are saved), picked by
    /// SubProvider1.
    /// </summary>
    public abstract class MultiProviderLayerDefinition<TProvider, TSubProvider> : ProviderLayerDefinition<TProvider>
        where TProvider : Enum
        where TSubProvider : Enum
    {
        public TSubProvider SubProvider1 { get; set; }
    }
}

using System;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    /// <summary>
    /// Inspector definition of one overlay tab. The window finds a tab by its Type.
    /// </summary>
    [Serializable]
    public class IsarOverlayTabDefinitionContainer
    {
        public IsarOverlayTabType Type;
    }
}

using UnityEngine;

namespace CalriNia.ARES.Systems.TorviraIntegration
{
    /// <summary>
    /// One entry of the overlay's language drop-down: the language and its flag.
    /// </summary>
    [System.Serializable]
    public class TorviraOverlayLanguageDeterminationContainer
    {
        public string Language;
        public Sprite LanguageFlag;
    }
}

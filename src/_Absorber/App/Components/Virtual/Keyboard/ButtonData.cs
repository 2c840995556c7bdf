using System;
using _Absorber.Core.Languages;

namespace _Absorber.App.Components.Virtual.Keyboard
{
    /// <summary>
    /// What a virtual key types in one language: its plain value and its value while shifted.
    /// </summary>
    [Serializable]
    public struct ButtonData
    {
        public Language Language;
        public string Value;
        public string ShiftValue;
    }
}

/*
 * Asset that maps each popup message type to the sprite shown for it, edited in the inspector
 * through a serialized dictionary.
 */
using _Absorber.Core.Popup;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;

namespace _Absorber.App.Components.UI.Menu.Popup.Utility
{

    [CreateAssetMenu(fileName = "newSeverityIconHolder", menuName = "ScriptableObjects/SeverityIconHolder")]
    public class SeverityIconHolder : SerializedScriptableObject
    {
        public Dictionary<PopupMessageType, Sprite> SeverityIcons;
    }
}

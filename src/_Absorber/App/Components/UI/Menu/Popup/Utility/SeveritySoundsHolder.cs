/*
 * Asset that maps each popup message type to an audio clip, edited in the inspector; the
 * dictionary starts empty rather than null.
 */
using _Absorber.Core.Popup;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;

namespace _Absorber.App.Components.UI.Menu.Popup.Utility
{
    [CreateAssetMenu(fileName = "newSeveritySoundsHolder", menuName = "ScriptableObjects/SeveritySoundsHolder")]
    public class SeveritySoundsHolder : SerializedScriptableObject
    {
        public Dictionary<PopupMessageType, AudioClip> SeverirySounds = new Dictionary<PopupMessageType, AudioClip>();
    }
}

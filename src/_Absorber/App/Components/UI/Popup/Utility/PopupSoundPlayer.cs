using _Absorber.App.Components.UI.Menu.Popup.Utility;
using _Absorber.App.Components.UI.Popup.Abstract;
using _Absorber.Core.Utility.Audio;
using UnityEngine;

namespace _Absorber.App.Components.UI.Popup.Utility
{
    /// <summary>
    /// Plays a sound when the popup is opened using the custom notification pop up system.
    /// Sound is based on the severity of the message.
    /// </summary>
    [RequireComponent(typeof(PopupBase), typeof(StaticAudioSource))]
    public class PopupSoundPlayer : MonoBehaviour
    {
        [SerializeField]
        private SeveritySoundsHolder soundHolder;

        public void PlaySound(_Absorber.Core.Popup.Abstract.IPopupData info)
        {
            if (TryGetComponent(out StaticAudioSource audioSource))
            {
                // Throws if the holder has no sound for this severity type, because the dictionary
                // indexer is used.
                audioSource.PlaySound(soundHolder.SeverirySounds[info.Type]);
            }
        }
    }
}

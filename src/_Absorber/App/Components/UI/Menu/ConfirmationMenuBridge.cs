using _Absorber.Infrastructure.Managers.MapLocatables;
using _Absorber.Core.Popup;
using _Absorber.Core.Singleton;
using _Absorber.Core.Utility.Audio;
using _Absorber.Infrastructure.Popup;
using UnityEngine;
using IPopupData = _Absorber.Core.Popup.Abstract.IPopupData;

namespace _Absorber.App.Components.UI.Menu
{
    /// <summary>
    /// Example place holder for menu interactions that have not been fully integrated yet.
    ///
    /// Get the foundation done for program-wide interaction.
    /// </summary>
    public class ConfirmationMenuBridge : MonoBehaviour
    {
        [SerializeField]
        private AudioClip confirmAudio;

        private IPopupData _deleteAllAssets;
        private void             Awake()
        {
            // Built once, so every open shows the same popup data.
            _deleteAllAssets
                = new MessagePopup()
                         .SetContent(Locale_Warnings.DeleteAllAssets)
                         .PerformOnOk(Confirm)
                         .SetCancelButton("Cancel")
                         .SetMessageType(Core.Popup.PopupMessageType.Warning);
        }

        //Placeholder for confirmation menu opening

        public void OpenConfirmationMenu()
        {
            // Null-conditional only matters if this runs before Awake.
            _deleteAllAssets?.Show();
        }

        //Placeholder for confirmation menu decision

        private void Confirm()
        {
            // The sound plays at this object's position before the items are destroyed.
            StaticAudioPlayer.PlaySound(confirmAudio,
                                 transform.position
                                );
            // Removes every placed toolbox item; only reached through the popup's OK action.
            MonoBehaviourSingleton<MapLocatableManager>.Instance.DestroyAllToolBoxItems();
        }
    }
}

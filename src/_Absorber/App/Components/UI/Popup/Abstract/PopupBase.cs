/*
 * Binds a popup view to its IPopupData. Initialize stores the data, plays a severity sound if a
 * PopupSoundPlayer is attached, fires Initialized and marks the data as showing. It also hooks the
 * data's ClosePopup to OnDestroy, so raising ClosePopup runs AnnouncePopupClosed. That method
 * fires OnClosed, clears IsShowing and removes the hook again.
 */
using _Absorber.App.Components.UI.Popup.Utility;
using _Absorber.Core.Popup;
using Sirenix.OdinInspector;
using UnityEngine;
using IPopupData = _Absorber.Core.Popup.Abstract.IPopupData;

namespace _Absorber.App.Components.UI.Popup.Abstract
{
    /// <summary>
    /// Base class for a popup. Includes icon message and title.
    /// </summary>
    public abstract class PopupBase : SerializedMonoBehaviour
    {
        protected IPopupData Data { get; set; }

        public virtual void Initialize(IPopupData data)
        {
            Data = data;
            // The sound player is optional; without that component the popup opens silently.
            if (TryGetComponent(out PopupSoundPlayer audioPlayer))
            {
                audioPlayer.PlaySound(data);
            }

            data.Initialized?.Invoke();
            data.IsShowing   =  true;
            // Each Initialize adds this subscription, and AnnouncePopupClosed removes it, so the
            // data stops calling back into this view once it is announced closed.
            data.ClosePopup += OnDestroy;
        }

        public abstract void Close();
        protected virtual void OnDestroy()
        {
            AnnouncePopupClosed();
        }

        protected virtual void AnnouncePopupClosed()
        {
            Data?.OnClosed?.Invoke();
            // Data stays null until Initialize runs, so a view destroyed before initialization
            // announces nothing.
            if (Data != null)
            {
                Data.IsShowing    =  false;
                Data.ClosePopup -= OnDestroy;
            }
        }

        protected abstract void SetIcon(PopupMessageType messageType);

        protected virtual string GetTitleFromType(PopupMessageType type)
        {
            return string.Empty;
        }
    }
}

using _Absorber.Core.Config;
using _Absorber.Core.Events.AbsorberUI;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Popup;
using _Absorber.Core.Popup.Abstract;
using _Absorber.App.Components.UI.Popup.Abstract;
using _Absorber.App.Utility.Events;
using _Absorber.Infrastructure.Managers.ViewerState;
using _Absorber.Infrastructure.Extensions.BindableDestroy;
using _Absorber.MRTK2App.UI.Popup.Handler;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using System;
using UnityEngine;

namespace _Absorber.MRTK2App.UI.Popup
{
    [RequireComponent(typeof(AbsorberUIEventTrigger))]
    [AbsLog]
    public partial class MRTKPopupCreator : PopupCreatorBase
    {
        [SerializeField] private PopupBase messagePopup;
        [SerializeField] private Transform popupArea;
        
        //Observables
        protected AbsorberUIEventTrigger EventTrigger;

        #region Unity Messages
        protected override void Awake()
        {
            base.Awake();
            TryGetComponent(out EventTrigger);
            // ClientModeStateManager.Instance has to exist before this object wakes. The handler
            // stays attached while the object is deactivated, so it can activate it again.
            ClientModeStateManager.Instance.ClientModeChanged += OnModeChanged;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            ClientModeStateManager.Instance.ClientModeChanged -= OnModeChanged;
        }

        private void OnModeChanged(ApplicationMode mode)
        {
            //We want to invert the check, we only want to deactivate if the application mode is Usable
            gameObject.SetActive(!mode.HasFlag(ApplicationMode.Usable));
        }
        #endregion

        protected override void CreatePopup(IPopupData data)
        {
            // Without a prefab in the data, the default message popup is used.
            var popupGameObj = Instantiate(data.Prefab ?? messagePopup.gameObject, popupArea);
            if (!popupGameObj.TryGetComponent<PopupBase>(out var popup))
            {
                Destroy(popupGameObj);
                return;
            }
            
            if (!popup.TryGetComponent<MessagePopupMRTKHandler>(out var messagePopupHandler))
            {
                Logger.Warning(this, $"popup had no {nameof(MessagePopupMRTKHandler)} attached");
                ClosePopup(popup);
                return;
            }

            // The data is the key, so a second popup with the same data is closed rather than
            // tracked.
            if (!ActivePopups.TryAdd(data, popup))
            {
                Logger.Warning(popupGameObj, $"Trying to instantiate an existing popup with data {data}");
                ClosePopup(popup);
                return;
            }

            //We bind the destroy operation to the data so that popups can share the same data, in case of multiple concurrently active popups!
            data.BindTo(popupGameObj.gameObject, () =>
            {
                if(ActivePopups.ContainsKey(data))
                    ActivePopups.Remove(data);
            });
            messagePopupHandler.Initialize(data);

            //if duration is set, we create a timer that'll close the again after a set duration
            if (data.Duration.HasValue)
            {
                InitializeDuration(popup, data.Duration.Value).Forget();
            }
        }

        private async UniTaskVoid InitializeDuration(PopupBase popup, float timeInSeconds)
        {
            // A zero or negative duration falls back to the short preset, and is never instant.
            if(timeInSeconds <= 0)
                timeInSeconds = PopupExtensions.GetDuration(PopupDuration.Short);
            
            // The delay is tied to this creator's destruction; when the creator is destroyed the
            // wait is cancelled and the popup is not closed by the timer. A popup the user closed
            // before then is gone already.
            await UniTask.Delay(TimeSpan.FromSeconds(timeInSeconds), false, PlayerLoopTiming.Update, destroyCancellationToken);
            if (popup != null)
                ClosePopup(popup);
        }

        protected override void ClosePopup(PopupBase popup)
        {
            base.ClosePopup(popup);
            // Fires for every close through this creator, including popups rejected during
            // creation.
            EventTrigger?.InvokeEvent(EventUIType.PopupClose, popup);
        }
    }
}

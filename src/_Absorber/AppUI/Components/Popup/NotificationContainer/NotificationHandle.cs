/*
 * A visual handle for notifications that closes itself on a timer. ShowNotification stores the
 * duration and opens the handle. OpenHandleImpl then schedules HideNotification after that
 * duration on the visual. Hiding, whether from the timer or a direct call, goes through
 * CloseHandle with false.
 */
using System;
using _Absorber.AppUI.Components.Popup.VisualHandle;
using _Absorber.AppUI.Utility;
using _Absorber.AppUI.Utility.Element;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Components.Popup.NotificationContainer
{
    [UsedImplicitly]
    public class NotificationHandle<TVisual> : VisualHandle<TVisual>
        where TVisual : VisualElement
    {
        private TimeSpan OpenDuration { get; set; }
        
        protected override void BindToVisual(TVisual visual) {
            visual.AddClass(Style_NotificationHandle.NotificationHandleRoot);
        }

        public bool ShowNotification(TimeSpan openDuration) {
            // The duration must be set before OpenHandle, because OpenHandleImpl reads it to
            // schedule the automatic hide.
            OpenDuration = openDuration;
            return OpenHandle();
        }
        
        public bool HideNotification() {
            return CloseHandle(false);
        }

        protected override bool OpenHandleImpl() {
            HandleVisual.DelayTimespan(OpenDuration, () => HideNotification());
            return true;
        }

        protected override bool CloseHandleImpl() {
            return true;
        }
    }
}

/*
 * Tracks which pointer button started the current drag, so drag and end-drag events reach the base
 * map receiver only between a begin and an end. An unpaired drag or end-drag is logged as an error
 * and dropped.
 */
using _Absorber.Core.Extensions.Logging;
using _Absorber.Infrastructure.InputManager.Abstract;
using Microsoft.Extensions.Logging;
using UnityEngine;
using UnityEngine.EventSystems;

namespace _Absorber.App.Map
{
    [AbsLog]
    public partial class MapEventReceiver : MapEventReceiverBase
    {
        /// <summary>
        /// Set by OnBeginDrag and cleared by OnEndDrag after the base handler runs; null means no
        /// drag is in progress.
        /// </summary>
        private PointerEventData.InputButton? _dragButton;
        public override void OnDrag(PointerEventData eventData)
        {
            if (!_dragButton.HasValue)
            {
                Logger.Error(this, "OnDrag was called without a BeginDrag event!");
                return;
            }
            base.OnDrag(eventData);
        }

        public override void OnBeginDrag(PointerEventData eventData)
        {
            _dragButton = eventData.button;
            base.OnBeginDrag(eventData);
        }

        public override void OnEndDrag(PointerEventData eventData)
        {
            if (!_dragButton.HasValue)
            {
                Logger.Error(this, "EndDrag was called without a BeginDrag event!");
                return;
            }
            
            base.OnEndDrag(eventData);
            // Cleared only after the base end-drag has run, so that handler still sees a drag in
            // progress.
            _dragButton = null;
        }

    }
}

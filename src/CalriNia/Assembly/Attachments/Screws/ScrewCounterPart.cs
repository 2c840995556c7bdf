/*
 * Tracks which Screw is screwed into this counterpart; IsOccupied and HasScrew are both derived
 * from that single field. ScrewedAsync and UnScrewed keep the optional ToolTipHandler's target,
 * highlight and detached state in step with the screw.
 */
using System;
using Cysharp.Threading.Tasks;
using CalriNia.Assembly.ModularSystem;
using CalriNia.Assembly.ToolTips;
using UnityEngine;
using Object = UnityEngine.Object;

namespace CalriNia.Assembly.Attachments.Screws
{
    public class ScrewCounterPart : AttachableCounterPartBase
    {
        public bool HasScrew => _screwedScrew != null;
        
        public override bool IsOccupied => _screwedScrew != null;

        public override Attachable CurrentCounterpart => _screwedScrew;

        [SerializeField] private Screw _screwedScrew;

        [SerializeField] internal ToolTipHandler ToolTipHandler;
        /// <summary>
        /// Stores the screw before any await, so IsOccupied becomes true at once. Outside training
        /// mode with no handler yet, it waits for one and then sets the target.
        /// </summary>
        public async void ScrewedAsync(Screw screw)
        {
            _screwedScrew = screw;

            if (ToolTipHandler != null)
            {
                await ToolTipHandler.SetTargetAttachableAsync(screw);
            }

            if (IsHighlighted)
            {
                UnHighlight(true);
            }

            if (!screw.IsTrainingMode && ToolTipHandler == null)
            {
                // These CounterParts are initialized via PartsAndOrderSetupService which will also handle the Tracker and ToolTipHandler Settings as soon as they are available, no further actions needed
                await UniTask.WaitUntil(() => ToolTipHandler != null);
                await ToolTipHandler.SetTargetAttachableAsync(screw);
            }
        }

        /// <summary>
        /// The tooltip is hidden only while the previous screw is still readable, so the field is
        /// cleared last. SetTargetAttachableAsync is started without being awaited.
        /// </summary>
        public void UnScrewed()
        {
            if (ToolTipHandler != null)
            {
                ToolTipHandler.SetTargetAttachableAsync(null, true);
                if (_screwedScrew != null && _screwedScrew.IsTrainingMode)
                {
                    ToolTipHandler.SetToolTip(false, null);
                }
                ToolTipHandler.MarkAsDetached();   
            }
            
            _screwedScrew = null;
        }

        [Obsolete("OriginalCounterPart is deprecated, please use OriginalClonedPart instead and cast it to your desired Type.")]
        public Screw OriginalCounterPart => (Screw)OriginalClonedPart;
    }
}

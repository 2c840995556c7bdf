/*
 * A context-menu option that is always inactive but valid and ignores its context and activation,
 * so it can fill a slot in a menu without doing anything.
 */
using System;

namespace _Absorber.Infrastructure.UI.ContextMenu
{
    [Serializable]
    public class PlaceHolderDisabledOption : ContextMenuOption<object>
    {
        /// <summary>
        /// Always inactive, while IsValid stays true so the entry is still kept.
        /// </summary>
        public override bool IsActive => false;
        public override bool IsValid => true;
        
        protected override void ActivateOptionInternal(bool state)
        {
        }

        public override void SetContext(object context)
        {
        }

        public override bool GetCurrentState()
        {
            return false;
        }
    }
}

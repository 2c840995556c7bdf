/*
 * Base for a serializable context-menu entry bound to a context of type T. Icon, text and
 * localized text come from serialized fields, and subclasses supply activation, validity and
 * context handling. ActivateOption runs the subclass action and then sends a POPUP_SHOWING signal.
 */
using Doozy.Runtime.Signals;
using UnityEngine;
using UnityEngine.Localization;

namespace _Absorber.Infrastructure.UI.ContextMenu
{
    [System.Serializable]
    public abstract class ContextMenuOption<T> : IContextMenuOption<T>
    {
        [SerializeField]
        private Sprite _icon;
        [SerializeField]
        private string _text;
        [SerializeField]
        private LocalizedString _localizedText = new LocalizedString();

        /// <summary>
        /// Set by subclasses in SetContext; the base class never reads it.
        /// </summary>
        protected T _context;

        public virtual Sprite Icon => _icon;

        public virtual string Text => _text;

        public LocalizedString LocalizedText => _localizedText;
        public abstract bool IsActive { get; }
        public abstract bool IsValid { get; }

        /// <summary>
        /// The signal is sent after the subclass action, even when that action only changes state,
        /// and it carries an empty string.
        /// </summary>
        public void ActivateOption(bool state)
        {
            ActivateOptionInternal(state);
            Signal.Send(Doozy.Runtime.Signals.StreamId.DataStream.POPUP_SHOWING, "");
        }


        protected abstract void ActivateOptionInternal(bool state);
        public abstract void SetContext(T context);

        /// <summary>
        /// Defaults to false for options that have no toggle state.
        /// </summary>
        public virtual bool GetCurrentState()
        {
            return false;
        }

    }
}

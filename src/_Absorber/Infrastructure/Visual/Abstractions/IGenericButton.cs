/*
 * Declares a button contract with a default teardown that resets the button for pooled reuse.
 */
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.ObjectPool.Abstract;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace _Absorber.Infrastructure.Visual.Abstractions
{
    public interface IGenericButton : IKillableComponent, IContentItemBehavior
    {
        public System.Action<bool> OnButtonClick { get; set; }
        public System.Action OnRightClick { get; set; }
        public bool IsEnabled { get; set; }
        public bool ignorePooling { get; }

        /// <summary>
        /// Does nothing when ignorePooling is set. Otherwise it clears both callbacks, untoggles,
        /// re-enables and blanks the text and images through base-interface members.
        /// </summary>
        void IKillableComponent.KillableDestroy()
        {
            if (ignorePooling)
                return;
            OnButtonClick = null;
            OnRightClick = null;
            IsToggled = false;
            Enable();
            SetText(" ");
            SetImage(null);
            SetImage(-1, null);
        }
    }
}

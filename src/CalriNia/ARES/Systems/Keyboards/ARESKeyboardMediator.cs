/*
 * Lets other code create keyboard instances from a prefab and, on initialization, registers itself
 * with an injected VirtualKeyboard.
 */
using CalriNia.ARES.GlobalGUI;
using CalriNia.ARES.GlobalGUI.VirtualKeyboard;
using CalriNia.ARES.Systems.Keyboards;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Core.Mediators;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Boundary;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.UI;
using Zenject;
using UnityEngine;

namespace CalriNia.ARES.Systems.Keyboards
{
    public class ARESKeyboardMediator : BaseCalriNiaGUIMediator
    {
        /// <summary>
        /// Prefab set in the Unity inspector; each SpawnKeyboard call clones it, so several
        /// instances can coexist.
        /// </summary>
        [SerializeField] private ARESVirtualKeyboard _aresVirtualKeyboard = default;

        /// <summary>
        /// Filled by Zenject, so it must be bound before Initialize dereferences it.
        /// </summary>
        [Inject] public VirtualKeyboard CurrentVirtualKeyboard = default;

        public override void Initialize()
        {
            base.Initialize();
            // Runs after the base initialization and hands this mediator to the injected keyboard.
            CurrentVirtualKeyboard.Initialization( this );
        }

        /// <summary>
        /// The instance is parented to the mediator and starts inactive. The caller gets its
        /// KeyboardManager, not the root object.
        /// </summary>
        public KeyboardManager SpawnKeyboard()
        {
            ARESVirtualKeyboard keyboard = Instantiate(_aresVirtualKeyboard, transform);
            keyboard.gameObject.SetActive(false);
            return keyboard.KeyboardManager;
        }

    }
}

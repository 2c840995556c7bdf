using CalriNia.ARES.GlobalGUI;
using CalriNia.ARES.GlobalGUI.VirtualKeyboard;
using CalriNia.ARES.Systems.HandMenu_Old;
using CalriNia.ARES.Systems.Keyboards;
using CalriNia.VeldeLin.Core.DataPersistance.Backend;
using CalriNia.VeldeLin.Core.DataPersistance.Common;
using CalriNia.VeldeLin.Core.DataPersistance;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Core.Mediators;
using CalriNia.VeldeLin.Core.Mode;
using CalriNia.VeldeLin.Core.Mode.Loaders;
using CalriNia.VeldeLin.Core.Mode.Operators;
using CalriNia.VeldeLin.Core.Mode.Triggers;
using CalriNia.VeldeLin.Core.Mode.Triggers.Abstractions;
using CalriNia.VeldeLin.Core.Mode.Utils;
using CalriNia.VeldeLin.Core.Systems;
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
        [SerializeField] private ARESVirtualKeyboard _aresVirtualKeyboard = default;

        [Inject] public VirtualKeyboard CurrentVirtualKeyboard = default;

        public override void Initialize()
        {
            base.Initialize();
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

/*
 * Creates and tears down the multimedia panel inside a parent transform and forwards item lists
 * and new buttons to it. PassContentBody must run before the base class calls InitializeGUI,
 * because the prefab is instantiated under the stored parent. The spawned element is then
 * initialized with the GUI actions given to the constructor. While no panel exists,
 * UpdateContainers and SpawnNewButton return without effect.
 */
using CalriNia.ARES.GlobalGUI.MultiPanelWindow;
using CalriNia.VeldeLin.Core.GUI;
using System.Collections.Generic;
using UnityEngine;

namespace CalriNia.ARES.Systems.MultimediaTool
{
    public class MultimediaToolGUIController : BaseUiController, ICalriNiaMultimediaToolGUIController, IPanelController
    {
        private Transform _contentParent;
        private MultimediaToolGUIProfile _profile;
        private MultimediaToolGUIElement _tool;
        private MultimediaPanelGUIActions _guiActions;
        
        private MultimediaToolGUIMediator _mediator;

        private MultimediaItemData _currentItem;

        public MultimediaToolGUIController(MultimediaToolGUIProfile profile, MultimediaPanelGUIActions guiActions) : base(guiActions)
        {
            _profile = profile;
            _guiActions = guiActions;
        }

        public void PassContentBody(Transform parent)
        {
            _contentParent = parent;
        }

        protected override ICalriNiaGUIElement InitializeGUI()
        {
            // If no parent was passed, Instantiate places the panel at the scene root.
            _tool = Object.Instantiate(_profile.prefab, _contentParent);
            _tool.Initialize(_guiActions);
            return _tool;
        }

        protected override ICalriNiaGUIElement DestroyGui()
        {
            // Unity's bool test treats a destroyed component as absent. The field is cleared
            // before destruction so that later forwarding calls see no panel.
            if (_tool)
            {
                GameObject toolObject = _tool.gameObject;
                _tool = null;

                return DestroyGui(toolObject, true);
            }
            else
                return null;
        }

        public void UpdateContainers(List<MultimediaItemData> sentMultimediaToolItemsList)
        {
            if (_tool == null)
                return;
            
            _tool.InitializeContainers(sentMultimediaToolItemsList);
        }

        public void SpawnNewButton(MultimediaItemData sentItem)
        {
            if (_tool == null)
                return;
            
            _tool.SpawnNewButton(sentItem);
        }
    }
}

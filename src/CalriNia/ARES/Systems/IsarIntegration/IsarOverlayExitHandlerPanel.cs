/*
 * Exit panel that, once initialized, binds its CalriNiaAction button to the OnExit callback.
 */
using CalriNia.VeldeLin.Definitions.UserInterface;
using UnityEngine;
using UnityEngine.UI;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    public class IsarOverlayExitHandlerPanel : IsarOverlayPanel
    {
        [SerializeField]
        private CalriNiaAction _exitButton;
        private IsarOverlayExitHandlerGUIProfile _profile;
        private IsarOverlayExitHandlerActions _actions;

        public void Initialize(IsarOverlayExitHandlerGUIProfile profile, IsarOverlayExitHandlerActions actions)
        {
            _profile = profile;
            _actions = actions;

            // The delegate value is read at this moment, so OnExit must already be set, and a
            // later reassignment is not seen.
            _exitButton.SetAction(_actions.OnExit);
        }
    }
}

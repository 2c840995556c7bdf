/*
 * MonoBehaviour holding the depth-buffer Toggle. After Initialize, user changes go out through
 * OnEnableDepthBuffer, while SetDepthBufferActiveStateToToggle sets the toggle silently.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    public class IsarOverlayDepthBufferHandlerPanel : IsarOverlayPanel
    {
        [SerializeField]
        private Toggle _depthBuffer;
        private IsarOverlayDepthBufferHandlerGUIProfile _profile;
        private IsarOverlayDepthBufferHandlerActions _actions;

        public void Initialize(IsarOverlayDepthBufferHandlerGUIProfile profile, IsarOverlayDepthBufferHandlerActions actions)
        {
            _profile = profile;
            _actions = actions;

            // AddListener does not remove duplicates, so calling Initialize twice reports each
            // change twice.
            _depthBuffer.onValueChanged.AddListener(ValueChanged);
        }

        private void ValueChanged(bool changed)
        {
            _actions.OnEnableDepthBuffer?.Invoke(changed);
        }

        public void SetDepthBufferActiveStateToToggle(bool value)
        {
            // SetIsOnWithoutNotify skips onValueChanged, so restoring the state does not echo back
            // into the handler.
            _depthBuffer.SetIsOnWithoutNotify(value);
        }
    }
}

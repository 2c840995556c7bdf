/*
 * Shows or hides every Renderer under this GameObject by toggling its enabled flag. Renderers on
 * inactive child objects are not found by GetComponentsInChildren, so they are left as they are.
 */
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.Manipulation
{
    public class VisualsDisabler : MonoBehaviour
    {
        #region Methods

        public void Hide()
        {
            SetVisible(false);
        }
        public void Show()
        {
            SetVisible(true);
        }
        public void SetVisible(bool visible)
        {
            var meshes = GetComponentsInChildren<Renderer>();
            foreach (var mesh in meshes)
            {
                mesh.enabled = visible;
            }
        }

        #endregion
    }
}

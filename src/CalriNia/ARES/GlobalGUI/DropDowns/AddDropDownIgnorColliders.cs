/*
 * Fills the CanvasRegularDropDown on this same GameObject with every collider under the assigned
 * panel root, minus the dropdown's own title button collider, and stores the result as its
 * IgnoreCollidersDuringDropDown list. This runs in the editor's OnValidate pass.
 */
using System.Linq;
using UnityEngine;
using UtilityBox;

namespace CalriNia.ARES.GlobalGUI.DropDowns
{
    public class AddDropDownIgnorColliders : MonoBehaviour
    {
        [SerializeField]
        private GameObject _uiPanelRoot;

        private CanvasRegularDropDown _canvasRegularDropDown;

        private void OnValidate()
        {
            if (_uiPanelRoot == null)
            {
                return;
            }

            _canvasRegularDropDown = GetComponent<CanvasRegularDropDown>();
            if (_canvasRegularDropDown == null)
            {
                Debug.Log("CanvasRegularDropDown component not found.");
                return;
            }

            var colliders = _uiPanelRoot.GetComponentsInChildren<Collider>();
            if (colliders.IsValidList(false))
            {
                // Remove drops only the first match and does nothing if the title collider is not
                // under the root, so the title button's collider is left out of the ignore list.
                var ignoredColliders = colliders.ToList();
                // Exclude the title button collider
                ignoredColliders.Remove(_canvasRegularDropDown.TitleButtonCollider);

                _canvasRegularDropDown.IgnoreCollidersDuringDropDown = ignoredColliders;
            }
        }
    }
}

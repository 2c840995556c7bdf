/*
 * Fills one hierarchy row from a HierarchyTreeElement: its name, index, collapse arrow, active
 * toggle, property icons, type icon, background tint and state visuals. ShowValues is the single
 * entry point and runs the update steps in a fixed order. The state step shows only the configured
 * GameObjects whose ElementState matches the element's derived state, and it remembers the last
 * applied state so an unchanged state costs nothing.
 */
using CalriNia.ARES.Systems.HandToolVisualizer;
using CalriNia.Services.HierarchyService;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CalriNia.ARES.Systems.Hierarchy
{
    public class ElementObjectValueBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Each entry links a GameObject to the ElementState in which it is shown; entries in the
        /// Normal state also receive the root/user background tint.
        /// </summary>
        [SerializeField]
        internal List<ElementStateObjectReference> StateObjectReferences = new List<ElementStateObjectReference>();

        private HierarchyTreeElement _currentElement;
        /// <summary>
        /// Starts at None, and UpdateState never produces None, so the first ShowValues always
        /// applies its state.
        /// </summary>
        private ElementState _oldState = ElementState.None;
        /// <summary>
        /// Tints for the Normal-state background: the first for root elements, the second for user
        /// elements.
        /// </summary>
        private readonly Color _rootElementTintColor = new Color(0.4575027f, 0.499555f, 0.6509434f, 1f);
        private readonly Color _userElementTintColor = new Color(1f, 0.7764706f, 0.7764706f, 1f);

        public TextMeshProUGUI ElementNameTextField;
        public TextMeshProUGUI ElementIndexField;

        public Transform CollapsedIcon;
        public Vector3 CollapsedRotation;
        public Vector3 ExpandedRotation;

        public Microsoft.MixedReality.Toolkit.UI.Interactable ActiveToggle;
        public GameObject VisualizationOnIcon;
        public GameObject LockIcon;
        public GameObject PinIcon;
        public Image ElementTypeIcon;
        public GameObject MeshCollisionOnIcon;
        public GameObject ModelTrackingOnIcon;
        public ElementTypeIconContainer ElementTypeIconContainer;
        /// <summary>
        /// Set on every mesh collision icon update to whether the element's model node has a
        /// MeshCollisionVisual.
        /// </summary>
        private bool _isMeshCollisionSupported;

        /// <summary>
        /// The index is shown as given, with no offset; for example, index 3 shows "3".
        /// </summary>
        public void ShowValues(int index, HierarchyTreeElement element)
        {
            _currentElement = element;
            ElementNameTextField.text = _currentElement.ModelNode.name;
            ElementIndexField.text = index.ToString();

            // A collapsed element uses CollapsedRotation for the arrow's local Euler angles, and
            // an expanded one uses ExpandedRotation.
            CollapsedIcon.localEulerAngles = _currentElement.IsCollapsed ? CollapsedRotation : ExpandedRotation;
            ActiveToggle.IsToggled = !_currentElement.IsInactive;

            UpdatePropertyIcons();
            UpdateElementTypeIcon();
            UpdateRootElementsBackground();
            UpdateState();
        }

        /// <summary>
        /// Root types with a sprite show that sprite, and the listed object and sub-root types hide
        /// the icon. Any other type falls to default, which leaves both the sprite and its
        /// visibility as they were before.
        /// </summary>
        private void UpdateElementTypeIcon()
        {
            switch (_currentElement.HierarchyTreeElementType)
            {
                case HierarchyTreeElementType.AnatomicalRoot:
                    ElementTypeIcon.gameObject.SetActive(false);
                    break;

                case HierarchyTreeElementType.SpaceRoot:
                    ElementTypeIcon.sprite = ElementTypeIconContainer.SpaceRoot;
                    ElementTypeIcon.gameObject.SetActive(true);
                    break;

                case HierarchyTreeElementType.ToolsRoot:
                    ElementTypeIcon.sprite = ElementTypeIconContainer.SpaceTools;
                    ElementTypeIcon.gameObject.SetActive(true);
                    break;

                case HierarchyTreeElementType.SpaceObjectsRoot:
                    ElementTypeIcon.sprite = ElementTypeIconContainer.SpaceObjectsRoot;
                    ElementTypeIcon.gameObject.SetActive(true);
                    break;

                case HierarchyTreeElementType.SpaceMergeSubRoot:
                    ElementTypeIcon.gameObject.SetActive(false);
                    break;

                case HierarchyTreeElementType.AnnotationRoot:
                    ElementTypeIcon.sprite = ElementTypeIconContainer.AnnotationRoot;
                    ElementTypeIcon.gameObject.SetActive(true);
                    break;

                case HierarchyTreeElementType.HandProfileCapturesRoot:
                    ElementTypeIcon.sprite = ElementTypeIconContainer.HandCaptureRoot;
                    ElementTypeIcon.gameObject.SetActive(true);
                    break;

                case HierarchyTreeElementType.MeasurementRoot:
                    ElementTypeIcon.sprite = ElementTypeIconContainer.MeasurementRoot;
                    ElementTypeIcon.gameObject.SetActive(true);
                    break;

                case HierarchyTreeElementType.MeasurementLine:
                case HierarchyTreeElementType.PrimitiveObject:
                case HierarchyTreeElementType.ImportedObject:
                    ElementTypeIcon.gameObject.SetActive(false);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Only references whose State is Normal are tinted. Each needs an Image on its
        /// ReferencedObject, because GetComponent's result is used directly.
        /// </summary>
        private void UpdateRootElementsBackground()
        {
            foreach (ElementStateObjectReference stateObject in StateObjectReferences.Where(i => i.State == ElementState.Normal))
            {
                stateObject.ReferencedObject.GetComponent<Image>().color = _currentElement.IsRoot() ? _rootElementTintColor : _userElementTintColor;
            }
        }
        
        private void UpdatePropertyIcons()
        {
            LockIcon.SetActive(_currentElement.IsElementLocked);
            PinIcon.SetActive(_currentElement.IsElementPinned);
            VisualizationOnIcon.SetActive(_currentElement.IsElementXRayed);
            ModelTrackingOnIcon.SetActive(_currentElement.IsElementModelTrackingOn);
            UpdateMeshCollisionIcon();
        }

        /// <summary>
        /// An icon for an active mesh collision is white when the model node carries a
        /// MeshCollisionVisual and red when it does not. When collision is off, the icon is hidden
        /// and its colour is left unchanged.
        /// </summary>
        private void UpdateMeshCollisionIcon()
        {
            bool isMeshCollisionOn = _currentElement.IsElementMeshCollisionOn;
            MeshCollisionVisual model = _currentElement.ModelNode.GetComponent<MeshCollisionVisual>();
            _isMeshCollisionSupported = model != null;
            if (isMeshCollisionOn)
            {
                MeshCollisionOnIcon.GetComponentInChildren<Image>().color = _isMeshCollisionSupported ? Color.white : Color.red;
            }
            MeshCollisionOnIcon.SetActive(isMeshCollisionOn);
        }

        /// <summary>
        /// Precedence is Inactive, then Selected, then AncestorSelected, then Normal. An element
        /// that is selected but has an inactive ancestor is therefore shown as Inactive.
        /// </summary>
        private void UpdateState()
        {
            ElementState newState = ElementState.Normal;

            if (_currentElement.IsInactive || _currentElement.IsAncestorInactive)
            {
                newState = ElementState.Inactive;
            }
            else if (_currentElement.IsSelected)
            {
                newState = ElementState.Selected;
            }
            else if (_currentElement.IsAncestorSelected)
            {
                newState = ElementState.AncestorSelected;
            }

            UpdateNewState(newState);
        }

        // handle display of GameObjects based on new element state 
        private void UpdateNewState(ElementState newState)
        {
            // Repeating the same state skips the loop, so visibility set elsewhere on these
            // objects is not overwritten until the state changes.
            if (_oldState == newState)
            {
                return;
            }

            _oldState = newState;
            foreach (ElementStateObjectReference stateObject in StateObjectReferences)
            {
                // Only the objects whose State equals the new state become active. Entries left at
                // None are hidden after every applied change.
                stateObject.ReferencedObject.SetActive(_oldState == stateObject.State);
            }
        }
    }

    /// <summary>
    /// A serializable pairing of a GameObject and the ElementState it belongs to, edited in the
    /// inspector list above.
    /// </summary>
    [System.Serializable]
    internal class ElementStateObjectReference
    {
        public GameObject ReferencedObject;
        public ElementState State = ElementState.None;
    }
}

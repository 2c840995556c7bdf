/*
 * Provides a ScriptableObject asset, created from the editor's Create menu at the given path, that
 * hands the window prefab to the base profile.
 */
using CalriNia.ARES.GlobalGUI.MultiPanelWindow;
using CalriNia.VeldeLin.Utilities.Enums;
using UnityEngine;

namespace CalriNia.ARES.Systems.ContentCreation
{
    /// <summary>
    /// Stores GUI elements of the UI for Content Creation
    /// </summary>
    [CreateAssetMenu(menuName = "CalriNia/ARES/Content Creation/Content Creation GUI Profile",
        fileName = "ContentCreationGUIProfile", order = 9)]
    public class ContentCreationWindowGUIProfile : MultiPanelWindowGUIProfile<ContentCreationMode>
    {
        /// <summary>
        /// Typing the field as the concrete element limits inspector assignment to that component.
        /// </summary>
        [SerializeField] private ContentCreationPanelWindowGUIElement _GUIPrefab;

        /// <summary>
        /// Exposes the concrete prefab through the base profile's generic element type.
        /// </summary>
        public override MultiPanelWindowGUIElement<ContentCreationMode> GUIPrefab => _GUIPrefab;
    }
}

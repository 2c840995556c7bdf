/*
 * Spawns cross-section widgets either into the menu, at the spawn point of their group, or
 * directly into the world. A serialized table pairs each group with its spawn transform.
 */
using System;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Core.Services;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using TPro = TMPro;
using UnityEngine;
using UtilityBox;

namespace CalriNia.ARES.Systems.ObjectInteraction.CrossSection
{
    public class CrossSectionWidgetMenu : CalriNiaGUIElement
    {
        [SerializeField] private CrossSectionSpawnPoint[] _widgetMenuParents;

        /// <summary>
        /// A detached widget is parented to the world transform, initialized and marked active,
        /// keeping the prefab's pose without the grab hint. A menu widget gets the grab hint and
        /// the configured start pose before Initialize.
        /// </summary>
        public CrossSectionWidget CreateWidgetInMenu(CrossSectionWidget prefab, CrossSectionType crossSectionType,
            CrossSectionWidgetSetupContainer widgetSetupContainer, CrossSectionWidgetsGUIActions guiActions,
            Transform appWorldTransform, bool createDetached = false)
        {
            CrossSectionGroupType widgetType = widgetSetupContainer.GroupType;
            Transform widgetMenuParent = createDetached ? appWorldTransform : GetWidgetMenuParent(widgetType);

            CrossSectionWidget widget = Instantiate(prefab, widgetMenuParent);
            if (createDetached)
            {
                widget.Initialize(widgetSetupContainer, guiActions);
                widget.IsActive = true;
                return widget;
            }

            widget.SetActiveGrabMeText(true);
            widget.transform.localPosition = widgetSetupContainer.StartLocalPosition;
            widget.transform.localRotation = widgetSetupContainer.StartLocalRotation;
            widget.Initialize(widgetSetupContainer, guiActions);
            return widget;
        }

        /// <summary>
        /// Returns the first entry matching the group in array order. It returns null when none
        /// matches, and Instantiate then places the widget at the scene root.
        /// </summary>
        public Transform GetWidgetMenuParent(CrossSectionGroupType widgetGroup)
        {
            foreach (var spawnPoint in _widgetMenuParents)
            {
                if (spawnPoint._widgetGroup == widgetGroup)
                {
                    return spawnPoint._spawnPoint;
                }
            }

            return null;
        }
    }

    /// <summary>
    /// Inspector row that pairs a widget group with the transform its menu widget spawns under.
    /// </summary>
    [Serializable]
    public class CrossSectionSpawnPoint
    {
        public CrossSectionGroupType _widgetGroup;
        public Transform _spawnPoint;
    }
}

using System.Collections.Generic;
using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.CrossSection
{
    public interface ICalriNiaCrossSectionWidgetsGUIController : IGuiController
    {
        //This interface is used to convert the function calls to Agave.
        //Do not allow properties or heavily used functions in this interface.
        void InitializeContainers(Dictionary<CrossSectionType, CrossSectionToolNetworkContainer> containers);

        CrossSectionWidgetsGUIActions GetCrossSectionWidgetsGUIActions();
        CrossSectionWidgetsGUIProfile GetCrossSectionWidgetsGUIProfile();

        /// <summary>
        /// Widgets are created per CrossSectionType.
        /// </summary>
        CrossSectionWidget CreateWidgetForMenu(CrossSectionType type);

        /// <summary>
        /// Menu parents are looked up per group type, not per CrossSectionType.
        /// </summary>
        Transform GetWidgetMenuParent(CrossSectionGroupType widgetGroup);
        List<WidgetPrefabTypeContainer> GetWidgetPrefabTypeContainerList();


        bool IsOpened { get; }

        CrossSectionWidgetMenu CrossSectionWidgetMenu { get; }
    }
}

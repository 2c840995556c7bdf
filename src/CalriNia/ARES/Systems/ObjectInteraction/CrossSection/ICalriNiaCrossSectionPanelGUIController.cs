using CalriNia.ARES.GlobalGUI.DropDowns;
using CalriNia.ARES.GlobalGUI.MultiPanelWindow;
using System.Collections.Generic;

namespace CalriNia.ARES.Systems.ObjectInteraction.CrossSection
{
    public interface ICalriNiaCrossSectionPanelGUIController : IPanelController
    {
        //This interface is used to convert the function calls to Agave.
        //Do not allow properties or heavily used functions in this interface.
        void InitializeContainers(Dictionary<CrossSectionType, CrossSectionToolNetworkContainer> containers);

        /// <summary>
        /// The alignment arrives as an int, for example PlaneAlingmentType.XZ as 2 or
        /// BoxAlingmentType.AlignToModel as 2.
        /// </summary>
        void UpdateBoxWidgetDropdownGui(int boxAlignmentType);
        void UpdatePlaneWidgetDropdownGui(int planeAlignmentType);


        CrossSectionPanelGUIElement Panel { get; }
    }
}

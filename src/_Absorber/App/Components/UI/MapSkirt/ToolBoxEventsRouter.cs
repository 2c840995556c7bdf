/*
 * Parameterless methods that set the controller's door and floor flags; FloorUp and FloorDown also
 * show or hide its panel buttons through the IsFloorUp setter.
 */
using _Absorber.App.Components.UI.MapSkirt;
using System;
using UnityEngine;

namespace _Absorber.App.Components.UI.MapSkirt
{
    [Obsolete]
    public class ToolBoxEventsRouter : MonoBehaviour
    {
        public ToolBoxController MyToolBoxController;
        public void DoorOpen()
        {
            MyToolBoxController.IsDoorOpen = true;
        }

        public void DoorClose()
        {
            MyToolBoxController.IsDoorOpen = false;
        }

        public void FloorUp()
        {
            MyToolBoxController.IsFloorUp = true;
        }

        public void FloorDown()
        {
            MyToolBoxController.IsFloorUp = false;
        }
    }
}

/*
 * Holds the callbacks the hand-capture panel raises for capture clicks, colour choice and hand
 * side selection.
 */
using System;
using CalriNia.VeldeLin.Core.GUI;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.ARES.Systems.Tools.HandCapture
{
    public class HandCapturePanelGUIActions : CalriNiaGUIActions
    {
        public Action CaptureHandMeshUiButtonClick;
        public Action<Color> HandColorSelectionClickAction;
        public Action<Handedness> SelectHandSide;
    }
}

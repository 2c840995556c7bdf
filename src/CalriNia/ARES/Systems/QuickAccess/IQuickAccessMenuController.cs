/*
 * Contract for the quick-access menu controller. Callers push the active general, manipulation and
 * selection modes, the object interaction state, undo availability and the view distance button
 * states, and hand it the hand constraint transform. GetMenuObject returns the menu itself.
 */
using CalriNia.ARES.Systems.HandMenu;
using CalriNia.ARES.Systems.ObjectInteraction;
using CalriNia.VeldeLin.Core.GUI;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CalriNia.ARES.Systems.QuickAccess
{
    /// <summary>
    /// GUI controller of the quick-access menu: modes, undo state and view distance buttons.
    /// </summary>
    public interface IQuickAccessMenuController : IGuiController
    {
        void FeedbackToSetUndoButtonState(bool value);
        QuickAccessMenu GetMenuObject();
        void PassHandConstraintTransform(Transform handConstraintTransform);
        void SetViewDistanceButtonsOn(bool isScaleUpEnabled, bool isScaleDownEnabled);
        void UpdateActiveGeneralModes(List<string> activeGeneralModes);
        void UpdateActiveManipulationModes(List<string> activeManipulationModes);
        void UpdateActiveSelectionModes(List<string> activeSelectionModes);
        void UpdateState(ObjectInteractionState newState);
        void UpdateViewDistanceMode(bool isActive);
    }
}

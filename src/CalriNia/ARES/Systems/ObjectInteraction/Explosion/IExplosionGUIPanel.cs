using CalriNia.ARES.GlobalGUI.DropDowns;
using CalriNia.ARES.GlobalGUI.ScrollableLists;
using CalriNia.VeldeLin.Core.GUI;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.Explosion
{
    /// <summary>
    /// Panel-side counterpart of ICalriNiaExplosionGUIController. Its Initialize also takes a
    /// decommission callback and a list-item instantiated handler, which the controller's
    /// Initialize lacks.
    /// </summary>
    public interface IExplosionGUIPanel
    {
        // Create the GUI (first time only).
        void Initialize(Transform worldAnchor, Func<GameObject, bool, ICalriNiaGUIElement> guiDecomissionedFunc,
                        ExplosionGUIActions actions, float[] explosionSteps, int factorSteps,
                        List<DropDownItemContainer> explosionDirectionOptions, EventHandler<ListItemInstantiatedEventArgs> itemInstantiatedAction);

        // Update the GUI.
        void UpdateUI(ExplosionParamters paramters, bool canExplode);
    }
}

using CalriNia.ARES.GlobalGUI.DropDowns;
using CalriNia.ARES.GlobalGUI.MultiPanelWindow;
using CalriNia.ARES.GlobalGUI.ScrollableLists;
using CalriNia.VeldeLin.Core.GUI;
using System.Collections.Generic;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.Explosion
{
    /// <summary>
    /// Extends IPanelController, so implementers also carry that contract.
    /// </summary>
    public interface ICalriNiaExplosionGUIController : IPanelController
    {
        //This interface is used to convert the function calls to Agave.
        //Do not allow properties or heavily used functions in this interface.

        //Agave functions
        void Initialize(Transform worldAnchor, ExplosionGUIActions actions, float[] explosionSteps, int factorSteps,
                        List<DropDownItemContainer> explosionDirectionOptions);
        /// <summary>
        /// Same parameters as IExplosionGUIPanel.UpdateUI, so the values can be passed on
        /// unchanged.
        /// </summary>
        void UpdateUI(ExplosionParamters paramters, bool canExplode);

    }
}

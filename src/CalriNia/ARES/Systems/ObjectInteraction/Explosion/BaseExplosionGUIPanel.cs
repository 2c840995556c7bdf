/*
 * Declares the abstract contract for an explosion GUI panel. ExplosionController instantiates a
 * concrete panel from the profile prefab, calls Initialize once, and then calls UpdateUI
 * repeatedly.
 */
namespace CalriNia.ARES.Systems.ObjectInteraction.Explosion
{
    public abstract class BaseExplosionGUIPanel : CalriNia.VeldeLin.Core.GUI.CalriNiaGUIElement, IExplosionGUIPanel
    {
        public abstract void UpdateUI(ExplosionParamters paramters, bool canExplode);
        /// <summary>
        /// guiDecomissionedFunc receives GameObjects that the panel wants torn down.
        /// itemInstantiatedAction receives the dropdown list's item-instantiation events.
        /// </summary>
        public abstract void Initialize(UnityEngine.Transform worldAnchor, System.Func<UnityEngine.GameObject, bool, CalriNia.VeldeLin.Core.GUI.ICalriNiaGUIElement> guiDecomissionedFunc, ExplosionGUIActions actions, float[] explosionSteps, int factorSteps, System.Collections.Generic.List<CalriNia.ARES.GlobalGUI.DropDowns.DropDownItemContainer> explosionDirectionOptions, System.EventHandler<CalriNia.ARES.GlobalGUI.ScrollableLists.ListItemInstantiatedEventArgs> itemInstantiatedAction);
    }
}

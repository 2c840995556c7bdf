using CalriNia.ARES.GlobalGUI.DetachableGUIElement;
using CalriNia.VeldeLin.Core.GUI;
using Microsoft.MixedReality.Toolkit.Input;

namespace CalriNia.ARES.GlobalGUI
{
    /// <summary>
    /// This class represents the base class of a detachable window GUI controller. Therefore,
    /// it derives from ARESDetachableMenuGUIController.
    /// </summary>
    /// <typeparam name="TGUIProfile">GUIProfile scriptable object referenced in the GUIContainer.
    /// Has to be derived from BaseCalnoDexGUIProfile.</typeparam>
    /// <typeparam name="TGUIActions">Actions that are available and a connected to a specific instance.
    /// This action instance is also propagated to the controller class. Has to be derived from CalriniaGUIActions</typeparam>
    public abstract class ARESBaseCalnoDexDetachableWindowGUIController<TGUIProfile, TGUIActions>
        : ARESDetachableMenuGUIController
        where TGUIProfile : BaseCalnoDexGUIProfile
        where TGUIActions : CalriNiaGUIActions
    {

        /// <summary>
        /// Keeps the reference to the action propagated from the GUIContainer class and the GUIMediator class.
        /// </summary>
        protected TGUIActions _guiActions { get; private set; }

        /// <summary>
        /// Keeps the reference to the GUI profile propagated from the GUIContainer class.
        /// </summary>
        protected TGUIProfile _guiProfile { get; private set; }
        
        
        /// <summary>
        /// The actions go to the base class as given. The typed copy uses an "as" cast, so it is
        /// null when GUIActions is not a TGUIActions. The profile is stored unchecked.
        /// </summary>
        protected ARESBaseCalnoDexDetachableWindowGUIController(TGUIProfile profile, CalriNiaGUIActions GUIActions)
            : base(GUIActions)
        {
            _guiActions = GUIActions as TGUIActions;
            _guiProfile = profile;
        }
        
    }
}

using CalriNia.VeldeLin.Core.GUI;
using Microsoft.MixedReality.Toolkit.Input;
using CalriNia.VeldeLin.Definitions.UserInterface;

namespace CalriNia.ARES.GlobalGUI
{
    public abstract class AresUiController<TGUIProfile,TGUIActions> : BaseUiController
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
        
        protected AresUiController(TGUIProfile profile, CalriNiaGUIActions GUIActions)
            : base(GUIActions)
        {
            // An "as" cast, so _guiActions is null when GUIActions is not a TGUIActions, while the
            // base class still receives the object.
            _guiActions = GUIActions as TGUIActions;
            _guiProfile = profile;
        }
    }
}

using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Core.Mediators;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace CalriNia.ARES.GlobalGUI
{
    /// <summary>
    /// This class represents the base functionality every specialized GUIMediator has to provide. It provides, in general,
    /// methods to disable/enable the Mono Behaviour parent GameObject of a GUIController container. In the OpenGUI and CloseGUI methods,
    /// the sequences are started (i.e., use of AnimationCurveEvaluators). The method CreateGUIActions must be implemented by a subclass to
    /// define the signature of the used GUI actions (e.g., button clicks, hand interactions on XRSDK elements, slider interaction, etc.).
    /// Every CalriNiaGUIMediator derived class has to decide also, what type of CalriNiaGUIContainer class the
    /// mediator has to use. It is explicitly necessary to implement the class as type-safe, because all specialized GUI actions must
    /// be propagated to the containers, the GUI controller, and in some cases, the GUI mediator.
    /// </summary>
    /// <typeparam name="TGUIContainer">GUIContainer class to use the mediator class with to ever instantiate a specific GUI</typeparam>
    /// <typeparam name="TGUIController">GUIController class to use the mediator class with that is in charge of
    /// populating all GUIElement-derived classes within a GameObject based on an external profile class. The respective GUIController is
    /// instantiated by a GUIContainer. Thus, it consequently only works based in combination with a GUIContainer (i.e., it must derive from
    /// IGuiController interface implies that that the class has to implement a method called GetGUIControllerType</typeparam>
    /// <typeparam name="TGUIActions">GUIAction class to use. There are specialized versions of CalriNiaGUIActions-derived class that are used
    /// for specialized GUIControllers such as GUIControllers that instantiate and populate GUIs with 3D shaped UX XRSDK elements.</typeparam>
    public abstract class ARESBaseCalriNiaGUIMediator<TGUIContainer, TGUIController, TGUIActions> : BaseCalriNiaGUIMediator
        where TGUIContainer : BaseCalnoDexGUIContainer
        where TGUIController : IGuiController
        where TGUIActions : CalriNiaGUIActions
    {
        /// <summary>
        /// Containers passed to InitializeGuiParameters. The mediator picks its container from this
        /// list.
        /// </summary>
        [SerializeField] List<TGUIContainer> _GUIContainers = new List<TGUIContainer>();


        /// <summary>
        /// Reference to a specialized GUIController (decided by the GUIMediator class).
        /// </summary>
        private TGUIController _guiController;

        /// <summary>
        /// The method contains the concrete implementation of the specialized (i.e., GUIController- dependent) actions
        /// such as button clicks, XRSDK, etc. available to the GUIMediator and its assigned GUIController.
        /// </summary>
        protected abstract TGUIActions CreateGUIActions();

        /// <summary>
        /// Keeps the reference to the specialized (i.e., GUIController-dependent) GUIController.
        /// </summary>
        protected TGUIController GuiController
        {
            // Null until Initialize has run.
            get { return _guiController; }
        }

        /// <summary>
        /// Initializes the GUIMediator and all GUIContainer/GUIConttoller instances in a type-safe manner.
        /// </summary>
        public override void Initialize()
        {
            // Initialize fills _guiController through the out parameter. OpenGUI and CloseGUI
            // dereference it, so Initialize must run before either. The container and actions
            // outputs are not kept here.
            InitializeGuiParameters<TGUIContainer, TGUIActions, TGUIController>(_GUIContainers,
                out TGUIContainer guiContainer, out TGUIActions actions, out _guiController);
        }

        /// <summary>
        /// Returns a fresh actions object on each call.
        /// </summary>
        public override CalriNiaGUIActions SetGuiActions()
        {
            return CreateGUIActions();
        }

        /// <summary>
        /// GUIMediator-dependent behaviour of opening the GUI via the GUIController.
        /// </summary>
        public override void OpenGUI()
        {
            // The base mediator runs first, then the controller opens.
            base.OpenGUI();

            _guiController.OpenGUI();
        }

        /// <summary>
        /// GUIMediator-dependent behaviour of closing the GUI via the GUIController at the end of the closing sequence.
        /// </summary>
        public override void CloseGUI()
        {
            // The base mediator runs first, then the controller closes.
            base.CloseGUI();

            _guiController.CloseGui();
        }
    }
}

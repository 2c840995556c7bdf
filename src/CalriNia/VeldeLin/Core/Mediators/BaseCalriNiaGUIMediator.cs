/*
 * GUI mediator base that builds a GUI controller from a configured container and relays its
 * events. InitializeGuiParameters either picks, from a list, the first container that supports the
 * active platform, or takes a single container as given. It then gets a CalriNiaGUIActions from
 * SetGuiActions, creates the container's controller type by reflection with the profile and
 * actions, injects it through Zenject, calls its Initialize and subscribes to it. The controller's
 * OpenedGui and ClosedGui are re-raised as this mediator's own events, with the mediator as
 * sender. OpenGUI and CloseGUI here only flip IsGuiMediatorActive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Utilities.PlatformUtils;
using UnityEngine;
using Zenject;

namespace CalriNia.VeldeLin.Core.Mediators
{
    [Serializable]
    public abstract class BaseCalriNiaGUIMediator : BaseCalnoDexMediator
    {
        /// <summary>
        /// Filled by Zenject. It must be set before InitializeGuiParameters, which injects the new
        /// controller with it.
        /// </summary>
        [Inject] private DiContainer _diContainer;

        public event EventHandler<ICalriNiaGUIElement> OpenedGui;
        public event EventHandler<ICalriNiaGUIElement> ClosedGui;

        /// <summary>
        /// The most recently created controller; while it is null, SetGUIEnabled does nothing.
        /// </summary>
        private IGuiController _elementController;

        private ICalnoDexSettingsProvider _settingsProvider;

        /// <summary>
        /// Indicates whether the GUI Mediator is active or not. 
        /// The GUI Mediator will be active when the OpenGUI method is called and inactive when the CloseGUI method is called.
        /// </summary>
        public bool IsGuiMediatorActive { get; private set; }

        /// <summary>
        /// A cached reference for the <see cref="CalnoDex.PlatformProvider"/>.
        /// </summary>
        protected ICalriNiaPlatformProvider PlatformProvider => CalnoDex.PlatformProvider;

        /// <summary>
        /// A cached reference for the <see cref="ICalnoDexSettingsProvider"/>.
        /// </summary>
        protected ICalnoDexSettingsProvider SettingsProvider
        {
            get
            {
                // Looked up lazily on first access, and looked up again while CalnoDex still
                // returns null.
                if (_settingsProvider == null)
                {
                    _settingsProvider = CalnoDex.ApplicationSettingsProvider;
                }

                return _settingsProvider;
            }
        }

        /// <summary>
        /// Stored by SetGUIAnchor and left to subclasses; it is not handed to the controller here.
        /// </summary>
        protected Transform GuiAnchor;

        protected void OnOpenedGui(ICalriNiaGUIElement guiElement)
        {
            OpenedGui?.Invoke(this, guiElement);
        }

        protected void OnClosedGui(ICalriNiaGUIElement guiElement)
        {
            ClosedGui?.Invoke(this, guiElement);
        }

        private void ElementGuiController_OpenedGui(object sender, ICalriNiaGUIElement guiElement)
        {
            OnOpenedGui(guiElement);
        }

        private void ElementGuiController_ClosedGui(object sender, ICalriNiaGUIElement guiElement)
        {
            OnClosedGui(guiElement);
        }

        public virtual void SetGUIEnabled(bool isEnabled)
        {
            _elementController?.SetGUIEnabled(isEnabled);
        }

        /// <summary>
        /// Sets the GUI Mediator as active. Generally the mediator should also create all the elements derived from this method.
        /// </summary>
        public virtual void OpenGUI()
        {
            IsGuiMediatorActive = true;
        }

        /// <summary>
        /// Sets the GUI Mediator as inactive. Generally the mediator should also destroy all the elements derived from this method.
        /// </summary>
        public virtual void CloseGUI()
        {
            IsGuiMediatorActive = false;
        }

        public void InitializeGuiParameters<T1, T2, T3>(
            List<T1> guiContainers,
            out T1 activeGuiContainer,
            out T2 guiActions,
            out T3 elementGuiController) where T1 : BaseCalnoDexGUIContainer
            where T2 : CalriNiaGUIActions
            where T3 : IGuiController
        {
            // Calls BaseCalnoDexMediator.Initialize, which needs the input handler provider to be
            // set already.
            base.Initialize();
            activeGuiContainer = GetActiveGuiContainer(guiContainers);
            
            // Only a missing container stops here. A container lacking a controller type or
            // profile has already been warned about and still goes on to controller creation. On
            // failure every out value is null or default.
            if (activeGuiContainer == null)
            {
                Debug.LogWarning("Could not receive Active GUI Container. No GUI is available for gameObject");
                activeGuiContainer = null;
                guiActions = null;
                elementGuiController = default(T3);
                return;
            }

            CreateGuiControllerAndGuiActions(activeGuiContainer, out guiActions, out elementGuiController);
        }

        public void InitializeGuiParameters<T1, T2, T3>(
            T1 guiContainer,
            out T1 activeGuiContainer,
            out T2 guiActions,
            out T3 elementGuiController,
            bool callBaseInitialize = true) where T1 : BaseCalnoDexGUIContainer
            where T2 : CalriNiaGUIActions
            where T3 : IGuiController
        {
            // Passing false skips BaseCalnoDexMediator.Initialize, and with it that method's need
            // for an input handler provider.
            if (callBaseInitialize)
            {
                base.Initialize();
            }

            activeGuiContainer = guiContainer;
            // Gives the container its chance to fill its base fields before GUIController and
            // GUIProfile are read below.
            activeGuiContainer?.PassParametersToParentClassContainer();
            
            if (activeGuiContainer == null)
            {
                Debug.LogWarning("Could not receive Active GUI Container. No GUI is available for gameObject");
                activeGuiContainer = null;
                guiActions = null;
                elementGuiController = default(T3);
                return;
            }

            CreateGuiControllerAndGuiActions(activeGuiContainer, out guiActions, out elementGuiController);
        }

        private void CreateGuiControllerAndGuiActions<T1, T2, T3>(T1 activeGuiContainer, out T2 guiActions,
            out T3 elementGuiController) where T1 : BaseCalnoDexGUIContainer where T2 : CalriNiaGUIActions
            where T3 : IGuiController
        {
            // The cast throws InvalidCastException if an override of SetGuiActions returns an
            // instance that is not a T2.
            guiActions = (T2)SetGuiActions();
            elementGuiController = GetGuiController<T3>(activeGuiContainer.GUIController, activeGuiContainer.GUIProfile, guiActions);
            _elementController = elementGuiController;
            
            // Injection and Initialize run before subscribing, so events the controller raises
            // inside Initialize are not relayed.
            InitializeGuiController(elementGuiController);
            
            RegisterToGuiControllerEvents(elementGuiController);
        }

        private T GetActiveGuiContainer<T>(
            List<T> guiContainers)
            where T : BaseCalnoDexGUIContainer
        {
            T activeGuiContainer;
            // Each check only logs; the container is returned whatever the outcome, and is null
            // when none matched.
            if (!TryGetAppropriateGUIContainer(guiContainers, out activeGuiContainer))
            {
                Debug.LogWarning("No GUI Container has been configured.", this);
            }
            else if (activeGuiContainer.GUIController == null)
            {
                Debug.LogWarning("No GUI Controller has been configured.", this);
            }
            else if (activeGuiContainer.GUIProfile == null)
            {
                Debug.LogWarning("No GUI Profile has been configured.", this);
            }

            return activeGuiContainer;
        }
        
        private bool TryGetAppropriateGUIContainer<T1>(List<T1> guiContainers, out T1 targetGuiContainer)
            where T1 : BaseCalnoDexGUIContainer
        {
            targetGuiContainer = null;

            // Before the platform provider is initialized nothing matches, and the method returns
            // false.
            if (PlatformProvider.IsInitialized)
            {
                try
                {
                    // List order sets priority: if entries 0 and 2 both support the platform,
                    // entry 0 wins. An exception thrown while testing, such as from a null entry,
                    // is logged and leaves the result null.
                    targetGuiContainer = guiContainers.FirstOrDefault(
                        guiContainer => guiContainer.GUIDeviceParameters.Supports(PlatformProvider.MixedRealityPlatform)
                    );
                }
                catch (Exception e)
                {
                    Debug.LogWarning(e.Message, this);
                }
            }

            targetGuiContainer?.PassParametersToParentClassContainer();
            return targetGuiContainer != null;
        }

        public virtual CalriNiaGUIActions SetGuiActions()
        {
            return new CalriNiaGUIActions();
        }

        private T GetGuiController<T>(Type concreteGuiControllerType, BaseCalnoDexGUIProfile guiProfile,
            CalriNiaGUIActions guiActions) where T : IGuiController
        {
            // A missing profile is only logged; construction still proceeds with null passed as
            // the profile.
            if (guiProfile == null)
            {
                Debug.LogError("GUIProfile is missing for GuiControllerType: " + concreteGuiControllerType);
            }

            object[] args = new object[2]
            {
                guiProfile,
                guiActions
            };

            // Activator.CreateInstance needs a public constructor on the concrete type whose two
            // parameters accept the profile and the actions; otherwise it throws
            // MissingMethodException. The cast throws if the type does not implement T.
            T calnoDexGUIController = (T)Activator.CreateInstance(concreteGuiControllerType, args);

            if (calnoDexGUIController == null)
            {
                string profileName = "";
                if (guiProfile != null)
                {
                    profileName = guiProfile.name;
                }
                Debug.LogError("Unable to create instance for CalnoDexGUIProfile: " + profileName);
            }

            return calnoDexGUIController;
        }

        private void RegisterToGuiControllerEvents(IGuiController elementGuiController)
        {
            elementGuiController.OpenedGui += ElementGuiController_OpenedGui;
            elementGuiController.ClosedGui += ElementGuiController_ClosedGui;
        }

        private void InitializeGuiController(IGuiController elementGuiController)
        {
            // Zenject fills the controller's injectable members on the existing instance before
            // its Initialize runs, so those members are available there.
            _diContainer.Inject(elementGuiController);
            elementGuiController?.Initialize();
        }
        
        /// <summary>
        /// Empty virtual hook for subclasses.
        /// </summary>
        protected virtual void OnDestroy()
        {
            
        }
        
        public void SetGUIAnchor(Transform anchor)
        {
            GuiAnchor = anchor;
        }
    }
}

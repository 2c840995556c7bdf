/*
 * Places one menu in a depth-ordered stack in front of the camera and announces when it opens or
 * closes. Header-bar toggles and the activation-state receiver both route to OpenMenu and
 * CloseMenu. These raise MenuRegister or MenuDeregister through the event trigger, with this
 * component as the data. UpdatePosition and ResetSolver write the solver's extra offset from the
 * stack index plus the priority handler's base offset, then snap the radial view to its goal.
 * Sibling components are fetched on first use and kept in the backing fields.
 */
using _Absorber.App.Components.UI.Menu.Settings_Menu;
using _Absorber.App.MenuPriority.Abstract;
using _Absorber.App.Utility.Events;
using _Absorber.Core.Events.AbsorberUI;
using _Absorber.Infrastructure.Maps.ActiveMap;
using Microsoft.MixedReality.Toolkit.Utilities.Solvers;
using Sirenix.OdinInspector;
using UnityEngine;

namespace _Absorber.MRTK2App.MenuPriority.Impl
{
    [RequireComponent(typeof(AbsorberUIEventTrigger))]
    [RequireComponent(typeof(GUIActivationStateReceiver))]
    [RequireComponent(typeof(MenuPriorityHandler))]
    [DisallowMultipleComponent]
    public class PriorityMenu : SerializedMonoBehaviour, IPriorityMenu
    {
        private GUIActivationStateReceiver _stateReceiver;
        /// <summary>
        /// Filled by TryGetComponent in OpenMenu and CloseMenu each time rather than once in Awake;
        /// subclasses can read it.
        /// </summary>
        protected AbsorberUIEventTrigger EventTrigger;
        
        private MenuPriorityHandler _priorityHandler;
        private SolverHandler _solverHandler;
        private RadialView    _radialView;
        private AbsorberHeaderBar     _headerBar;

        protected GUIActivationStateReceiver StateReceiver => _stateReceiver
            ??= GetComponent<GUIActivationStateReceiver>();
        protected MenuPriorityHandler PriorityHandler => _priorityHandler
            ??= GetComponent<MenuPriorityHandler>();
        protected SolverHandler       SolverHandler   => _solverHandler 
            ??= GetComponent<SolverHandler>();
        protected RadialView          RadialView      => _radialView 
            ??= GetComponent<RadialView>();

        /// <summary>
        /// GetComponentInChildren also checks this object itself; the result may be null, which
        /// Awake and OnDestroy test before subscribing.
        /// </summary>
        protected AbsorberHeaderBar HeaderBar => _headerBar
            ??= GetComponentInChildren<AbsorberHeaderBar>();
        
        /// <summary>
        /// Example: each stack step is 0.2 along forward, so index 3 gives (0, 0, 0.6).
        /// </summary>
        public Vector3 Offset => Vector3.forward * DistanceBetweenMenus;

        private const float DistanceBetweenMenus = 0.2f;

        private const float MinDistFromCam = 0.45f;
        private const float MaxDistFromCam = 0.65f;
        
        private void Awake()
        {
            if(HeaderBar != null)
            {
                HeaderBar.ToggleOn += OpenMenu;
                HeaderBar.ToggleOff += CloseMenu;
            }
            
            // The state receiver is required by attribute, so it is used without a null check,
            // unlike the optional header bar.
            StateReceiver.OnSetActive.AddListener(OpenMenu);
            StateReceiver.OnSetInactive.AddListener(CloseMenu);
        }
    
        private void OnDestroy()
        {
            if(HeaderBar != null)
            {
                HeaderBar.ToggleOn -= OpenMenu;
                HeaderBar.ToggleOff -= CloseMenu;
            }
           
            StateReceiver.OnSetActive.RemoveListener(OpenMenu);
            StateReceiver.OnSetInactive.RemoveListener(CloseMenu);
        }
        
        private void OpenMenu()
        {
            // Before registering, the solver target is set 0.25 above the active map, so the menu
            // opens relative to the map.
            SolverHandler.TransformTarget.position = ActiveMap.Current.transform.position + Vector3.up * 0.25f;
            
            // No register event is raised when the trigger is missing.
            if(TryGetComponent(out EventTrigger))
            {
                EventTrigger.InvokeEvent(EventUIType.MenuRegister, this);
            }
        }

        private void CloseMenu()
        {
            if(TryGetComponent(out EventTrigger))
            {
                EventTrigger.InvokeEvent(EventUIType.MenuDeregister, this);
            }
        }
        
        public virtual void UpdatePosition(int index)
        {
            // The front menu keeps the near distance band; all others are pushed out to a band of
            // 0.65 to 0.66.
            if(index == 0)
            {
                RadialView.MinDistance = MinDistFromCam;
                RadialView.MaxDistance = MaxDistFromCam;
            }
            else
            {
                RadialView.MinDistance = MaxDistFromCam;
                RadialView.MaxDistance = 0.66f;
            }

            // Example: index 2 gives z = 0.4, plus the shared downward offset of -0.065.
            SolverHandler.AdditionalOffset = Offset * index;
            SolverHandler.AdditionalOffset += PriorityHandler.SolverOffset;
            // Applies the new offset at once instead of letting the view ease toward it.
            RadialView.UpdateWorkingPositionToGoal();
        }
        
        public virtual void ResetSolver()
        {
            // Drops the stack offset and keeps only the base offset.
            SolverHandler.AdditionalOffset = PriorityHandler.SolverOffset;
            RadialView.UpdateWorkingPositionToGoal();
        }
    }
}

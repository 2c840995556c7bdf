/*
 * A confirmation menu that holds a message and optional confirm and cancel callbacks, and
 * positions itself through an MRTK solver handler. SetState loads the message and callbacks from
 * ConfirmationMenuData. Confirm and Cancel then run the matching callback, then the shared OnClick
 * event, then the typed event, in that order.
 */
using _Absorber.App.Components.UI.Menu.Priority;
using Microsoft.MixedReality.Toolkit.Utilities.Solvers;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace _Absorber.App.Components.Generic.ConfirmationMenu
{
    [RequireComponent(typeof(ForceMenuPriority))]
    public class GenericConfirmationMenu : MonoBehaviour
    {
        [SerializeField] protected TMP_Text text;
        [SerializeField] protected SolverHandler _solverHandler;
        protected System.Action onConfirmClick;
        protected System.Action onCancelClick;
        
        public event System.Action<GenericConfirmationMenu> Canceled; 
        public event System.Action<GenericConfirmationMenu> Confirmed; 
        
        public UnityEvent OnClick = new UnityEvent();
        
        private void Awake()
        {
            if (_solverHandler == null)
            {
                // Falls back to a solver handler on this object or a parent when none is assigned.
                _solverHandler = GetComponentInParent<SolverHandler>();
            }
        }

        public void SetSolver(Transform transformOverride, Vector3 offset)
        {
            // Places the handler at the override's position, then makes it follow that transform
            // at the given offset.
            _solverHandler.transform.position = transformOverride.position;
            _solverHandler.TransformOverride = transformOverride;
            _solverHandler.AdditionalOffset = offset;
        }
        
        public void SetState(ConfirmationMenuData data)
        {
            text.text = data.Message;
            onConfirmClick = data.OnConfirm;
            onCancelClick = data.OnCancel;
        }
        
        public void Cancel()
        {
            onCancelClick?.Invoke();
            OnClick?.Invoke();
            Canceled?.Invoke(this);
        }

        public void Confirm()
        {
            onConfirmClick?.Invoke();
            OnClick?.Invoke();
            Confirmed?.Invoke(this);
        }
    }
}

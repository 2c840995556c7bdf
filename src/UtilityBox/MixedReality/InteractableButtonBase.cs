/*
 * Wraps an MRTK Interactable on a MonoBehaviour and re-raises its click as a protected OnClick
 * event that carries this GameObject. Awake finds the Interactable if the field is empty and
 * subscribes OnButtonClick, and OnDestroy unsubscribes it. Subclasses override OnButtonClick and
 * must call the base to keep the event firing.
 */
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;
using UnityEngine.Events;

namespace UtilityBox.MixedReality
{
    public abstract class InteractableButtonBase : MonoBehaviour
    {
        [SerializeField] protected Interactable _button;

        protected event UnityAction<GameObject> OnClick;

        protected virtual void Awake()
        {
            GetButton();
            // Awake runs before OnEnable, so the Interactable must already be assigned or present
            // on this object. If GetButton leaves it null, this line throws.
            _button.OnClick.AddListener(OnButtonClick);
        }

        protected virtual void OnEnable()
        {
            if (_button == null)
            {
                // This fallback repeats the lookup from Awake, so it only takes effect if the
                // field was cleared after Awake.
                Debug.Log("Interactable component is null on button, trying GetComponent()");
                _button = GetComponent<Interactable>();
            }
        }

        protected virtual void Start()
        {
        }

        protected virtual void Reset()
        {
            // Unity calls Reset in the editor when the component is added or reset, so the field
            // is pre-filled in the inspector.
            GetButton();
        }

        void GetButton()
        {
            if (_button == null)
            {
                _button = GetComponent<Interactable>();
            }
        }

        protected virtual void OnDestroy()
        {
            _button.OnClick.RemoveListener(OnButtonClick);
        }

        protected virtual void OnButtonClick()
        {
            OnClick?.Invoke(gameObject);
        }
    }
}

/*
 * Shows a bound value as TextMeshPro text, optionally run through a format string, and raises a
 * UnityEvent when the text changes. Start finds the TMP_Text on this object and binds the path to
 * the setter-only Text property. Each delivered value is turned into a string, formatted and
 * assigned to the text. The binding is removed on destroy.
 */
using Peppermint.DataBinding;
using Sirenix.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace CalriNia.ARES.Runtime.GlobalGUI.DataBinding.Binders
{
    public class TextMeshProBinder : MonoBehaviour
    {
        [SerializeField] private UnityEvent _textChanged;

        /// <summary>
        /// FormerlySerializedAs keeps values saved under the old field names when the fields are
        /// renamed.
        /// </summary>
        [FormerlySerializedAs("path")]
        [SerializeField] string _path;
        
        [FormerlySerializedAs("BindingPath")]
        [SerializeField] BindingPath _bindingPath;

        /// <summary>
        /// The string format applied after binding and before applying to the target TextMeshPro text.
        /// <example>Appends " (CM)"
        /// <code>{0} (CM)</code>
        /// </example>
        /// </summary>
        [FormerlySerializedAs("formatString")]
        public string FormatString;

        TMP_Text _target = default;
        IBinding _binding = default;
        IDataContext _dataContext = default;
        /// <summary>
        /// Prefers the path selected in the Inspector and falls back to the serialized legacy
        /// string.
        /// </summary>
        public string Path 
        {
            get
            {
                if (!_bindingPath.SelectedPath.IsNullOrWhitespace())
                {
                    return _bindingPath.SelectedPath;
                }

                return _path;
            }
        }
        public object Text 
        {
            set {
                SetText(value);
            }
        }
        void Start()
        {
            _target = GetComponent<TMP_Text>();
            if(_target == null)
            {
                Debug.LogError("Require Text Component", this.gameObject);
                return;
            }

            CreateBinding();

            if (_bindingPath.SelectedPath.IsNullOrWhitespace())
            {
                Debug.LogWarning("NoBindingPath was defined in the Inspector the legacy string based Path is used. Please Change in Inspector on this Component; Name of GameObject " + transform.gameObject.name, this);
            }
        }
        void OnDestroy()
        {
            BindingUtility.RemoveBinding(_binding, _dataContext);
        }
        void CreateBinding()
        {
            _binding = new Binding(Path, this, nameof(Text));
            BindingUtility.AddBinding(_binding, transform, ref _dataContext);
        }
        void SetText(object value)
        {
            // A null value becomes null text, and any other value goes through its ToString.
            var newText = value?.ToString();
            // The comparison is made before assignment, between the unformatted new string and the
            // text currently shown. With FormatString "{0} (CM)" and a value of 12, the text
            // becomes "12 (CM)".
            var isChanged = newText != _target.text;
            if (string.IsNullOrEmpty(FormatString))
            {
                _target.text = newText;
            }
            else
            {
                _target.text = string.Format(FormatString, newText);
            }
            // The event is raised after the assignment, so listeners read the new text.
            if (isChanged)
            {
                OnTextChanged();
            }
        }

        private void OnTextChanged()
        {
            _textChanged?.Invoke();
        }
    }
}

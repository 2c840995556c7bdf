using TMPro;
using UnityEngine;

namespace CalriNia.ARES.Systems.Keyboards
{
    /// <summary>
    /// Input field that the virtual keyboard types into. It tells the keyboard where to appear and
    /// grows its height by one default line height for every line of text.
    /// </summary>
    public class InputFieldScript : MonoBehaviour
    {
        [SerializeField] private Transform _keyboardSpawnPosition;
        [SerializeField] private TMP_InputField _inputField;
        [SerializeField] private RectTransform _rectTransform;
        [SerializeField] private Vector2 _inputfieldDefaultSize = new Vector2(0.2f, 0.03f);

        public Transform KeyboardSpawnPosition => _keyboardSpawnPosition;

        public Vector2 InputfieldDefaultSize
        {
            get => _inputfieldDefaultSize;
            set => _inputfieldDefaultSize = value;
        }

        public void ResizeMultiLinesInputField()
        {
            RectTransform rect = _rectTransform != null ? _rectTransform : transform as RectTransform;
            if (rect == null)
            {
                return;
            }

            string text = _inputField != null ? _inputField.text : string.Empty;
            int lines = string.IsNullOrEmpty(text) ? 1 : text.Split('\n').Length;
            rect.sizeDelta = new Vector2(_inputfieldDefaultSize.x, _inputfieldDefaultSize.y * lines);
        }
    }
}

using System;
using CalriNia.ARES.Systems.ContentCreation.Measurement;
using CalriNia.ARES.Systems.Keyboards;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.UI.BoundsControl;
using Microsoft.MixedReality.Toolkit.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using System.Linq;

namespace CalriNia.ARES.Systems.ObjectInteraction.Annotation
{
	public class TextbarNotationObject : BaseDrawObject
	{
        /// <summary>
        /// Name of the DrawObject
        /// </summary>
        private const string TEXTBARNOTATIONOBJECT_NAME = "Text";

        /// <summary>
        /// Input field to display the text
        /// </summary>
        [SerializeField] private TMP_InputField _inputField;

		/// <summary>
		/// Script handling the enabling and disabling of the TextBar buttons
		/// </summary>
		[SerializeField] private DeleteButtonBehaviour _textboxButtons;

		/// <summary>
		/// The rect transform of the entire textbox
		/// </summary>
		[SerializeField] private RectTransform _textBoxRectTransform;

		/// <summary>
		/// Dummy object without collider to have creating panel checker in the textboxes
		/// </summary>
		[SerializeField] private RectTransform _dummyRendererObject;

		/// <summary>
		/// Cached position of this TextBox on the last frame
		/// </summary>
		private Vector3 _previousPos;

        protected override string DrawobjectName => TEXTBARNOTATIONOBJECT_NAME;

        /// <summary>
        ///  default size of the InputField
        /// </summary>
		private Vector2 _inputFieldDefaultSize;

		/// <summary>
		/// Running in 'SyncMultiUser' mode, to coordinate the inputfield changes
		/// </summary>
		public event Action<TextbarNotationObject> SyncMultiUserOnValueChanged;

		/// <summary>
		/// Running in 'SyncMultiUser' mode, to coordinate the inputfield changes
		/// </summary>
		public event Action SyncMultiUserOnEndEdit;

		[Inject] private VirtualKeyboard _virtualKeyboard;
		private AnnotationMode _annotationMode = AnnotationMode.TextBoxNotation;
		protected override AnnotationMode _currentAnnotationMode => _annotationMode;

        /// <summary>
        /// Shortcut to retrieve the <see cref="_drawObject"/>, as this inheriting class sees it as a notation object
        /// </summary>
		private GameObject _notationObject => _drawObject;

        /// <summary>
        /// Accesor to the notation object's transform
        /// </summary>
        public Transform TextbarTransform => _notationObject.transform;

        /// <summary>
        /// Accesor to the inputfield
        /// </summary>
        public string InputfieldText
        {
            get => _inputField.text;
            set => _inputField.text = value;
        }

        /// <summary>
        /// Local Image Component of the Input Field. It is used to control the raycast target for triggers to let them pass through.
        /// </summary>
        private Image _inputFieldBackground => _inputField.GetComponent<Image>();

        private RectTransform _inputFieldRectTransform => _inputField.GetComponent<RectTransform>();

        private InputFieldScript _inputFieldScript => _inputField.GetComponent<InputFieldScript>();

        #region Unity Lifecycle
        private void Start()
		{
			// This caches the size set in the editor. Before Start runs, the default size is zero.
			_inputFieldDefaultSize = _inputFieldRectTransform.sizeDelta;
		}
        #endregion Unity Lifecycle


        /// <summary>
        /// This method is overridden to initialize the correct textbar-specific list and other values, to have coherent data annotation scene saves.
        /// </summary>
        /// <param name="annotationDataItem"></param>
        public  override void InitializeOnData(object annotationDataItem, int drawCounter)
		{     
			_boundsControl = GetComponentInChildren<BoundsControl>();
			// This throws InvalidCastException for any other item type.
			TextBoxNotationItem loadedTextbaritem = (TextBoxNotationItem)annotationDataItem;
			string inputText = loadedTextbaritem.Text;

			Id = loadedTextbaritem.Id;

			// ColorValue holds a Color serialized as JSON.
			_inputField.textComponent.color = JsonUtility.FromJson<Color>(loadedTextbaritem.ColorValue);
			_inputField.text = inputText;
			EnableOrDisableBoundingBox(true);
			_textboxButtons.Enabled = true;

            // The root transform and the notation child are restored from separate records. Base
            // initialisation runs last, after this state is set.
            transform.localPosition = loadedTextbaritem.TextbarObjectTransform.LocalPosition;
            transform.localRotation = loadedTextbaritem.TextbarObjectTransform.LocalRotation;
            transform.localScale = loadedTextbaritem.TextbarObjectTransform.LocalScale;

			_notationObject.transform.localPosition = loadedTextbaritem.TextbarTransform.LocalPosition;
			_notationObject.transform.localRotation = loadedTextbaritem.TextbarTransform.LocalRotation;
			_notationObject.transform.localScale = loadedTextbaritem.TextbarTransform.LocalScale;

			base.InitializeOnData(annotationDataItem, drawCounter);
		}

        #region Drawobject
        protected override void SetFirstPoint(Vector3 firstPoint)
		{
			transform.position = firstPoint;
			_previousPos = firstPoint;
			_isDrawing = true;

			FaceToCamera();

			_textboxButtons.Enabled = true;
		}

		private void FaceToCamera()
		{
			var rotation = _notationObject.transform.rotation;
			// The direction is from the camera to the object. It is multiplied onto the current
			// rotation, so it is added to the existing rotation rather than replacing it.
			var lookrotation = Quaternion.LookRotation(-(CameraCache.Main.transform.position - transform.position));
			rotation *= lookrotation;
			_notationObject.transform.rotation = rotation;
		}

		protected override void ContinuousRender()
		{
			Vector3 currentPos = _cursorTransform.position;
			// Cursor moves of 0.0005 or less are ignored. _previousPos only updates past that
			// threshold, so slow drift adds up until it triggers a rescale.
			if (Vector3.Distance(_previousPos, currentPos) > 0.0005f)
			{
				// Mathf.Sin of 90 degrees is 1, so the scale is the cursor's distance divided by
				// 100. A cursor 0.5 units away gives a scale of 0.005 on x and y, while z stays 1.
				float distance = Vector3.Distance(transform.position, currentPos) * Mathf.Sin(90 * Mathf.Deg2Rad) / 100.0f;
				_notationObject.transform.localScale = new Vector3(distance, distance, 1.0f);
				_previousPos = currentPos;
			}
		}

        protected override void SetAnnotationColor()
        {
            _inputField.textComponent.color = _annotationColor;
        }

        /// <summary>
        /// Resize the Input Field if the text gets wider than inputfield's width
        /// </summary>
        public void ResizeInputfield()
		{
			// Split always returns at least one element, so Max never runs on an empty sequence,
			// even for empty text.
			int longestLineLength = _inputField.text.Split('\n').Select(i => i.ToCharArray().Length).Max();

			// If every line is empty, the size cached in Start is restored and the background is
			// shown again.
			if (longestLineLength == 0)
			{
				_inputFieldRectTransform.sizeDelta = _inputFieldDefaultSize;
                _inputFieldBackground.enabled = true;
            }
			else
			{
				// The width is 20 plus 10 per character of the longest line, so a 12-character
				// line gives 140.
				_inputFieldRectTransform.sizeDelta = new Vector2(20 + longestLineLength * 10,
					_inputFieldRectTransform.rect.height);
			}

			var textboxButtonsWidth = _textboxButtons.gameObject.GetComponent<RectTransform>().rect.width;
			_textBoxRectTransform.sizeDelta =
				new Vector2(_inputFieldRectTransform.rect.width + textboxButtonsWidth,
					_textBoxRectTransform.rect.height);
			// The new width must reach InputFieldScript before ResizeMultiLinesInputField runs, so
			// the multi-line resize starts from the widened size.
			_inputFieldScript.InputfieldDefaultSize = new Vector2(_inputFieldRectTransform.sizeDelta.x, _inputFieldScript.InputfieldDefaultSize.y);
            _inputFieldScript.ResizeMultiLinesInputField();
        }

		public void EnableOrDisableBoundingBox(bool enabled)
		{
            if (_drawObject == null)
            {
                return;
            }

            BoxCollider boxCollider = _drawObject.EnsureComponent<BoxCollider>();
			KeyboardManager keyboard = _virtualKeyboard.CurrentKeyboardManager;

			Image inputfieldImage = _inputField.GetComponent<Image>();

            // Empty text always forces the enabled branch, so an empty note keeps its background
            // and collider.
            if (InputfieldText == "")
            {
				enabled = true;

				inputfieldImage.enabled = enabled;
			}
            else
            {
                inputfieldImage.enabled = !enabled;
            }

			if (enabled)
            {
				boxCollider.enabled = enabled;
				SetCollider();
                OnManipulationEnd();
            }
			else
			{
				SetCollider();

				// The handler removes itself once the keyboard closes.
				keyboard.CloseKeyboard += KeyboardManager_CloseKeyboard;
            }
		}

		public void KeyboardManager_CloseKeyboard()
		{
            KeyboardManager keyboard = _virtualKeyboard.CurrentKeyboardManager;
            EnableOrDisableBoundingBox(true);

			// Closing the keyboard also ends the edit for other users.
			SyncMultiUserOnEndEdit?.Invoke();

            keyboard.CloseKeyboard -= KeyboardManager_CloseKeyboard;         
        }

        /// <summary>
        /// Sets the collider size depending on <see cref="_inputField"/> Rect 
        /// </summary>
        protected override void SetCollider()
		{
			BoxCollider boxCollider = _notationObject.EnsureComponent<BoxCollider>();
			var width = _inputField.GetComponent<RectTransform>().rect.width;
			var height = _inputField.GetComponent<RectTransform>().rect.height;
			// The collider is 0.01 deep and the dummy gets the same width and height, so both
			// cover the input field's rect.
			boxCollider.size = new Vector3(width, height, 0.01f);
			_dummyRendererObject.localScale = new Vector3(width, height, 1);
			_dummyRendererObject.GetComponent<MeshFilter>().mesh.RecalculateBounds();
		}

		public void OnClearInputField()
		{
			EnableOrDisableBoundingBox(false);

			// The field is disabled before it is cleared. With the text already empty,
			// EnableOrDisableBoundingBox would force enabled back to true.
			_inputField.text = "";
		}

		public void UpdateMultiUserOnValueChanged()
		{
			SyncMultiUserOnValueChanged?.Invoke(this);
		}

		public void UpdateMultiUserOnEndEdit()
		{
			SyncMultiUserOnEndEdit?.Invoke();
		}

		#endregion
	}
}

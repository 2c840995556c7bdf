/*
 * Binds a GUI action to a keyboard request for a text field: when the action fires and the TMP
 * input field is not focused, the receiver passes itself to ActivateInputFieldAction, whose
 * handler can read the spawn position, input field script and pressable exposed here.
 */
using System;
using CalriNia.ARES.Systems.Keyboards;
using CalriNia.VeldeLin.Definitions.UserInterface;
using TMPro;
using UnityEngine;

namespace CalriNia.ARES.GlobalGUI
{
	[Serializable]
	public class CalriNiaKeyboardInputReceiver : MonoBehaviour
	{
		[SerializeField] private Transform _keyboardSpawnPosition;
		public Transform KeyboardSpawnPosition
		{
			get { return _keyboardSpawnPosition; }
		}
    
		[SerializeField] private InputFieldScript _inputFieldScript;
		public InputFieldScript InputFieldScript
		{
			get { return _inputFieldScript; }
		}
		
		/// <summary>
		/// Hooks ActivateKeyboardInput to the given action through SetAction.
		/// </summary>
		public void Initialize(CalriNiaAction action)
		{
			action.SetAction(ActivateKeyboardInput);
		}

		[SerializeField] private TMP_InputField _tmpInputField;
		public TMP_InputField TMPInputField
		{
			get
			{
				return _tmpInputField;
			}
			set
			{
				_tmpInputField = value;
			}
		}

		[SerializeField] private GameObject _pressable;
		public GameObject Pressable
		{
			get
			{
				return _pressable;
			}
			set
			{
				_pressable = value;
			}
		}

		public Action<CalriNiaKeyboardInputReceiver> ActivateInputFieldAction { get; set; }
		
		public void EnableInteractables()
		{
                
		}

		/// <summary>
		/// Does nothing while the field already has focus, and a missing handler only writes a log
		/// line.
		/// </summary>
		public void ActivateKeyboardInput()
		{
			if (!TMPInputField.isFocused)
			{
				ActivateInputFieldAction?.Invoke(this);
				if (ActivateInputFieldAction == null)
					Debug.Log("Could not find open keyboard action");
			}
		}
	}
}

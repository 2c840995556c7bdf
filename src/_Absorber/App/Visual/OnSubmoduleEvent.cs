/*
 * On Start, invokes a UnityEvent depending on whether the application's module flags contain every
 * flag in flagsToEvent.
 */
using _Absorber.Core.Singleton;
using _Absorber.Core.Submodules.Primitives;
using _Absorber.Infrastructure.Managers.ApplicationSettings;
using UnityEngine;
using UnityEngine.Events;

namespace _Absorber.App.Visual
{
public class OnSubmoduleEvent : MonoBehaviour
{
	[SerializeField]
	private ModuleFlags flagsToEvent;
	
	[Tooltip("If set to true, the event will fire if the flag exists in the hash. Otherwise, it will fire if it is missing")]
	[SerializeField]
	private bool eventOnIfFlagExists;
	public UnityEvent onStartWithFlags = new();

	public void Start()
	{
		CheckFlags();
	}

	public void CheckFlags()
	{
		var set = ApplicationSettingsManager.Instance.GetModuleFlags();
		// When eventOnIfFlagExists is true, the event fires only if every bit is set; when it is
		// false, it fires if any bit is missing. An empty mask counts as present.
		if (!((flagsToEvent & set) == flagsToEvent) ^ eventOnIfFlagExists)
		{
			onStartWithFlags?.Invoke();
		}
	}
}
}

/*
 * Re-raises the injected mediator's loader-switching start and finish events as this component's
 * own events. Its handlers are attached in Start and simply forward each call to this component's
 * subscribers.
 */
using System;
using UnityEngine;
using Zenject;

namespace CalriNia.ARES.Systems.AppInitialization
{
	public class XrLoaderSwitchEvents : MonoBehaviour
	{
		[Inject] private IsarPreparationMediator _isarPreparation;
		
		public event Action XrLoaderSwitchingStarted;
		public event Action XrLoaderSwitchingFinished;

		private void Start()
		{
			_isarPreparation.OnXrLoaderSwitchingStarted += IsarPreparation_OnXrLoaderSwitchingStarted;
			_isarPreparation.OnXrLoaderSwitchingFinished += IsarPreparation_OnXrLoaderSwitchingFinished;
		}
		
		private void IsarPreparation_OnXrLoaderSwitchingStarted()
		{
			XrLoaderSwitchingStarted?.Invoke();
		}
		
		private void IsarPreparation_OnXrLoaderSwitchingFinished()
		{
			XrLoaderSwitchingFinished?.Invoke();
		}
	}
}

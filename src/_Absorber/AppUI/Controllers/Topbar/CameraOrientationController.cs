/*
 * Keeps a toggle element in step with the camera's orthographic state and reports toggle changes
 * as an ortho-mode signal. The toggle's on state is the inverse of orthographic: a
 * CHANGE_CAMERA_VIEW event carrying true turns the toggle off, and turning the toggle on sends
 * false on the ORTHO_MODE stream. Bind subscribes to the UI event handler and Unbind unsubscribes,
 * each only when that singleton is built.
 */
using System;
using _Absorber.AppUI.Builder.Elements.Toggle;
using _Absorber.Core.Events.AbsorberUI;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Singleton;
using Doozy.Runtime.Signals;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;
using UnityEngine.Events;

namespace _Absorber.AppUI.Controllers.Topbar
{
	[AbsLog(""), UsedImplicitly]
	public class CameraOrientationController : StatefulController<StatefulElement>
	{
		/// <summary>
		/// The logger is fetched from ZLog on first use of Logger, not when the class loads.
		/// </summary>
		private static Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<CameraOrientationController>);

		#region Properties

		private static ILogger Logger => _loggerLazy.Value;

		[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
		static void OnRuntimeInitializeOnLoadMethod()
		{
			// Runs once at startup after the first scene loads; a logger already created is
			// dropped, so the next Logger access fetches a new one.
			if (_loggerLazy.IsValueCreated)
			{
				_loggerLazy = new Lazy<ILogger>(ZLog.GetLogger<CameraOrientationController>);
			}
		}

		#endregion


		public override void Bind()
		{
			base.Bind();

			// Grab the event listener to handle the event for switching between orthographic and non-orthographic
			if (MonoBehaviourSingleton<AbsorberUIEventHandler>.IsBuilt) MonoBehaviourSingleton<AbsorberUIEventHandler>.Instance.SubscribeToEvent(EventUIType.CHANGE_CAMERA_VIEW, UpdateOrthoState);
		}

		public override void Unbind()
		{
			base.Unbind();

			// Grab the event listener to handle the event for switching between orthographic and non-orthographic
			if (MonoBehaviourSingleton<AbsorberUIEventHandler>.IsBuilt) MonoBehaviourSingleton<AbsorberUIEventHandler>.Instance.UnsubscribeToEvent(EventUIType.CHANGE_CAMERA_VIEW, UpdateOrthoState);
		}

		private void UpdateOrthoState(AbsorberUIEventData data)
		{
			// Events that come before an element exists, or whose payload is not a bool, are
			// ignored.
			if (Element is null || data.Data is not bool orthoState) return;

			// Example: a payload of true means a target IsOn of false; if IsOn is already false,
			// nothing is written.
			if (Element.IsOn == !orthoState) return;
			Element.IsOn = !orthoState;
		}

		/// <summary>
		/// Inverted back on the way out: toggle on sends false, toggle off sends true.
		/// </summary>
		protected override void OnStateChanged(bool isOn) => Signal.Send(StreamId.DataStream.ORTHO_MODE, !isOn);
	}
}

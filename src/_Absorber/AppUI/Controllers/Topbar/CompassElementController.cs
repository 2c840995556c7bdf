/*
 * Turns a compass element every frame to show the angle between the active map's forward direction
 * and the main camera's up direction, both flattened onto the horizontal plane, and turns compass
 * clicks into a heading-reset command. OnSerialize must run first to find the CompassElement; Bind
 * then hooks the click and starts the frame loop, which Unbind stops by cancelling the shared
 * token source.
 */
using System;
using System.Threading;
using _Absorber.AppUI.Builder.Elements.Visual;
using _Absorber.AppUI.Utility;
using _Absorber.Infrastructure.Maps.ActiveMap;
using Cysharp.Threading.Tasks;
using Doozy.Runtime.Signals;
using Ulink.Runtime;
using UnityEngine;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Controllers.Topbar
{
	public class CompassElementController : IUlinkController
	{
		/// <summary>
		/// Shared by the loop started in Bind and the cancel in Unbind.
		/// </summary>
		private CancellationTokenSource _cts = new();

		private CompassElement _compass;
		private Camera _camera;


		/// <summary>
		/// Camera.main is looked up on first use and then cached.
		/// </summary>
		private Camera MainCamera => _camera ??= Camera.main;


		public bool RuntimeOnly { get; }

		#region Lifecycle

		public void OnSerialize(VisualElement element)
		{
			_compass = element.Q<CompassElement>();

			// Throws if the element has no CompassElement descendant, so Bind never sees a null
			// compass.
			if (_compass is null) throw new MissingVisualElement(typeof(CompassElement));
		}

		public void Bind()
		{
			_compass.clickable.clicked += OnCompassClicked;

			AlignCompass(_cts.Token).Forget();
		}

		/// <summary>
		/// The token source is cancelled and recreated, so a second Bind starts the loop again.
		/// </summary>
		public void Unbind()
		{
			_cts.Cancel();
			_cts = new CancellationTokenSource();

			_compass.clickable.clicked -= OnCompassClicked;
		}

		private void OnCompassClicked()
		{
			Signal.Send(StreamId.CommandStream.RESET_HEADING);

			// Removed focus as a workaround for no hover state.
			_compass.focusController.focusedElement?.Blur();
		}

		#endregion


		private async UniTaskVoid AlignCompass(CancellationToken token)
		{
			// If cancelled while waiting, the wait returns without throwing and the loop condition
			// ends the method.
			await UniTask.WaitUntil(() => ActiveMap.IsValidAndLoaded, cancellationToken: token).SuppressCancellationThrow();

			// The loop also ends once the map stops being valid and loaded; it only starts again
			// on the next Bind.
			while (!token.IsCancellationRequested && ActiveMap.IsValidAndLoaded)
			{
				var w = ActiveMap.Current.transform.forward;
				w.y = 0f;

				var d = MainCamera.transform.up;
				d.y = 0f;

				// Example: map forward along world +Z and camera up along world +X gives a signed
				// angle of 90 about world up, so Heading is -90.
				_compass.Heading = -Vector3.SignedAngle(w, d, Vector3.up);

				// Yields one frame per update; cancellation here also ends without throwing.
				await UniTask.NextFrame(token).SuppressCancellationThrow();
			}
		}
	}
}

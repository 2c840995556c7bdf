/*
 * Shows a warning label beside a tracked controller, which unfolds when the controller is detected
 * and folds away when it is lost. InitializeAsync moves the existing children under a new pivot
 * that is shifted sideways by the panel width and collapsed to zero X scale. The controller's
 * Detected and Lost events then drive FadeIn and FadeOutAsync. While it is visible, the orbital
 * solver follows the controller's visualizer. FadeIn and FadeOutAsync do nothing until
 * IsInitialized is set, so InitializeAsync sets it before it makes its own first Detected call.
 */
using System;
using System.Threading.Tasks;
using DG.Tweening;
using Cysharp.Threading.Tasks;
using CalriNia.Assembly.Core;
using CalriNia.Assembly.InputFeatures;
using CalriNia.Assembly.Utilities;
using CalriNia.VeldeLin.Definitions;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Utilities;
using Microsoft.MixedReality.Toolkit.Utilities.Solvers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using HandMenu = CalriNia.ARES.Systems.HandMenu;
using Random = UnityEngine.Random;
using PlatformProvider = CalriNia.VeldeLin.Definitions.PlatformProvider;

namespace CalriNia.Assembly.GUI
{
	public class ControllerPanel : MonoBehaviour
	{
		/// <summary>
		/// Orbital X offset, applied negated for a right-hand panel and as is for a left-hand one.
		/// </summary>
		[SerializeField] private float _xOffset = 0.2f;
		[SerializeField] private float _duration = 0.5f;
		/// <summary>
		/// Seconds to wait after initializing with an already visible controller before the first
		/// fade-in.
		/// </summary>
		[SerializeField] private float _initialPlacementDelay = 2.5f;

		private const string WARNING_TEXT_TO_DISPLAY = "Assembly Extension requires Hands";

		[SerializeField] private Handedness _handedness;

		/// <summary>
		/// Becomes true only when the FadeIn sequence completes, and false at the end of
		/// FadeOutAsync.
		/// </summary>
		[field: SerializeField] public Boolean IsVisible { get; private set; }

		[SerializeField] private Canvas _canvas;

		private TMP_Text _text;
		private Transform _pivotParent;

		private Orbital _orbitalSolver;
		private SolverHandler _solverHandler;

		private BoxCollider _boxCollider;

		private Sequence _alignmentSequence;

		private Single _width;

		private Single _initialTextY;

		[SerializeField] private Controller _controller;

		private Quaternion? _cachedCanvasRotation;

		internal Boolean IsInitialized { get; private set; }

		private void Awake()
		{
			_orbitalSolver = GetComponent<Orbital>();
			_solverHandler = GetComponent<SolverHandler>();

			_text = GetComponentInChildren<TMP_Text>(true);
			_pivotParent = transform.GetChild(0);

			_boxCollider = GetComponent<BoxCollider>();
			// World-ish width of the collider; for example a size X of 0.4 at scale 0.5 gives 0.2.
			_width = _boxCollider.size.x * transform.localScale.x;

			_text.text = WARNING_TEXT_TO_DISPLAY;
		}

		public void Initialize(Controller controllerReference)
			=> InitializeAsync(controllerReference.Handedness, controllerReference);

		/// <summary>
		/// Only the first completed call takes effect; later calls return at the IsInitialized
		/// check.
		/// </summary>
		private async void InitializeAsync(Handedness handedness, Controller controllerReference)
		{
			if (IsInitialized)
				return;

			_handedness = handedness;

			Transform[] originalChildren = transform.GetTopLevelChildren();

			_pivotParent = new GameObject("Pivot_Parent").transform;
			_pivotParent.SetParent(transform);
			_pivotParent.ResetLocalTransform(true);

			// The pivot sits one panel width to the controller's outer side, so collapsing its X
			// scale pulls the content toward that side.
			_pivotParent.SetLocalX(_width * (_handedness == Handedness.Right ? 1 : -1));

			// Children keep their world placement while being reparented, so only the pivot moves
			// and scales.
			foreach (Transform child in originalChildren)
				child.transform.SetParent(_pivotParent, true);

			_orbitalSolver.LocalOffset = _orbitalSolver.LocalOffset.SetX(_xOffset * (_handedness == Handedness.Right ? -1 : 1));
			// Starts fully collapsed; FadeIn grows this to 1.
			_pivotParent.localScale = _pivotParent.localScale.SetX(0);

			_initialTextY = _text.transform.localPosition.y;
			// The label starts lowered, matching where FadeOutAsync leaves it.
			_text.transform.SetLocalY(-0.05f);

			// Hidden until a Detected call activates it.
			gameObject.SetActive(false);

			if (AppManager.CurrentDevice == PlatformProvider.DeviceModel.MagicLeap)
				TryAdjustmentsFromToMagicLeapControllers();

			if (controllerReference != null)
			{
				_controller = controllerReference;
				_controller.Detected += Controller_Detected;
				_controller.Lost += Controller_Lost;

				// If the controller is already tracked, Detected may never fire for it, so the
				// panel waits the placement delay and then shows itself.
				if (_controller is {IsVisible: true})
				{
					_pivotParent.gameObject.SetActive(true);

					await UniTask.Delay(TimeSpan.FromSeconds(_initialPlacementDelay));

					// Must be set before Controller_Detected, or FadeIn returns without animating.
					IsInitialized = true;

					Controller_Detected();

					return;
				}
			}

			IsInitialized = true;
		}

		/// <summary>
		/// On Magic Leap, the canvas rotation is cached and zeroed and the X and Z scale are
		/// mirrored. On other devices, any negative scale component is made positive and the cached
		/// canvas rotation is restored.
		/// </summary>
		internal void TryAdjustmentsFromToMagicLeapControllers()
		{
			Vector3 scale = transform.localScale;

			if (AppManager.CurrentDevice == PlatformProvider.DeviceModel.MagicLeap)
			{
				_cachedCanvasRotation = _canvas.transform.localRotation;
				_canvas.transform.localRotation = Quaternion.Euler(Vector3.zero);
				
				transform.localScale = new Vector3(-scale.x, scale.y, -scale.z);
				return;
			}

			else if (transform.localScale.Any(value => value < 0))
			{
				// Max of a value and its absolute value is the absolute value, so -0.5 becomes
				// 0.5.
				scale.x = Mathf.Max(scale.x, Mathf.Abs(scale.x));
				scale.y = Mathf.Max(scale.y, Mathf.Abs(scale.y));
				scale.z = Mathf.Max(scale.z, Mathf.Abs(scale.z));
				transform.localScale = scale;
			}

			if (_cachedCanvasRotation.HasValue)
				_canvas.transform.localRotation = _cachedCanvasRotation.Value;
		}

		private void Controller_Detected()
		{
			// Nothing is shown until the controller has a spawned object to place the panel at.
			if (_controller == null || _controller.ControllerObject == null)
				return;

			gameObject.SetActive(true);

			transform.position = _controller.ControllerObject.transform.position;
			SetSolverTarget(_controller.ControllerVisualizer);

			FadeIn();
		}

		private async void Controller_Lost()
		{
			await FadeOutAsync();
			SetSolverTarget(null);
			gameObject.SetActive(false);
		}

		private void SetSolverTarget(IMixedRealityControllerVisualizer target)
		{
			// A non-null target whose controller has the other hand, or no controller, is ignored;
			// a null target clears the override.
			if (target != null && target.Controller?.ControllerHandedness != _handedness)
				return;

			Transform solverTarget = _solverHandler != null && target != null && target.GameObjectProxy != null ? target.GameObjectProxy.transform : null;

			_solverHandler.TransformOverride = solverTarget;
		}

		public void FadeIn()
		{
			if (!IsInitialized)
				return;

			Color color = _text.color;
			// With a duration of 0.5, the scale grows over 0.5 s while the text fades in from 0.25
			// s to 0.5 s.
			float halfDuration = _duration * 0.5f;

			_text.color = color.SetAlpha(0);
			_text.transform.localPosition = _text.transform.localPosition.SetY(_initialTextY);

			_pivotParent.gameObject.SetActive(true);

			_alignmentSequence = DOTween.Sequence();

			_alignmentSequence.Join(
				DOVirtual.Color(color.SetAlpha(0), color.SetAlpha(1), halfDuration, x => _text.color = x).SetEase(Ease.InBack).SetDelay(halfDuration)
			);

			_alignmentSequence.Join(
				DOVirtual.Float(0, 1, _duration, x =>
					{
						_pivotParent.localScale = _pivotParent.localScale.SetX(x);
					}
				).SetEase(Ease.OutCubic)
			);

			_alignmentSequence.Play();

			_alignmentSequence.OnComplete(() =>
				{
					IsVisible = true;
				}
			);
		}

		public async Task FadeOutAsync(Boolean forceDisable = false)
		{
			if (!IsInitialized)
				return;

			// With a duration of 0.5, the text fades over 0.25 s and drops over 0.375 s, while the
			// scale collapses from 0.25 s to 0.75 s. forceDisable skips the tweens and hides at
			// once.
			if (!forceDisable)
			{
				Color color = _text.color;
				float wait = _duration;
				float halfWait = _duration * 0.5f;

				_alignmentSequence = DOTween.Sequence();

				_alignmentSequence.Join(
					DOVirtual.Color(color.SetAlpha(1), color.SetAlpha(0), halfWait, x => _text.color = x).SetEase(Ease.InOutSine)
				);

				_alignmentSequence.Join(
					DOVirtual.Float(_initialTextY, -0.05f, wait * 0.75f, x =>
						{
							_text.transform.localPosition = _text.transform.localPosition.SetY(x);
						}
					).SetEase(Ease.OutQuad)
				);

				_alignmentSequence.Join(
					DOVirtual.Float(1, 0, wait, x =>
						{
							_pivotParent.localScale = _pivotParent.localScale.SetX(x);
						}
					).SetEase(Ease.OutCubic).SetDelay(halfWait)
				);

				await _alignmentSequence.ToUniTask();
			}

			IsVisible = false;
			_pivotParent.gameObject.SetActive(false);
		}

		private void Reset()
		{
			// Undoes the reparenting done by InitializeAsync, moving the children back under this
			// transform before the pivot is destroyed.
			if (!IsInitialized || _pivotParent == null)
				return;

			Transform[] pivotChildren = _pivotParent.GetTopLevelChildren();

			foreach (Transform child in pivotChildren)
				child.transform.SetParent(transform, true);

			Destroy(_pivotParent.gameObject);
		}

		public async void DeinitializeAsync()
		{
			// Unsubscribing before the fade stops a Detected event from showing the panel again
			// while it is being torn down.
			if (_controller != null)
			{
				_controller.Detected -= Controller_Detected;
				_controller.Lost -= Controller_Lost;
			}

			await FadeOutAsync();

			Debug.Log($"<i>Deinitializing '{_handedness}' Controller Panel..</i>");

			SetSolverTarget(null);

			gameObject.SetActive(false);

			Destroy(gameObject);
		}
	}
}

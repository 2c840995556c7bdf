/*
 * Keeps one preview widget at the spawn point and promotes it to the active widget when the user
 * starts dragging it. On promotion, the controller detaches the widget, destroys any earlier
 * active widget, and starts a new preview through ReSpawn. ReSpawn grows each preview from zero
 * scale and keeps it disabled until the growth finishes. _canSpawn holds the new preview back
 * until the current drag ends. The latest pose is stored in _lastArgs, and the Apply button sends
 * it as SelectionApplied and then removes the active widget.
 */
using System;
using System.Collections;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService;
using CalriNia.VeldeLin.Definitions.HierarchyService;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

namespace CalriNia.ARES.Systems.ObjectInteraction.Selection
{
    /// <summary>
    /// Class responsible for spawning the (non-proxy) selection widget on client-side, coordinating its actions and sending commands.
    /// Non-Proxy: The client-side manifestation of a widget that is (also) sent to the HLS for raycasting.
    /// </summary>
    public class MoveableSelectionWidgetController : BaseSelectionWidgetController
    {
        [Tooltip("How long the spawn animation takes. Widget is not interactable until done")]
        [SerializeField]
        private float _spawnDuration = 1f;
        [Tooltip("Where the widget prefabs will be spawned to")]
        [SerializeField]
        private Transform _spawnPoint;
        [Tooltip("Initial scale of spawned widgets")]
        [SerializeField]
        private Vector3 _previewScale = Vector3.one * 0.1f;
        [Tooltip("Reference to the Apply button")]
        [SerializeField]
        private Interactable _applyButton;
        [Tooltip("Widget Prefab to spawn")]
        [SerializeField]
        [UnityEngine.Space]
        private MoveableSelectionWidget _prefab; 

        private readonly Vector3 _initialScale = Vector3.zero;
        private MoveableSelectionWidget _currentPreviewWidget;
        /// <summary>
        /// Latest pose from any move callback; the Apply listener reads this field when clicked,
        /// not when the listener is registered.
        /// </summary>
        private SelectionEventArgs _lastArgs;
        private string _prefabName;
        /// <summary>
        /// False while a promoted widget is being dragged; ReSpawn waits on it only when an active
        /// widget exists.
        /// </summary>
        private bool _canSpawn;

        /// <summary>
        /// Initializes the controller and the modes
        /// </summary>
        public override void Initialize(SelectionWidgetControllerParameters parameters)
        {
            base.Initialize(parameters);
            FetchComponents();

            _applyButton.OnClick.AddListener(() => OnButtonApply(_lastArgs));
            // Stays disabled until an end-move finds previewed elements.
            _applyButton.IsEnabled = false;
            _prefabName = _prefab.name;

            // Set to true before the first spawn, so that spawn never waits.
            _canSpawn = true;
            StartCoroutine(ReSpawn());
        }
        public override void DestroyWidgetController()
        {
            // Stops a pending ReSpawn, so no new preview appears after teardown.
            StopAllCoroutines();
            
            if (_currentPreviewWidget)
            {
                GuiDestroyed?.Invoke(_currentPreviewWidget.gameObject);
                _currentPreviewWidget.DestroyWidget();
                _currentPreviewWidget = null;
            }
            
            base.DestroyWidgetController();
        }

        [ContextMenu("FetchComponents")]
        private void FetchComponents()
        {
            if (!_applyButton)
            {
                _applyButton = GetComponentInChildren<Interactable>(true);
            }
        }

        private IEnumerator ReSpawn()
        {
            // At most one preview exists, so a second call does nothing while one is present.
            if (_currentPreviewWidget)
            {
                yield break;
            }
            if (ActiveWidget)
            {
                // Waits until OnWidgetEndMove sets the flag, so the new preview appears only after
                // the promoted widget is released.
                yield return new WaitUntil(() => _canSpawn);
            }

            
            _currentPreviewWidget = Instantiate(_prefab, _spawnPoint);
            
            GuiInitialized?.Invoke(_currentPreviewWidget.gameObject);
            _currentPreviewWidget.name = _prefabName + "_PREVIEW";
            _currentPreviewWidget.Initialize(InputHandlers, OnWidgetStartMove, OnWidgetMoving, OnWidgetEndMove);
            // Kept disabled while it grows, so it cannot be grabbed mid-animation.
            _currentPreviewWidget.SetEnabled(false);
            _currentPreviewWidget.transform.localScale = _initialScale;
            
            var timePassed = 0f;

            while (timePassed < _spawnDuration)
            {
                // With a 1 second duration and 0.25 seconds passed, the raw value 0.25 becomes
                // about 0.156 after SmoothStep; at 0.5 it stays 0.5, giving a scale halfway to
                // _previewScale.
                var percentageDone = timePassed / _spawnDuration;

                percentageDone = Mathf.SmoothStep(0, 1, percentageDone);
                
                _currentPreviewWidget.transform.localScale = Vector3.Lerp(_initialScale, _previewScale, percentageDone);
                timePassed += Time.unscaledDeltaTime;
                
                yield return null;
            }
            
            // The loop stops before reaching exactly 1, so the final scale is set here before
            // interaction is enabled.
            _currentPreviewWidget.transform.localScale = _previewScale;
            _currentPreviewWidget.SetEnabled(true);
        }

        /// <summary>
        /// Called when user starts moving the widget
        /// </summary>
        private void OnWidgetStartMove(BaseSelectionWidget sender, SelectionEventArgs selectionEventArgs)
        {
            // Only a drag of the preview promotes it; dragging the existing active widget again
            // skips this block.
            if (sender == _currentPreviewWidget)
            {
                if (ActiveWidget)
                {
                    // Only one active widget is kept, so the previous one is destroyed first.
                    GuiDestroyed?.Invoke(ActiveWidget.gameObject);
                    ActiveWidget.DestroyWidget();
                }
                
                ActiveWidget = sender;
                ActiveWidget.name = _prefabName + "_ACTIVE";
                // Detached so the active widget stays where it was dropped when the spawn point
                // moves.
                ActiveWidget.transform.parent = null;
                
                _currentPreviewWidget = null;
                _canSpawn = false;
                // With no preview and an active widget present, this ReSpawn waits on _canSpawn.
                StartCoroutine(ReSpawn());
            }
            
            // Apply stays off during a drag and is re-evaluated when the drag ends.
            _applyButton.IsEnabled = false;

            _lastArgs = selectionEventArgs;
            PreviewCleared?.Invoke(this);
        }

        /// <summary>
        /// Called when user continues moving the widget
        /// </summary>
        private void OnWidgetMoving(object sender, SelectionEventArgs pose)
        {
            // Fires every frame of a drag; PreviewUpdated is raised only when the drag ends.
            SimplePreviewUpdated?.Invoke(this, pose);
            _lastArgs = pose;
        }

        /// <summary>
        /// Called when movement stops
        /// </summary>
        private void OnWidgetEndMove(BaseSelectionWidget sender, SelectionEventArgs pose)
        {
            _canSpawn = true;
            
            SimplePreviewCleared?.Invoke(this);
            PreviewUpdated?.Invoke(this, pose);
            // Apply is enabled only when at least one element is previewed as selected or as
            // unselected, counted across both static collections.
            _applyButton.IsEnabled = (ElementPreviewSelectedProperty.AllPreviewSelectedElements.Count + ElementPreviewSelectedProperty.AllPreviewUnSelectedElements.Count) > 0;

            _lastArgs = pose;
        }

        /// <summary>
        /// Called when the user presses the Apply button; applies the selection and removes the active widget
        /// </summary>
        private void OnButtonApply(SelectionEventArgs pose)
        {
            PreviewCleared?.Invoke(this);
            SimplePreviewCleared?.Invoke(this);
            SelectionApplied?.Invoke(this, pose);
            // The preview widget stays; only the active widget is removed after applying.
            if (ActiveWidget)
            {
                GuiDestroyed?.Invoke(ActiveWidget.gameObject);
                ActiveWidget.DestroyWidget();
                ActiveWidget = null;
            }
        }
    }
}

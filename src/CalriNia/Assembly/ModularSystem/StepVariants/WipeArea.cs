/*
 * Training step in which the user wipes across an ordered row of touch boxes, one active box at a
 * time. Finishing the row flips the direction with an animation for a return pass, and finishing
 * that pass flips back and confirms the step. When cleaning rags are configured, a touch made
 * without holding a rag is rejected with a toast and the box resets. Outside training mode it only
 * adds its scale to the saved data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using CalriNia.Assembly.Core;
using CalriNia.Assembly.Core.Definitions;
using CalriNia.Assembly.ModularSystem.Core;
using CalriNia.Assembly.ModularSystem.Core.Definitions;
using CalriNia.Assembly.InputFeatures;
using CalriNia.Assembly.Tools.Wiping;
using CalriNia.Assembly.ModularSystem.Wiping;
using DG.Tweening;
using Cysharp.Threading.Tasks;
using CalriNia.Assembly.Utilities;
using Microsoft.MixedReality.Toolkit.Utilities;


namespace CalriNia.Assembly.ModularSystem.StepVariants
{
    public class WipeArea : Step
    {
        public HandJoint HandJoints;
        public GameObject ToolTipTarget;

        /// <summary>
        /// The list order is the wipe order, and FlipDirection reverses it in place.
        /// </summary>
        [SerializeField] private List<TouchBox> _touchBoxes = new List<TouchBox>();
        /// <summary>
        /// Boxes still to touch in the current pass; the head of the list is the next expected box.
        /// </summary>
        private List<TouchBox> _untouchedBoxes = new List<TouchBox>();

        private TouchBox _nextCorrectTouchBox;
        private List<CleaningRag> _cleaningRags;

        public WipeAreaData CustomData => (WipeAreaData)Data;
        public bool HasCleaningRag => _cleaningRags != null && _cleaningRags.Any();

        [SerializeField] private MeshRenderer _arrowRenderer;
        [SerializeField] private MeshRenderer _handRenderer;

        /// <summary>
        /// 0 during the first pass and 1 during the return pass.
        /// </summary>
        [SerializeField] private int _swipeCounter;


        #region Init Methods

        public override void Init(StepData data, int correctIndex)
        {
            base.Init(data, correctIndex);

            // The reference is repointed before wrapping, so WipeAreaData takes its scale from
            // ToolTipTarget, which must be assigned. IsInvalid also checks this reference.
            Data.GameObjectReference = ToolTipTarget;
            Data = new WipeAreaData(Data);
            // The handler is added once per Init call.
            OnUndo += OnBeingUndone;

            if (_isInTrainingMode)
            {
                _swipeCounter = 0;

                InitTouchBoxes();

                _cleaningRags = AppManager.CurrentAssemblyData.AssemblyConfigInfo.CleaningRags;
            }

            IsInitialized = true;
        }

        private void OnBeingUndone(object sender, Step e)
        {
            // Undoing during the return pass flips back first, so the rebuilt pass starts in the
            // original direction.
            if (_swipeCounter == 1)
            {
                _swipeCounter = 0;
                FlipDirection();
            }
            ResetState();
        }

        private void InitTouchBoxes()
        {
            if (_touchBoxes == null || !_touchBoxes.Any())
            {
                Debug.LogError("No Touch Boxes are assigned to this WipeArea..", gameObject);
                return;
            }

            // Works on a copy, so removing touched boxes leaves _touchBoxes intact. Removing the
            // handler before adding it keeps one subscription when the boxes are rebuilt.
            _untouchedBoxes = new List<TouchBox>(_touchBoxes);
            for (int i = 0; i < _untouchedBoxes.Count; i++)
            {
                var box = _untouchedBoxes[i];
                // Each box gets its position in the current order, so the indices run the other
                // way after a flip.
                box.Init(i, HandJoints);
                box.TouchStarted -= TouchBox_TouchStarted;
                box.TouchStarted += TouchBox_TouchStarted;
                box.gameObject.SetActive(false);
            }

            _nextCorrectTouchBox = _untouchedBoxes[0];
            _nextCorrectTouchBox.gameObject.SetActive(true);
        }

        #endregion

        internal override void UpdateData()
        {
            base.UpdateData();

            CustomData.LocalScale = transform.localScale;
        }

        


        #region Touch Methods

        private bool IsGrabbingCleaningRag(TouchBox currentTouchBox)
        {
            if (!HasCleaningRag)
                return false;

            // Looks up the hand whose handedness is touching the box.
            var hand = Singleton<CustomHandManager>.Instance.GetHandReference(currentTouchBox.CurrentHandedness);

            return hand != null
                && hand.GrabObjectTransform != null
                && hand.GrabObjectTransform.TryGetComponent(out CleaningRag _)
                ;
        }

        private void TouchBox_TouchStarted(TouchBox touchedBox)
        {
            // Touches on any box other than the expected one are ignored.
            if (touchedBox != _nextCorrectTouchBox)
                return;

            touchedBox.Register();

            if (HasCleaningRag && !IsGrabbingCleaningRag(touchedBox))
            {
                string message = "Use the Cleaning Rag for wiping!";
                Debug.LogWarning(message, gameObject);

                Singleton<AppManager>.Instance.ShowToastAsync(message, delay: 3);

                // The box stays subscribed, so touching it again with a rag counts.
                touchedBox.ResetBox();
                return;
            }

            // Unsubscribing makes a correct box count once per pass; InitTouchBoxes subscribes it
            // again.
            touchedBox.TouchStarted -= TouchBox_TouchStarted;
            TouchedCorrectBox();
        }

        private void TouchedCorrectBox()
        {
            _untouchedBoxes.Remove(_nextCorrectTouchBox);
            // Example: with 4 boxes and 1 left, 100 * (1 - 1/4) = 75.
            var wipePercentage = 100 * (1f - (float)_untouchedBoxes.Count / _touchBoxes.Count);
            Debug.Log($"Wiping percentage Done: '{wipePercentage}'");
            if (_untouchedBoxes.Count == 0)
            {
                _swipeCounter++;

                // Counter 1 means the first pass is done, so the direction flips with an animation
                // and a fresh pass starts. Otherwise it flips back without animation and confirms.
                if (_swipeCounter == 1)
                    InvertSwipeDirectionAsync();
                else
                {
                    _swipeCounter = 0;
                    FlipDirection();
                    ConfirmStepViaInteraction();
                }
            }
            else
            {
                // Once the expected box is removed, the first remaining box is the next one in
                // order.
                _nextCorrectTouchBox = _untouchedBoxes.FirstOrDefault();
                _nextCorrectTouchBox.gameObject.SetActive(true);
            }
        }

        #endregion


        #region Flip Direction

        private async void InvertSwipeDirectionAsync()
        {
            await FlipDirectionVisualsWithAnimationAsync();
            ResetState();
        }

        private async Task FlipDirectionVisualsWithAnimationAsync()
        {
            // Fades out over 0.25 s, waits, flips, then starts a scale punch and a fade-in. The
            // fade-in is not awaited, so ResetState runs while it plays.
            _arrowRenderer.material.DOFade(0, 0.25f);
            _handRenderer.material.DOFade(0, 0.25f);

            await UniTask.Delay(TimeSpan.FromSeconds(0.25f));

            FlipDirection();

            transform.DOPunchScale(transform.localScale * 1.0025f, 0.25f);

            _arrowRenderer.material.DOFade(1, 0.25f);
            _handRenderer.material.DOFade(1, 0.25f);
        }

        private void FlipDirection()
        {
            // Turns the arrow half a turn and mirrors the hand by negating its parent's Z scale.
            _arrowRenderer.transform.Rotate(Vector3.up, 180);

            foreach (var box in _touchBoxes)
                box.gameObject.SetActive(false);

            // Reversing in place sets the order the next InitTouchBoxes call uses.
            _touchBoxes.Reverse();

            var handObject = _handRenderer.transform.parent;
            var localScale = handObject.localScale;
            localScale = localScale.SetZ(-localScale.z);
            handObject.localScale = localScale;
        }

        /// <summary>
        /// Resets every box, then rebuilds the pass from the first box in the current order.
        /// </summary>
        private void ResetState()
        {
            _untouchedBoxes.Clear();
            foreach (var destPose in _touchBoxes)
                destPose.ResetBox();

            InitTouchBoxes();
        }

        #endregion
    }
}

/*
 * Grows a tooltip object to full size while its element has focus and shrinks it to nothing when
 * focus leaves, using frame-by-frame scale animation. Focus events start a ShowTooltip or
 * HideToolTip coroutine, and _currentCoroutine keeps only one running, so a reversal continues
 * from the current scale. OnEnable and OnDestroy snap the scale back to zero. When _enableTooltip
 * is false, the tooltip object is deactivated in Start and focus events start no animation, though
 * they are still consumed.
 */
using System.Collections;
using CalriNia.VeldeLin.Core.GUI;
using Microsoft.MixedReality.Toolkit.Input;
using UnityEngine;
using UnityEngine.Serialization;

namespace CalriNia.ARES.Systems.QuickAccess
{
    public class TooltipManager : CalriNiaGUIElement
    {
        [SerializeField][FormerlySerializedAs("_isTooltipEnabled")] private bool _enableTooltip = true;
        [FormerlySerializedAs("TooltipGameObject")] [SerializeField]
        private GameObject _tooltipGameObject;
        /// <summary>
        /// Used as the Lerp factor times frame time. At 60 fps the factor is about 0.17, so each
        /// frame closes roughly a sixth of the remaining gap. If a frame takes 0.1 s or more, the
        /// factor reaches 1 and Vector3.Lerp, which clamps it, jumps straight to the target.
        /// </summary>
        private readonly float _animationTimeMultiplier = 10f;
        private bool _isFocused;
        private Coroutine _currentCoroutine;

        private void Start()
        {
            _tooltipGameObject.SetActive(_enableTooltip);
        }

        private void OnEnable()
        {
            // Starts each enable hidden, so a tooltip left half-grown when its object was disabled
            // does not reappear at that size.
            ResetTooltipScale();
        }

        public override void OnDestroy()
        {
            // Stops any running animation before resetting the scale, so the coroutine cannot
            // overwrite the reset afterwards.
            if (_currentCoroutine != null)
            {
                StopCoroutine(_currentCoroutine);
                _currentCoroutine = null;
            }

            ResetTooltipScale();
            base.OnDestroy();
        }

        private IEnumerator ShowTooltip()
        {
            // Lerp only approaches the target geometrically, so the loop stops within 0.01 of it
            // and the line after the loop snaps the scale exactly.
            while (Vector3.Distance(_tooltipGameObject.transform.localScale, Vector3.one) > 0.01f)
            {
                _tooltipGameObject.transform.localScale = Vector3.Lerp(
                    _tooltipGameObject.transform.localScale,
                    Vector3.one,
                    _animationTimeMultiplier * Time.deltaTime);
                yield return null;
            }

            _tooltipGameObject.transform.localScale = Vector3.one;
            _currentCoroutine = null;
        }

        private IEnumerator HideToolTip()
        {
            while (Vector3.Distance(_tooltipGameObject.transform.localScale, Vector3.zero) > 0.01f)
            {
                _tooltipGameObject.transform.localScale = Vector3.Lerp(
                    _tooltipGameObject.transform.localScale,
                    Vector3.zero,
                    _animationTimeMultiplier * Time.deltaTime);
                yield return null;
            }

            _tooltipGameObject.transform.localScale = Vector3.zero;
            _currentCoroutine = null;
        }

        private void ResetTooltipScale()
        {
            _tooltipGameObject.transform.localScale = Vector3.zero;
        }

        public override void OnFocusEnter(FocusEventData eventData)
        {
            // The event is consumed before the enabled check, so focus stops here even when
            // tooltips are turned off.
            eventData.Use();
            if (!_enableTooltip) return;

            // The running animation is stopped first so two coroutines never pull the scale toward
            // different targets at once.
            if (_currentCoroutine != null)
            {
                StopCoroutine(_currentCoroutine);
            }

            _currentCoroutine = StartCoroutine(ShowTooltip());
        }

        public override void OnFocusExit(FocusEventData eventData)
        {
            eventData.Use();
            if (!_enableTooltip) return;

            if (_currentCoroutine != null)
            {
                StopCoroutine(_currentCoroutine);
            }

            _currentCoroutine = StartCoroutine(HideToolTip());
        }
    }
}

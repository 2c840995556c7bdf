/*
 * Pulses every material of a mesh renderer between its backed-up colors and a target color. A
 * DOTween virtual float runs from 0 to 1 in an endless yoyo, and each step lerps the material
 * colors. The tween is rebuilt whenever the component is enabled or Initialize is called, and it
 * is killed on disable, after which the backed-up colors are restored a frame later. The backup
 * must match the renderer's materials, so it is retaken whenever a renderer is assigned.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;
using Ease = DG.Tweening.Ease;

namespace CalriNia.Assembly.Utilities
{
    public class ColorPulse : MonoBehaviour
    {
        [SerializeField] private TweenProperties _tweenProperties = new(duration: .25f, ease: Ease.InOutSine);
        [SerializeField] private Color _targetColor = Color.white;

        [SerializeField] private MeshRenderer _meshRenderer;

        private Tweener _tween;

        /// <summary>
        /// Also false while the tween is paused or killed, or while the component is disabled.
        /// </summary>
        public bool IsPulsating => this.enabled && _tween != null && _tween.IsActive() && _tween.IsPlaying();

        private void Awake()
        {
            // If none is assigned and none is on this object, _meshRenderer stays null. Initialize
            // must then supply one.
            if (_meshRenderer != null || TryGetComponent(out _meshRenderer))
            {
                BackupInitialColors();
            }
        }

        /// <summary>
        /// Only the arguments given overwrite settings; the tween is restarted so a new duration
        /// and ease take effect.
        /// </summary>
        public void Initialize(Color? targetColor = null, TweenProperties? tweenProperties = null, [CanBeNull] MeshRenderer meshRenderer = null)
        {
            if (targetColor.HasValue)
                _targetColor = targetColor.Value;
            if (tweenProperties.HasValue)
                _tweenProperties = (TweenProperties)tweenProperties;

            if (meshRenderer != null)
            {
                _meshRenderer = meshRenderer;
                BackupInitialColors();
            }

            ResetPulseAnimation();
        }

        private void OnEnable()
        {
            ResetPulseAnimation();
        }

        private Tweener PulseAnimation()
        {
            // The target color goes in as the start color and the backups as the end colors. For
            // example, value 0.25 gives progress 0.75, so colors sit three quarters of the way
            // from the target back to the originals; value 1 shows the pure target color.
            return DOVirtual.Float(0, 1f, _tweenProperties.Duration,
                value => { SetColor(_targetColor, lerpProgress: 1-value); })
                .SetEase(_tweenProperties.Ease)
                .SetLoops(-1, LoopType.Yoyo);
        }

        private async void OnDisable()
        {
            _tween?.Kill();
            await Task.Yield();
            ResetColors();
        }

        /// <summary>
        /// Start colors are originalColor repeated, or else the materials' current colors; end
        /// colors are targetColor repeated, or else the backups. The optional ease reshapes
        /// progress after it is clamped to 0..1. Returns early when there is no renderer.
        /// </summary>
        private void SetColor(Color? originalColor = null, Color? targetColor = null, float lerpProgress = 1f, Ease? ease = null)
        {
            if (_meshRenderer == null) return;

            lerpProgress = Mathf.Clamp01(lerpProgress);
            float easeProgress = ease.HasValue
                ? DOVirtual.EasedValue(0, 1, lerpProgress, ease.Value)
                : lerpProgress;

            var count = _originalColors.Count;
            var startColors = originalColor != null
                ? Enumerable.Repeat(originalColor.Value, count).ToArray()
                : _meshRenderer.materials.Select(material => material.color).ToArray();

            var endColors = targetColor != null
                ? Enumerable.Repeat(targetColor.Value, count).ToArray()
                : _originalColors.ToArray();

            for (int i = 0; i < _meshRenderer.materials.Length; i++)
            {
                _meshRenderer.materials[i].color = Color.Lerp(startColors[i], endColors[i], easeProgress);
            }
        }

        /// <summary>
        /// One backed-up color per material, in material order; ResetColors indexes it in step with
        /// the materials.
        /// </summary>
        private List<Color> _originalColors = new();

        private void BackupInitialColors()
        {
            _originalColors.Clear();
            foreach (var material in _meshRenderer.materials)
            {
                _originalColors.Add(material.color);
            }
        }

        private void ResetColors()
        {
            if (_meshRenderer == null)
                return;

            for (int i = 0; i < _meshRenderer.materials.Length; i++)
            {
                _meshRenderer.materials[i].color = _originalColors[i];
            }
        }

        /// <summary>
        /// While the component is inactive the tween stays null, and OnEnable builds it later.
        /// </summary>
        private void ResetPulseAnimation()
        {
            _tween?.Kill();
            _tween = null;

            if (!isActiveAndEnabled)
                return;

            _tween = PulseAnimation();
        }
    }
}

/*
 * Raises the Frensel power of a sphere's material while an ObjectManipulator is moving it, based
 * on how far its local scale has grown since Start. Start caches a material and the starting
 * scale, sets the minimum power and subscribes to the manipulator's start and end events, which
 * only flip a flag. Update recomputes the power each frame while that flag is set. Whatever power
 * was last computed stays on the material after the manipulation ends.
 */
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.CrossSection
{
    public class CrossSectionSphereFrenselScaler : MonoBehaviour
    {
        [SerializeField] private ObjectManipulator _objectManipulator;
        [SerializeField] private MeshRenderer _targetRenderer;
        [SerializeField] private float _minFrenselPower = 4.5f;
        [SerializeField] private float _maxFrenselPower = 10.0f;

        private bool _shouldScale;
        private Material _targetMaterial;
        private Vector3 _baseScale;

        private static readonly int ShaderPowerProperty = Shader.PropertyToID("_Power");

        private void Start()
        {
            // With either reference missing no listeners are added, so _shouldScale never turns
            // true and Update does nothing.
            if (_objectManipulator == null || _targetRenderer == null)
            {
                Debug.LogError(
                    "Scaling of the thickness of the Frensel effect for the cross section Sphere won't work! Missing references.",
                    this);
                return;
            }

            // Renderer.material gives this renderer its own material instance, so the power change
            // does not reach other renderers sharing the asset.
            _targetMaterial = _targetRenderer.material;
            SetFrenselPower(_targetMaterial, _minFrenselPower);

            _baseScale = transform.localScale;

            _objectManipulator.OnManipulationStarted.AddListener(ObjectManipulator_OnManipulationStarted);
            _objectManipulator.OnManipulationEnded.AddListener(ObjectManipulator_OnManipulationEnded);
        }

        private void Update()
        {
            if (_shouldScale) ScaleFrenselPower();
        }

        private void ScaleFrenselPower()
        {
            // localScale is compared with the local scale taken at Start.
            var scaleFactor = transform.localScale.magnitude / _baseScale.magnitude;
            // The power only rises above the minimum once the scale has more than doubled. With
            // the defaults, at twice the base scale the factor is 2 and the power is 4.5 * 2 / 2 =
            // 4.5; at three times it is 6.75; at five times it is 11.25, which is clamped to 10.
            var frenselPower = _minFrenselPower * scaleFactor / 2.0f;
            frenselPower = Mathf.Clamp(frenselPower, _minFrenselPower, _maxFrenselPower);

            SetFrenselPower(_targetMaterial, frenselPower);
        }

        private static void SetFrenselPower(Material material, float power)
        {
            material.SetFloat(ShaderPowerProperty, power);
        }

        private void ObjectManipulator_OnManipulationEnded(ManipulationEventData eventData)
        {
            _shouldScale = false;
        }

        private void ObjectManipulator_OnManipulationStarted(ManipulationEventData eventData)
        {
            _shouldScale = true;
        }
    }
}

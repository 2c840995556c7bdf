/*
 * Drives one float on a shared material copy from how far this object's up direction tilts from
 * the avatar anchor's up direction. Initialize must run first: it points the solver at the
 * player's anchor, caches the shader property id and moves each matching renderer onto one
 * material instance. Until then LateUpdate returns early, because no target is set. Each frame
 * writes a single value to that instance, so all swapped renderers change together. The value
 * stays between 0.5 and 1.0.
 */
using System.Linq;
using CalriNia.Services.MultiUser;
using Microsoft.MixedReality.Toolkit.Utilities.Solvers;
using UnityEngine;

namespace CalriNia.ARES.Systems.MultiUser.Player
{
    public class PlayerLookDownFade : MonoBehaviour, IPlayerAvatarObject
    {
        [SerializeField] private SolverHandler _targetSolverHandler;
        [SerializeField] private Material _fadeMaterial;
        [SerializeField] private string _ignoreTag;
        [SerializeField] private string FadePropertyName = "_Pulse_";
        [SerializeField] private float _powerOffFadeEffect = 5f;
        [SerializeField] private float _minDotProduct = 0.45f;

        private Transform _target;
        private CalriNiaMultiUserAvatar _player;
        private Material _fadeMaterialInstance;
        private int _fadeValueID;

        private const float _FADE_STARTVALUE = 0.5f;

        private void LateUpdate()
        {
            if (!_target)
            {
                return;
            }

            float dotProduct = Vector3.Dot(_target.up, transform.up);
            float fadeValue = _FADE_STARTVALUE;

            // Above the threshold the value stays at the start value of 0.5.
            if (dotProduct <= _minDotProduct)
            {
                // Negative dot products clamp to 0, giving the full value. With the defaults 0.45
                // and 5: a dot of 0.45 gives 1 - 1 = 0, so the value is 0.5. A dot of 0.225 gives
                // 0.5^5 = 0.03125, so the value is about 0.516. A dot of 0 or less gives a value
                // of 1.0.
                dotProduct = Mathf.Clamp(dotProduct, 0.0f, _FADE_STARTVALUE);
                float power = Mathf.Pow(1 - (dotProduct / _minDotProduct), _powerOffFadeEffect);
                fadeValue = _FADE_STARTVALUE + _FADE_STARTVALUE * power;
            }

            _fadeMaterialInstance.SetFloat(_fadeValueID, fadeValue);
        }

        public void Initialize(CalriNiaMultiUserAvatar player)
        {
            _player = player;
            _target = _player.AdditionalObjectsRelativeAnchor;
            // The solver follows the avatar's anchor instead of its own default target.
            _targetSolverHandler.TransformOverride = _target;

            _fadeValueID = Shader.PropertyToID(FadePropertyName);

            // Find all objects with fading Material
            var objectsWithFading = _player.GetComponentsInChildren<Renderer>().ToList();
            // Renderers under the player hierarchy and under this object's own children are both
            // considered.
            objectsWithFading.AddRange(GetComponentsInChildren<Renderer>());

            // Apply Material, if tag is not found
            var renderers = objectsWithFading.Where(r => !r.CompareTag(_ignoreTag) && r.sharedMaterial == _fadeMaterial).ToList();

            // One copy is made per component and shared by every matched renderer, so setting the
            // float in LateUpdate reaches all of them while the original material asset keeps its
            // values.
            _fadeMaterialInstance = new Material(_fadeMaterial);

            for (var index = 0; index < renderers.Count; index++)
            {
                Renderer renderer = renderers[index];
                renderer.sharedMaterial = _fadeMaterialInstance;
            }
        }
    }
}

using System.Collections;
using UnityEngine;
using UnityEngine.Serialization;

namespace CalriNia.ARES.Systems.ViewDistance
{
    /// <summary>
    /// Animates any material with a shader that supports invoking a float parameter across a 0 to 1 value range.
    /// </summary>
    public class ViewDistancePulseShaderHandler : MonoBehaviour
    {
        /// <summary>
        /// Shader parameter name to drive the pulse radius.
        /// </summary>
        [SerializeField]
        [Tooltip("Shader parameter name to drive the pulse radius.")]
        private string paramName = "_Pulse_";

        /// <summary>
        /// When set, paramName runs from 0 to 1 over the pulse duration.
        /// </summary>
        [SerializeField] private bool isUseParame;

        /// <summary>
        /// When set, the glow colour is applied and its alpha fades from 1 to 0 over the duration.
        /// </summary>
        [SerializeField] private bool isUseParame2;
        /// <summary>
        /// Shader parameter name to drive the pulse color.
        /// </summary>
        [SerializeField]
        private string paramName2 = "_InnerGlowPower";
        [SerializeField] private Color colorParame2;

        /// <summary>
        /// The material to animate.
        /// </summary>
        [Tooltip("The material to animate.")]
        [SerializeField]
        [FormerlySerializedAs("SurfaceMat")]
        private Material surfaceMat;

        /// <summary>
        /// How long in seconds the pulse should animate
        /// </summary>
        [Tooltip("How long in seconds the pulse should animate")]
        [SerializeField]
        [FormerlySerializedAs("PulseDuration")]
        private float pulseAnimationDuration = 5f;

        public float PulseAnimationDuration
        {
            get
            {
                return pulseAnimationDuration;
            }
            set
            {
                if (pulseAnimationDuration != value)
                {
                    pulseAnimationDuration = value;
                }
            }
        }

        /// <summary>
        /// Automatically begin repeated pulsing.
        /// </summary>
        [Tooltip("Automatically begin repeated pulsing.")]
        [SerializeField]
        [FormerlySerializedAs("AutoStart")]
        private bool autoStart = false;

        public bool AutoStart
        {
            get
            {
                return autoStart;
            }
            set
            {
                if (autoStart != value)
                {
                    autoStart = value;
                }
            }
        }

        public Material SurfaceMat
        {
            get
            {
                return surfaceMat;
            }
            set
            {
                if (surfaceMat != value)
                {
                    surfaceMat = value;
                }
            }
        }

        Coroutine CurrentCoroutine;
        private Color currentColor;
        private void OnEnable()
        {
            // Requires a Renderer on this GameObject. On every enable it replaces any material
            // assigned in the inspector.
            surfaceMat = GetComponent<Renderer>().material;
            if (surfaceMat == null)
            {
                return;
            }
            // Captured once per enable. A glow pulse replaces it with the glow colour.
            currentColor = surfaceMat.GetColor(paramName2);

            if (AutoStart)
            {
                PulseOnce();
            }
        }

        /// <summary>
        /// Stopping mid-pulse still resets the material.
        /// </summary>
        private void OnDisable()
        {
            if (CurrentCoroutine != null)
            {
                StopCoroutine(CurrentCoroutine);
            }
            ResetPulseMaterial();
        }

        /// <summary>
        /// Resets the material used in pulse to its prepulsed state.
        /// </summary>
        protected void ResetPulseMaterial()
        {
            // Writes both parameters whatever the flags are: the pulse value 8 and a glow alpha of
            // 0.
            surfaceMat.SetFloat(paramName, 8f);
            currentColor.a = 0;
            surfaceMat.SetColor(paramName2, currentColor);
        }

        /// <summary>
        /// Begin a finite pulse animation, no repetition.
        /// </summary>
        public void PulseOnce()
        {
            // reset material to beginning
            if (CurrentCoroutine != null)
            {
                StopCoroutine(CurrentCoroutine);
            }

            if (isUseParame2)
            {
                currentColor = colorParame2;
                surfaceMat.SetColor(paramName2,colorParame2);
            }

            // Any running pulse is stopped first, so only one coroutine writes the material.
            CurrentCoroutine = StartCoroutine(CoAnimatePulse());
        }

        private IEnumerator CoAnimatePulse()
        {
            var t = 0f;

            // With a duration of 5, at t = 2.5 the pulse is 0.5 and the alpha 0.5. A duration of 0
            // or less skips straight to the reset.
            while (t < PulseAnimationDuration)
            {
                t += Time.deltaTime;

                if (isUseParame)
                {
                    surfaceMat.SetFloat(paramName, t / PulseAnimationDuration);
                }

                if (isUseParame2)
                {
                    currentColor.a = Mathf.Lerp(1, 0, t / PulseAnimationDuration );
                    surfaceMat.SetColor(paramName2, currentColor);
                }
                
                yield return null;
            }

            ResetPulseMaterial();
        }
    }
}

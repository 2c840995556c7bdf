/*
 * Plays sounds for a CalriNiaSlider on the same GameObject: one clip when interaction starts, one
 * when it ends, and a pitched tick each time the snapped value changes during a drag. It
 * subscribes to the slider's UnityEvents in Awake, so those events must exist on the slider by
 * then. The tick pitch rises with the slider value, and ticks are throttled by a minimum interval.
 */
using UnityEngine;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.UI;

namespace CalriNia.ARES.GlobalGUI.Slider
{
    [RequireComponent(typeof(CalriNiaSlider))]
    public class CalriNiaSliderSound : MonoBehaviour
    {
        [Header("References")]
        [Tooltip("AudioSource used for start and end interaction sounds - un-pitched")]
        [SerializeField] private AudioSource grabReleaseAudioSource = null;
        [Tooltip("AudioSource used for the value change ticks - pitched")]
        [SerializeField] private AudioSource passNotchAudioSource = null;

        [Header("Audio Clips")]
        [Tooltip("Sound to play when interaction with slider starts")]
        [SerializeField] private AudioClip interactionStartSound = null;
        [Tooltip("Sound to play when interaction with slider ends")]
        [SerializeField] private AudioClip interactionEndSound = null;
        [Tooltip("Sound to play when slider passes a notch")]
        [SerializeField] private AudioClip passNotchSound = null;
        
        [Header("Tick Notch Sounds")]
        
        [Tooltip("Whether to play 'tick tick' sounds as the slider passes notches")]
        [SerializeField] private bool playTickSounds = true;

        [SerializeField] private float startPitch = 0.75f;

        [SerializeField] private float endPitch = 1.25f;

        [SerializeField] private float minSecondsBetweenTicks = 0.01f;
        
        private CalriNiaSlider _slider;
        private float _lastSoundPlayTime;
        private float _oldStepwiseValue;

        void Awake()
        {
            _slider = GetComponent<CalriNiaSlider>();
            _slider.OnStartedInteraction.AddListener(OnInteractionStarted);
            _slider.OnEndedInteraction.AddListener(OnInteractionEnded);
            _slider.OnValueChanged.AddListener(OnValueUpdated);

        }

        private void OnValueUpdated(float newValue)
        {
            if (!playTickSounds)
            {
                return; 
            }
            if (passNotchAudioSource == null || passNotchSound == null)
            {
                return;
            }

            // Ticks follow StepwiseValue rather than the raw value, so on a continuous slider they
            // fire on the fallback grid of 10 positions.
            var stepwiseValue = _slider.StepwiseValue;
            if (Mathf.Approximately(_oldStepwiseValue, stepwiseValue))
            {
                return;
            }

            // The step is recorded even when the throttle below drops the sound, so a skipped tick
            // is never replayed.
            _oldStepwiseValue = stepwiseValue;


            float time = Time.timeSinceLevelLoad;
            if (time - _lastSoundPlayTime < minSecondsBetweenTicks)
            {
                return;
            }
            
            // Pitch maps the 0..1 value linearly: with the defaults 0.75 and 1.25, a value of 0.5
            // plays at pitch 1.0.
            passNotchAudioSource.pitch = Mathf.Lerp(startPitch, endPitch, newValue);
                    
            if (passNotchAudioSource.isActiveAndEnabled)
            {
                passNotchAudioSource.PlayOneShot(passNotchSound);
            }

            _lastSoundPlayTime = time;


        }

        private void OnInteractionEnded()
        {
            if (interactionEndSound && grabReleaseAudioSource && grabReleaseAudioSource.isActiveAndEnabled)
            {
                grabReleaseAudioSource.PlayOneShot(interactionEndSound);
            }
        }

        private void OnInteractionStarted()
        {
            // Records the step at grab time, so the first tick sounds only after the value leaves
            // its starting step.
            _oldStepwiseValue = _slider.StepwiseValue;
            if (interactionStartSound && grabReleaseAudioSource && grabReleaseAudioSource.isActiveAndEnabled)
            {
                grabReleaseAudioSource.PlayOneShot(interactionStartSound);
            }
        }
    }
}

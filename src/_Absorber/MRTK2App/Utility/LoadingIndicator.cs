/*
 * Drives an MRTK progress indicator through a step counter. Each message raised through
 * OnIndicatorUpdate opens the indicator if it is closed, advances the step, shows
 * "step/TotalSteps: message" and closes the indicator once TotalSteps is reached. The start and
 * stop methods open and close it directly.
 */
using System.Threading.Tasks;
using Microsoft.MixedReality.Toolkit.UI;
using Sirenix.OdinInspector;
using UnityEngine;

namespace _Absorber.MRTK2App.Utility
{
    public class LoadingIndicator : SerializedMonoBehaviour
    {
        public delegate void IndicatorUpdate(string message);

        public event IndicatorUpdate OnIndicatorUpdate;

        [SerializeField] private GameObject indicatorObject;

        [SerializeField] private int TotalSteps;
        private int currentStep;

        private bool isLoading;

        private IProgressIndicator progressIndicator;

        private void Awake() {
            currentStep = 0;
            isLoading = false;
            if (indicatorObject == null) return;
            progressIndicator = indicatorObject?.GetComponent<IProgressIndicator>();
            // Without a progress indicator UpdateIndicator is never wired, so raised messages
            // reach only outside subscribers.
            if(progressIndicator != null) OnIndicatorUpdate += UpdateIndicator;
        }

        public void RaiseOnIndicatorUpdate(string message)
        {
            OnIndicatorUpdate?.Invoke(message);
        }

        public void InidcatorStart()
        {
            StartLoadingAsync();
        }
        
        public void InidcatorStart(string message) {
            progressIndicator.Message = message;
            StartLoadingAsync();
        }

        public void IndicatorStop()
        {
            StopLoadingAsync();
        }

        private void UpdateIndicator(string message)
        {
            // Opening sets isLoading and zeroes currentStep before its first await, so the first
            // message shows as step 1.
            if (!isLoading) StartLoadingAsync();

            currentStep++;

            progressIndicator.Message = $"{currentStep}/{TotalSteps}: " + message;

            // With TotalSteps 3, the third message shows "3/3: …" and starts closing.
            if (isLoading)
                if (currentStep >= TotalSteps)
                    StopLoadingAsync();
        }


        private async void StartLoadingAsync()
        {
            if (progressIndicator != null)
                if (progressIndicator.State == ProgressIndicatorState.Closed)
                {
                    isLoading = true;
                    currentStep = 0;
                    await progressIndicator.OpenAsync();
                }
        }

        private async void StopLoadingAsync()
        {
            if (progressIndicator != null)
            {
                // Waits a frame at a time while opening so the close is not skipped; the this !=
                // null check ends the wait once the component is destroyed.
                while (this != null && progressIndicator.State == ProgressIndicatorState.Opening)
                    await Task.Yield();
                // Only an open indicator is closed, and the step and message are reset after the
                // close completes.
                if (progressIndicator.State == ProgressIndicatorState.Open)
                {
                    await progressIndicator?.CloseAsync();
                    isLoading = false;
                    currentStep = 0;
                    progressIndicator.Message = string.Empty;
                }
            }
        }
    }
}

/*
 * Tracks progress for one processing step in coroutine-driven work. A step sets its total with
 * PrepareCurrentCounter, then calls CheckFPSElapsedAndProgress once per item and yields a frame
 * whenever it returns true.
 */
using CalriNia.VeldeLin.Utilities;
using CoroutineUtils = CalriNia.VeldeLin.Utilities.CoroutineUtils;

namespace CalriNia.Peldevik
{
    public abstract class PeldevikProcessor
    {
        private PeldevikProcessingStep _currentStep;
        private int _currentCounter;
        private float _maxCounter;
        
        protected abstract void ProgressStateInformation(PeldevikProcessingStep step, float progress);

        protected void PrepareCurrentCounter(int maxCounter, PeldevikProcessingStep step)
        {
            _maxCounter = maxCounter;
            _currentStep = step;
            _currentCounter = 0;
        }
        
        protected bool CheckFPSElapsedAndProgress()
        {
            _currentCounter++;
            bool hasTimeElapsed = CoroutineUtils.FPSTimer.HasTimeForMaxFPSElapsed();
            // _maxCounter is a float, so the division is fractional: item 50 of 200 reports 0.25.
            // Progress is reported only on calls that return true.
            if (hasTimeElapsed) ProgressStateInformation(_currentStep, _currentCounter / _maxCounter);
            return hasTimeElapsed;
        }
    }
}

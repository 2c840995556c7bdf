using System.Collections;
using UnityEngine;

namespace UtilityBox
{
    /// <summary>
    /// Runs a coroutine on the given MonoBehaviour and lets it be paused, stopped and queried.
    /// </summary>
    public class CoroutineHandler
    {
        private Coroutine _coroutine;
        private MonoBehaviour _behaviour;
        private EnumeratorEx _enumeratorEx;
        public event System.Action OnFinished;
        public bool IsRunning
        {
            get
            {
                if (_enumeratorEx == null) return false;
                else return _enumeratorEx.IsRunning;
            }
        }

        public MonoBehaviour BehaviourInstance {get{return _behaviour;}}


        public CoroutineHandler(MonoBehaviour behaviour)
        {
            _behaviour = behaviour;
        }
        public void Start(IEnumerator enumerator)
        {
            // Runs before the new wrapper exists and before the new coroutine starts, so it halts
            // only the previous coroutine.
            Stop();
            _enumeratorEx = new EnumeratorEx(enumerator);
            // Only the handlers on OnFinished at this moment are attached to the run, so subscribe
            // before calling Start.
            _enumeratorEx.OnFinished += OnFinished;
            _coroutine = _behaviour.StartCoroutine(_enumeratorEx);
        }
        public void Stop()
        {
            // Does nothing if nothing was started. A run that has not ended yet is halted,
            // IsRunning is cleared and OnFinished is raised.
            if (_behaviour != null && _coroutine != null)
            {
                _behaviour.StopCoroutine(_coroutine);
            }
            if (_enumeratorEx != null && _enumeratorEx.IsRunning)
            {
                _enumeratorEx = null;
                if (OnFinished != null) OnFinished();
            }
        }
        public void SetPause(bool enable)
        {
            // Takes effect at the next MoveNext and is ignored before the first Start.
            if (_enumeratorEx != null)
            {
                _enumeratorEx.Pause = enable;
            }
        }
    }

    public class EnumeratorEx : IEnumerator
    {
        public event System.Action OnFinished;

        public bool IsRunning { get; private set; }

        //custom Pause field!
        public bool Pause;

        private IEnumerator enumerator;

        public EnumeratorEx(IEnumerator enumerator)
        {
            this.enumerator = enumerator;
            IsRunning = true;
        }
        bool IEnumerator.MoveNext()
        {
            //if Pause is set to true, we're saying: move to the next item in the enumerator! 
            //But don't *really* do it
            if (Pause) return true;
            // The inner enumerator is not advanced while paused, so it continues from the same
            // point once Pause is cleared.
            var result = enumerator.MoveNext();
            //When the enumerator is finished (result == false) and OnFinished is not null,
            //execute the OnFinished action
            if (!result)
            {
                // OnFinished runs before IsRunning is cleared, so handlers still see IsRunning as
                // true.
                if (OnFinished!=null) OnFinished();
                IsRunning = false;
            }
            return result;
        }

        void IEnumerator.Reset()
        {
            // Iterator methods written with yield do not support Reset, and IsRunning is not
            // restored here.
            enumerator.Reset();
        }

        object IEnumerator.Current
        {
            get { return enumerator.Current; }
        }
    }
}

// Stand-in for DOTween's DG.Tweening.Tween (tweening library): a timed animation advanced each frame, with delay, ease, loops, time scale and callbacks.
using DG.Tweening.Core;

namespace DG.Tweening
{
    public abstract class Tween
    {
        public object id;
        public object target;
        public float timeScale = 1f;

        internal float duration;
        internal float delay;
        internal Ease ease = Ease.OutQuad;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal bool autoKill = true;
        internal TweenCallback onComplete;
        internal TweenCallback onUpdate;
        internal TweenCallback onKill;
        internal TweenCallback onPlay;

        internal bool active = true;
        internal bool playing = true;
        internal bool complete;
        internal bool started;
        internal float delayElapsed;
        internal float elapsed;
        internal Sequence parent;
        internal bool finishedInSequence;

        /// <summary>Raised once when the tween completes (true) or is killed before completing (false).</summary>
        internal event System.Action<bool> Ended;

        protected Tween()
        {
            DOTweenManager.Register(this);
        }

        /// <summary>Applies the state at <paramref name="position"/> seconds into one loop (0..duration), with the loop number for incremental loops.</summary>
        internal abstract void ApplyAt(float position, int loop);

        internal virtual void OnStart()
        {
        }

        internal float FullDuration => loops < 0 ? float.PositiveInfinity : duration * loops;

        /// <summary>Advances by <paramref name="deltaTime"/> seconds of game time; returns false once the tween is finished.</summary>
        internal void Advance(float deltaTime)
        {
            if (!active || !playing || complete) return;
            var dt = deltaTime * timeScale;
            if (delayElapsed < delay)
            {
                delayElapsed += dt;
                if (delayElapsed < delay) return;
                dt = delayElapsed - delay;
            }
            if (!started)
            {
                started = true;
                OnStart();
                onPlay?.Invoke();
            }
            elapsed += dt;
            GotoElapsed(elapsed);
            onUpdate?.Invoke();
            if (complete) Finish();
        }

        internal void GotoElapsed(float time)
        {
            if (!started)
            {
                started = true;
                OnStart();
            }
            elapsed = time;
            if (duration <= 0)
            {
                ApplyAt(0, 0);
                complete = loops >= 0;
                return;
            }
            if (loops >= 0 && time >= FullDuration)
            {
                var lastLoop = loops - 1;
                var endPosition = loopType == LoopType.Yoyo && lastLoop % 2 == 1 ? 0 : duration;
                ApplyAt(endPosition, lastLoop);
                complete = true;
                return;
            }
            var loop = (int)(time / duration);
            var position = time - loop * duration;
            if (loopType == LoopType.Yoyo && loop % 2 == 1) position = duration - position;
            ApplyAt(position, loop);
        }

        internal float Eased(float position) => duration <= 0 ? 1f : EaseFunctions.Evaluate(ease, position / duration);

        internal void Finish()
        {
            complete = true;
            onComplete?.Invoke();
            RaiseEnded(true);
            if (autoKill) KillInternal();
        }

        private void RaiseEnded(bool completed)
        {
            var ended = Ended;
            Ended = null;
            ended?.Invoke(completed);
        }

        internal void KillInternal()
        {
            if (!active) return;
            active = false;
            playing = false;
            onKill?.Invoke();
            RaiseEnded(complete);
            DOTweenManager.Unregister(this);
        }

        /// <summary>Length of one loop in seconds, or of all loops when <paramref name="includeLoops"/> is set.</summary>
        public float Duration(bool includeLoops = true) => includeLoops ? FullDuration : duration;

        public float Elapsed(bool includeLoops = true) => includeLoops ? elapsed : (duration <= 0 ? 0 : elapsed % duration);
    }
}

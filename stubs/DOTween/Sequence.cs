// Stand-in for DOTween's DG.Tweening.Sequence (tweening library): a tween made of other tweens placed on one timeline.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        private readonly List<(float Start, Tween Tween)> _items = new List<(float, Tween)>();
        private readonly List<(float Time, TweenCallback Callback)> _callbacks = new List<(float, TweenCallback)>();
        private float _lastStart;
        private float _lastTime;

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        private void Adopt(Tween tween, float start)
        {
            if (tween == null) throw new ArgumentNullException(nameof(tween));
            DOTweenManager.Unregister(tween);
            tween.parent = this;
            tween.playing = true;
            _items.Add((start, tween));
            duration = Math.Max(duration, start + tween.delay + tween.FullDuration);
        }

        public Sequence Append(Tween tween)
        {
            _lastStart = duration;
            Adopt(tween, duration);
            return this;
        }

        public Sequence Join(Tween tween)
        {
            Adopt(tween, _lastStart);
            return this;
        }

        public Sequence Insert(float atPosition, Tween tween)
        {
            _lastStart = atPosition;
            Adopt(tween, atPosition);
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            _lastStart = duration;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            _callbacks.Add((duration, callback));
            return this;
        }

        internal override void ApplyAt(float position, int loop)
        {
            var time = duration <= 0 ? 0 : EaseFunctionsLinear(position);
            foreach (var (start, tween) in _items)
            {
                var local = time - start - tween.delay;
                if (local < 0) continue;
                tween.GotoElapsed(local);
                if (tween.complete && !tween.finishedInSequence)
                {
                    tween.finishedInSequence = true;
                    tween.onComplete?.Invoke();
                }
            }
            foreach (var (at, callback) in _callbacks)
            {
                if (at > _lastTime && at <= time) callback?.Invoke();
            }
            _lastTime = time;
        }

        private float EaseFunctionsLinear(float position) => Eased(position) * duration;
    }
}

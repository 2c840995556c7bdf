// Stand-in for DOTween's DG.Tweening.Tweener (tweening library): a tween that drives one value from a start to an end through setter callbacks.
using System;

namespace DG.Tweening
{
    public class Tweener : Tween
    {
        private readonly Action _capture;
        private readonly Action<float, int> _apply;

        /// <param name="capture">Reads the start value when the tween starts.</param>
        /// <param name="apply">Writes the value for an eased progress and loop number.</param>
        internal Tweener(float duration, Action capture, Action<float, int> apply)
        {
            this.duration = duration;
            _capture = capture;
            _apply = apply;
        }

        internal override void OnStart() => _capture?.Invoke();

        internal override void ApplyAt(float position, int loop) => _apply(Eased(position), loop);
    }
}

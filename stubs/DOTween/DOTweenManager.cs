// Stand-in for DOTween's update loop (tweening library): a hidden component that advances every running tween once per frame.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening.Core
{
    internal static class DOTweenManager
    {
        private static readonly List<Tween> Active = new List<Tween>();
        private static DOTweenComponent _component;

        public static IReadOnlyList<Tween> Tweens => Active;

        public static void Register(Tween tween)
        {
            Active.Add(tween);
            EnsureComponent();
        }

        public static void Unregister(Tween tween) => Active.Remove(tween);

        private static void EnsureComponent()
        {
            if (_component != null) return;
            var go = new GameObject("[DOTween]");
            Object.DontDestroyOnLoad(go);
            _component = go.AddComponent<DOTweenComponent>();
        }

        /// <summary>
        /// Tweens advance only by scaled Update time here; DOTween also supports late, fixed,
        /// manual and unscaled updates.
        /// </summary>
        public static void Update(float deltaTime)
        {
            foreach (var tween in Active.ToArray())
            {
                if (tween.parent == null) tween.Advance(deltaTime);
            }
        }
    }
}

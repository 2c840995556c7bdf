/*
 * Runs two-phase setup for killable components: KillableAwake on each, a yield to the LastUpdate
 * stage of the player loop, then KillableStart. It can also tie a controller's KillableDestroy to
 * its owner's kill event.
 */
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Core.ObjectPool.BasicComponents;
using Cysharp.Threading.Tasks;
using System;
using UnityEngine;

namespace _Absorber.Core.Extensions.Killable
{
    public static class KillableExtensions
    {
        public static async UniTaskVoid InitializeKillableComponents(this IKillableComponent[] components)
        {
            foreach (var comp in components)
            {
                comp.KillableAwake();
            }
            // Every Awake runs before any Start, so Start can use state set by its peers.
            await UniTask.Yield(PlayerLoopTiming.LastUpdate);
            foreach (var comp in components)
            {
                comp.KillableStart();
            }
        }
        public static async UniTaskVoid InitializeKillableComponentController(this KillableComponentController controller)
        {
            controller.KillableAwake();
            await UniTask.Yield(PlayerLoopTiming.LastUpdate);
            controller.KillableStart();
        }
        public static void InitializeControllerFromKillable(this KillableComponentController controller, IKillable owner)
        {
            // Each call adds another handler, and the argument passed in is ignored.
            owner.OnKill += (k) =>
            {
                controller.KillableDestroy();
            };
            InitializeKillableComponentController(controller).Forget();
        }
    }
}

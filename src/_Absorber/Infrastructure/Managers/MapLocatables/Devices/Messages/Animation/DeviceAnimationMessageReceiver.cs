/*
 * Drives four bool parameters of an Animator from the replicated NetworkedAnimationType. When a
 * linked damage-state receiver reports Destroyed, the die pose takes priority over the received
 * state. Otherwise each known animation type sets one fixed combination of the parameters.
 * AnimationSpeedBasedOnSimulation pauses or resumes the animator from a boolean UI event.
 */
using System;
using _Absorber.Core.Devices.Messages.MessageStructs;
using _Absorber.Core.Events.AbsorberUI;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.DamageState;
using Microsoft.Extensions.Logging;
using UnityEngine;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.Animation
{
    [AbsLog("")]
    public class DeviceAnimationMessageReceiver : DeviceMessageReceiver<NetworkedAnimationType, DeviceAnimationMessageHandler>
    {
        /// <summary>
        /// Optional link; when it is null, the destroyed check is skipped and only the animation
        /// state is applied.
        /// </summary>
        [SerializeField] private DamageStateMessageReceiver damageState;
        
        private Animator _animator;
        
        /// <summary>
        /// Parameter hashes are computed once so each update avoids string lookups.
        /// </summary>
        private static readonly int InMotion = Animator.StringToHash("InMotion");
        private static readonly int InFastMotion = Animator.StringToHash("InFastMotion");
        private static readonly int InKneel = Animator.StringToHash("InKneel");
        private static readonly int Die = Animator.StringToHash("Die");
        
        private const string InMotionName = "InMotion";
        private const string InFastMotionName = "InFastMotion";
        private const string InKneelName = "InKneel";
        private const string InDyingName = "Die";
        /// <summary>
        /// Last speed written to the animator; because it starts at 0, a first event with
        /// simulation off changes nothing.
        /// </summary>
        private int _speed;
        
        /// <summary>
        /// Animation updates are published to clients whatever the device's distance from the map
        /// view.
        /// </summary>
        protected override bool MapDistanceFilter => false;

        protected override void ProcessMessageUpdate(NetworkedAnimationType previousValue, NetworkedAnimationType newValue)
        {
            if (_animator == null) { return; }

            // A destroyed device always shows the die pose, whatever animation state arrives.
            if (damageState != null && damageState.CurrentData.damageState == global::_Absorber.Core.Devices.Messages.MessageStructs.DamageState.Destroyed)
            {
                _animator.SetBool(InMotion, false);
                _animator.SetBool(InFastMotion, false);
                _animator.SetBool(InKneel, false);
                _animator.SetBool(Die, true);
                return;
            }
            
            var state = newValue.animationType;
            
            // Kneeling is cleared for every non-kneel state, including values the switch below
            // does not handle, which leave the other parameters unchanged.
            if (state != AnimationType.Kneeling) { _animator.SetBool(InKneel, false); }

            switch (state)
            {
                case AnimationType.UprightStandingStill:
                    _animator.SetBool(InMotion, false);
                    _animator.SetBool(InFastMotion, false);
                    _animator.SetBool(InKneel, false);
                    _animator.SetBool(Die, false);
                     break;
                 case AnimationType.UprightWalking:
                     _animator.SetBool(InMotion, true);
                     _animator.SetBool(InFastMotion, false);
                     _animator.SetBool(InKneel, false);
                     _animator.SetBool(Die, false);
                     break;
                 case AnimationType.UprightRunning:
                     _animator.SetBool(InFastMotion, true);
                     _animator.SetBool(InMotion, true);
                     _animator.SetBool(InKneel, false);
                     _animator.SetBool(Die, false);
                     break;
                case AnimationType.Kneeling:
                    _animator.SetBool(InMotion, false);
                    _animator.SetBool(InFastMotion, false);
                    _animator.SetBool(InKneel, true);
                    _animator.SetBool(Die, false);
                     break;
            }
        }
        
        private void AnimationSpeedBasedOnSimulation(AbsorberUIEventData eventData)
        {
            if(!IsFullyBuilt ||  Owner == null || !Owner.IsFullyBuilt || _animator == null)
                return;
            
            int speed;
            
            // Only a bool payload is used: true gives speed 1 and false gives 0, which freezes the
            // animation; any other payload is ignored.
            if (eventData.Data is bool isSimulated)
                speed = isSimulated ? 1 : 0;
            else
                return;
            
            // An unchanged speed is not written again.
            if(_speed == speed)
                return;
            
            _animator.speed = speed;
            _speed = speed;
        }
        
        private static System.Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<DeviceAnimationMessageReceiver>);
        private static ILogger Logger => _loggerLazy.Value;
        
        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // Recreates an already-created logger at subsystem registration so the next access
            // makes a new one.
            if (_loggerLazy.IsValueCreated) { _loggerLazy = new System.Lazy<Microsoft.Extensions.Logging.ILogger>(() => ZLog.GetLogger<DeviceAnimationMessageReceiver>()); }
        }
    }
}

/*
 * Picks animation clips at random, weighted by integer values, from two serialized tables, one for
 * idles and one for actions. Both public methods share one weighted-selection routine and one
 * random generator. Each returns the chosen clip with its position among the positively weighted
 * entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _Absorber.Core.Extensions.Logging;
using Microsoft.Extensions.Logging;

namespace _Absorber.App.Utility.Animations
{
    [AbsLog]
    [UnityEngine.CreateAssetMenuAttribute(fileName = "AnimationsData", menuName = "ScriptableObjects/Animations/AnimationsData")]
    public class AnimationsData : Sirenix.OdinInspector.SerializedScriptableObject
    {
        /// <summary>
        /// The index is the clip's position in the filtered list of positive-weight entries, not a
        /// value stored in the tables.
        /// </summary>
        public readonly record struct ClipData(UnityEngine.AnimationClip clip, int index);

        [UnityEngine.SerializeField]
        private Dictionary<UnityEngine.AnimationClip,int> idles = new Dictionary<UnityEngine.AnimationClip, int>();
        
        [UnityEngine.SerializeField]
        private Dictionary<UnityEngine.AnimationClip,int> actions = new Dictionary<UnityEngine.AnimationClip, int>();

        private readonly Random _random = new();

        public ClipData? GetRandomIdle()
        {
            var v = GetRandom(idles);
            // If no clip has a positive weight, this still returns a value, with a null clip and
            // index 0.
            return new ClipData(v?.Item1,v?.Item2??0);
        }
        
        public ClipData? GetRandomAction()
        {
            var v = GetRandom(actions);
            return new ClipData(v?.Item1,v?.Item2??0);
        }

        private (UnityEngine.AnimationClip, int)? GetRandom(Dictionary<UnityEngine.AnimationClip,int> data)
        {
            // Entries with zero or negative weight are dropped, so they are never chosen and add
            // nothing to the total.
            var list = data.Where(key => key.Value>0).ToList();
            if(list.Count==0) return null;
            
            var sum = list.Sum((key)=>key.Value);


            // Draws from 1 to sum inclusive. With weights 2 and 3 the sum is 5, so draws 1–2 pick
            // index 0 and draws 3–5 pick index 1.
            var randomValue = _random.Next(1, sum+1);

            var processed = 0;
            for (var index = 0; index < list.Count; index++)
            {
                var keyValuePair = list[index];
                processed += keyValuePair.Value;

                
                // The running total equals sum at the last entry, so every draw is matched inside
                // the loop.
                if (randomValue <= processed)
                {
                    return (keyValuePair.Key, index);
                }
            }

            return null;
        }

        static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<AnimationsData>());

        private static ILogger Logger => _loggerLazy.Value;


        /// <summary>
        /// Resets the lazy logger when using
        /// Enter Playmode Options, with domain reload disabled
        /// </summary>
        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new(() => ZLog.GetLogger<AnimationsData>());
            }
        }
        
        
        
    }
}

/*
 * Bakes each configured AnimationCurve into a 256-sample float table and caches the tables by
 * curve instance. OnEnable fills the cache. GetSampledCurve returns one curve's table by list
 * index and builds it if missing, and GetFullSampledArray joins every cached table into one flat
 * array.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;
using _Absorber.Core.Singleton;

namespace _Absorber.Infrastructure.Jobs.UpdateJobs
{
    [CreateAssetMenu(fileName = "newScaleToZoomCurves", menuName = "ScriptableObjects/Singletons/ScaleToZoomCurves")]
    public class ScaleToZoomCurves : ScriptableObjectSingleton<ScaleToZoomCurves>
    {
        public const int CurveResolution = 256;
        
        [SerializeField] private List<AnimationCurve> AnimationCurves = new List<AnimationCurve>();
        private Dictionary<AnimationCurve, float[]> _sampledArrs = new Dictionary<AnimationCurve, float[]>();
        
        public override void OnEnable()
        {
            base.OnEnable();
            foreach (var animationCurve in AnimationCurves)
            {
                var sampledarr = GenerateCurveArray(animationCurve);
                _sampledArrs[animationCurve] = sampledarr;
            }
        }
        
        public float[] GetSampledCurve(int index)
        {
            // An index at or past the end of the list returns null.
            if (AnimationCurves.Count <= index) return null;
            var animationCurve = AnimationCurves[index];
            if (!_sampledArrs.ContainsKey(animationCurve))
            {
                _sampledArrs.Add(animationCurve, GenerateCurveArray(animationCurve));
            }
            return _sampledArrs[animationCurve];
        }
        
        public float[] GetFullSampledArray()
        {
            var results = new List<float>();
            // Order follows the dictionary's enumeration, not the list. A curve instance listed
            // twice is cached once, so the result holds 256 values per distinct curve; three
            // distinct curves give 768 floats.
            foreach (var animationCurve in _sampledArrs.Keys)
            {
                var sampledCurve = _sampledArrs[animationCurve];
                results.AddRange(sampledCurve);
            }
            
            return results.ToArray();
        }
        
        /// <summary>
        /// Samples the times i/256 for i from 0 to 255, so the last sample is at 255/256, about
        /// 0.996, and the curve's value at time 1 is not included.
        /// </summary>
        public static float[] GenerateCurveArray(AnimationCurve self)
        {
            var baked = new float[CurveResolution];

            for (var i = 0; i < CurveResolution; i++)
            {
                baked[i] = self.Evaluate(i / ((float)CurveResolution));
            }

            return baked;
        }
    }
}

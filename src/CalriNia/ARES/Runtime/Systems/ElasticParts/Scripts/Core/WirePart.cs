/*
 * Tracks the stretch of a chain of physics parts. CacheLength stores the chain's current polyline
 * length as a baseline, and IsStretchedTooMuch compares the live length against that baseline plus
 * an allowed offset. IsMatch tests whether an index falls in the part's fixed range.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CalriNia.ARES.Runtime.Systems.ElasticParts.Scripts.Core
{
    [Serializable]
    public class WirePart
    {
        private List<PhysicsPart> physicsParts;
        
        private int firstFixedIndex;
        private int secondFixedIndex;
        
        private float maxDistanceOffset;
        private float cachedLength;
        
        public WirePart(List<PhysicsPart> physicsParts, int firstFixedIndex, int secondFixedIndex, float maxDistanceOffset)
        {
            this.physicsParts = physicsParts;
            this.firstFixedIndex = firstFixedIndex;
            this.secondFixedIndex = secondFixedIndex;
            this.maxDistanceOffset = maxDistanceOffset;
        }
        
        /// <summary>
        /// Call this before IsStretchedTooMuch. Until then the baseline is 0.
        /// </summary>
        public void CacheLength()
        {
            cachedLength = CalculateCurrentLength();
        }
        
        /// <summary>
        /// Example: baseline 1.0 and offset 0.1 give true for a current length of 1.15 and false
        /// for 1.1.
        /// </summary>
        public bool IsStretchedTooMuch(float maxOffset)
        {
            var currentLength = CalculateCurrentLength();
            return currentLength > cachedLength + maxOffset; 
        }
        
        /// <summary>
        /// Both ends are inclusive: a range of 2 to 5 matches 2 and 5.
        /// </summary>
        public bool IsMatch(int index) => index >= firstFixedIndex && index <= secondFixedIndex;
        
        /// <summary>
        /// Sums the distances between consecutive part positions over the whole list. A list with
        /// fewer than two parts gives 0.
        /// </summary>
        private float CalculateCurrentLength()
        {
            float length = 0f;

            for (int i = 0; i < physicsParts.Count - 1; i++)
            {
                var currentPart = physicsParts[i];
                var nextPart = physicsParts[i + 1];
                length += Vector3.Distance(currentPart.transform.position, nextPart.transform.position);
            }

            return length;
        }
    }
}

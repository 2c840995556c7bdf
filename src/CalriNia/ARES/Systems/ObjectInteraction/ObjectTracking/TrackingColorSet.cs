/*
 * Serializable set of four colors for tracking feedback. The defaults are red for lost, yellow for
 * critical, green for accurate and grey for the default state.
 */
using System;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking
{
    [Serializable]
    public class TrackingColorSet
    {
        /// <summary>
        /// The widget also uses this color for the Error state.
        /// </summary>
        [SerializeField] private Color _lostColor = Color.red;
        [SerializeField] private Color _criticalColor = Color.yellow;
        [SerializeField] private Color _accurateColor = Color.green;
        /// <summary>
        /// Used for the None state.
        /// </summary>
        [SerializeField] private Color _defaultColor = Color.grey;

        public Color LostColor => _lostColor;
        public Color CriticalColor => _criticalColor;
        public Color AccurateColor => _accurateColor;
        public Color DefaultColor => _defaultColor;
    }
}

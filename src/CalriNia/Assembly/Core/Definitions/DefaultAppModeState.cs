/*
 * Holds three serializable flags for one app mode's default behaviour: snapping, order display and
 * object locking.
 */
using System;
using UnityEngine;

namespace CalriNia.Assembly.Core.Definitions
{
    [Serializable]
    internal struct DefaultAppModeState
    {
        [SerializeField]
        internal bool SimpleSnapping;

        [SerializeField]
        internal bool ShowOrder;

        [SerializeField]
        internal bool ObjectsLocked;

        /// <summary>
        /// Sets every field, so no flag keeps its default.
        /// </summary>
        internal DefaultAppModeState(bool simpleSnapping, bool showOrder, bool objectsLocked)
        {
            SimpleSnapping = simpleSnapping;
            ShowOrder = showOrder;
            ObjectsLocked = objectsLocked;
        }
    }
}

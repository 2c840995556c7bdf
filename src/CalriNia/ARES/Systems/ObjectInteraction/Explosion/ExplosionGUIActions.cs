/*
 * Holds the callbacks the explosion panel invokes for each user action. The panel null-checks most
 * of them, but calls SetExplosionSize and SetFactor directly, so those two must be assigned.
 */
using CalriNia.VeldeLin.Core.GUI;
using System;

namespace CalriNia.ARES.Systems.ObjectInteraction.Explosion
{
    public class ExplosionGUIActions : CalriNiaGUIActions
    {
        public Action ResetExplosion;
        public Action<float> SetExplosionSize;
        public Action ToggleX;
        public Action ToggleY;
        public Action ToggleZ;
        public Action<float> SetFactor;
        public Action OnEndInteraction;
        public Action OnBeginInteraction;
        public Action<int> SetXDirection;
        public Action<int> SetYDirection;
        public Action<int> SetZDirection;
    }
}

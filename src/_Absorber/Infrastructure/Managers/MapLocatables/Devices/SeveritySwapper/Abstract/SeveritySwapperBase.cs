/*
 * Base for components that draw a severity aura: a material, flashing or steady, enabled or not,
 * with a set width.
 */
using UnityEngine;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Devices.SeveritySwapper.Abstract
{
    public abstract class SeveritySwapperBase : MonoBehaviour
    {
        public float BlinkInterval { get; set; }
        public abstract void SetAura(Material color, bool isFlash, bool isEnabled);
        public abstract void SetAuraWidth(float width);
    }
}

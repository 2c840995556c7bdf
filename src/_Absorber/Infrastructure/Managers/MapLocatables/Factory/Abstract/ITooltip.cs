using _Absorber.Core.ObjectPool.Abstract;
using UnityEngine;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract
{
    /// <summary>
    /// A tooltip shown over a map locatable or feature: its GameObject, its name label, and an
    /// optional unit number plate. It follows the owner it is given.
    /// </summary>
    public interface ITooltip
    {
        GameObject GameObject { get; }
        string TooltipLabel { get; set; }
        bool UseNumberPlate { get; set; }
        string UnitNumberPlateText { get; set; }
        void SetOwner(IKillable owner);
    }
}

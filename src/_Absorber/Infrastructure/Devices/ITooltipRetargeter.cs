/*
 * One call retargets a tooltip, told whether it lies inside the map.
 */
namespace _Absorber.Infrastructure.Devices
{
    public interface ITooltipRetargeter
    {
        void RetargetTooltip(bool insideMap);
    }
}

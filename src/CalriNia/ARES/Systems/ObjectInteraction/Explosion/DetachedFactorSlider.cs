/*
 * A FactorSlider subtype that adds no members and behaves exactly like its base.
 */
namespace CalriNia.ARES.Systems.ObjectInteraction.Explosion
{
    public class DetachedFactorSlider : FactorSlider
    {
    }
}

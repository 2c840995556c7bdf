/*
 * Adds no members, so subclasses still implement InitComponent from MapLocatableComponent.
 */
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using UnityEngine;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Factory.Components.Abstract
{
    public abstract class TooltipComponentBase : MapLocatableComponent
    {
    }
}

/*
 * Wraps the addressable asset reference of a model's visual as an immutable value.
 */
using Sirenix.Serialization;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace _Absorber.Infrastructure.AbsorberApp
{
    public readonly record struct ModelVisuals(AssetReference AssetReference);
}

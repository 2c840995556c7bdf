/*
 * Immutable set of three local transform snapshots for a model's top, bottom and forward anchors.
 */
using _Absorber.Core.Extensions;
using TransformUtility = _Absorber.Core.Extensions.TransformUtility;
namespace _Absorber.Infrastructure.AbsorberApp
{
	public readonly record struct ModelPositions(
		TransformUtility.TransformLocalData TopAnchor,
		TransformUtility.TransformLocalData BottomAnchor,
		TransformUtility.TransformLocalData ForwardAnchor
	);
}

/*
 * Bundles a model's visuals, type, anchor positions, bounds and point-of-view anchors into one
 * immutable value.
 */
using _Absorber.Infrastructure.AbsorberApp;
using _Absorber.Infrastructure.AbsorberApp.Model;
namespace _Absorber.Infrastructure.AbsorberApp
{
	public readonly record struct ModelData(
		ModelVisuals visual,
		ModelType type,
		ModelPositions Positions,
		ModelBounds ModelBounds,
		POVAnchors POVAnchors
	);
}

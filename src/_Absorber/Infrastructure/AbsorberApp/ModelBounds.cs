/*
 * Immutable pair of centre and size describing a model's bounding box.
 */
using UnityEngine;
namespace _Absorber.Infrastructure.AbsorberApp
{
	public readonly record struct ModelBounds(Vector3 Center, Vector3 Size);
}

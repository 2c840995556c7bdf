/*
 * Immutable pair of first- and third-person point-of-view positions.
 */
using UnityEngine;
namespace _Absorber.Infrastructure.AbsorberApp
{
	public readonly record struct POVAnchors(
		Vector3 firstPerson,
		Vector3 thirdPerson
	);
}

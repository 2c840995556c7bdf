using System;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService;
using CalriNia.VeldeLin.Utilities.ObjectInteractionUtils.ManipulationUtils;
using UnityEngine;
using System.Collections.Generic;

namespace CalriNia.VeldeLin.Utilities.ObjectInteractionUtils.ManipulationUtils
{
	/// <summary>
	/// Chooses the point that manipulations of one or several objects are measured from: the
	/// geometric centre or the pivot.
	/// </summary>
	public static class ManipulationUtilities
	{
		/// <summary>
		/// Calculates the if Center or Pivot was chosen.
		/// </summary>
		/// <param name="referencePosition">A setting whether pivot or the center point of a collider should be used.</param>
		/// <param name="manipulatedObjects">The spawned manipulateable object, that is manipulated.</param>
		/// <returns>The position of center or pivot</returns>
		public static Vector3 GetManipulationOriginPosition(ReferencePosition referencePosition, List<ManipulationObjectInformation> manipulatedObjects)
		{
			// Any value other than Center or Pivot throws instead of falling back to a default.
			return referencePosition switch
			{
				ReferencePosition.Center => ManipulationObjectInformation.GetCenterOfGeometry(manipulatedObjects),
				ReferencePosition.Pivot => ManipulationObjectInformation.GetPivot(manipulatedObjects),
				_                       => throw new ArgumentOutOfRangeException(nameof(referencePosition), referencePosition, null)
			};
		}

		/// <summary>
		/// Calculates the if Center or Pivot was chosen for a single object.
		/// </summary>
		/// <param name="referencePosition">A setting whether pivot or the center point of a collider should be used.</param>
		/// <param name="manipulationObject">The spawned manipulateable object, that is manipulated.</param>
		/// <returns>The position of center or pivot</returns>
		public static Vector3 GetManipulationOriginPosition(ReferencePosition referencePosition, ManipulationObjectInformation manipulationObject)
		{
			// Same choice for a single object; an unknown reference position also throws.
			return referencePosition switch
			{
				ReferencePosition.Center => ManipulationObjectInformation.GetCenterOfGeometry(manipulationObject),
				ReferencePosition.Pivot => ManipulationObjectInformation.GetPivot(manipulationObject),
				_                       => throw new ArgumentOutOfRangeException(nameof(referencePosition), referencePosition, null)
			};
		}
	}
}

/*
 * Works out a locatable's heading relative to the active map. A static logger is created lazily
 * and rebuilt at subsystem registration.
 */
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Locatable;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using System;
using UnityEngine;

namespace _Absorber.Infrastructure.Extensions.MapLocatable
{
	[AbsLog]
	public static class MapLocatableExtensions
	{
		private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger(nameof(MapLocatableExtensions)));
		private static ILogger Logger => _loggerLazy.Value;

		[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
		private static void OnRuntimeInitializeOnLoadMethod()
		{
			// Static fields can survive between play sessions when domain reload is off, so a
			// logger that has already been created is replaced with a fresh lazy one.
			if (_loggerLazy.IsValueCreated) _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger(nameof(MapLocatableExtensions)));
		}

		public static Quaternion GetMapHeading(this UniversalMapLocatable locatable)
		{
			if (Maps.ActiveMap.ActiveMap.IsInvalid) throw new NullReferenceException("No Active Map, Cannot Get Heading");
			// The render model's rotation is preferred. The container's rotation is used only when
			// there is no model.
			var headingRotation = (locatable.RenderModel == null
				                       ? locatable.RenderContainer.transform.rotation
				                       : locatable.RenderModel.transform.rotation);

			// Multiplying by the inverse of the map's rotation expresses the heading in the map's
			// frame. For example, a map turned 90° about Y and an object turned 90° about Y give
			// the identity.
			return Quaternion.Inverse(Maps.ActiveMap.ActiveMap.Current.transform.rotation) * headingRotation;
		}

	}
}

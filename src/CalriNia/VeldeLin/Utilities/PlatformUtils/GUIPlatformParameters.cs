/*
 * Serializable UI visibility settings holding a device-model flag mask that defaults to what
 * EnumExtensions.CombineFlags builds from the values GetEnumValues returns.
 */
using System;
using CalriNia.VeldeLin.Core.Platform;
using CalriNia.VeldeLin.Definitions.PlatformProvider;
using CalriNia.VeldeLin.Utilities.EnumUtils;
using CalriNia.VeldeLin.Utilities.PlatformUtils;
using Microsoft.MixedReality.Toolkit;
using UnityEngine;

namespace CalriNia.VeldeLin.Utilities.PlatformUtils
{
	/// <summary>Platform settings for UI setup visibility.</summary>
	[Serializable]
	public class GUIPlatformParameters
	{
		[SerializeField]
		[EnumFlags]
		private DeviceModel _supportedDeviceModels;

		private DeviceModel SupportedDeviceModels => _supportedDeviceModels;

		public GUIPlatformParameters()
		{
			// Unity's serializer replaces this default when saved data exists.
			_supportedDeviceModels = GetAllDeviceModels();
		}

		/// <summary>
		/// Both Supports overloads return true for any argument; the stored mask is not consulted.
		/// </summary>
		public bool Supports(ICalriNiaXRPlatform XRPlatform)
		{
			return true;
		}

		public bool Supports(DeviceModel deviceModel)
		{
			return true;
		}

		private DeviceModel GetAllDeviceModels()
		{
			return EnumExtensions.CombineFlags<DeviceModel>(EnumExtensions.GetEnumValues<DeviceModel>());
		}
	}
}

using UnityEngine;

namespace _Absorber.App.Components.UI.HUD
{
	/// <summary>
	/// The HUD compass visual under a CompassController: shows the heading it is given and whether
	/// a GPS signal is present.
	/// </summary>
	public class BlCompassWrapper : MonoBehaviour
	{
		[SerializeField]
		private Transform dial;

		[SerializeField]
		private GameObject noSignalIndicator;

		private float _angle;
		private bool _hasGpsSignal;

		/// <summary>Heading in degrees, kept in [0, 360); the dial is turned to it.</summary>
		public float Angle
		{
			get => _angle;
			set
			{
				_angle = Mathf.Repeat(value, 360f);
				if (dial != null) dial.localRotation = Quaternion.Euler(0f, 0f, _angle);
			}
		}

		public bool HasGPSSignal
		{
			get => _hasGpsSignal;
			set
			{
				_hasGpsSignal = value;
				if (noSignalIndicator != null) noSignalIndicator.SetActive(!value);
			}
		}
	}
}

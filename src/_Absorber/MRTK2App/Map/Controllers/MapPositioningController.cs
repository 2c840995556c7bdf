/*
 * Keeps a RadialView solver's fixed vertical offset tied to head height. The main camera's height
 * is taken as a band center on Awake and again once a second while enabled. Each frame the offset
 * is the base offset minus the head's displacement from that center. Inside the band the offset
 * follows the displacement one to one. Past the band edge, that linear part stops at the edge and
 * a clamped squared term is added instead.
 */
using System.Collections;
using Microsoft.MixedReality.Toolkit.Utilities.Solvers;
using UnityEngine;

namespace _Absorber.MRTK2App.Map.Controllers
{
	[RequireComponent(typeof(RadialView))]
	public class MapPositioningController : MonoBehaviour
	{
        [SerializeField]
		private RadialView orbital;
		Camera headSet;

		/// <summary>
		/// Head height the band is measured from. Because it is resampled every second, a sustained
		/// head move only shifts the offset until the next sample.
		/// </summary>
		float deadZoneCenter;

		[SerializeField]
		float deadZoneBound = 0.05f; //5 cm on each +- y axis

		[SerializeField]
		float maxVertOffset = -0.05f;

		Coroutine deadZoneUpdate;

		void Awake()
		{
			headSet = Camera.main;
			deadZoneCenter = headSet.transform.position.y;
		}

		void OnEnable()
		{
			orbital.FixedVerticalPosition = maxVertOffset;
			deadZoneUpdate = StartCoroutine(DeadZoneUpdate());
		}

		void OnDisable()
		{
			if (deadZoneUpdate != null)
				StopCoroutine(deadZoneUpdate);
		}

		IEnumerator DeadZoneUpdate()
		{

			while (isActiveAndEnabled)
			{
				deadZoneCenter = headSet.transform.position.y;
				yield return new WaitForSeconds(1);
			}

		}

		void Update()
		{                

			if (headSet.transform.position.y > deadZoneCenter + deadZoneBound || headSet.transform.position.y < deadZoneCenter - deadZoneBound)
			{
				// Outside the band the offset is the band-edge offset plus minus (distance squared
				// minus band squared), the latter clamped to maxVertOffset..0. Example: 0.1 above
				// center adds -(0.01 - 0.0025) = -0.0075 to the edge offset.
				float posInversePitch = Mathf.Pow(headSet.transform.position.y - deadZoneCenter, 2) - deadZoneBound * deadZoneBound;
				posInversePitch *= -1;
				posInversePitch = Mathf.Clamp(posInversePitch, maxVertOffset, 0);
				orbital.FixedVerticalPosition = maxVertOffset - Mathf.Clamp(headSet.transform.position.y - deadZoneCenter, -deadZoneBound, deadZoneBound) + posInversePitch;
			}
			else
			{
				// Example with the defaults: a head 0.03 above the center gives -0.05 - 0.03 =
				// -0.08.
				orbital.FixedVerticalPosition = maxVertOffset - (headSet.transform.position.y - deadZoneCenter);
			}

		}

	}
}

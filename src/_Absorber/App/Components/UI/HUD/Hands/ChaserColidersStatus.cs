/*
 * Watches one tracked hand joint and raises events when it enters or leaves the region inside the
 * CamHeightData box below the height that CamHeightData maps its position to. Awake builds an id
 * from joint and handedness, such as IndexTip-Right. While the hand is not found, each Update
 * turns the joint follower off and parks it at (1000, 1000, 1000), then tests the position.
 * OnEnterEvent and OnExitEvent fire once per transition, not on every frame.
 */
using _Absorber.Core.Services.Camera;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Utilities.Solvers;
using UnityEngine;
using UnityEngine.Events;

namespace _Absorber.App.Components.UI.HUD.Hands
{
	[RequireComponent(typeof(SphereCollider))]
	[RequireComponent(typeof(SolverHandler))]
	public class ChaserColidersStatus : MonoBehaviour
	{
		public UnityEvent<string,SolverHandler> OnEnterEvent = new UnityEvent<string,SolverHandler>();
		public UnityEvent<string,SolverHandler> OnExitEvent = new UnityEvent<string,SolverHandler>();

		private SolverHandler _fingerSolver;

		private string _solverId;

		bool inTrigger = false;

		void Awake()
		{
			_fingerSolver = GetComponent<SolverHandler>();
			_solverId = _fingerSolver.TrackedHandJoint.ToString()+"-"+_fingerSolver.TrackedHandedness.ToString();
		}

		void Update()
		{
			CheckIfHandIsInMap();
		}

		private void CheckIfHandIsInMap()
		{
			var hand = HandJointUtils.FindHand(_fingerSolver.TrackedHandedness);

			if (hand == null)
			{
				_fingerSolver.enabled = false;
				_fingerSolver.transform.position = Vector3.one * 1000;
			}
			else
			{
				_fingerSolver.enabled = true;
			}
			
			CheckCamStatus();
		}

		private void CheckCamStatus()
		{
			Vector3 fingerPos = this._fingerSolver.transform.position;

			Vector3 convertedPosition = CamHeightData.Instance.WorldPosToAltPos(fingerPos);

			bool trigger = CamHeightData.Instance.IsPositionInBox(fingerPos) && fingerPos.y < convertedPosition.y; 

			if (trigger && !inTrigger)
			{
				inTrigger = true;
				OnEnterEvent.Invoke(_solverId,this._fingerSolver);
			}

			if (!trigger && inTrigger)
			{
				OnExitEvent.Invoke(_solverId,this._fingerSolver);
				inTrigger = false;
			}
		}
	}
}

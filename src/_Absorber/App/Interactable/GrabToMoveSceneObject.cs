/*
 * Gates a grab-and-move gesture behind registered boolean checks and raises events for the
 * outcome. Callers register start and end checks, then report when a grab starts and ends.
 * Subscribers hear whether a move began and whether it ended well. ResetComponent clears the
 * checks and the subscribers together.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace _Absorber.App.Interactable
{
    public class GrabToMoveSceneObject : MonoBehaviour
    {
        public delegate void GrabStart();

        public delegate void SuccessfulMoveEnd();

        public delegate void FailedMoveEnd();

        private readonly List<Func<bool>> _onGrabStartChecks = new ();
        private readonly List<Func<bool>> _onGrabEndChecks   = new ();

        public event GrabStart       OnMoveStart;
        public event SuccessfulMoveEnd OnSuccessfulMove;
        public event FailedMoveEnd     OnFailedMove;

        public void OnGrabEnd()
        {
            var result = true;
            foreach (var func in _onGrabEndChecks)
            {
                // Uses &= instead of stopping early, so every check runs even after one fails.
                // With no checks registered, the result stays true.
                result &= func.Invoke();
            }

            if(result)
            {  
                OnSuccessfulMove?.Invoke();
            }
            else
            { 
                OnFailedMove?.Invoke();
            }
        }

        public void OnGrabStart()
        {
            var result = true;
            foreach (var func in _onGrabStartChecks)
            {
                result &= func.Invoke();
            }

            // A failed start raises nothing. OnGrabEnd keeps no record of this, so it still
            // reports success or failure for that grab.
            if (!result) return;

            OnMoveStart?.Invoke();
        }

        public void RegisterGrabStartCheck(Func<bool> func)
        {
            _onGrabStartChecks.Add(func);
        }

        public void RegisterGrabEndCheck(Func<bool> func)
        {
            _onGrabEndChecks.Add(func);
        }

        public void ResetComponent()
        {
            _onGrabStartChecks.Clear();
            _onGrabEndChecks.Clear();
            OnMoveStart       = null;
            OnFailedMove         = null;
            OnSuccessfulMove     = null;
        }
    }
}

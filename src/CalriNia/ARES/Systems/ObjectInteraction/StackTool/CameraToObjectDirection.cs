/*
 * Picks which local axis of one transform best lines up with a chosen axis of another, and reports
 * that axis, its sign and the matching bound. Calculate stores the data, dots the follow object's
 * DirectionToCompare axis with the switch object's up, forward and right, and lists the three
 * results. UpdateDirection picks the largest absolute value and fills the public results through
 * the data's GetDirection and GetBound. Read the Updated properties only after Calculate has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CompareAxis = CalriNia.ARES.Systems.ObjectInteraction.CompareTool.CompareAxis;

namespace CalriNia.ARES.Systems.ObjectInteraction.StackTool
{
    [Serializable]
    public class CameraToObjectDirection
    {
        public enum NewDirection { Up, Forward, Right }
        /// <summary>
        /// Holds the dot products of the latest Calculate call in Up, Forward, Right order; these
        /// are dot values, not angles.
        /// </summary>
        private List<float> _anglesFound = new List<float>();
        
        /// Dot product of the first direction with second.
        private float _dotCompareToUp;
        private float _dotCompareToForward;
        private float _dotCompareToRight;
        /// Angles between user and tested object.
        public float CompareToUpAngle;
        public float CompareToForwardAngle;
        public float CompareToRightAngle;
        private Transform _objectToSwitchDirection;
        private Transform _objectToFollowDirection;
        private Vector3 _heading;
        private NewDirection _updatedDirectionType;
        private NewDirection _defaultDirectionType;
        private Vector3 _directionValue;
        private CameraToObjectDirectionData _sentData;
        public NewDirection DefaultDirectionType => _defaultDirectionType;
        public NewDirection UpdatedDirectionType => _updatedDirectionType;
        /// <summary>
        /// World-space axis of the switch object picked by the latest Calculate.
        /// </summary>
        public Vector3 UpdatedDirection { get; private set; }
        /// <summary>
        /// DefaultBounds component of the picked axis, for example the y component when Up wins.
        /// </summary>
        public float UpdatedBoundExtend { get; private set; }
        /// <summary>
        /// True when the winning dot product is zero or positive.
        /// </summary>
        public bool IsInThePositiveDirection { get; private set; }

        public CameraToObjectDirectionData Data => _sentData;

        public void Calculate(CameraToObjectDirectionData sentData)
        {
            _sentData = sentData;
            _defaultDirectionType = _sentData.DirectionToCompare;
            _objectToFollowDirection = _sentData.ObjectToFollowDirection;
            _objectToSwitchDirection = _sentData.ObjectToSwitchDirection;
            _heading = _sentData.DirectionToCalculate();

            //Dot product between user and objects.
            _dotCompareToUp = Vector3.Dot(_heading, _sentData.ObjectToFollowDirection.up);
            _dotCompareToForward = Vector3.Dot(_heading, _sentData.ObjectToFollowDirection.forward);
            _dotCompareToRight = Vector3.Dot(_heading, _sentData.ObjectToFollowDirection.right);
            
            // Clearing first keeps Max and Min in UpdateDirection from seeing values left over
            // from earlier calls.
            _anglesFound.Clear();

            Vector3 defaultDirection = _defaultDirectionType switch
            {
                NewDirection.Up => _objectToFollowDirection.up,
                NewDirection.Forward => _objectToFollowDirection.forward,
                NewDirection.Right => _objectToFollowDirection.right,
                _ => throw new ArgumentOutOfRangeException()
            };
            
            //Dot product between ref object and tested object.
            _dotCompareToUp = Vector3.Dot(defaultDirection, _objectToSwitchDirection.up);
            _dotCompareToForward = Vector3.Dot(defaultDirection, _objectToSwitchDirection.forward);
            _dotCompareToRight = Vector3.Dot(defaultDirection, _objectToSwitchDirection.right);
                
            _anglesFound.Add(_dotCompareToUp);
            _anglesFound.Add(_dotCompareToForward);
            _anglesFound.Add(_dotCompareToRight);
            UpdateDirection();
        }

        private void UpdateDirection()
        {
            float max = _anglesFound.Max();
            // The larger of the absolute minimum and the absolute maximum is the largest absolute
            // dot product. Example: dots 0.1, -0.9 and 0.3 give max 0.3 and min -0.9, so 0.9. The
            // Forward branch then wins with IsInThePositiveDirection false.
            float highestPositiveDot = Mathf.Max(Mathf.Abs(_anglesFound.Min()), Mathf.Abs(max));

            // Exact equality holds because the value was taken from these same fields. Ties go to
            // Up, then Forward, then Right, and if no branch matches, the previous results stay.
            if (Mathf.Abs(_dotCompareToUp) == highestPositiveDot)
            {
                IsInThePositiveDirection = _dotCompareToUp < 0 ? false : true;
                _updatedDirectionType = NewDirection.Up;
                UpdatedDirection = _sentData.GetDirection(_updatedDirectionType);
                UpdatedBoundExtend = _sentData.GetBound(_updatedDirectionType);
            }
            else if (Mathf.Abs(_dotCompareToForward) == highestPositiveDot)
            {
                IsInThePositiveDirection = _dotCompareToForward < 0 ? false : true;
                _updatedDirectionType = NewDirection.Forward;
                UpdatedDirection = _sentData.GetDirection(_updatedDirectionType);
                UpdatedBoundExtend = _sentData.GetBound(_updatedDirectionType);
            }
            else if (Mathf.Abs(_dotCompareToRight) == highestPositiveDot)
            {
                IsInThePositiveDirection = _dotCompareToRight < 0 ? false : true;
                _updatedDirectionType = NewDirection.Right;
                UpdatedDirection = _sentData.GetDirection(_updatedDirectionType);
                UpdatedBoundExtend = _sentData.GetBound(_updatedDirectionType);
            }
        }

        /// <summary>
        /// Checks each component of other against me with a tolerance relative to me. With me.x at
        /// 10 and percentage 0.1, other.x must lie between 9 and 11; a zero component in me needs
        /// an exact match.
        /// </summary>
        public bool Approximately(Vector3 me, Vector3 other, float percentage)
        {
            if (Mathf.Abs(me.x - other.x) > Mathf.Abs(me.x) * percentage) return false;
            if (Mathf.Abs(me.y - other.y) > Mathf.Abs(me.y) * percentage) return false;
            return (Mathf.Abs(me.z - other.z) <= Mathf.Abs(me.z) * percentage);
        }
        
        /// <summary>
        /// True when the angle field for the picked axis lies in 0 to 90 inclusive; any other enum
        /// value gives false.
        /// </summary>
        private bool GetPositiveDirection()
        {
            return _updatedDirectionType switch
            {
                NewDirection.Up => IsBetween(CompareToUpAngle, 0.0f, 90.0f),
                NewDirection.Forward => IsBetween(CompareToForwardAngle, 0.0f, 90.0f),
                NewDirection.Right => IsBetween(CompareToRightAngle, 0.0f, 90.0f),
                _ => false
            };
        }
        /// <summary>
        /// Inclusive range test that accepts the bounds in either order.
        /// </summary>
        private bool IsBetween(float value, float boundMin, float boundMax)
        {
            return value >= Mathf.Min(boundMin, boundMax) && value <= Mathf.Max(boundMin, boundMax);
        }
    }
}

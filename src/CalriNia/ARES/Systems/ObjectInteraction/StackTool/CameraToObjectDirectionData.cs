/*
 * Bundles the two transforms, the axis to compare, default bounds and a movement axis that
 * CameraToObjectDirection reads. It maps each NewDirection to a world axis of the switch object, a
 * bound component, a compare axis, a rotation vector and a scale vector. Up pairs with y, Forward
 * with z and Right with x across the bound, scale and compare-axis mappings.
 */
using System;
using CalriNia.ARES.Systems.ObjectInteraction.CompareTool;
using UnityEngine;
using CompareAxis = CalriNia.ARES.Systems.ObjectInteraction.CompareTool.CompareAxis;

namespace CalriNia.ARES.Systems.ObjectInteraction.StackTool
{
    [Serializable]
    public class CameraToObjectDirectionData
    {
        public Transform ObjectToSwitchDirection;
        public Transform ObjectToFollowDirection;
        public CameraToObjectDirection.NewDirection DirectionToCompare;
        public Vector3 DefaultBounds;
        public CompareAxis MovementAxis;

        /// <summary>
        /// Sets the bounds but leaves MovementAxis at its enum default.
        /// </summary>
        public CameraToObjectDirectionData(Transform objectToSwitchDirection, Transform objectToFollowDirection, 
            CameraToObjectDirection.NewDirection directionToCompare, Vector3 defaultBounds)
        {
            ObjectToSwitchDirection = objectToSwitchDirection;
            ObjectToFollowDirection = objectToFollowDirection;
            DirectionToCompare = directionToCompare;
            DefaultBounds = defaultBounds;
        }

        /// <summary>
        /// Leaves DefaultBounds at zero, so GetBound then returns 0 for every direction.
        /// </summary>
        public CameraToObjectDirectionData(Transform objectToSwitchDirection, Transform objectToFollowDirection,
            CameraToObjectDirection.NewDirection directionToCompare, CompareAxis axis)
        {
            ObjectToSwitchDirection = objectToSwitchDirection;
            ObjectToFollowDirection = objectToFollowDirection;
            DirectionToCompare = directionToCompare;
            MovementAxis = axis;
        }
        
        /// <summary>
        /// Returns a fixed vector per direction: 90 on z for Up, 90 on y for Forward and zero for
        /// Right. Unknown values give zero instead of throwing.
        /// </summary>
        public Vector3 GetRotation(CameraToObjectDirection.NewDirection direction)
        {
            return direction switch
            {
                CameraToObjectDirection.NewDirection.Up => new Vector3(0, 0, 90),
                CameraToObjectDirection.NewDirection.Forward => new Vector3(0, 90, 0),
                CameraToObjectDirection.NewDirection.Right => new Vector3(0, 0, 0),
                _ => Vector3.zero
            };
        }
        
        /// <summary>
        /// Flattens the axis of the given direction to 0.01 and keeps the other two at 1, so Up
        /// gives a thin y slice. Unknown values give Vector3.zero, unlike the throwing mappings
        /// below.
        /// </summary>
        public Vector3 GetScale(CameraToObjectDirection.NewDirection direction)
        {
            return direction switch
            {
                CameraToObjectDirection.NewDirection.Up => new Vector3(1, 0.01f, 1),
                CameraToObjectDirection.NewDirection.Forward => new Vector3(1, 1, 0.01f),
                CameraToObjectDirection.NewDirection.Right => new Vector3(0.01f, 1, 1),
                _ => Vector3.zero
            };
        }
        
        public CompareAxis GetMovementAxis(CameraToObjectDirection.NewDirection direction)
        {
            return direction switch
            {
                CameraToObjectDirection.NewDirection.Up => CompareAxis.YAxis,
                CameraToObjectDirection.NewDirection.Forward => CompareAxis.ZAxis,
                CameraToObjectDirection.NewDirection.Right => CompareAxis.XAxis,
                _ => throw new ArgumentOutOfRangeException()
            };
        }

        /// <summary>
        /// World axis of the switch object named by DirectionToCompare; Calculate uses it as its
        /// heading.
        /// </summary>
        public Vector3 DirectionToCalculate()
        {
            return GetDirection(DirectionToCompare);
        }

        /// <summary>
        /// Reads world-space axes of ObjectToSwitchDirection, so that transform must be set; throws
        /// for values outside the enum.
        /// </summary>
        public Vector3 GetDirection(CameraToObjectDirection.NewDirection direction)
        {
            return direction switch
            {
                CameraToObjectDirection.NewDirection.Up => ObjectToSwitchDirection.up,
                CameraToObjectDirection.NewDirection.Forward => ObjectToSwitchDirection.forward,
                CameraToObjectDirection.NewDirection.Right => ObjectToSwitchDirection.right,
                _ => throw new ArgumentOutOfRangeException()
            };
        }
        
        public float GetBound(CameraToObjectDirection.NewDirection direction)
        {
            return direction switch
            {
                CameraToObjectDirection.NewDirection.Up => DefaultBounds.y,
                CameraToObjectDirection.NewDirection.Forward => DefaultBounds.z,
                CameraToObjectDirection.NewDirection.Right => DefaultBounds.x,
                _ => throw new ArgumentOutOfRangeException()
            };
        }
    }
}

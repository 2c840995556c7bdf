using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UtilityBox
{
    /// <summary>
    /// Transform extension helpers. Angles are in degrees.
    /// </summary>
    public static class TransformUtil
    { 
        #region POSITION
        // SET POSITION

        public static void SetX(this Transform transform, float x)
        {
            // transform.position returns a copy, so a single axis cannot be assigned in place. The
            // whole vector is rebuilt with the other two axes kept.
            transform.position = new Vector3(x, transform.position.y, transform.position.z);
        }

        public static void SetY(this Transform transform, float y)
        {
            transform.position = new Vector3(transform.position.x, y, transform.position.z);
        }

        public static void SetZ(this Transform transform, float z)
        {
            transform.position = new Vector3(transform.position.x, transform.position.y, z);
        }


        public static void TranslateX(this Transform transform, float x)
        {
            // This moves along world axes whatever the rotation is, unlike Transform.Translate,
            // which defaults to self space.
            transform.position += new Vector3(x, 0f, 0f);
        }

        public static void TranslateY(this Transform transform, float y)
        {
            transform.position += new Vector3(0f, y, 0f);
        }

        public static void TranslateZ(this Transform transform, float z)
        {
            transform.position += new Vector3(0f, 0f, z);
        }

        // SET LOCAL POSITION
        public static void SetLocalX(this Transform transform, float x)
        {
            // This is relative to the parent, or the same as world space for a root object.
            transform.localPosition= new Vector3(x, transform.localPosition.y, transform.localPosition.z);
        }

        public static void SetLocalY(this Transform transform, float y)
        {
            transform.localPosition= new Vector3(transform.localPosition.x, y, transform.localPosition.z);
        }

        public static void SetLocalZ(this Transform transform, float z)
        {
            transform.localPosition= new Vector3(transform.localPosition.x, transform.localPosition.y, z);
        }


        public static void ResetTransform(this Transform transform, bool position = true, bool rotation = true, bool scale = true, bool isLocal = false)
        {
            if (isLocal)
            {
                transform.localPosition = position ? Vector3.zero : transform.localPosition;
                transform.localScale = scale ? Vector3.one : transform.localScale;
                transform.localRotation = rotation ? Quaternion.identity : transform.localRotation;
            }
            else
            {
                transform.position = position ? Vector3.zero : transform.position;
                // Scale is always local, even in world mode, because Unity exposes no settable
                // world scale.
                transform.localScale = scale ? Vector3.one : transform.localScale;
                transform.rotation = rotation ? Quaternion.identity : transform.rotation;
            }
        }

        public static void ResetPosition(this Transform transform)
        {
            transform.position = Vector3.zero;
        }

        public static void ResetLocalPosition(this Transform transform)
        {
            transform.localPosition = Vector3.zero;
        }

        #endregion

        #region SCALE
        public static void SetScaleX(this Transform transform, float x)
        {
            transform.localScale= new Vector3(x, transform.localScale.y, transform.localScale.z);
        }

        public static void SetScaleY(this Transform transform, float y)
        {
            transform.localScale= new Vector3(transform.localScale.x, y, transform.localScale.z);
        }

        public static void SetScaleZ(this Transform transform, float z)
        {
            transform.localScale= new Vector3(transform.localScale.x, transform.localScale.y, z);
        }

        public static void ResetScale(this Transform transform)
        {
            transform.localScale= Vector3.one;
        }

        /// <summary>
        /// A call to ResetTransform() with no arguments binds to this overload, not the one with
        /// defaults. It zeroes world position but resets local rotation rather than world rotation.
        /// </summary>
        public static void ResetTransform(this Transform transform)
        {
            transform.position = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            transform.localScale = new Vector3(1, 1, 1);
        }
        #endregion

        #region ROTATION
        public static void RotateAroundX(this Transform transform, float angle)
        {
            // Rotate defaults to self space and adds to the current rotation.
            transform.Rotate(new Vector3(angle, 0f, 0f));
        }

        public static void RotateAroundY(this Transform transform, float angle)
        {
            transform.Rotate(new Vector3(0f, angle, 0f));
        }

        public static void RotateAroundZ(this Transform transform, float angle)
        {
            transform.Rotate(new Vector3(0f, 0f, angle));
        }


        public static void SetRotationX(this Transform transform, float angle)
        {
            // This overwrites all three world euler angles. SetRotationY(90) on (30,0,0) gives
            // (0,90,0).
            transform.eulerAngles = new Vector3(angle, 0f, 0f);
        }

        public static void SetRotationY(this Transform transform, float angle)
        {
            transform.eulerAngles = new Vector3(0f, angle, 0f);
        }

        public static void SetRotationZ(this Transform transform, float angle)
        {
            transform.eulerAngles = new Vector3(0f, 0f, angle);
        }


        public static void ResetRotation(this Transform transform)
        {
            transform.rotation = Quaternion.identity;
        }

        public static void ResetLocalRotation(this Transform transform)
        {
            transform.localRotation = Quaternion.identity;
        }



        /// <summary>
        /// Rotates a transform to look at another transform vertically (Y axis)
        /// </summary>
        /// <param name="lookAtpoint">point to rotate to</param>
        /// <param name="isLocal">Local or world?</param>
        public static void LookAtY(this Transform transform, Vector3 lookAtpoint, Vector3 rotationOffset = default, bool isLocal = false)
        {
            var point = lookAtpoint - transform.position;
            // Flattening y limits the turn to yaw. A target straight above, below or at the same
            // spot gives a zero vector, and LookRotation then returns identity with a warning.
            point.y = 0; //<- this is our key
            var quat = Quaternion.LookRotation(point);

            if(isLocal)
            {
                // quat is built from world positions, so it matches the world result only when the
                // parent has no rotation.
                transform.localRotation = quat;

            }
            else
            {
                transform.rotation = quat;
            }

            // The offset is added to world euler angles after either branch. (0,180,0) makes the
            // transform face away.
            transform.eulerAngles += rotationOffset;
        }

        /// <summary>
        /// Turns the transform about y to face lookAtpoint, or to face away from it when isReverse is true.
        /// </summary>
        public static void LookAtY(this Transform transform, Vector3 lookAtpoint, bool isReverse, bool isLocal = false)
        {
            transform.LookAtY(lookAtpoint, isReverse ? new Vector3(0, 180, 0) : default, isLocal);
        }




        /// <summary>
        /// Transform look at direction
        /// </summary>
        /// <param name="transform"></param>
        /// <param name="lookAtDirection"></param>
        /// <returns></returns>
        public static Quaternion LookAtDirection(this Transform transform, Vector3 lookAtDirection)
        {
            // Vector3.forward is passed as the looker's forward axis.
            return transform.gameObject.LookAtDirection(lookAtDirection, Vector3.forward);
        }
        /// <summary>
        /// Transform look at direction and account for different lookerforwardVector
        /// </summary>
        /// <param name="transform"></param>
        /// <param name="lookAtDirection"></param>
        /// <param name="lookerForwardVector"></param>
        /// <returns></returns>
        public static Quaternion LookAtDirection(this Transform transform, Vector3 lookAtDirection, Vector3 lookerForwardVector)
        {
            return transform.gameObject.LookAtDirection(lookAtDirection, lookerForwardVector);
        }

        /// <summary>
        /// Make the transform look at a certain position while being conscious of it's forward vector
        /// </summary>
        /// <param name="transform"></param>
        /// <param name="lookAtPosition"></param>
        /// <param name="lookerForwardVector"></param>
        public static void LookAtPosition(this Transform transform, Vector3 lookAtPosition, Vector3 lookerForwardVector)
        {
            // LookAt aims +Z at the target. The self-space rotation then adjusts for a model whose
            // forward is a different axis.
            transform.LookAt(lookAtPosition);

            Vector3 rotAngle = MiscUtil.GetForwardVectorAngleOffest(lookerForwardVector);
            transform.Rotate(rotAngle, Space.Self);
        }
        #endregion

        #region GET components

        /// <summary>
        /// Destroy all the children
        /// </summary>
        /// <param name="transform"></param>
        public static void DestroyChildren(this Transform transform)
        {
            // Destroy is deferred to the end of the frame. The children still count and are still
            // returned by GetChild until then.
            List<Transform> childTransformList = new List<Transform>();
            for (int z = 0; z < transform.childCount; z++)
            {
                Transform childTransform = transform.GetChild(z);
                childTransformList.Add(childTransform);
            }

            for (int i = 0; i < childTransformList.Count; i++)
            {
                UnityEngine.Object.Destroy(childTransformList[i].gameObject);
            }
        }

        #endregion


        #region OPERATIONS
        /// <summary>
        /// Sorts the given transform's children transform hierarch index by specified criteria
        /// Criteria needs to be set on the transform 
        /// </summary>
        /// <param name="transform"></param>
        public static void Sort(this Transform transform, Func<Transform, IComparable> sortFunction)
        {
            // A recursive search includes grandchildren. SetSiblingIndex places each one within
            // its own parent. OrderBy is stable, so equal keys keep their current order.
            var sortedTransforms= (transform.GetChildren(true) ?? new List<Transform>()).OrderBy(sortFunction).ToList();
            for (int i = 0; i < sortedTransforms.Count(); ++i)
            {
                sortedTransforms[i].SetSiblingIndex(i);
            }
        }

        /// <summary>
        /// Sorts the given transform's children transform hierarch index alphabetically
        /// </summary>
        /// <param name="transform"></param>
        public static void SortAlphabetically(this Transform transform)
        {
            // Names compare as strings, so "Item10" sorts before "Item2".
            Func<Transform, IComparable> sortBySortComponentGetter = t => t.name;
            transform.Sort(sortBySortComponentGetter); 
        }


        /// <summary>
        /// Return all the children transform of a given transform
        /// </summary>
        /// <param name="transform"></param>
        /// <param name="recurviseSearch">When recurvise search is false, only the objects in hierarchy are searched. But when it's true all the children after the top-most child are searched and added to the list</param>
        /// <param name="includeRootObject"></param>
        /// <returns></returns>
        public static List<Transform> GetChildren(this Transform transform, bool recurviseSearch = true, bool includeRootObject = false)
        {
            var children = transform.gameObject.FindChildren(recurviseSearch, includeRootObject, false);

            // Null is returned rather than an empty list when nothing is found.
            if (children.IsValidList())
            {
                return children.ToTransforms().ToList();
            }

            return null;
        }


        /// <summary>
        /// Sets the input gameobject as parent of input children
        /// </summary>
        /// <param name="children"></param>
        /// <param name="parentObject"></param>
        public static void SetParent(this IEnumerable<Transform> children, Transform parentObject)
        {
            foreach (var child in children)
            {
                if(child != null)
                {
                    // The parent setter keeps the world position. A null parentObject moves
                    // children to the scene root.
                    child.parent = parentObject;
                }
            }
        }


        /// <summary>
        /// Directly turns on gameobject from transform
        /// </summary>
        /// <param name="transform"></param>
        public static void Enable(this Transform transform)
        {
            // The object still stays hidden if any ancestor is inactive.
            transform.gameObject.SetActive(true);
        }


        /// <summary>
        /// Directly turns off gameobject from transform
        /// </summary>
        /// <param name="transform"></param>
        public static void Disable(this Transform transform)
        {
            transform.gameObject.SetActive(false);
        }
        #endregion
    }
}

using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using CalriNia.Assembly.Core.Definitions;
using UnityEngine;
using CalriNia.VeldeLin.Utilities.TypeUtils;
using Microsoft.MixedReality.Toolkit.Utilities;
using JetBrains.Annotations;
using System.IO;
using System.Globalization;
using UnityEngine.SceneManagement;

namespace CalriNia.Assembly.Utilities
{
	/// <summary>
	/// Static extension and helper methods shared across the app for vectors, transforms, enums,
	/// async waiting and component copying.
	/// </summary>
	public static class Extensions
	{
		private const double EPSILON 		= 1.401298464324817E-45;
		private const double EPSILON_SQR 	= 1.9636373861190906E-90;
		private const float QUATERNION_EPSILON = 1e-6f;

		public static bool FuzzyEqualsZero(this float v, double epsilon = EPSILON) =>
			FuzzyEquals(v, 0f, epsilon);
		/// <summary>
		/// Strict less-than test on the absolute difference, so a difference exactly equal to
		/// epsilon is not equal; for example 1.0f and 1.05f with epsilon 0.1 compare equal.
		/// </summary>
		public static bool FuzzyEquals(this float v, float b, double epsilon = EPSILON) =>
            Mathf.Abs(v - b) < epsilon;

        /// <summary>
        /// Compares the squared distance, so epsilon is in squared units: to accept points up to
        /// 0.01 apart, pass 0.0001.
        /// </summary>
        public static bool FuzzyEquals(this Vector3 a, Vector3 b, double epsilon = EPSILON_SQR) => 
            Vector3.SqrMagnitude(a - b).FuzzyEqualsZero(epsilon);
            
        public static bool FuzzyEqualsZero(this Vector3 a, double epsilon = EPSILON_SQR) => 
            Vector3.SqrMagnitude(a).FuzzyEqualsZero(epsilon);
        
        /// <summary>
        /// Same squared-distance test as FuzzyEquals(Vector3, Vector3), so epsilon is squared here
        /// too.
        /// </summary>
        public static bool IsApproximately(this Vector3 a, Vector3 b, double epsilon = EPSILON_SQR) =>
            Vector3.SqrMagnitude(a - b).FuzzyEqualsZero(epsilon);

        public static Vector3 SetX(this Vector3 vec, float x)
            => new Vector3(x, vec.y, vec.z);
            
        public static Vector3 SetY(this Vector3 vec, float y)
            => new Vector3(vec.x, y, vec.z);
            
        public static Vector3 SetZ(this Vector3 vec, float z)
            => new Vector3(vec.x, vec.y, z);

		public static Vector3 Invert(this Vector3 vec)
			=> vec * -1.0f;
			
		public static float SmallestElement (this Vector3 vec) {
			return Mathf.Min(Mathf.Min(vec.x, vec.y), vec.z);
		}

		public static float LargestElement (this Vector3 vec) {
			return Mathf.Max(Mathf.Max(vec.x, vec.y), vec.z);
		}

		/// <summary>
		/// Position and rotation are set in world space but scale is local, so under a scaled
		/// parent the world scale still follows the parent.
		/// </summary>
		public static Transform ResetTransform(this Transform transform) {
			transform.position = Vector3.zero;
			transform.rotation = Quaternion.identity;
			transform.localScale = Vector3.one;
			return transform;
		}

		/// <summary>
		/// Only MonoBehaviours are searched, so implementers of T that are not MonoBehaviours are
		/// never returned. A non-interface T throws before any scene search.
		/// </summary>
		public static T[] FindInterfacesOfType<T>(bool includeInactive = false)
		{
			if (!typeof(T).IsInterface)
				throw new SystemException("Specified type \"T\" is not an interface!");

			// The cast goes through object because T has no class constraint.
			return UnityEngine.Object.FindObjectsOfType<MonoBehaviour>(includeInactive)
				.Where(a => a.GetType().GetInterfaces().Any(k => k == typeof(T)))
				.Select(a => (T)(object)a).ToArray();
		}

		/// <summary>
		/// The delay is in seconds and truncated to whole milliseconds: 1.2345 s waits 1234 ms
		/// before cancelling.
		/// </summary>
		public static async System.Threading.Tasks.Task CancelTokenAfterDelayAsync(
			System.Threading.CancellationTokenSource tokenSource,
			float delay)
		{
			await Task.Delay((int)(delay * 1000f));
			tokenSource.Cancel();
		}

		/// <summary>
		/// Polls the predicate every sleep milliseconds, checking it before the first delay, so an
		/// already-true predicate returns at once. Without a timeout it waits until the predicate
		/// is true.
		/// </summary>
		public static async System.Threading.Tasks.Task WaitUntil(
			Func<bool> predicate,
			float? timeout = null,
			int sleep = 50)
		{
			if (timeout.HasValue)
			{
				await WaitUntilWithTimeout(predicate, timeout.Value, sleep);
				return;
			}

			while (!predicate())
			{
				await Task.Delay(sleep);
			}
		}

		/// <summary>
		/// Returns when the predicate is true or the timeout passes, without telling the caller
		/// which one ended the wait.
		/// </summary>
		static async System.Threading.Tasks.Task WaitUntilWithTimeout(
			Func<bool> predicate,
			float timeout,
			int sleep = 50)
		{
			var stopWatch = new System.Diagnostics.Stopwatch();
			stopWatch.Start();

			// The timeout is in seconds, for example 0.5 gives 500 ms. Elapsed time is checked
			// only between delays, so the wait can run past the timeout by up to one sleep
			// interval.
			while (!predicate() && stopWatch.ElapsedMilliseconds <= (int)(timeout * 1000f))
			{
				await Task.Delay(sleep);
			}

			stopWatch.Stop();
		}
		
		/// <summary>
		/// Detaches t itself to the scene root and returns its former parent so the caller can
		/// restore it. A transform without a parent is its own root, so it is returned unchanged.
		/// </summary>
		public static Transform UnparentChildren(this Transform t) {
			if (t == t.root)
				return t;
			
			var parent = t.parent;
			t.SetParent(null);

			return parent;
		}

        /// <summary>
        /// Changes the parent of this transform.
        /// Convenience shorthand for t.SetParent()
        /// Does not check for null parent, simply forwards to SetParent and returns back the same transform
        /// </summary>
        /// <param name="t">The transform whose parent will be changed</param>
        /// <param name="parent">The new parent transform</param>
        /// <returns>The transform this method was called on</returns>
		public static Transform ReparentChildren(this Transform t, Transform parent) {
			// SetParent keeps the world pose by default, so the local position, rotation and scale
			// change instead.
			t.SetParent(parent);
			return t;
		}
		
		/// <summary>
		/// Color is a struct, so the caller's value is not modified and a changed copy is returned.
		/// </summary>
		public static Color SetAlpha(this Color color, float alpha) {
			var newColor = color;
			newColor.a = alpha;
			
			return newColor;
		}

        /// <summary>
        /// Remaps a given value with a linear transformation while preserving the proportions of the value
        /// from the source range to the given output range.
        /// </summary>
        /// <param name="value">Value to remap</param>
        /// <param name="minInputRange">The minimum value of the range to remap from.</param>
        /// <param name="maxInputRange">The maximum value of the range to remap from.</param>
        /// <param name="minOutputRange">The minimum value of the range to remap to.</param>
        /// <param name="maxOutputRange">The maximum value of the range to remap to.</param>
        /// <returns>The remapped value.</returns>
        public static float RemapRange(
			this float value,
			float minInputRange,
			float maxInputRange,
			float minOutputRange = 0f,
			float maxOutputRange = 1f)
		{
			// For example 5 in [0, 10] maps to 0.5 in [0, 1], and 15 maps to 1.5 because the
			// result is not clamped. Equal input bounds divide by zero and give infinity or NaN
			// rather than an exception.
			var offset = value - minInputRange;
			var normalized = offset / (maxInputRange - minInputRange);
			var scaled = normalized * (maxOutputRange - minOutputRange);
			return scaled + minOutputRange;
		}

        /// <summary>
        /// Writes 1 for true and 0 for false to a float property. The name is a property id, as
        /// from Shader.PropertyToID.
        /// </summary>
        public static void SetBool(this Material material, int name, bool value)
        {
            material.SetFloat(name, Convert.ToSingle(value));
        }

        /// <summary>Aggregates unobserved exceptions as a single string.</summary>
        public static string AggregateMessages(this Exception ex)
        {
            // Writes one line per message, starting with the outer exception. A null exception
            // gives an empty string.
            return ex.GetInnerExceptions().Aggregate(new System.Text.StringBuilder(), (sb, e) => sb.AppendLine(e.Message), sb => sb.ToString());
        }

        /// <summary>Gets inner exceptions up to 16 levels deep</summary>
        private static IEnumerable<Exception> GetInnerExceptions (this Exception ex, int maxDepth = 16)
        {
            // A null exception yields nothing, which ends the recursion at the last
            // InnerException. Each nesting level uses up one step of maxDepth, so 16 lists the
            // exception plus up to 15 levels below it.
            if (ex != null)
            {
                if (maxDepth <= 0) yield break;

                yield return ex;

                if (ex is AggregateException aex)
                    foreach (var e in aex.InnerExceptions.SelectMany<Exception, Exception>(ie => GetInnerExceptions(ie, maxDepth - 1)))
                        yield return e;

                foreach (var e in GetInnerExceptions(ex.InnerException, maxDepth - 1))
                    yield return e;
            }
        }
        
        /// <summary>
        /// Method to get all individual flags from a flags enum.
        /// <see href="https://learn.microsoft.com/en-us/dotnet/standard/base-types/enumerating-flags-enumeration-values">
        /// Source Microsoft</see>
        /// </summary>
        public static IEnumerable<T> GetUniqueFlags<T>(this T value) where T : Enum
        {
            // Throws OverflowException for enum values that are negative.
            var valueLong = Convert.ToUInt64(value, CultureInfo.InvariantCulture);
            foreach (var otherValue in value.GetType().GetEnumValues())
            {
                if (otherValue is T typedValue)
                {
                    var otherValueLong = Convert.ToUInt64(typedValue, System.Globalization.CultureInfo.InvariantCulture);
                    // x & (x - 1) is zero only for powers of two and zero. Zero members are then
                    // excluded by the second test. For example, value 6 yields the members 2 and 4
                    // but not a composite member 6.
                    if ((otherValueLong & (otherValueLong - 1)) == 0 && (valueLong & otherValueLong) != 0)
                    {
                        yield return typedValue;
                    }
                }
            }
        }
        
        /// <summary>Removes invalid file name characters</summary>
        public static string CleanName(string name)
        {
            // Invalid characters are removed, not replaced, and whitespace is then trimmed from
            // both ends. A null name throws.
            return string.Concat(name.Split(Path.GetInvalidFileNameChars())).TrimStart().TrimEnd();
        }
        
        /// <summary>
        /// Gets the top level child gameobjects of this transform
        /// </summary>
        /// <param name="parentTransform">The transform this <br/>
        /// method is performed on.</param>
        /// <returns>An array of gameobjects which are the top
        /// level children of this gameobject, can be empty if
        /// this transform has no children.</returns>
        public static UnityEngine.Object[] GetTopLevelChildObjects(this Transform parentTransform)
        {
            // Only direct children are returned, in sibling order. Grandchildren are not included.
            var childCount = parentTransform.childCount;
            var toReturn = new UnityEngine.Object[childCount];
            
            for (var i = 0; i < childCount; i++)
            {
                toReturn[i] = parentTransform.GetChild(i).gameObject;
            }

            return toReturn;
        }
        
        /// <summary>
        /// Gets the top level child transforms of this transform
        /// </summary>
        /// <param name="parentTransform">The transform this <br/>
        /// method is performed on.</param>
        /// <returns>An array of transforms which are the top
        /// level children of this transform, can be empty if
        /// this transform has no children.</returns>
        public static Transform[] GetTopLevelChildren(this Transform parentTransform)
        {
            var childCount = parentTransform.childCount;
            var toReturn = new Transform[childCount];
            
            for (var i = 0; i < childCount; i++)
            {
                toReturn[i] = parentTransform.GetChild(i);
            }

            return toReturn;
        }

        /// <summary>Finds all gameobjects in the active scene whose mesh filters have no mesh.</summary>
        public static GameObject[] GetEmptyMeshFilters()
        {
            // Only the active scene is searched, so other loaded scenes are skipped. Inactive
            // objects are included.
            List<GameObject>
                foundEmptyMeshFilterObjects = new List<GameObject>(); //list of gameobject with empty mesh filters

			Scene activeScene = SceneManager.GetActiveScene(); //get active Scene
            List<GameObject>
                rootGameObjects = activeScene.GetRootGameObjects()
                                             .ToList(); //get root GameObjects in the Active Scene into a List
            List<MeshFilter>
                foundMeshFilters = new List<MeshFilter>(); // craete a list to store all of our found Mesh Filters
            foreach (var rootGameObject in rootGameObjects
            ) //goes through Active Scene's root objects to find all Mesh Filters and store them
            {
                MeshFilter[] childMeshFilters = rootGameObject.GetComponentsInChildren<MeshFilter>(true);
                foundMeshFilters.AddRange(childMeshFilters);
            }

            foreach (var foundMeshFilter in foundMeshFilters)
            {
                // sharedMesh is read so that no mesh instance is created. A reference to a
                // destroyed mesh also compares equal to null here.
                if (foundMeshFilter.sharedMesh == null)
                {
                    foundEmptyMeshFilterObjects.Add(foundMeshFilter
                                                        .gameObject); //if a mesh filter has no mesh asset add it to our list
                }
            }

            return foundEmptyMeshFilterObjects.ToArray();
        }

        /// <summary>Converts boolean to int (true = 1, false = 0).</summary>
		public static int ToInt(this bool boolValue) {
            return Convert.ToInt32(boolValue);
        }
        
        /// <summary>
        /// Maps by member name, ignoring case, not by numeric value. A combined flags value becomes
        /// a comma-separated name list, which Enum.Parse also accepts. A name missing from TEnum
        /// throws ArgumentException.
        /// </summary>
        public static TEnum ConvertEnumByName<TEnum>(this Enum source)
        {
            var res = Enum.Parse(typeof(TEnum), source.ToString(), true);
            return (TEnum) res;
        }
        
        /// <summary>
        /// Gets a list of tracked hand joints from a unique hand joint
        /// </summary>
        public static List<TrackedHandJoint> GetTrackedHandJoints(this HandJoint handJoint)
        {
            // Each single set bit of HandJoint becomes the TrackedHandJoint whose value is that
            // bit's position: flag 8 maps to log2(8) = 3. This requires HandJoint bit n to match
            // TrackedHandJoint value n.
            List<TrackedHandJoint> trackedHandJoints = new List<TrackedHandJoint>();
            IEnumerable<HandJoint> uniqueBits = handJoint.GetUniqueFlags().ToList();
            foreach (var uniqueBit in uniqueBits)
            {
                var index = (int)uniqueBit;
                // Rounding absorbs float error in the logarithm, such as 2.9999 for 8.
                TrackedHandJoint umrtkJoint = (TrackedHandJoint)Mathf.RoundToInt(Mathf.Log(index, 2f));
                trackedHandJoints.Add(umrtkJoint);
            }
            return trackedHandJoints;
        }
        
        /// <summary>Calculates the mean of x, y, z components</summary>
        public static float Mean(this Vector3 vec3)
        {
            vec3.FixNaNToZero();
            // For example (1, 2, 6) gives 3.
            return (vec3.x + vec3.y + vec3.z) / 3f;
        }
        
        /// <summary>
        /// Copies world position and rotation but only local scale, so the world scale matches only
        /// when both parents have the same scale.
        /// </summary>
        public static Transform FromTransform(this Transform t, Transform fromT) {
            t.position = fromT.position;
            t.rotation = fromT.rotation;
            t.localScale = fromT.localScale;
            return t;
        }
        
        /// <summary>
        /// Copies a Component from one gameobject to another and adds
        /// it to the target gameobject.
        /// Source: https://stackoverflow.com/a/37783206
        /// </summary>
        /// <typeparam name="T">The type of Component which is also used when
        /// being added to the target gameobject.</typeparam>
        /// <returns>Returns the result of the AddComponent(...) operation <see cref="component"/>.</returns>
        // ADD_COMPONENT
        public static T GetCopyOf<T>(this T component, T sourceComponent) where T : Component
        {
            // Compares runtime types, not T. A mismatch, including a subclass, logs an error and
            // returns null without copying anything.
            var type = component.GetType();
            var sourceType = sourceComponent.GetType();

            if (type != sourceType)
            {
                Debug.LogError($"The type \"{type.AssemblyQualifiedName}\" of \"{component}\" " +
                               $"does not match the type \"{sourceType.AssemblyQualifiedName}\" of \"{sourceComponent}\"!");
                return null;
            }

            // Writable properties are copied first, and their failures are logged and skipped.
            // Fields are copied afterwards, so field values overwrite what the property setters
            // stored.
            PropertyInfo[] pInfoList = type.GetProperties(
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Default);
            foreach (PropertyInfo propertyInfo in pInfoList)
            {
                if (propertyInfo.CanWrite)
                {
                    try
                    {
                        propertyInfo.SetValue(component, propertyInfo.GetValue(sourceComponent, null), null);
                    }
                    catch (Exception ex)
                    {
                        Debug.LogError($"Could not set a {nameof(PropertyInfo)} to the copied {nameof(Component)} of " +
                                       $"Type \"{type.Name}\":\n{ex.AggregateMessages()}");
                    }
                }
            }

            // ReSharper disable once ObjectConstructorShouldGetCached
            FieldInfo[] fInfoList = type.GetFields(BindingFlags.Public | BindingFlags.NonPublic
                                                                       | BindingFlags.Instance | BindingFlags.Default);
            foreach (FieldInfo fieldInfo in fInfoList)
            {
                // Field copy errors are not caught and propagate to the caller.
                fieldInfo.SetValue(component, fieldInfo.GetValue(sourceComponent));
            }

            return component;
        }
        
        /// <summary>
        /// Copies a Component from one gameobject to another and adds
        /// it to the target gameobject.
        /// Source: https://stackoverflow.com/a/37783206
        /// </summary>
        /// <typeparam name="T">The type of Component which is also used when
        /// being added to the target gameobject.</typeparam>
        // uses the GetCopyOf<T>(this Component component, Component sourceComponent) to copy the component
        // ADD_COMPONENT
        public static T AddComponent<T>(this GameObject go, T copySource) where T : Component
        {
            // When the runtime type of copySource is not exactly T, the added component stays on
            // the GameObject but null is returned.
            return go.AddComponent<T>().GetCopyOf(copySource);
        }
        
        /// <summary>Checks two quaternions are equal within a margin of error.</summary>
        /// <remarks>Can also check against the identity quaternion.</remarks>
        /// <param name="q1">The first quaternion</param>
        /// <param name="q2">The second quaternion</param>
        /// <param name="epsilon">The max difference allowed</param>
        /// <returns>True if they are approximately equal.</returns>
        public static bool IsApproximately(this Quaternion q1, Quaternion q2, float? epsilon = null)
        {
            // Uses the absolute dot product because q and -q are the same rotation. The dot of
            // unit quaternions is the cosine of half the angle between them, so the default 1e-6
            // accepts angles below about 0.16 degrees.
            float dot = Mathf.Abs(Quaternion.Dot(q1, q2));
            return dot > 1f - (epsilon ?? QUATERNION_EPSILON);
        }
        
        /// <summary>Removes the last element of an IList</summary>
        /// <typeparam name="T">type of list.</typeparam>
        /// <param name="sourceList">The list to remove the last element from.</param>
        /// <returns>The last element of the list.</returns>
        public static T RemoveLast<T>(this System.Collections.Generic.IList<T> sourceList)
        {
            // On an empty list the index clamps to 0 and the indexer throws.
            var indexOfLast = Mathf.Clamp(sourceList.Count - 1, 0, sourceList.Count - 1);
            var lastElement = sourceList[indexOfLast];
            sourceList.RemoveAt(indexOfLast);
            return lastElement;
        }

        /// <summary>
        /// After this call, the world pose equals the parent's pose, apart from scale when
        /// resetScale is false.
        /// </summary>
        public static Transform ResetLocalTransform(this Transform t, bool resetScale = true)
        {
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;

            if (resetScale)
            {
                t.localScale = Vector3.one;
            }
            
            return t;
        }
        
        /// <summary>
        /// Overload of called method with MixedRealityPose
        /// </summary>
        public static void AlignChildren ([NotNull] this Transform[] children, MixedRealityPose targetPose)
        {
            if (children == null)
                throw new ArgumentNullException(nameof(children));

            var poseMatrix = targetPose.GetMatrixFromPose();
            AlignChildren(children, poseMatrix);
        }
        
        /// <summary>
        /// Positions an array of transforms according to a pose matrix.
        /// </summary>
        /// <param name="children">Array of transform to be aligned.</param>
        /// <param name="poseMatrix">Matrix to align using.</param>
        public static void AlignChildren ([NotNull] Transform[] children, Matrix4x4 poseMatrix)
        {
            if (children == null)
                throw new ArgumentNullException(nameof(children));
            
            var inverse = poseMatrix.inverse;
            // A child that appears after its own ancestor in the array is read after that ancestor
            // has moved.
            foreach (var child in children)
            {
                var pos = inverse.MultiplyPoint3x4(child.position);
                var rot = Quaternion.Inverse(poseMatrix.rotation) * child.rotation;

                child.localPosition = pos;
                child.localRotation = rot;
            }
        }
        
        /// <summary>
        /// Gets a list of values of an enum value
        /// </summary>
        public static List<Enum> GetFlaggedValues(this Enum enumFlagsValue)
        {
            var type = enumFlagsValue.GetType();
            var attributes = type.GetCustomAttributes(true);
            var isFlag = type.GetCustomAttributes(true).Any(attr => attr is FlagsAttribute);
            var list = new List<Enum>();
            if (isFlag)
            {
                // HasFlag is always true for a zero member, so a zero-valued member is always
                // listed. Composite members are listed when all their bits are set.
                foreach (Enum enumVal in Enum.GetValues(type))
                    if (enumFlagsValue.HasFlag(enumVal))
                        list.Add(enumVal);
            }
            else
            {
                // An enum without [Flags] returns a list holding only the value itself.
                list.Add(enumFlagsValue);
            }

            return list;
        }


        /// <summary>
        /// Evaluates if an enum has one of a single flag.
        /// So if it is not a flag enum returns true.
        /// <see cref="https://stackoverflow.com/a/14063839"/>
        /// </summary>
        public static bool HasSingleFlag(this Enum enumValue)
        {
            // An enum without [Flags] counts as single, and so does a value with no bits set. For
            // example, 4 returns true and 5 returns false.
            if (enumValue.GetType().GetCustomAttributes(typeof(FlagsAttribute), false).Length == 0)
                return true;

            var hasSingleFlag = false;
            // Throws OverflowException for values outside the int range.
            var value = Convert.ToInt32(enumValue);
            while (value != 0)
            {
                if ((value & 1) == 1)
                {
                    if (hasSingleFlag)
                        return false;
                    hasSingleFlag = true;
                }
                value = value >> 1;
            }
            return true;
        }
        
        /// <summary>
        /// Sets the local x coordinate of an UnityEngine.Transform.
        /// </summary>
        public static Vector3 SetLocalX(this Transform transform, float x) {
            // localPosition returns a copy, so the changed vector must be assigned back.
            var position = transform.localPosition;
            position = new Vector3(x, position.y, position.z);
            transform.localPosition = position;
            return position;
        }
        
        /// <summary>
        /// Sets the local y coordinate of an UnityEngine.Transform.
        /// </summary>
        public static Vector3 SetLocalY(this Transform transform, float y) {
            var position = transform.localPosition;
            position = new Vector3(position.x, y, position.z);
            transform.localPosition = position;
            return position;
        }
        
        /// <summary>
        /// Sets the local z coordinate of an UnityEngine.Transform.
        /// </summary>
        public static Vector3 SetLocalZ(this Transform transform, float z) {
            var position = transform.localPosition;
            position = new Vector3(position.x, position.y, z);
            transform.localPosition = position;
            return position;
        }
        
        /// <summary>
        /// Evaluates if this gameobject is contained within a prefab 
        /// opened in the prefab editor.
        /// Only works from inside the 
        /// <see cref="UnityEditor"/> class.
        /// </summary>
        public static bool IsInPreviewMode(this GameObject go)
        {
            return false;
        }
        
        /// <summary>
        /// Evaluates if a gameobject is (a) prefab or not.
        /// Only works from inside the 
        /// <see cref="UnityEditor"/> class.
        /// </summary>
        public static bool IsPrefab(this GameObject gameObject)
        {
            return false;
        }
        
        /// <summary>
        /// Checks if a string is null or whitespace
        /// </summary>
        public static bool IsValid(this string str)
        {
            return !string.IsNullOrEmpty(str)
                   && !string.IsNullOrWhiteSpace(str);
        }
        
        /// <summary>
        /// Apply a predicate-filter to a Vector3.
        /// </summary>
        /// <param name="vector">The vector to evaluate.</param>
        /// <param name="predicate">
        /// The predicate to apply to each component.
        /// </param>
        /// <returns>
        /// True, if the predicate yields true for any component,
        /// otherwise false.
        /// </returns>
        public static bool Any(this Vector3 vector, Func<float, bool> predicate)
        {
            // The predicate is called on x, y, then z and stops at the first true result.
            if (predicate(vector.x) || predicate(vector.y) || predicate(vector.z))
                return true;
            return false;
        }
	}
}

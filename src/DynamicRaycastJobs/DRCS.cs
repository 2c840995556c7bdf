/*
 * Keeps a static registry of DRCM objects and runs scene-wide queries over it: ray casts, sphere
 * sweeps, and sphere or box overlaps, with Unity Physics collider hits mixed into the ray results.
 * DRCM components join and leave the registry through Add and Remove. Each query walks the
 * registry, filters entries by a layer mask or by group ID strings, and hands the per-object test
 * to the DRCM; ray and sweep results are then sorted by hitDistance. A single DRCS component in
 * the scene supplies the collider mask and the caching switch through the static instance, so
 * queries need one to have run Awake. With caching on, every RayCastAll result, including a miss,
 * is stored by ray, distance and filter, and a coroutine empties that store each frame.
 */
using TriLibCore;
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using Unity.Mathematics;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DynamicRaycastJobs {
	[Serializable]
	public class DRCS : MonoBehaviour {
		/// <summary>
		/// Shared registry that every query below walks, in registration order. Entries can be
		/// null, and several loops test for that before touching an entry.
		/// </summary>
		public static List<DRCM> DRCSObjects = new List<DRCM>();

		/// <summary>
		/// Gates Add. Awake sets it to true and OnDestroy of the current instance resets it, so
		/// objects that register while no DRCS is alive are not stored.
		/// </summary>
		static bool addedInTheScene = false;
		/// <summary>
		/// The first DRCS to run Awake. The static queries read mask and cachingRays through it, so
		/// they need a live DRCS in the scene.
		/// </summary>
		static DRCS instance;
		/// <summary>
		/// Filled line by line by InitTags and read by index through GetTag. It is static and
		/// nothing here clears it, so each Awake appends another full set of lines.
		/// </summary>
		static List<string> tags = new List<string>();
		/// <summary>
		/// Cache entries for the current frame only. The RayCastAll overloads append to it, and the
		/// update coroutine empties it.
		/// </summary>
		static List<CachedObjects> cachedRaysSD = new List<CachedObjects>();
		/// <summary>
		/// Set to true by Remove once the registry reaches zero entries, and set back to false by
		/// any call to Add.
		/// </summary>
		public static bool listIsEmpty { get; private set; }

		[Tooltip("We need to check if there is some collider e.g. wall in front of " +
	         "the objects which we need to check for intersection. That's why the system " +
	         "does a Physics Raycast internaly. If you plan the objects(Enemies etc.) to " +
	         "have a single capsule collider to prevent penetration with the player's " +
	         "collider, the Physics Raycast will detect them. We don't want this to happen. " +
	         "Best practice is to create a custom layer for the " +
	         "objects (e.g. Enemies) and uncheck this layer in the mask. This way enemies " +
	         "colliders will be ignored by the Physics.Raycast-ing.")]
		public LayerMask mask;

		[Tooltip("If enabled, all the rays casted at runtime will be cached for the current frame. " +
		         "This is useful is you have more that one system which is casting absolutely the same ray " +
		         "in the scene. This prevents the system from testing all potential objects for intersection " +
		         "more than once. \nNOTE: DON'T CHANGE AT RUNTIME")]
		public bool cachingRays;

		/// <summary>
		/// Only the first DRCS becomes the instance. A later one still loads tags, but its own mask
		/// and cachingRays are never consulted by the static queries.
		/// </summary>
		private void Awake() {
			if (!instance)
				instance = this;

			InitTags();

			if (!addedInTheScene) {
				addedInTheScene = true;
			}
		}

		private void Start() {
			if (instance.cachingRays) {
				// The coroutine is started by its string name, so this string must match the
				// private update method exactly. If the method is renamed, the cache is never
				// cleared.
				StartCoroutine("update");
			}
		}

		private void InitTags() {
			//here we check for the "DRCSTagsTXT" resource
			var t = Resources.Load("DRCSTagsTXT") as TextAsset;
			if (!t) {
				Debug.Log("DRCS.EXCEPTION: \"tagsTXT\" file is missing!");
				return;
			}

			//split the text into lines, one tag per line
			var theText = t.text.ToCharArray();
			var fullText = "";
			// Splits only on '\n'. For "a\nb\n" it adds "a" and "b", and then the final add below
			// adds an empty string. With '\r\n' line endings, each tag keeps a trailing '\r'.
			for (var i = 0; i < theText.Length; i++) {
				if ((theText[i]) != '\n') {
					fullText += theText[i].ToString();
				} else {
					tags.Add(fullText);
					fullText = "";
				}
			}

			// Adds whatever follows the last newline. This is the whole text when there is no
			// newline, and an empty string when the text ends with one.
			tags.Add(fullText);
		}

		private void OnDestroy() {
			// Only the active instance tears down the shared state. A second DRCS being destroyed
			// leaves registration enabled.
			if (instance == this) {
				addedInTheScene = false;
				instance = null;
			}
		}

		/// <summary>
		/// Appends without checking for duplicates, so adding the same DRCM twice makes queries
		/// test it twice.
		/// </summary>
		public static void Add(DRCM _object) {
			if (addedInTheScene) {
				DRCSObjects.Add(_object);
			}

			listIsEmpty = false;
		}

		public static void Remove(DRCM _object) {
			// Removes only the first matching entry. If the object is not found, the list is
			// unchanged, but the empty flag is still recomputed.
			for (var i = 0; i < DRCSObjects.Count; i++) {
				if (DRCSObjects[i] == _object) {
					DRCSObjects.RemoveAt(i);
					break;
				}
			}

			if (DRCSObjects.Count == 0) {
				listIsEmpty = true;
			}
		}

		/// <summary>
		/// Reads and writes the active instance's collider mask. This changes which colliders the
		/// RayCastAll overloads report, but not which DRCM objects they test.
		/// </summary>
		public static LayerMask LayerMask {
			get => instance.mask;
			set => instance.mask = value;
		}

		private System.Collections.IEnumerator update() {
			// Yields first and then clears, so entries added during a frame live until the
			// coroutine resumes on the next frame. The loop ends only when the component is
			// destroyed or disabled.
			while (true) {
				yield return null;

				if (cachedRaysSD.Count > 0) {
					cachedRaysSD.Clear();
				}
			}
		}

		#region ############ SHOOTING ############

		/// <summary>
		/// A lightweight pass that appends to the caller's list every registered object in the
		/// layer mask whose own RayCastFast reports a hit. It checks no colliders, no active state
		/// and no hit distance ordering.
		/// </summary>
		public static bool RayCastFast(DRCRay ray, float distance, List<DRCM> result, LayerMask layerMask = default) {
			if (distance <= 0) {
				Debug.Log("DRCS.WARNING: USE DISTANCES GREATER THAN ZERO.");
				return false;
			}

			// The default mask of 0 is read as "every layer", so a caller cannot ask for no layers
			// at all. The same rule applies in every overload that takes a mask.
			if (layerMask == 0) {
				layerMask = ~0;
			}

			if (result == null)
				result = new List<DRCM>();

			for (var i = 0; i < DRCSObjects.Count; i++) {
				// Bit test on the object's layer. For example, an object on layer 8 gives 1 << 8 =
				// 256, so the object passes only if bit 8 of the mask is set.
				if ((layerMask & 1 << DRCSObjects[i].gameObject.layer) != 0) {
					if (DRCSObjects[i].RayCastFast(ray, distance)) {
						result.Add(DRCSObjects[i]);
					}
				}
			}

			// The result is based on the list's total count, so a list passed in with 2 items
			// returns true even when nothing was hit.
			if (result.Count > 0) {
				return true;
			}

			return false;
		}

		/// <summary>
		/// Returns the nearest hit from the layer-mask RayCastAll overload that takes
		/// ignoreColliders. The element at index 0 is the smallest hitDistance, because that
		/// overload sorts its results.
		/// </summary>
		public static bool RayCast(DRCRay ray, float distance, ref DRCHitInfo hitInfo, bool ignoreColliders, LayerMask layerMask = default) {
			if (distance <= 0) {
				Debug.Log("DRCS.WARNING: USE DISTANCES GREATER THAN ZERO.");
				return false;
			}

			// Starts as an empty array, so a RayCastAll that returns without assigning leaves the
			// length at 0, and this method reports no hit.
			var hitInfos = new DRCHitInfo[0];
			RayCastAll(ray, distance, ref hitInfos, ignoreColliders, layerMask);
			if (hitInfos.Length != 0) {
				hitInfo = hitInfos[0].CopyTo();
				return true;
			}

			return false;
		}

		/// <summary>
		/// Same as the layer version, but only registry entries whose DRCGroupID appears in groups
		/// take part.
		/// </summary>
		public static bool RayCast(DRCRay ray, float distance, ref DRCHitInfo hitInfo, bool ignoreColliders, string[] groups) {
			if (distance <= 0) {
				Debug.Log("DRCS.WARNING: USE DISTANCES GREATER THAN ZERO.");
				return false;
			}

			var hitInfos = new DRCHitInfo[0];
			RayCastAll(ray, distance, ref hitInfos, ignoreColliders, groups);
			if (hitInfos.Length != 0) {
				hitInfo = hitInfos[0].CopyTo();
				return true;
			}

			return false;
		}

		/// <summary>
		/// Reports every hit along the ray up to distance: each DRCM hit plus every collider that
		/// Physics.RaycastAll finds. All of them are sorted nearest first. Colliders do not occlude
		/// mesh hits in this overload.
		/// </summary>
		public static bool RayCastAll(DRCRay ray, float distance, ref DRCHitInfo[] hitInfos, LayerMask layerMask = default) {
			if (distance <= 0) {
				Debug.Log("DRCS.WARNING: USE DISTANCES GREATER THAN ZERO.");
				return false;
			}

			if (layerMask == 0) {
				layerMask = ~0;
			}

			//if cachingRays is enabled we will first look if the current ray is already cached
			//we look for ray, distance and layer mask equality
			if (instance.cachingRays && cachedRaysSD.Count > 0) {
				// A cache entry matches only with an equal ray, the exact same float distance, the
				// all-colliders flag, no group list and the same mask. This keeps it apart from
				// entries stored by the other three overloads.
				for (var i = 0; i < cachedRaysSD.Count; i++) {
					var sg = cachedRaysSD[i];
					if (sg.ray.Equals(ray) && distance == cachedRaysSD[i].distance &&
					    cachedRaysSD[i].allColliders && cachedRaysSD[i].groupdIDs == null &&
					    cachedRaysSD[i].layerMask == layerMask) {
						// A stored null hit list is how a cached miss is recorded.
						if (cachedRaysSD[i].hitInfos == null) {
							//if the ray was casted and found nothing we already know that.
							//so we just avoid potential reIterating
							return false;
						}

						// Hands back the cached array itself, so every cache hit in the same frame
						// receives the same array instance.
						hitInfos = cachedRaysSD[i].hitInfos;

						return true;
					}
				}
			}

			// Physics.RaycastAll returns its hits in no set order and filters them by the instance
			// mask, not by layerMask. The sort further down orders them.
			var hit = Physics.RaycastAll(ray.origin, ray.direction, distance, instance.mask);
			var potentialDRCSintersectedObjectsCount = DRCSObjects.Count;
			var hi = default(DRCHitInfo);

			List<DRCHitInfo> collidedWith = new List<DRCHitInfo>();

			for (var i = 0; i < potentialDRCSintersectedObjectsCount; i++) {
				if (DRCSObjects[i] == null) {
					Debug.LogError(
						"DRCS:EXCEPTION: There is null element in the list with DRCM objects. " +
						"This is probably a bug!");
					continue;
				}

				// Mesh objects outside layerMask are skipped before their own more costly test
				// runs.
				if ((layerMask & (1 << DRCSObjects[i].gameObject.layer)) == 0)
					continue;

				if (!DRCSObjects[i].gameObject.activeInHierarchy)
					continue;

				if (!DRCSObjects[i].rootTransform.gameObject.activeInHierarchy)
					continue;

				if (!DRCSObjects[i].RayCast(ray, distance, ref hi))
					continue;

				// Guards against a per-object hit beyond the requested range. A hit at exactly
				// distance is kept.
				if (!(hi.hitDistance <= distance))
					continue;

				collidedWith.Add(hi);
			}

			//we also test every single hit that was found by the PhysX entities
			//we just add the resulting hit to the list
			if (hit.Length != 0) {
				// Every collider hit is added with no renderer and tagged as a Collider, so
				// callers can tell it apart from DRCM mesh hits.
				for (var i = 0; i < hit.Length; i++) {
					var g = new DRCHitInfo();
					g.hitObject = hit[i].transform.gameObject;
					g.hitObjectRenderer = null;
					g.hitPoint = hit[i].point;
					g.hitNormal = hit[i].normal;
					g.hitDistance = hit[i].distance;
					g.barycentricCoordinate = hit[i].barycentricCoordinate;
					g.textureCoordinates = hit[i].textureCoord;
					g.triangleIndex = hit[i].triangleIndex;
					g.drcTag = hit[i].transform.tag;
					g.hitObjectType = ObjectType.Collider;
					collidedWith.Add(g);
				}
			}

			if (collidedWith.Count > 0) {
				// Sorts nearest first. OrderBy is stable, so two hits at equal distance keep their
				// order, mesh hits before colliders.
				collidedWith = collidedWith.OrderBy(x => x.hitDistance).ToList();

				hitInfos = collidedWith.ToArray();

				//cache ray
				if (instance.cachingRays) {
					// The cache stores its own array, separate from the one returned to the
					// caller, so a cache miss and a later cache hit receive different instances.
					var buf = new DRCHitInfo[collidedWith.Count];
					collidedWith.CopyTo(buf);

					// The last argument marks the entry as all-colliders, and ignoreColliders is
					// stored as false. These two fields are what the lookup above checks.
					cachedRaysSD.Add(new CachedObjects(
						ray.CopyTo(),
						distance,
						false,
						buf,
						null,
						layerMask,
						true));
				}

				return true;
			}

			//we need to cache the fact that there is no intersection
			if (instance.cachingRays) {
				cachedRaysSD.Add(new CachedObjects(
					ray.CopyTo(),
					distance,
					false,
					null,
					null,
					layerMask,
					true));
			}

			return false;
		}

		/// <summary>
		/// The group version of the all-colliders overload. Only registry entries whose DRCGroupID
		/// is listed take part, while colliders are still taken from every layer in the instance
		/// mask.
		/// </summary>
		public static bool RayCastAll(DRCRay ray, float distance, ref DRCHitInfo[] hitInfos, string[] groupsIDs) {
			if (distance <= 0) {
				Debug.Log("DRCS.WARNING: USE DISTANCES GREATER THAN ZERO.");
				return false;
			}

			//if cachingRays is enabled we will first look if the current ray is already cached
			//we look for ray, distance and groups equality
			if (instance.cachingRays && cachedRaysSD.Count > 0) {
				for (var i = 0; i < cachedRaysSD.Count; i++) {
					var sg = cachedRaysSD[i];
					if (sg.ray.Equals(ray) && distance == cachedRaysSD[i].distance &&
					    cachedRaysSD[i].allColliders &&
					    cachedRaysSD[i].groupdIDs != null &&
					    cachedRaysSD[i].groupdIDs.SequenceEqual(groupsIDs)) {
						if (cachedRaysSD[i].hitInfos == null) {
							//if the ray was casted and found nothing we already know that.
							//so we just avoid potential reIterating
							return false;
						}

						hitInfos = cachedRaysSD[i].hitInfos;

						return true;
					}
				}
			}

			var hit = Physics.RaycastAll(ray.origin, ray.direction, distance, instance.mask);
			var potentialDRCSintersectedObjectsCount = DRCSObjects.Count;
			var hi = default(DRCHitInfo);

			List<DRCHitInfo> collidedWith = new List<DRCHitInfo>();

			for (var i = 0; i < potentialDRCSintersectedObjectsCount; i++) {
				// Filters by group before any other test. There is no layer filter in this
				// overload.
				if (!groupsIDs.Contains(DRCSObjects[i].DRCGroupID))
					continue;

				if (DRCSObjects[i] == null) {
					Debug.LogError(
						"DRCS:EXCEPTION: There is null element in the list with DRCM objects. " +
						"This is probably a bug!");
					continue;
				}

				if (!DRCSObjects[i].gameObject.activeInHierarchy)
					continue;

				if (!DRCSObjects[i].rootTransform.gameObject.activeInHierarchy)
					continue;

				if (!DRCSObjects[i].RayCast(ray, distance, ref hi))
					continue;

				if (!(hi.hitDistance <= distance))
					continue;

				collidedWith.Add(hi);
			}

			//we also test every single hit that was found by the PhysX entities
			//we just add the resulting hit to the list
			if (hit.Length != 0) {
				for (var i = 0; i < hit.Length; i++) {
					var g = new DRCHitInfo();
					g.hitObject = hit[i].transform.gameObject;
					g.hitObjectRenderer = null;
					g.hitPoint = hit[i].point;
					g.hitNormal = hit[i].normal;
					g.hitDistance = hit[i].distance;
					g.barycentricCoordinate = hit[i].barycentricCoordinate;
					g.textureCoordinates = hit[i].textureCoord;
					g.triangleIndex = hit[i].triangleIndex;
					g.drcTag = hit[i].transform.tag;
					g.hitObjectType = ObjectType.Collider;
					collidedWith.Add(g);
				}
			}

			if (collidedWith.Count > 0) {
				collidedWith = collidedWith.OrderBy(x => x.hitDistance).ToList();

				hitInfos = collidedWith.ToArray();

				//cache ray
				if (instance.cachingRays) {
					var buf = new DRCHitInfo[collidedWith.Count];
					collidedWith.CopyTo(buf);

					// A default mask is stored with group entries. The layer lookups only match
					// entries whose group list is null, so the two kinds never collide.
					cachedRaysSD.Add(new CachedObjects(
						ray.CopyTo(),
						distance,
						false,
						buf,
						groupsIDs,
						default,
						true));
				}

				return true;
			}

			//we need to cache the fact that there is no intersection
			if (instance.cachingRays) {
				cachedRaysSD.Add(new CachedObjects(
					ray.CopyTo(),
					distance,
					false,
					null,
					groupsIDs,
					default,
					true));
			}

			return false;
		}

		/// <summary>
		/// Casts a single Physics ray for the nearest collider, which then blocks DRCM hits farther
		/// along the ray. With ignoreColliders set, no Physics ray is cast and only DRCM hits
		/// count.
		/// </summary>
		public static bool RayCastAll(DRCRay ray, float distance, ref DRCHitInfo[] hitInfos, bool ignoreColliders,
			LayerMask layerMask = default) {
			if (distance <= 0) {
				Debug.Log("DRCS.WARNING: USE DISTANCES GREATER THAN ZERO.");
				return false;
			}

			if (layerMask == 0) {
				layerMask = ~0;
			}

			//if cachingRays is enabled we will first look if the current ray is already cached
			//we look for ray and distance equality
			if (instance.cachingRays && cachedRaysSD.Count > 0) {
				for (var i = 0; i < cachedRaysSD.Count; i++) {
					var sg = cachedRaysSD[i];
					if (sg.ray.Equals(ray) &&
					    distance == cachedRaysSD[i].distance &&
					    ignoreColliders == cachedRaysSD[i].ignoreColliders &&
					    !cachedRaysSD[i].allColliders &&
					    cachedRaysSD[i].groupdIDs == null &&
					    cachedRaysSD[i].layerMask == layerMask) {
						if (cachedRaysSD[i].hitInfos == null) {
							//if the ray was casted and found nothing we already know that.
							//so we just avoid potential reIterating
							return false;
						}

						hitInfos = cachedRaysSD[i].hitInfos;

						return true;
					}
				}
			}

			// A default RaycastHit has distance 0. The code below reads distance > 0 as "a
			// collider was hit", both when the ray missed and when it was skipped.
			var hit = default(RaycastHit);
			if (!ignoreColliders)
				Physics.Raycast(ray.origin, ray.direction, out hit, distance, instance.mask);

			//the above will fire a single ray but the below will test this single ray
			//for intersection with many objects
			var potentialDRCSintersectedObjectsCount = DRCSObjects.Count;
			var hi = default(DRCHitInfo);

			List<DRCHitInfo> collidedWith = new List<DRCHitInfo>();

			for (var i = 0; i < potentialDRCSintersectedObjectsCount; i++) {
				if (DRCSObjects[i] == null) {
					Debug.LogError(
						"DRCS:EXCEPTION: There is null element in the list with DRCM objects. " +
						"This is probably a bug!");
					continue;
				}

				if ((layerMask & (1 << DRCSObjects[i].gameObject.layer)) == 0)
					continue;

				if (!DRCSObjects[i].gameObject.activeInHierarchy)
					continue;

				if (!DRCSObjects[i].rootTransform.gameObject.activeInHierarchy)
					continue;

				if (!DRCSObjects[i].RayCast(ray, distance, ref hi))
					continue;

				// The occlusion rule. For example, with a collider at 5, mesh hits at 3 and 7, and
				// distance 10, only the hit at 3 is kept. Without a collider hit, the requested
				// distance is the only limit.
				if (!ignoreColliders) {
					if (hit.distance > 0) {
						if (hi.hitDistance <= hit.distance && hi.hitDistance <= distance) {
							collidedWith.Add(hi);
						}
					} else {
						if (hi.hitDistance <= distance) {
							collidedWith.Add(hi);
						}
					}
				} else {
					if (hi.hitDistance <= distance) {
						collidedWith.Add(hi);
					}
				}
			}

			if (collidedWith.Count > 0) {
				collidedWith = collidedWith.OrderBy(x => x.hitDistance).ToList();

				// The collider hit is appended after the sort. This still keeps the order nearest
				// first, because every kept mesh hit is no farther than the collider. Using the
				// example above, the result is [3, 5].
				if (hit.distance > 0) {
					hitInfos = new DRCHitInfo[1] {
						new DRCHitInfo() {
							hitObject = hit.transform.gameObject,
							hitObjectRenderer = hit.transform.GetComponent<Renderer>() ? hit.transform.GetComponent<Renderer>() : null,
							hitPoint = hit.point,
							hitNormal = hit.normal,
							hitDistance = hit.distance,
							barycentricCoordinate = hit.barycentricCoordinate,
							textureCoordinates = hit.textureCoord,
							triangleIndex = hit.triangleIndex,
							drcTag = hit.transform.tag,
							hitObjectType = ObjectType.Collider //since we are adding the Physx Collider it is always type of collider
						}
					};
					collidedWith.Add(hitInfos[0]);
				}

				hitInfos = collidedWith.ToArray();

				//cache ray
				if (instance.cachingRays) {
					var buf = new DRCHitInfo[collidedWith.Count];
					collidedWith.CopyTo(buf);

					cachedRaysSD.Add(new CachedObjects(
						ray.CopyTo(),
						distance,
						ignoreColliders,
						buf,
						null,
						layerMask));
				}

				return true;
			}

			//After the for-loop we are checking if the the PhysX collider is intersected
			if ((!ignoreColliders) && (!(hit.distance <= 0))) {
				var d = new DRCHitInfo();
				d.hitObject = hit.transform.gameObject;
				d.hitObjectRenderer = hit.transform.GetComponent<Renderer>();
				d.hitPoint = hit.point;
				d.hitNormal = hit.normal;
				d.hitDistance = hit.distance;
				d.barycentricCoordinate = hit.barycentricCoordinate;
				d.textureCoordinates = hit.textureCoord;
				d.triangleIndex = hit.triangleIndex;
				d.drcTag = hit.transform.tag;
				d.hitObjectType = ObjectType.Collider; //since we are adding the Physx Collider it is always type of collider

				hitInfos = new DRCHitInfo[1] { d };

				//cache ray
				if (instance.cachingRays) {
					var buf = new DRCHitInfo[1] { d };

					cachedRaysSD.Add(new CachedObjects(
						ray.CopyTo(),
						distance,
						ignoreColliders,
						buf,
						null,
						layerMask));
				}

				return true;
			}

			//we need to cache the fact that there is no intersection
			if (instance.cachingRays) {
				// Records the miss so a repeat of the same ray in this frame returns false at
				// once.
				cachedRaysSD.Add(new CachedObjects(
					ray.CopyTo(),
					distance,
					ignoreColliders,
					null,
					null,
					layerMask));
			}

			return false;
		}

		//Raycast similar to RayCastAll but we provide a list of compatible groups
		//only the objects with compatible groups are allowed to participate in the Raycast ray.
		//All the given groups will be checked
		public static bool RayCastAll(DRCRay ray, float distance, ref DRCHitInfo[] hitInfos, bool ignoreColliders, string[] groupsIDs) {
			if (distance <= 0) {
				Debug.Log("DRCS.WARNING: USE DISTANCES GREATER THAN ZERO.");
				return false;
			}

			//if cachingRays is enabled we will first look if the current ray is already cached
			if (instance.cachingRays && cachedRaysSD.Count > 0) {
				for (var i = 0; i < cachedRaysSD.Count; i++) {
					var sg = cachedRaysSD[i];
					if (sg.ray.Equals(ray) &&
					    cachedRaysSD[i].distance == distance &&
					    cachedRaysSD[i].ignoreColliders == ignoreColliders &&
					    !cachedRaysSD[i].allColliders &&
					    cachedRaysSD[i].groupdIDs != null &&
					    cachedRaysSD[i].groupdIDs.SequenceEqual(groupsIDs)) {
						if (cachedRaysSD[i].hitInfos == null) {
							return false;
						}

						hitInfos = cachedRaysSD[i].hitInfos;

						return true;
					}
				}
			}

			var hit = new RaycastHit();

			if (!ignoreColliders)
				Physics.Raycast(ray.origin, ray.direction, out hit, distance, instance.mask);

			var potentialDRCSintersectedObjectsCount = DRCSObjects.Count;
			var hi = default(DRCHitInfo);

			var collidedWith = new List<DRCHitInfo>();

			//we see if there are some objects with the compatible groups(strings) of the given raycast
			//Make sure all the groups are set in the Config
			for (var i = 0; i < potentialDRCSintersectedObjectsCount; i++) {
				// An exception from one entry is logged and that entry is skipped, so the other
				// objects are still tested.
				try {
					if (!groupsIDs.Contains(DRCSObjects[i].DRCGroupID))
						continue;

					if (!DRCSObjects[i].RayCast(ray, distance, ref hi))
						continue;

					if (!ignoreColliders) {
						if (hit.distance > 0) {
							if (hi.hitDistance <= hit.distance && hi.hitDistance <= distance) {
								collidedWith.Add(hi);
							}
						} else {
							if (hi.hitDistance <= distance) {
								collidedWith.Add(hi);
							}
						}
					} else {
						if (hi.hitDistance <= distance) {
							collidedWith.Add(hi);
						}
					}
				} catch (Exception e) {
					Debug.LogError(e.Message);
				}
			}

			if (collidedWith.Count > 0) {
				collidedWith = collidedWith.OrderBy(x => x.hitDistance).ToList();

				//if the Physics.Raycast has hit something we add it to the resulting hits
				if (hit.distance > 0) {
					hitInfos = new DRCHitInfo[1] {
						new DRCHitInfo() {
							hitObject = hit.transform.gameObject,
							hitObjectRenderer = hit.transform.GetComponent<Renderer>() ? hit.transform.GetComponent<Renderer>() : null,
							hitPoint = hit.point,
							hitNormal = hit.normal,
							hitDistance = hit.distance,
							barycentricCoordinate = hit.barycentricCoordinate,
							textureCoordinates = hit.textureCoord,
							triangleIndex = hit.triangleIndex,
							drcTag = hit.transform.tag,
							hitObjectType = ObjectType.Collider
						}
					};
					collidedWith.Add(hitInfos[0]);
				}

				hitInfos = collidedWith.ToArray();

				//cache ray
				if (instance.cachingRays) {
					// Sized from hitInfos, which at this point holds the same elements as
					// collidedWith.
					var buf = new DRCHitInfo[hitInfos.Length];
					collidedWith.CopyTo(buf);

					cachedRaysSD.Add(new CachedObjects(
						ray.CopyTo(),
						distance,
						ignoreColliders,
						buf,
						groupsIDs));
				}

				return true;
			}

			//this is what happens when there are no compatible objects in the given groups
			//we have to add the Physx object to the resulting hits
			if (!(hit.distance <= 0)) {
				hitInfos = new DRCHitInfo[1] {
					new DRCHitInfo() {
						hitObject = hit.transform.gameObject,
						hitObjectRenderer = hit.transform.GetComponent<Renderer>(),
						hitPoint = hit.point,
						hitNormal = hit.normal,
						hitDistance = hit.distance,
						barycentricCoordinate = hit.barycentricCoordinate,
						textureCoordinates = hit.textureCoord,
						triangleIndex = hit.triangleIndex,
						drcTag = hit.transform.tag,
						hitObjectType = ObjectType.Collider
					}
				};

				//cache ray
				if (instance.cachingRays) {
					var buf = new DRCHitInfo[1] { hitInfos[0] };

					cachedRaysSD.Add(new CachedObjects(
						ray.CopyTo(),
						distance,
						ignoreColliders,
						buf,
						groupsIDs));
				}

				return true;
			}

			//we need to cache the fact that there is no intersection
			if (instance.cachingRays) {
				cachedRaysSD.Add(new CachedObjects(
					ray.CopyTo(),
					distance,
					ignoreColliders,
					null,
					groupsIDs));
			}

			return false;
		}

		#endregion ######## SHOOTING ######

		#region ############ CHECKING ############

		/// <summary>
		/// Tests a sphere of the given radius moving from oldPosition to currentPosition against
		/// each active registered object in the mask. No Physics colliders take part. On a miss,
		/// hitInfo is left untouched.
		/// </summary>
		public static bool SphereCast(float radius, Vector3 oldPosition, Vector3 currentPosition, ref DRCHitInfo[] hitInfo, LayerMask layerMask = default) {
			if (layerMask == 0) {
				layerMask = ~0;
			}

			var g1 = new List<DRCHitInfo>();

			for (var i = 0; i < DRCSObjects.Count; i++) {
				if (DRCSObjects[i] == null)
					continue;

				if ((layerMask & (1 << DRCSObjects[i].gameObject.layer)) == 0)
					continue;

				if (!DRCSObjects[i].gameObject.activeInHierarchy)
					continue;

				if (!DRCSObjects[i].rootTransform.gameObject.activeInHierarchy)
					continue;

				// A fresh hit record is made for each object, so no data from an earlier object
				// carries into this one.
				var hi = new DRCHitInfo();
				if (!DRCSObjects[i].SphereCast(radius, oldPosition, currentPosition, ref hi))
					continue;

				g1.Add(hi);
			}

			if (g1.Count > 0) {
				// Sorts nearest first by hitDistance, as the ray queries do.
				g1 = g1.OrderBy(x => x.hitDistance).ToList();

				hitInfo = g1.ToArray();

				return true;
			}

			return false;
		}

		/// <summary>
		/// The group version of the sweep. Errors from each entry are caught and logged, and there
		/// is no layer or active-state filter.
		/// </summary>
		public static bool SphereCast(float radius, Vector3 oldPosition, Vector3 currentPosition, ref DRCHitInfo[] hitInfo, string[] groupIDs) {
			var g1 = new List<DRCHitInfo>();

			for (var i = 0; i < DRCSObjects.Count; i++) {
				try {

					if (!groupIDs.Contains(DRCSObjects[i].DRCGroupID))
						continue;

					var hi = new DRCHitInfo();
					if (!DRCSObjects[i].SphereCast(radius, oldPosition, currentPosition, ref hi))
						continue;

					g1.Add(hi);
				} catch (Exception e) {
					Debug.Log(e.Message);
				}
			}

			if (g1.Count > 0) {
				g1 = g1.OrderBy(x => x.hitDistance).ToList();

				hitInfo = g1.ToArray();

				return true;
			}

			return false;
		}

		/// <summary>
		/// Collects the registered objects that each DRCM's own overlap test puts into the shared
		/// list. The result is in registration order, not sorted. On a miss, overlappedObjects is
		/// left untouched.
		/// </summary>
		public static bool OverlapSphere(Vector3 center, float radius, ref DRCM[] overlappedObjects, bool includeExcludedObjects, bool testTriangleMesh, LayerMask layerMask = default) {
			if (layerMask == 0) {
				layerMask = ~0;
			}

			var buf = new List<DRCM>();

			for (var i = 0; i < DRCSObjects.Count; i++) {
				if ((layerMask & (1 << DRCSObjects[i].gameObject.layer)) == 0)
					continue;

				try {
					if (!DRCSObjects[i].IsActiveAndEnabled)
						continue;

					// Each DRCM appends to buf by reference. Which objects get added, and whether
					// excluded objects or exact triangle tests count, is decided inside
					// DRCM.OverlapSphere.
					DRCSObjects[i].OverlapSphere(center, radius, ref buf, includeExcludedObjects, testTriangleMesh);
				} catch (Exception e) {
					Debug.Log(e.Message);
				}
			}

			if (buf.Count > 0) {
				overlappedObjects = buf.ToArray();
				return true;
			}

			return false;
		}

		public static bool OverlapSphere(Vector3 center, float radius, ref DRCM[] overlappedObjects, bool includeExcludedObjects, bool testTriangleMesh,
			string[] groupIDs) {
			var buf = new List<DRCM>();

			for (var i = 0; i < DRCSObjects.Count; i++) {
				try {
					if (!DRCSObjects[i].IsActiveAndEnabled)
						continue;

					if (!groupIDs.Contains(DRCSObjects[i].DRCGroupID))
						continue;

					DRCSObjects[i].OverlapSphere(center, radius, ref buf, includeExcludedObjects, testTriangleMesh);
				} catch (Exception e) {
					Debug.Log(e.Message);
				}
			}

			if (buf.Count > 0) {
				overlappedObjects = buf.ToArray();
				return true;
			}

			return false;
		}

		/// <summary>
		/// Builds one oriented box from the center, the orientation and extents, and then asks each
		/// active object in the mask to add itself to the shared list if it overlaps.
		/// </summary>
		public static bool OverlapBox(Vector3 center, Vector3 extents, Quaternion boxOrientation, ref DRCM[] overlappedObjects, bool includeExcludedObjects,
			bool testTriangleMesh, LayerMask layerMask = default) {
			if (layerMask == 0) {
				layerMask = ~0;
			}

			var buf = new List<DRCM>();

			var halfExtents = extents;
			// The box axes are the world right, up and forward directions rotated by
			// boxOrientation. Extents reaches the OBB unchanged.
			var obb = new OBB(
				center,
				boxOrientation * Vector3.right,
				boxOrientation * Vector3.up,
				boxOrientation * Vector3.forward,
				halfExtents);

			for (var i = 0; i < DRCSObjects.Count; i++) {
				if ((layerMask & (1 << DRCSObjects[i].gameObject.layer)) == 0)
					continue;

				try {
					if (!DRCSObjects[i].IsActiveAndEnabled)
						continue;

					DRCSObjects[i].OverlapBox(ref obb, boxOrientation, ref buf, includeExcludedObjects, testTriangleMesh);
				} catch (Exception e) {
					Debug.Log(e.Message);
				}
			}

			if (buf.Count > 0) {
				overlappedObjects = buf.ToArray();
				return true;
			}

			return false;
		}

		public static bool OverlapBox(Vector3 center, Vector3 extents, Quaternion boxOrientation, ref DRCM[] overlappedObjects, bool includeExcludedObjects,
			bool testTriangleMesh, string[] groupIDs) {
			var buf = new List<DRCM>();

			var halfExtents = extents;
			var obb = new OBB(
				center,
				boxOrientation * Vector3.right,
				boxOrientation * Vector3.up,
				boxOrientation * Vector3.forward,
				halfExtents);

			for (var i = 0; i < DRCSObjects.Count; i++) {
				try {
					if (!DRCSObjects[i].IsActiveAndEnabled)
						continue;

					if (!groupIDs.Contains(DRCSObjects[i].DRCGroupID))
						continue;

					DRCSObjects[i].OverlapBox(ref obb, boxOrientation, ref buf, includeExcludedObjects, testTriangleMesh);
				} catch (Exception e) {
					Debug.Log(e.Message);
				}
			}

			if (buf.Count > 0) {
				overlappedObjects = buf.ToArray();
				return true;
			}

			return false;
		}

		#endregion ######## CHECKING ######

		#region ############ LISTS ############

		/// <summary>
		/// Returns the live registry itself, so changes made by the caller alter what every later
		/// query sees.
		/// </summary>
		public static List<DRCM> GetObjects() {
			return DRCSObjects;
		}

		/// <summary>
		/// Builds a new list on each call, skipping null entries and keeping only the skinned
		/// meshes.
		/// </summary>
		public static List<DRCM> GetSkinnedObjects() {
			var b = new List<DRCM>();
			for (var i = 0; i < DRCSObjects.Count; i++) {
				if (DRCSObjects[i] == null)
					continue;

				if (DRCSObjects[i].objectType == ObjectType.SkinnedMesh)
					b.Add(DRCSObjects[i]);
			}

			return b;
		}

		/// <summary>
		/// Same as GetSkinnedObjects, but keeps only entries whose objectType is RigidMesh.
		/// </summary>
		public static List<DRCM> GetRigidObjects() {
			var b = new List<DRCM>();
			for (var i = 0; i < DRCSObjects.Count; i++) {
				if (DRCSObjects[i] == null)
					continue;

				if (DRCSObjects[i].objectType == ObjectType.RigidMesh)
					b.Add(DRCSObjects[i]);
			}

			return b;
		}

		/// <summary>
		/// Counts without allocating a list, and logs an error for each null entry it meets.
		/// </summary>
		public static int GetSkinnedObjectsCount() {
			var len = DRCSObjects.Count;
			var r = 0;
			for (var i = 0; i < len; i++) {
				if (DRCSObjects[i] != null) {
					if (DRCSObjects[i].objectType == ObjectType.SkinnedMesh) {
						r++;
					}
				} else {
					Debug.LogError(
						"DRCS:EXCEPTION: There is null element in the list with DRCM objects. " +
						"This is probably a bug!");
				}
			}

			return r;
		}

		public static int GetRigidObjectsCount() {
			var len = DRCSObjects.Count;
			var r = 0;
			for (var i = 0; i < len; i++) {
				if (DRCSObjects[i] != null) {
					if (DRCSObjects[i].objectType == ObjectType.RigidMesh) {
						r++;
					}
				} else {
					Debug.LogError(
						"DRCS:EXCEPTION: There is null element in the list with DRCM objects. " +
						"This is probably a bug!");
				}
			}

			return r;
		}

		/// <summary>
		/// Counts only the non-null entries, so the result can be lower than DRCSObjects.Count.
		/// </summary>
		public static int GetObjectsCount() {
			var len = DRCSObjects.Count;
			var r = 0;
			for (var i = 0; i < len; i++) {
				if (DRCSObjects[i] != null) {
					r++;
				} else {
					Debug.LogError(
						"DRCS:EXCEPTION: There is null element in the list with DRCM objects. " +
						"This is probably a bug!");
				}
			}

			return r;
		}

		#endregion
		#region ############ TAGS ############

		/// <summary>
		/// Plain list indexing, so an id outside 0 to TagsCount - 1 throws.
		/// </summary>
		public static string GetTag(int id) {
			return tags[id];
		}

		/// <summary>
		/// Returns a new copy on each read, so editing it does not change the stored tags.
		/// </summary>
		public static List<string> Tags => new List<string>(tags);

		/// <summary>
		/// Includes any empty final line that InitTags added.
		/// </summary>
		public static int TagsCount => tags.Count;

		#endregion

	}
}

  /*
   * Measures and adjusts objects by their rendered bounds. It fits colliders, combines bounds over
   * hierarchies or object lists, places objects by the bottom or top of their bounds, recentres a
   * mesh on its pivot, samples random points and merges materials. GetMeshBounds is the core
   * measure, and the collider, placement and discrete-bounds helpers build on it. Renderer bounds
   * are in world space, while Mesh.bounds, used by SetMeshObjectToBoundsCenter and
   * RandomPointInMesh(MeshFilter), is in the mesh's local space.
   */
  using System.Collections.Generic;
  using UnityEngine;

  namespace UtilityBox
  {
      public static class MeshUtil
      {
          static Bounds totalBounds;

          /// <summary>
          /// Only an exact SphereCollider or BoxCollider is resized, and any other collider is
          /// returned unchanged. The center is the offset from the object to the bounds center:
          /// bounds centred at (2,1,0) on an object at (2,0,0) give center (0,1,0). The sphere
          /// radius uses only the x extent.
          /// </summary>
          public static Collider ResizeColliderToFitMesh(GameObject sourceObject)
          {
              var colldier = sourceObject.GetComponent<Collider>();

              var bounds = GetMeshBounds(sourceObject);

              if (colldier.GetType() == typeof(SphereCollider))
              {
                  var sphereCollider = (SphereCollider) colldier;
                  sphereCollider.center = bounds.center - sourceObject.transform.position;
                  sphereCollider.radius = bounds.extents.x;
              }
              else if (colldier.GetType() == typeof(BoxCollider))
              {
                  var boxCollider = (BoxCollider) colldier;
                  boxCollider.center = bounds.center - sourceObject.transform.position;
                  boxCollider.size = bounds.size;
              }
              
              return colldier;
          }

          /// <summary>
          /// Gets mesh Bounds, Source object must have a renderer
          /// </summary>
          /// <param name="gameObj"></param>
          /// <returns></returns>
          public static Bounds GetMeshBounds(GameObject gameObj)
          {
              // Starts as a zero-size box at the object's position, so without a renderer on the
              // object that point stays inside the result. An object at the origin with one child
              // renderer spanning (1,1,1) to (2,2,2) gives bounds from (0,0,0) to (2,2,2).
              Bounds bounds = new Bounds(gameObj.transform.position, Vector3.zero);
              if (gameObj.GetComponent<Renderer>())
              {
                  bounds = gameObj.GetComponent<Renderer>().bounds;
              }

              // GetComponentsInChildren includes the object's own renderer, so that renderer is
              // encapsulated again without changing the result.
              var renderers = gameObj.GetComponentsInChildren<Renderer>();
              foreach (var render in renderers)
              {
                  bounds.Encapsulate(render.bounds.min);
                  bounds.Encapsulate(render.bounds.max);
              }
              return bounds;
          }

          /// <summary>
          /// Gets bounds of any object relating to others
          /// </summary>
          /// <param name="gameObjects"></param>
          /// <returns></returns>
          public static Bounds GetMeshBoundsDiscrete(GameObject[] gameObjects)
          {
              // The result is seeded at the first non-null object's position. An empty or all-null
              // array returns default Bounds, with zero center and size.
              GameObject firstNonNullObj = null;
              foreach (var curGameObject in gameObjects)
              {
                  if (curGameObject != null)
                  {
                      firstNonNullObj = curGameObject;
                      break;
                  }
              }

              if (firstNonNullObj == null)
              {
                  Debug.Log("All elements are null, returning bounds default (incorrect) value!");
                  return default;
              }

              Bounds finalBounds = new Bounds(firstNonNullObj.transform.position, Vector3.zero);
              foreach (var curentMesh in gameObjects)
              {
                  if (curentMesh == null)
                  {
                      continue;
                  }

                  Bounds newBounds = GetMeshBounds(curentMesh);
                  finalBounds.Encapsulate(newBounds.min);
                  finalBounds.Encapsulate(newBounds.max);
              }

              return finalBounds;
          }

          /// <summary>
          /// Passes every transform in the hierarchy, the object itself included, to the array
          /// overload. Each GetMeshBounds call there starts at that object's position, so every
          /// object's position ends up inside the result.
          /// </summary>
          public static Bounds GetMeshBoundsDiscrete(GameObject gameObj)
          {
              var meshTransforms = gameObj.GetComponentsInChildren<Transform>();
              var allMeshes = new GameObject[meshTransforms.Length];
              for (var i = 0; i < meshTransforms.Length; i++)
              {
                  allMeshes[i] = meshTransforms[i].gameObject;
              }
              return GetMeshBoundsDiscrete(allMeshes);
          }

          /// <summary>
          /// Mesh.vertices returns a copy, so editing this array does not change the mesh until the
          /// array is assigned back.
          /// </summary>
          public static Vector3[] GetMeshVertices(GameObject gameObj)
          {
              return gameObj.GetComponent<MeshFilter>().sharedMesh.vertices;
          }

          /// <summary>
          /// Falls back to the name "MeshGameObject" when IsValidString(false) rejects objectName.
          /// MeshData fills the new Mesh before it is assigned as sharedMesh. Without meshMaterial,
          /// no material is assigned to the renderer.
          /// </summary>
          public static GameObject CreateGameObject(MeshData meshData, Material meshMaterial = null, string objectName = null)
          {
              GameObject meshObject = new GameObject(objectName.IsValidString(false) ? objectName : "MeshGameObject");
              var meshFilter = meshObject.AddComponent<MeshFilter>();
              var newMesh = new Mesh();
              meshData.SetMeshProperty(newMesh);
              meshFilter.sharedMesh = newMesh;

              var renderer = meshObject.AddComponent<MeshRenderer>();
              if (meshMaterial != null)
              {
                  renderer.sharedMaterial = meshMaterial;
              }

              return meshObject;
          }

          /// <summary>
          /// Raises the object by half the height of its bounds; with groundPos it is first placed
          /// there. A 2-unit-tall object whose bounds are vertically centred on its pivot, placed
          /// at ground (0,0,0), ends at (0,1,0) with its bottom on the ground. Without groundPos
          /// the lift is added to the current position.
          /// </summary>
          public static void SetPosAsIfPivotAtBottom(GameObject targetObj, Vector3? groundPos = null)
          {
              var bounds = GetMeshBounds(targetObj);

              if (groundPos == null)
              {
                  targetObj.transform.position += new Vector3(0, bounds.extents.y, 0);
              }
              else
              {
                  targetObj.transform.position = (Vector3)groundPos + new Vector3(0, bounds.extents.y, 0);
              }
          }

          /// <summary>
          /// Edits sharedMesh, so every object using this mesh is changed. The mesh is shifted by -c
          /// while the transform moves to the world position of c, leaving world placement the same.
          /// </summary>
          public static void SetMeshObjectToBoundsCenter(GameObject meshObject)
          {
              var meshFilter = meshObject.GetComponent<MeshFilter>();
              Mesh mesh = meshFilter.sharedMesh;

              Vector3 c = mesh.bounds.center;  // local space center of mesh

              Vector3 p = meshObject.transform.TransformPoint(c);  // worldspace position of what was the center of the mesh

              Vector3 verticesOffset = -c;  // local space distance from c to the pivot

              // This array is a copy, so the shifted vertices take effect only when assigned back
              // to mesh.vertices.
              Vector3[] vertices = meshFilter.sharedMesh.vertices;
              for (int i = 0; i < vertices.Length; i++)
              {
                  vertices[i] += verticesOffset;  // Add the distance so the mesh's center lies at the pivot
              }

              mesh.vertices = vertices;  // set the vertices
              mesh.RecalculateBounds();  // recalculate the bounding box

              // now that we've moved the vertices to where we want them (i.e the mesh's transform.position)
              // lets move the game object to the center of the mesh
              meshObject.transform.position = p;

              // because we've moved the transform position of the object to the old center of the mesh
              // and the mesh vertices by the same offset the other way (-c in local space)
              // we have just moved everything back to where it was before!
          }


          /// <summary>
          /// Reads only the object's own renderer, not its children as SetPosAsIfPivotAtBottom
          /// does. Without a renderer it returns the zero vector.
          /// </summary>
          public static Vector3 GetPosAsIfPivotAtBottom(GameObject targetObj, Vector3 refGroundPosition)
          {
              var renderer = targetObj.GetComponent<Renderer>();
              if (renderer == null)
              {
                  Debug.Log("Renderer component not found in target object");
                  return default;
              }
              return refGroundPosition + new Vector3(0, renderer.bounds.extents.y, 0);
          }

          /// <summary>
          /// Transform.Find looks for a direct child by name or by a '/' path. The new position is
          /// the old one plus offset minus the child's localPosition, so a child at local (0,-1,0)
          /// with no offset lifts the object by 1.
          /// </summary>
          public static void AdjustPosAsChildIsPivot(GameObject targetObj, string childName, Vector3 offset = default)
          {
              var childPivot = targetObj.transform.Find(childName);
              if (childPivot == null)
              {
                  Debug.LogError("childPivot is null");
                  return;
              }
              targetObj.transform.position = (targetObj.transform.position + offset) - (childPivot.localPosition);
          }

          /// <summary>
          /// Adds half the renderer's height to the pivot position, which gives the top when the
          /// pivot sits at the vertical center of the bounds. Returns Vector3.zero when there is no
          /// renderer.
          /// </summary>
          public static Vector3 GetTopPosition(GameObject targetObj, Vector3 offset = default)
          {
              var renderer = targetObj.GetComponent<Renderer>();
              if (renderer == null)
              {
                  Debug.Log("Renderer component not found in target object");
                  return Vector3.zero;
              }
              return targetObj.transform.position + new Vector3(0, renderer.bounds.extents.y, 0) + offset;
          }

          /// <summary>
          /// sharedMesh.bounds is in the mesh's local space, so this point is local to the object,
          /// while the MeshRenderer overload gives a world-space point.
          /// </summary>
          public static Vector3 RandomPointInMesh(MeshFilter meshFilter)
          {
              return RandomPointInBounds(meshFilter.sharedMesh.bounds);
          }

          public static Vector3 RandomPointInMesh(MeshRenderer meshRenderer)
          {
              return RandomPointInBounds(meshRenderer.bounds);
          }

          /// <summary>
          /// The float overload of UnityEngine.Random.Range includes both ends, so an axis of zero
          /// size returns its single value.
          /// </summary>
          public static Vector3 RandomPointInBounds(Bounds bounds)
          {
              var x = Random.Range(bounds.min.x, bounds.max.x);
              var y = Random.Range(bounds.min.y, bounds.max.y);
              var z = Random.Range(bounds.min.z, bounds.max.z);
              return new Vector3(x, y, z);
          }

          /// <summary>
          /// Each renderer keeps its current shared materials with the null slots removed and gains
          /// the new ones through AddItemsIfNotExist. The merged array is then assigned to it.
          /// </summary>
          public static void AddMaterialsToRenderers(Renderer[] renderers, List<Material> newMaterials)
          {
              foreach (var curRenderer in renderers)
              {
                  var curMaterialsList = curRenderer.sharedMaterials.ToListItem();
                  curMaterialsList.RemoveNullItems();

                  curMaterialsList.AddItemsIfNotExist(newMaterials, true);
                  curRenderer.materials = curMaterialsList.ToArray();
              }
          }

          /// <summary>
          /// Full size along x, the same as bounds.size.x: an extents.x of 1.5 gives 3.
          /// </summary>
          public static float Width(this Bounds bounds)
          {
              return (bounds.extents.x * 2);
          }

          /// <summary>
          /// Full size along y, the same as bounds.size.y.
          /// </summary>
          public static float Height(this Bounds bounds)
          {
              return (bounds.extents.y * 2);
          }
      }
  }

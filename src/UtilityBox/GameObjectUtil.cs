  /*
   * Static helpers for finding, enabling, destroying and inspecting GameObjects and their
   * components in the loaded scenes. The closest-object searches either scan tagged objects
   * directly or collect transform positions and pass them to MiscUtil.FindIndexOfClosestPoint,
   * mapping the returned index back to the input array. The enable and destroy helpers loop over
   * collections, several of them skipping null entries. Some helpers chain into others:
   * SetGameObjectsInSceneEnabled runs FindGameObjectsInScene and then the SetEnabled extension.
   * The other partial half of the class wraps these methods as extension methods.
   */
  using System;
  using System.Linq;
  using System.Collections.Generic;
  using UnityEngine;
  using Cysharp.Threading.Tasks;

  namespace UtilityBox
  {
      public static partial class GameObjectUtil
      {
          /// <summary>
          /// Returns the tagged object whose position is nearest referencePoint, or null when no
          /// object carries the tag. Squared distances keep the same ordering as true distances
          /// without a square root, so objects at distance 3 and 4 compare as 9 and 16. On a tie
          /// the first object found wins, because only a strictly smaller distance replaces the
          /// current best.
          /// </summary>
          public static GameObject FindClosestGameObjectWithTag(string GO_tag, Vector3 referencePoint)
          {
              //Get all source gameObj with given tag
              GameObject[] sourceGameObjects = GameObject.FindGameObjectsWithTag(GO_tag);

              // Start out with infinite max distance so that whatever child is found first is set as closest for the time being.
              GameObject closestObject = null;
              float minDistance = Mathf.Infinity;
              Vector3 myPos = referencePoint;

              foreach (GameObject curObject in sourceGameObjects)
              {
                  //Get the distance to the current child
                  Vector3 diff = curObject.transform.position - myPos; // Find the differences
                  float curDistance = diff.sqrMagnitude; // Find distance from the current child to the player.

                  if (curDistance < minDistance)
                  {
                      // Found a closer object, so store it and save it's distance.
                      closestObject = curObject;
                      minDistance = curDistance;
                  }
              }

              return closestObject;
          }

          /// <summary>
          /// Positions are stored in the same order as objects, so the index chosen by
          /// MiscUtil.FindIndexOfClosestPoint maps straight back to the matching element.
          /// </summary>
          public static T FindClosestInObjects<T>(T[] objects, Vector3 referencePoint) where T : Component
          {
              Vector3[] targetsPos = new Vector3[objects.Length];
              for (int i = 0; i < objects.Length; i++)
              {
                  targetsPos[i] = objects[i].transform.position;
              }

              int closestIndex = MiscUtil.FindIndexOfClosestPoint(targetsPos, referencePoint);
              return objects[closestIndex];
          }

          /// <summary>
          /// Same index mapping as FindClosestInObjects, for plain GameObjects.
          /// </summary>
          public static GameObject FindClosestInGameObjects(GameObject[] objects, Vector3 referencePoint)
          {
              Vector3[] targetsPos = new Vector3[objects.Length];
              for (int i = 0; i < objects.Length; i++)
              {
                  targetsPos[i] = objects[i].transform.position;
              }

              int closestIndex = MiscUtil.FindIndexOfClosestPoint(targetsPos, referencePoint);
              return objects[closestIndex];
          }

          /// <summary>
          /// Returns the existing T when there is one, otherwise adds a new one. gotFromTargetObj
          /// is true only in the first case, so callers can tell whether the component is freshly
          /// added.
          /// </summary>
          public static (T komponent, bool gotFromTargetObj) GetOrAddKomponent<T>(GameObject targetObj, bool debugLog = false) where T : Component
          {
              var gotFromTargetObj = true;
              //the component being searched
              T targetKomponent = targetObj.GetComponent<T>();

              //GetComponent(type) method return null if component is not found
              if (targetKomponent != null)
              {
                  return (targetKomponent, gotFromTargetObj);
              }
              else
              {
                  var newKomponent = targetObj.AddComponent<T>();
                  gotFromTargetObj = false;

                  if (debugLog)
                  {
                      Debug.Log($"Component of type [{typeof(T)}] not found, Adding new one.");
                  }

                  return (newKomponent, gotFromTargetObj);
              }
          }

          /// <summary>
          /// GetComponentsInChildren includes sourceObj itself and, by default, only active
          /// objects. Each match is then removed through RemoveKomponent on the GameObject that
          /// owns it.
          /// </summary>
          public static void RemoveKomponentsInChildren<T>(GameObject sourceObj, bool debugLog = false) where T : Component
          {
              //get all komponents in children
              var targetKomponentsInChildren = sourceObj.GetComponentsInChildren<T>();
              foreach (var curKomponent in targetKomponentsInChildren)
              {
                  RemoveKomponent<T>(curKomponent.gameObject, false);
              }
          }

          /// <summary>
          /// Removes the first T on sourceObj and returns true, or returns false when there is
          /// none. GameObject.Destroy takes effect at the end of the frame, so GetComponent still
          /// returns the component until then.
          /// </summary>
          public static bool RemoveKomponent<T>(GameObject sourceObj, bool debugLog = false) where T : Component
          {
              //the component being searched
              T targetKomponent = sourceObj.GetComponent<T>();

              //GetComponent(type) method return null if component is not found
              if (targetKomponent == null)
              {
                  if (debugLog)
                  {
                      Debug.Log($"Component of type [{typeof(T)}] not found in object [{sourceObj.name}]");
                  }

                  return false;
              }

              GameObject.Destroy(targetKomponent);
              return true;
          }

          /// <summary>
          /// Walks up through the transform parents to the root and appends each name, so the
          /// string runs from the object outward: Hand under Arm under Body gives "Hand &gt; Arm
          /// &gt; Body".
          /// </summary>
          public static string GetGameObjectFullHierarchy(GameObject curObject)
          {
              string curMessage = curObject.name;
              while (curObject.transform.parent != null)
              {
                  curObject = curObject.transform.parent.gameObject;
                  curMessage += $" > {curObject.name}";
              }

              return curMessage;
          }

          /// <summary>
          /// Returns the matches in the order of gameObjectNames and skips names with no match, so
          /// the array can be shorter than the input. Resources.FindObjectsOfTypeAll also returns
          /// inactive objects, which GameObject.Find cannot reach. The dictionary holds one object
          /// per name. When AddIfNotExist reports a failed add for a requested name, a
          /// duplicate-name error is logged.
          /// </summary>
          public static GameObject[] FindGameObjectsInScene(params string[] gameObjectNames)
          {
              GameObject[] allGameObjects = Resources.FindObjectsOfTypeAll<GameObject>();
              Dictionary<string, GameObject> allGameObjectsDic = new Dictionary<string, GameObject>();
              foreach (var gameObject in allGameObjects)
              {
                  // I'm checking here if the name already exists in my dictionary
                  if (!allGameObjectsDic.AddIfNotExist(gameObject.name, gameObject))
                  {
                      if (gameObjectNames.ToListItem().Contains(gameObject.name))
                      {
                          Debug.LogError($"Multiple gameObjects found in scene with name: {gameObject.name}");
                      }
                  }
              }

              List<GameObject> targetedList = new List<GameObject>();
              // Checking if object in targeted names exists in the list, if yes add it it targeted list
              foreach (var curTargetName in gameObjectNames)
              {
                  if (allGameObjectsDic.ContainsKey(curTargetName))
                  {
                      GameObject curObject = allGameObjectsDic[curTargetName];
                      targetedList.Add(curObject);
                  }
              }

              return targetedList.ToArray();
          }

          /// <summary>
          /// Goes through FindGameObjectsInScene, so inactive objects can be switched back on by
          /// name.
          /// </summary>
          public static void SetGameObjectsInSceneEnabled(bool enable = true, params string[] gameObjectNames)
          {
              FindGameObjectsInScene(gameObjectNames)
                  .SetEnabled(enable);
          }

          /// <summary>
          /// Destroys each direct child of obj, and grandchildren go with their parents. With no
          /// children it logs and returns.
          /// </summary>
          public static void DestroyObjectChildren(GameObject obj, bool destroyImmediate = false)
          {
              if (obj.transform.childCount == 0)
              {
                  Debug.Log("Object has no child");
                  return;
              }

              // The loop counts down because DestroyImmediate removes a child at once and shifts
              // the indices of the children after it. Going from the last child to the first keeps
              // GetChild(i) pointing at a child not yet handled.
              for (var i = obj.transform.childCount - 1; i >= 0; i--)
              {
                  //destroy every 
                  Transform childTransform = obj.transform.GetChild(i);

                  if (destroyImmediate)
                  {
                      UnityEngine.Object.DestroyImmediate(childTransform.gameObject);
                  }
                  else
                  {
                      UnityEngine.Object.Destroy(childTransform.gameObject);
                  }
              }
          }

          /// <summary>
          /// Returns null, not an empty list, when source has no children, even if
          /// includeRootObject is set. The non-recursive branch reads direct children by index,
          /// inactive ones included. With includeRootObject, source is appended after the children.
          /// </summary>
          public static List<GameObject> FindChildren(this GameObject source, bool recurviseSearch = true, bool includeRootObject = false, bool debugLog = false)
          {
              var childrenList = new List<GameObject>();
              if (source.transform.childCount == 0)
              {
                  if (debugLog)
                  {
                      Debug.Log("Object has no child");
                  }

                  return null;
              }

              if (recurviseSearch)
              {
                  // Source itself is filtered out of this result, which also leaves out inactive descendants.
                  IEnumerable<GameObject> allChildren = source.transform.GetComponentsInChildren<Transform>()
                      .ToGameObjects()
                      .Where(child => child != source);
                  childrenList.AddRange(allChildren);
              }
              else
              {
                  for (var i = 0; i < source.transform.childCount; i++)
                  {
                      Transform childTransform = source.transform.GetChild(i);
                      childrenList.Add(childTransform.gameObject);
                  }
              }

              if (includeRootObject)
              {
                  childrenList.AddIfNotExist(source);
              }

              return childrenList;
          }

          /// <summary>
          /// Null entries are skipped. Unity's null check also matches destroyed objects, so an
          /// array that still holds destroyed references can be passed.
          /// </summary>
          public static void DestroyGameObjects(GameObject[] gameObjects, bool destroyImmediate = false)
          {
              for (var i = 0; i < gameObjects.Length; i++)
              {
                  GameObject curGameObject = gameObjects[i];
                  if (curGameObject == null)
                  {
                      continue;
                  }

                  if (destroyImmediate)
                  {
                      UnityEngine.Object.DestroyImmediate(curGameObject);
                  }
                  else
                  {
                      UnityEngine.Object.Destroy(curGameObject);
                  }
              }
          }

          /// <summary>
          /// Destroys the whole GameObject that carries each T, so any other components on it go as
          /// well. FindObjectsOfType returns active objects only by default.
          /// </summary>
          public static void DestroyObjectsOfType<T>() where T : MonoBehaviour
          {
              //Deketing ALL T objects!!!!!!!
              var allObjects = UnityEngine.Object.FindObjectsOfType<T>();
              if (allObjects == null)
              {
                  Debug.Log("No Object found");
                  return;
              }

              for (var i = 0; i < allObjects.Length; i++)
              {
                  UnityEngine.Object.Destroy(allObjects[i].gameObject);
              }
          }

          /// <summary>
          /// ignorGameObject is matched by reference and left in its current state.
          /// </summary>
          public static void SetAllGameObjectsButThis(bool setToAll, IEnumerable<GameObject> source,
              GameObject ignorGameObject)
          {
              var enumerator = source.GetEnumerator();
              while (enumerator.MoveNext())
              {
                  GameObject curObject = enumerator.Current;
                  if (curObject == ignorGameObject)
                  {
                      //skip
                      continue;
                  }

                  curObject.SetActive(setToAll);
              }
          }


          /// <summary>
          /// Converts the params array to a list and forwards it to the IEnumerable overload with
          /// no callback.
          /// </summary>
          public static void SetGameObjectsEnabled(bool enable = true, params GameObject[] sourceGameObjects)
          {
              SetGameObjectsEnabled(sourceGameObjects.ToList(), enable);
          }

          /// <summary>
          /// Null entries are logged and skipped. SetActive runs before onObject, so the callback
          /// sees the new state.
          /// </summary>
          public static void SetGameObjectsEnabled(IEnumerable<GameObject> sourceGameObjects, bool enable = true,
              Action<GameObject> onObject = null)
          {
              //loop through each objects
              foreach (var curObject in sourceGameObjects)
              {
                  if (curObject == null)
                  {
                      Debug.LogError("curObject is null");
                      continue;
                  }

                  curObject.SetActive(enable);
                  onObject?.Invoke(curObject);
              }
          }

          /// <summary>
          /// Schedules the SetEnabled extension on sourceGameObjects through MiscUtil.Invoke,
          /// hosted by behaviour after delay, and returns the resulting Coroutine.
          /// </summary>
          public static Coroutine SetGameObjectsEnabled(MonoBehaviour behaviour, bool enable, float delay, params GameObject[] sourceGameObjects)
          {
              return MiscUtil.Invoke<GameObject[]>(behaviour, (objects) => { objects.SetEnabled(enable); }, sourceGameObjects, delay, false);
          }

          /// <summary>
          /// Builds a concrete list, so the transforms are read once rather than lazily. Nulls are
          /// removed only when removeNull is set and IsValidList(false) accepts the list.
          /// </summary>
          static IEnumerable<Transform> GameObjectToTransfroms(IEnumerable<GameObject> gameObjects,
              bool removeNull = false)
          {
              var transforms = gameObjects.Select((curGameObject) => curGameObject.transform).ToList();
              if (transforms.IsValidList(false) && removeNull)
              {
                  transforms.RemoveNullItems();
              }

              return transforms;
          }

          #region GameObject Find

          /// <summary>
          /// FindGameObjectWithTag sees only active objects, so a tagged object that is already
          /// inactive is not found. IsNull, given debubLog, decides the early return.
          /// </summary>
          public static void SetEnabledWithTag(string gameObjectTag, bool enable = true, bool debubLog = true)
          {
              GameObject rootObjectOnRooster = GameObject.FindGameObjectWithTag(gameObjectTag);
              if (rootObjectOnRooster.IsNull(debubLog))
              {
                  return;
              }

              rootObjectOnRooster.SetActive(enable);
          }

          /// <summary>
          /// GameObject.Find is also limited to active objects and matches by name or hierarchy
          /// path.
          /// </summary>
          public static void SetEnabledWithObjName(string gameObjectName, bool enable = true, bool debubLog = true)
          {
              GameObject rootObjectOnRooster = GameObject.Find(gameObjectName);
              if (rootObjectOnRooster.IsNull(debubLog))
              {
                  return;
              }

              rootObjectOnRooster.SetActive(enable);
          }

          #endregion

          #region Find Components

          /// <summary>
          /// Returns one entry per non-null GameObject, in input order. Where T is missing,
          /// GetComponent gives null, and that null is still added to the array and passed to
          /// onComponent.
          /// </summary>
          private static T[] GetKomponents<T>(IEnumerable<GameObject> gameObjects, Action<T> onComponent = null) where T : Component
          {
              var components = new List<T>();
              foreach (var curObject in gameObjects)
              {
                  if (curObject == null)
                  {
                      Debug.LogError("curObject is null");
                      continue;
                  }

                  var curRenderer = curObject.GetComponent<T>();
                  components.Add(curRenderer);
                  onComponent?.Invoke(curRenderer);
              }

              return components.ToArray();
          }

          #endregion

          /// <summary>
          /// Returns false if any object sits at the root. Otherwise it compares each pair of
          /// distinct objects and returns true as soon as one pair shares a parent: with A and B
          /// under P and C under Q, [A, B, C] gives true. A single object, or none, gives false.
          /// childList is enumerated more than once.
          /// </summary>
          public static bool IsSharingSameParent(IEnumerable<GameObject> childList)
          {
              foreach (var curChild in childList)
              {
                  if (curChild.transform.parent == null)
                  {
                      return false;
                  }
              }

              foreach (var curChild in childList)
              {
                  foreach (var child2 in childList)
                  {
                      if (curChild == child2)
                      {
                          continue;
                      }

                      if (curChild.transform.parent == child2.transform.parent)
                      {
                          return true;
                      }
                  }
              }

              return false;
          }

          /// <summary>
          /// The child's world rotation is parent.rotation times this inverse, which is identity
          /// whatever the parent's rotation is. It holds only for the parent rotation current at
          /// the call.
          /// </summary>
          public static void RotateParentObjectButNotChild(GameObject parentObject, GameObject childObject)
          {
              //rotate only parent, child stays same
              childObject.transform.localRotation = Quaternion.Inverse(parentObject.transform.rotation);
          }

          /// <summary>
          /// Checks only the direct parent: a grandchild fails and logs an error.
          /// </summary>
          public static bool IsValidParentChild(GameObject parentObject, GameObject childObject)
          {
              //checking child-parent relation
              if (childObject.transform.parent == parentObject.transform)
              {
                  return true;
              }

              Debug.LogError("Objects are not in Parent-Child relationship");
              return false;
          }
      }
  }

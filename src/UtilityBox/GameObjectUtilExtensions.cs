  /*
   * Extension methods on GameObject, Component and collections of them, allowing calls such as
   * obj.DestroyChildren() or objects.SetEnabled(false). Most members forward straight to the
   * static helpers in the other half of GameObjectUtil, so null handling, logging and destroy
   * timing come from those helpers. The conversions differ in when they run: ToGameObjects and the
   * Component overload of ToTransforms return lazy Select queries, while the GameObject overload
   * builds a list.
   */
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using UnityEngine;

  namespace UtilityBox
  {
      public static partial class GameObjectUtil
      {
          public static (T komponent, bool gotFromTargetObj) GetOrAddComponent<T>(this GameObject targetObj,
              bool debugLog = false) where T : Component
          {
              return GameObjectUtil.GetOrAddKomponent<T>(targetObj, debugLog);
          }

          /// <summary>
          /// Returns early when IsNull, given debugLog, reports the component as null. Otherwise it
          /// sets the owning GameObject's active state.
          /// </summary>
          public static void SetActiveGameObject(this Component component, bool active = true, bool debugLog = true)
          {
              if (component.IsNull(debugLog))
              {
                  return;
              }

              component.gameObject.SetActive(active);
          }

          public static void SetEnabled(this IEnumerable<GameObject> source, bool enable = true,
              Action<GameObject> onObject = null)
          {
              GameObjectUtil.SetGameObjectsEnabled(source, enable, onObject);
          }

          public static void SetEnabled(this IEnumerable<GameObject> source, bool enable, GameObject ignoreGameObject)
          {
              GameObjectUtil.SetAllGameObjectsButThis(enable, source, ignoreGameObject);
          }

          public static void DestroyGameObjects(this IEnumerable<GameObject> source, bool destroyImmediate = false)
          {
              GameObjectUtil.DestroyGameObjects(source.ToArray(), destroyImmediate);
          }
          
          /// <summary>
          /// The array built by GetKomponents is not returned, so results reach the caller only
          /// through onComponent, which receives null for any object lacking T.
          /// </summary>
          public static void GetComponents<T>(this IEnumerable<GameObject> source, Action<T> onComponent = null) where T : Component
          {
              GameObjectUtil.GetKomponents<T>(source.ToArray(), onComponent);
          }

          /// <summary>
          /// Only each object's own Renderer is touched, not the renderers on its children.
          /// </summary>
          public static void SetRenderersEnabled(this IEnumerable<GameObject> source, bool enable = true)
          {
              source.GetComponents<Renderer>((renderer) =>
              {
                  //if renderer does not exist, the collection will return null
                  renderer.enabled = enable;
              });
          }

          #region Transform

          /// <summary>
          /// Goes through GameObjectToTransfroms, so the result is a list with optional null
          /// removal.
          /// </summary>
          public static IEnumerable<Transform> ToTransforms(this IEnumerable<GameObject> gameObjects,
              bool removeNull = false)
          {
              return GameObjectUtil.GameObjectToTransfroms(gameObjects, removeNull);
          }

          /// <summary>
          /// Lazy: each transform's gameObject is read only when the result is enumerated.
          /// </summary>
          public static IEnumerable<GameObject> ToGameObjects(this IEnumerable<Transform> transforms)
          {
              return transforms.Select((curTransform) => curTransform.gameObject);
          }

          public static IEnumerable<Transform> ToTransforms(this IEnumerable<Component> components)
          {
              return components.Select((curComponent) => curComponent.transform);
          }
          #endregion

          #region GameObject Set

          /// <summary>
          /// DestroyObjectChildren logs when the object has no children.
          /// </summary>
          public static void DestroyChildren(this GameObject gameObject, bool destroyImmediate = false)
          {
              GameObjectUtil.DestroyObjectChildren(gameObject, destroyImmediate);
          }

          public static void RemoveComponentsInChildren<T>(this GameObject sourceObj, bool debugLog = false)
              where T : Component
          {
              GameObjectUtil.RemoveKomponentsInChildren<T>(sourceObj, debugLog);
          }

          public static bool RemoveComponent<T>(this GameObject sourceObj, bool debugLog = false) where T : Component
          {
              return GameObjectUtil.RemoveKomponent<T>(sourceObj, debugLog);
          }

          #endregion

          #region GameObject Utils

          public static void Enable(this GameObject gameObject)
          {
              gameObject.SetActive(true);
          }

          public static void Disable(this GameObject gameObject)
          {
              gameObject.SetActive(false);
          }

          #endregion

          /// <summary>
          /// Returns null when obj has no children. obj itself is in the list only with
          /// includeRootObject.
          /// </summary>
          public static List<GameObject> GetChildren(this GameObject obj, bool includeSubChildren = true,
              bool includeRootObject = false)
          {
              // Forwards without debugLog, so the no-children case returns null without logging.
              return GameObjectUtil.FindChildren(obj, includeSubChildren, includeRootObject);
          }

          public static void ResetTransform(this GameObject gameObject, bool position = true, bool rotation = true, bool scale = true, bool isLocal = false)
          {
              // The flags are passed unchanged to TransformUtil.ResetTransform.
              TransformUtil.ResetTransform(gameObject.transform, position, rotation, scale, isLocal);
          }
      }
  }

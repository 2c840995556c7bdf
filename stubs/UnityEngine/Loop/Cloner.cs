// Stand-in for Unity's Object.Instantiate (engine internals): clones a GameObject hierarchy (or an asset) copying serialized fields and remapping references inside the copy.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (ReferenceEquals(original, null) || original.m_Destroyed)
                throw new ArgumentException("The Object you want to instantiate is null.");

            GameObject sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceGo == null)
            {
                var copy = original.CloneAsset();
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<Object, Object>();
            var root = CloneHierarchy(sourceGo, map);
            root.name = sourceGo.name + "(Clone)";

            // As the engine does, a script that takes serialization callbacks (Odin's serialized
            // behaviours) writes its own data before the copy and reads it back into the clone.
            foreach (var pair in map.ToArray())
            {
                if (pair.Key is Component src && !(src is Transform))
                {
                    (src as ISerializationCallbackReceiver)?.OnBeforeSerialize();
                    SerializedFields.Copy(src, pair.Value, o => o != null && map.TryGetValue(o, out var m) ? m : o);
                    (pair.Value as ISerializationCallbackReceiver)?.OnAfterDeserialize();
                }
            }

            var sourceT = sourceGo.transform;
            var rootT = root.transform;
            bool activeSelf = sourceGo.activeSelf;
            if (parent != null)
            {
                rootT.SetParent(parent, false);
                if (position.HasValue)
                {
                    rootT.position = position.Value;
                    rootT.rotation = rotation ?? Quaternion.identity;
                }
                else if (worldSpace)
                {
                    rootT.position = sourceT.position;
                    rootT.rotation = sourceT.rotation;
                }
            }
            else
            {
                root.m_Scene = SceneManagement.SceneManager.SceneForNewObjects();
                root.m_Scene.AddRoot(root);
                if (position.HasValue)
                {
                    rootT.position = position.Value;
                    rootT.rotation = rotation ?? Quaternion.identity;
                }
                else
                {
                    rootT.localPosition = sourceT.position;
                    rootT.localRotation = sourceT.rotation;
                    if (sourceT.parent != null) rootT.localScale = sourceT.lossyScale;
                }
            }

            root.SetActiveRaw(activeSelf);
            if (root.activeInHierarchy) Lifecycle.ActiveInHierarchyChanged(root, true);

            if (original is Component c) return map[c];
            return root;
        }

        static GameObject CloneHierarchy(GameObject src, Dictionary<Object, Object> map)
        {
            var go = GameObject.CreateDetached(src.name, src.transform is RectTransform);
            map[src] = go;
            go.tag = src.tag;
            go.layer = src.layer;
            go.isStatic = src.isStatic;
            go.hideFlags = src.hideFlags;
            go.SetActiveRaw(false);
            go.transform.CopyLocalFrom(src.transform);
            map[src.transform] = go.transform;
            foreach (var c in src.m_Components.Where(c => !c.m_Destroyed && !(c is Transform)))
            {
                var clone = (Component)Activator.CreateInstance(c.GetType(), true);
                if (clone is Behaviour b && c is Behaviour sb) b.m_Enabled = sb.m_Enabled;
                go.AttachComponent(clone);
                if (!(c is MonoBehaviour)) clone.CopyEngineStateFrom(c);
                map[c] = clone;
            }
            foreach (var child in src.transform.Children())
            {
                if (child.m_Destroyed) continue;
                var cc = CloneHierarchy(child.gameObject, map);
                cc.SetActiveRaw(child.gameObject.activeSelf);
                go.transform.AttachChildRaw(cc.transform);
            }
            return go;
        }
    }
}

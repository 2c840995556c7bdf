// Stand-in for glTFast's GLTFast.GameObjectInstantiator (glTF import library): creates a GameObject per glTF node with its transform and mesh under a parent,
// and a legacy Animation with the file's clips on that parent.
using System.Collections.Generic;
using GLTFast.Logging;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace GLTFast
{
    public class GameObjectInstantiator : IInstantiator
    {
        private readonly Transform _parent;
        private readonly ICodeLogger _logger;
        private readonly InstantiationSettings _settings;

        /// <summary>
        /// The gltf argument is ignored in this stub, unlike glTFast, which keeps it and reads the
        /// import from it while instantiating; here Instantiate is handed the import instead.
        /// </summary>
        public GameObjectInstantiator(GltfImport gltf, Transform parent, ICodeLogger logger = null, InstantiationSettings settings = null)
        {
            _parent = parent;
            _logger = logger;
            _settings = settings ?? new InstantiationSettings();
        }

        public void Instantiate(GltfImport gltf, int sceneIndex)
        {
            var nodes = gltf.Root["nodes"] as JArray ?? new JArray();
            var scene = (gltf.Root["scenes"] as JArray)?[sceneIndex];
            var roots = scene?["nodes"] as JArray;
            if (roots == null)
            {
                // No scene: every node that is nobody's child is a root.
                var children = new HashSet<int>();
                foreach (var node in nodes)
                foreach (var child in node["children"] as JArray ?? new JArray())
                    children.Add((int)child);
                roots = new JArray();
                for (var i = 0; i < nodes.Count; i++)
                    if (!children.Contains(i)) roots.Add(i);
            }
            foreach (var index in roots) CreateNode(gltf, nodes, (int)index, _parent);

            var clips = gltf.GetAnimationClips();
            if (clips.Length == 0) return;
            var animation = _parent.gameObject.AddComponent<Animation>();
            foreach (var clip in clips) animation.AddClip(clip, clip.name);
            animation.clip = clips[0];
        }

        private void CreateNode(GltfImport gltf, JArray nodes, int index, Transform parent)
        {
            var node = nodes[index];
            // Of the settings only Layer is applied in this stub, while glTFast also honours the
            // others, such as the mask of component types to create.
            var go = new GameObject((string)node["name"] ?? $"Node-{index}") { layer = _settings.Layer };
            var t = go.transform;
            t.SetParent(parent, false);
            GltfMath.ReadTransform(node, out var position, out var rotation, out var scale);
            t.localPosition = position;
            t.localRotation = rotation;
            t.localScale = scale;

            if (node["mesh"] != null)
            {
                var mesh = gltf.GetMesh((int)node["mesh"]);
                if (mesh != null)
                {
                    go.AddComponent<MeshFilter>().sharedMesh = mesh;
                    var renderer = go.AddComponent<MeshRenderer>();
                    // Without a generator of its own the import uses glTFast's built-in one (its default PBR material).
                    renderer.sharedMaterial = gltf.MaterialGenerator?.GetDefaultMaterial() ?? new Material(Shader.Find("glTF/PbrMetallicRoughness"));
                }
                else
                {
                    _logger?.Warning($"Mesh {(int)node["mesh"]} of node '{go.name}' could not be read.");
                }
            }

            foreach (var child in node["children"] as JArray ?? new JArray())
                CreateNode(gltf, nodes, (int)child, t);
        }
    }
}

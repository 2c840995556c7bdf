// Stand-in for glTFast's GLTFast.GltfImport (glTF import library): loads a .gltf or .glb file (JSON, embedded or side-by-side buffers) and builds its meshes
// and its animations (legacy clips of the nodes' translation, rotation and scale); materials and textures are not imported.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GLTFast.Loading;
using GLTFast.Logging;
using GLTFast.Materials;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Rendering;

namespace GLTFast
{
    public class GltfImport : IDisposable
    {
        private readonly ICodeLogger _logger;
        private readonly List<byte[]> _buffers = new List<byte[]>();
        private readonly Dictionary<int, Mesh> _meshes = new Dictionary<int, Mesh>();
        private AnimationClip[] _animationClips = Array.Empty<AnimationClip>();

        /// <summary>A channel's target property: the Transform's curves it drives, with the sign each component takes (X is mirrored).</summary>
        private static readonly Dictionary<string, (string Property, float[] Signs)> ChannelTargets = new Dictionary<string, (string, float[])>
        {
            ["translation"] = ("localPosition", new[] { -1f, 1f, 1f }),
            ["rotation"] = ("localRotation", new[] { 1f, -1f, -1f, 1f }),
            ["scale"] = ("localScale", new[] { 1f, 1f, 1f }),
        };

        /// <summary>
        /// The download provider and the defer agent are ignored in this stub; glTFast fetches
        /// files through the provider and uses the agent to spread its work over frames.
        /// </summary>
        public GltfImport(IDownloadProvider downloadProvider = null, object deferAgent = null, IMaterialGenerator materialGenerator = null, ICodeLogger logger = null)
        {
            MaterialGenerator = materialGenerator;
            _logger = logger;
        }

        internal JObject Root { get; private set; }
        internal IMaterialGenerator MaterialGenerator { get; }

        /// <summary>Frames a file's download takes.</summary>
        const int DownloadFrames = 3;

        public bool LoadingDone { get; private set; }
        public bool LoadingError { get; private set; }

        /// <summary>Reads and parses the file at <paramref name="url"/> (a local path or file:// URI); false when it is not a glTF.</summary>
        public async Task<bool> Load(string url, ImportSettings importSettings = null, CancellationToken cancellationToken = default)
        {
            try
            {
                // This stub only reads local files, unlike glTFast, which fetches any URL, web
                // ones included, through its download provider; importSettings is also ignored
                // here, while glTFast applies it.
                var path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? new Uri(url).LocalPath : url;
                var bytes = await Task.Run(() => File.ReadAllBytes(path), cancellationToken).ConfigureAwait(true);
                // glTFast's download provider (a UnityWebRequest it polls once a frame) hands the file over some frames later.
                for (int until = Time.frameCount + DownloadFrames; Time.frameCount < until;) await Task.Yield();
                Parse(bytes, Path.GetDirectoryName(Path.GetFullPath(path)));
                LoadingDone = true;
                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is InvalidDataException || e is Newtonsoft.Json.JsonException || e is FormatException)
            {
                _logger?.Error(e.Message);
                LoadingError = true;
                LoadingDone = true;
                return false;
            }
        }

        private void Parse(byte[] bytes, string directory)
        {
            byte[] binChunk = null;
            string json;
            if (bytes.Length >= 12 && BitConverter.ToUInt32(bytes, 0) == 0x46546C67)
            {
                var length = (int)BitConverter.ToUInt32(bytes, 8);
                var offset = 12;
                json = null;
                while (offset + 8 <= Math.Min(length, bytes.Length))
                {
                    var chunkLength = (int)BitConverter.ToUInt32(bytes, offset);
                    var chunkType = BitConverter.ToUInt32(bytes, offset + 4);
                    if (chunkType == 0x4E4F534A) json = Encoding.UTF8.GetString(bytes, offset + 8, chunkLength);
                    else if (chunkType == 0x004E4942) binChunk = new ArraySegment<byte>(bytes, offset + 8, chunkLength).ToArray();
                    offset += 8 + chunkLength;
                }
                if (json == null) throw new InvalidDataException("GLB file has no JSON chunk.");
            }
            else
            {
                json = Encoding.UTF8.GetString(bytes);
            }

            Root = JObject.Parse(json);
            if (Root["asset"]?["version"] == null) throw new InvalidDataException("Not a glTF asset (asset.version missing).");

            foreach (var buffer in Root["buffers"] as JArray ?? new JArray())
            {
                var uri = (string)buffer["uri"];
                if (uri == null) _buffers.Add(binChunk ?? Array.Empty<byte>());
                else if (uri.StartsWith("data:", StringComparison.Ordinal)) _buffers.Add(Convert.FromBase64String(uri.Substring(uri.IndexOf(',') + 1)));
                else _buffers.Add(File.ReadAllBytes(Path.Combine(directory, Uri.UnescapeDataString(uri))));
            }
            _animationClips = ReadAnimations();
        }

        public Task<bool> InstantiateMainSceneAsync(IInstantiator instantiator, CancellationToken cancellationToken = default)
        {
            if (Root == null) return Task.FromResult(false);
            var scene = (int?)Root["scene"] ?? 0;
            instantiator.Instantiate(this, scene);
            return Task.FromResult(true);
        }

        /// <summary>The file's animations in its order: a legacy clip each, with its channels' curves on the paths of their nodes below
        /// the root the scene is instantiated under.</summary>
        public AnimationClip[] GetAnimationClips() => _animationClips;

        private AnimationClip[] ReadAnimations()
        {
            var animations = Root["animations"] as JArray ?? new JArray();
            var clips = new AnimationClip[animations.Count];
            for (var a = 0; a < clips.Length; a++)
            {
                var clip = clips[a] = new AnimationClip { name = (string)animations[a]["name"] ?? $"Animation-{a}", legacy = true };
                foreach (var channel in animations[a]["channels"] as JArray ?? new JArray())
                {
                    var target = channel["target"];
                    if (target?["node"] == null || !ChannelTargets.TryGetValue((string)target["path"] ?? "", out var property)) continue;
                    var sampler = animations[a]["samplers"][(int)channel["sampler"]];
                    var times = ReadFloats((int)sampler["input"], 1);
                    var components = property.Signs.Length;
                    var values = ReadFloats((int)sampler["output"], components);
                    var interpolation = (string)sampler["interpolation"] ?? "LINEAR";
                    for (var c = 0; c < components; c++)
                    {
                        float Value(int element) => property.Signs[c] * values[element * components + c];
                        var keys = new Keyframe[times.Length];
                        for (var k = 0; k < keys.Length; k++)
                            // A cubic spline's output holds in-tangent, value and out-tangent per key.
                            keys[k] = interpolation == "CUBICSPLINE" ? new Keyframe(times[k], Value(3 * k + 1), Value(3 * k), Value(3 * k + 2))
                                : new Keyframe(times[k], Value(k), interpolation == "STEP" ? float.PositiveInfinity : 0f, interpolation == "STEP" ? float.PositiveInfinity : 0f);
                        if (interpolation == "LINEAR")
                            for (var k = 0; k + 1 < keys.Length; k++)
                            {
                                var slope = (keys[k + 1].value - keys[k].value) / (keys[k + 1].time - keys[k].time);
                                keys[k].outTangent = slope;
                                keys[k + 1].inTangent = slope;
                            }
                        clip.SetCurve(NodePath((int)target["node"]), typeof(Transform), property.Property + "." + "xyzw"[c], new AnimationCurve(keys));
                    }
                }
            }
            return clips;
        }

        /// <summary>The node's path of names from its scene's root node.</summary>
        private string NodePath(int index)
        {
            var nodes = (JArray)Root["nodes"];
            var name = (string)nodes[index]["name"] ?? $"Node-{index}";
            for (var parent = 0; parent < nodes.Count; parent++)
                if ((nodes[parent]["children"] as JArray)?.Any(child => (int)child == index) == true) return NodePath(parent) + "/" + name;
            return name;
        }

        internal Mesh GetMesh(int index)
        {
            if (_meshes.TryGetValue(index, out var cached)) return cached;
            var meshJson = (Root["meshes"] as JArray)?[index];
            if (meshJson == null) return null;
            var vertices = new List<Vector3>();
            var normals = new List<Vector3>();
            var uvs = new List<Vector2>();
            var triangles = new List<int>();
            foreach (var primitive in meshJson["primitives"] as JArray ?? new JArray())
            {
                var mode = (int?)primitive["mode"] ?? 4;
                var attributes = primitive["attributes"];
                // Primitives that are not triangle lists are skipped in this stub, and all the
                // others are merged into one submesh; glTFast also imports other primitive modes
                // and gives primitives their own submeshes and materials.
                if (mode != 4 || attributes?["POSITION"] == null) continue;
                var baseVertex = vertices.Count;
                var positions = ReadFloats((int)attributes["POSITION"], 3);
                for (var i = 0; i < positions.Length / 3; i++) vertices.Add(new Vector3(-positions[3 * i], positions[3 * i + 1], positions[3 * i + 2]));
                var count = positions.Length / 3;
                // Only positions, normals and the first UV set are read in this stub; glTFast also
                // imports tangents, vertex colors, further UV sets, skins and morph targets.
                if (attributes["NORMAL"] != null)
                {
                    var n = ReadFloats((int)attributes["NORMAL"], 3);
                    for (var i = 0; i < count; i++) normals.Add(new Vector3(-n[3 * i], n[3 * i + 1], n[3 * i + 2]));
                }
                if (attributes["TEXCOORD_0"] != null)
                {
                    var uv = ReadFloats((int)attributes["TEXCOORD_0"], 2);
                    for (var i = 0; i < count; i++) uvs.Add(new Vector2(uv[2 * i], 1 - uv[2 * i + 1]));
                }
                var indices = primitive["indices"] != null ? ReadIndices((int)primitive["indices"]) : Sequence(count);
                // Mirroring X flips the winding, so each triangle is reversed.
                for (var i = 0; i + 2 < indices.Length; i += 3)
                {
                    triangles.Add(baseVertex + indices[i]);
                    triangles.Add(baseVertex + indices[i + 2]);
                    triangles.Add(baseVertex + indices[i + 1]);
                }
            }
            if (vertices.Count == 0) return null;
            var mesh = new Mesh { name = (string)meshJson["name"] ?? $"Mesh-{index}" };
            if (vertices.Count > 65535) mesh.indexFormat = IndexFormat.UInt32;
            mesh.SetVertices(vertices);
            if (normals.Count == vertices.Count) mesh.SetNormals(normals);
            if (uvs.Count == vertices.Count) mesh.SetUVs(0, uvs);
            mesh.triangles = triangles.ToArray();
            if (normals.Count != vertices.Count) mesh.RecalculateNormals();
            mesh.RecalculateBounds();
            _meshes[index] = mesh;
            return mesh;
        }

        private static int[] Sequence(int count)
        {
            var result = new int[count];
            for (var i = 0; i < count; i++) result[i] = i;
            return result;
        }

        private (byte[] Data, int Offset, int Stride, int Count, int ComponentType, bool Normalized) Accessor(int index, int components)
        {
            // Sparse accessors are read here without their sparse substitutions, unlike glTFast,
            // which applies them.
            var accessor = Root["accessors"][index];
            var count = (int)accessor["count"];
            var componentType = (int)accessor["componentType"];
            var normalized = (bool?)accessor["normalized"] ?? false;
            if (accessor["bufferView"] == null) return (new byte[ComponentSize(componentType) * components * count], 0, ComponentSize(componentType) * components, count, componentType, normalized);
            var view = Root["bufferViews"][(int)accessor["bufferView"]];
            var data = _buffers[(int)view["buffer"]];
            var offset = ((int?)view["byteOffset"] ?? 0) + ((int?)accessor["byteOffset"] ?? 0);
            var stride = (int?)view["byteStride"] ?? ComponentSize(componentType) * components;
            return (data, offset, stride, count, componentType, normalized);
        }

        private float[] ReadFloats(int accessorIndex, int components)
        {
            var (data, offset, stride, count, type, normalized) = Accessor(accessorIndex, components);
            var size = ComponentSize(type);
            var result = new float[count * components];
            for (var i = 0; i < count; i++)
            for (var c = 0; c < components; c++)
            {
                var at = offset + i * stride + c * size;
                result[i * components + c] = type switch
                {
                    5126 => BitConverter.ToSingle(data, at),
                    5121 => normalized ? data[at] / 255f : data[at],
                    5123 => normalized ? BitConverter.ToUInt16(data, at) / 65535f : BitConverter.ToUInt16(data, at),
                    5120 => normalized ? Math.Max((sbyte)data[at] / 127f, -1f) : (sbyte)data[at],
                    5122 => normalized ? Math.Max(BitConverter.ToInt16(data, at) / 32767f, -1f) : BitConverter.ToInt16(data, at),
                    _ => throw new InvalidDataException($"Accessor component type {type} is not supported.")
                };
            }
            return result;
        }

        private int[] ReadIndices(int accessorIndex)
        {
            var (data, offset, stride, count, type, _) = Accessor(accessorIndex, 1);
            var result = new int[count];
            for (var i = 0; i < count; i++)
            {
                var at = offset + i * stride;
                result[i] = type switch
                {
                    5121 => data[at],
                    5123 => BitConverter.ToUInt16(data, at),
                    5125 => (int)BitConverter.ToUInt32(data, at),
                    _ => throw new InvalidDataException($"Index component type {type} is not supported.")
                };
            }
            return result;
        }

        private static int ComponentSize(int componentType) => componentType switch
        {
            5120 => 1,
            5121 => 1,
            5122 => 2,
            5123 => 2,
            5125 => 4,
            5126 => 4,
            _ => 4
        };

        public void Dispose()
        {
            // This stub only drops its cached meshes and buffers, while glTFast destroys the
            // meshes, materials and textures it created.
            _meshes.Clear();
            _buffers.Clear();
        }
    }
}

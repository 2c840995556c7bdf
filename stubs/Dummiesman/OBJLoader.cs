// Stand-in for Dummiesman's OBJLoader (OBJ import plug-in, in the project's asynchronous form): parses a Wavefront OBJ file off the main thread and builds GameObjects with meshes on it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Rendering;

namespace Dummiesman
{
    public class OBJLoader
    {
        private sealed class ObjObject
        {
            public string Name;
            public readonly List<Vector3> Vertices = new List<Vector3>();
            public readonly List<Vector3> Normals = new List<Vector3>();
            public readonly List<Vector2> Uvs = new List<Vector2>();
            public readonly List<int> Triangles = new List<int>();
            public readonly Dictionary<(int, int, int), int> VertexLookup = new Dictionary<(int, int, int), int>();
        }

        private readonly Action<GameObject> _rootObjectCreated;
        private readonly Shader _defaultShader;
        private readonly CancellationTokenSource _cancellation = new CancellationTokenSource();
        private volatile float _parseProgress;

        /// <param name="rootObjectCreated">Called with the root object as soon as it exists.</param>
        /// <param name="importId">Id of the import this loader serves.</param>
        /// <param name="defaultShader">Shader of the material given to every mesh.</param>
        public OBJLoader(Action<GameObject> rootObjectCreated, int importId, Shader defaultShader)
        {
            _rootObjectCreated = rootObjectCreated;
            ImportId = importId;
            _defaultShader = defaultShader;
        }

        public int ImportId { get; }
        public int LayerIndex { get; set; }
        public string RootDisplayPath { get; set; }

        /// <summary>Called with the root object once every object has been created.</summary>
        public Action<GameObject> ObjectLoaded { get; set; }

        public float ParseFileProgress => _parseProgress;
        public bool ParseFileDone { get; private set; }
        public bool ObjCreateDone { get; private set; }

        public void Cancel() => _cancellation.Cancel();

        /// <summary>Parses <paramref name="path"/> in the background, then creates the objects on the calling (main) thread.</summary>
        public async Task Load(string path, Func<string, GameObject> createGameObject)
        {
            var token = _cancellation.Token;
            var objects = await Task.Run(() => Parse(path, token), token).ConfigureAwait(true);
            ParseFileDone = true;
            if (token.IsCancellationRequested) return;

            var root = createGameObject(string.IsNullOrEmpty(RootDisplayPath) ? Path.GetFileNameWithoutExtension(path) : RootDisplayPath);
            root.layer = LayerIndex;
            _rootObjectCreated?.Invoke(root);

            var material = _defaultShader != null ? new Material(_defaultShader) : null;
            foreach (var obj in objects)
            {
                if (token.IsCancellationRequested) return;
                if (obj.Triangles.Count == 0) continue;
                var child = createGameObject(obj.Name);
                child.layer = LayerIndex;
                child.transform.SetParent(root.transform, false);
                var mesh = new Mesh { name = obj.Name };
                if (obj.Vertices.Count > 65535) mesh.indexFormat = IndexFormat.UInt32;
                mesh.SetVertices(obj.Vertices);
                if (obj.Normals.Count == obj.Vertices.Count) mesh.SetNormals(obj.Normals);
                if (obj.Uvs.Count == obj.Vertices.Count) mesh.SetUVs(0, obj.Uvs);
                mesh.triangles = obj.Triangles.ToArray();
                if (obj.Normals.Count != obj.Vertices.Count) mesh.RecalculateNormals();
                mesh.RecalculateBounds();
                child.AddComponent<MeshFilter>().sharedMesh = mesh;
                var renderer = child.AddComponent<MeshRenderer>();
                if (material != null) renderer.sharedMaterial = material;
            }

            ObjCreateDone = true;
            ObjectLoaded?.Invoke(root);
        }

        private List<ObjObject> Parse(string path, CancellationToken token)
        {
            var positions = new List<Vector3>();
            var normals = new List<Vector3>();
            var uvs = new List<Vector2>();
            var objects = new List<ObjObject>();
            ObjObject current = null;
            var length = Math.Max(1, new FileInfo(path).Length);
            long read = 0;

            foreach (var rawLine in File.ReadLines(path))
            {
                token.ThrowIfCancellationRequested();
                read += rawLine.Length + 1;
                _parseProgress = Math.Min(1f, (float)read / length);
                var line = rawLine.Trim();
                if (line.Length == 0 || line[0] == '#') continue;
                var parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                // Lines such as mtllib and usemtl match no case, so no materials are read and
                // every mesh gets the one default-shader material; Dummiesman's OBJLoader loads
                // the MTL library and gives each usemtl group its own material.
                switch (parts[0])
                {
                    case "v":
                        // OBJ is right-handed; Unity is left-handed, so X is mirrored.
                        positions.Add(new Vector3(-F(parts, 1), F(parts, 2), F(parts, 3)));
                        break;
                    case "vn":
                        normals.Add(new Vector3(-F(parts, 1), F(parts, 2), F(parts, 3)));
                        break;
                    case "vt":
                        uvs.Add(new Vector2(F(parts, 1), F(parts, 2)));
                        break;
                    case "o":
                    case "g":
                        current = new ObjObject { Name = parts.Length > 1 ? string.Join(" ", parts, 1, parts.Length - 1) : "default" };
                        objects.Add(current);
                        break;
                    case "f":
                        if (current == null)
                        {
                            current = new ObjObject { Name = "default" };
                            objects.Add(current);
                        }
                        var corners = new int[parts.Length - 1];
                        for (var i = 1; i < parts.Length; i++) corners[i - 1] = Corner(current, parts[i], positions, normals, uvs);
                        // Fan triangulation, wound the other way round because of the mirrored X.
                        for (var i = 1; i + 1 < corners.Length; i++)
                        {
                            current.Triangles.Add(corners[0]);
                            current.Triangles.Add(corners[i + 1]);
                            current.Triangles.Add(corners[i]);
                        }
                        break;
                }
            }
            _parseProgress = 1f;
            return objects;
        }

        private static int Corner(ObjObject obj, string token, List<Vector3> positions, List<Vector3> normals, List<Vector2> uvs)
        {
            var ids = token.Split('/');
            var v = Index(ids[0], positions.Count);
            var t = ids.Length > 1 && ids[1].Length > 0 ? Index(ids[1], uvs.Count) : -1;
            var n = ids.Length > 2 && ids[2].Length > 0 ? Index(ids[2], normals.Count) : -1;
            if (obj.VertexLookup.TryGetValue((v, t, n), out var existing)) return existing;
            var index = obj.Vertices.Count;
            obj.Vertices.Add(positions[v]);
            if (n >= 0) obj.Normals.Add(normals[n]);
            if (t >= 0) obj.Uvs.Add(uvs[t]);
            obj.VertexLookup[(v, t, n)] = index;
            return index;
        }

        private static int Index(string text, int count)
        {
            var i = int.Parse(text, CultureInfo.InvariantCulture);
            return i < 0 ? count + i : i - 1;
        }

        private static float F(string[] parts, int index) =>
            index < parts.Length ? float.Parse(parts[index], NumberStyles.Float, CultureInfo.InvariantCulture) : 0f;
    }
}

// Stand-in for glTFast's coordinate conversion (glTF import library): glTF is right-handed, Unity left-handed, so X is mirrored.
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace GLTFast
{
    internal static class GltfMath
    {
        public static void ReadTransform(JToken node, out Vector3 position, out Quaternion rotation, out Vector3 scale)
        {
            position = Vector3.zero;
            rotation = Quaternion.identity;
            scale = Vector3.one;
            if (node["matrix"] is JArray m && m.Count == 16)
            {
                // Column-major; decompose the TRS of an affine matrix without shear.
                var c0 = new Vector3((float)m[0], (float)m[1], (float)m[2]);
                var c1 = new Vector3((float)m[4], (float)m[5], (float)m[6]);
                var c2 = new Vector3((float)m[8], (float)m[9], (float)m[10]);
                var t = new Vector3((float)m[12], (float)m[13], (float)m[14]);
                scale = new Vector3(c0.magnitude, c1.magnitude, c2.magnitude);
                var forward = c2 / (scale.z == 0 ? 1 : scale.z);
                var up = c1 / (scale.y == 0 ? 1 : scale.y);
                var r = Quaternion.LookRotation(forward, up);
                position = new Vector3(-t.x, t.y, t.z);
                rotation = new Quaternion(r.x, -r.y, -r.z, r.w);
                return;
            }
            if (node["translation"] is JArray tr && tr.Count == 3)
                position = new Vector3(-(float)tr[0], (float)tr[1], (float)tr[2]);
            if (node["rotation"] is JArray ro && ro.Count == 4)
                rotation = new Quaternion((float)ro[0], -(float)ro[1], -(float)ro[2], (float)ro[3]);
            if (node["scale"] is JArray sc && sc.Count == 3)
                scale = new Vector3((float)sc[0], (float)sc[1], (float)sc[2]);
        }
    }
}

// Stand-in for glTFast's GLTFast.Materials.IMaterialGenerator (glTF import library): creates Unity materials for glTF materials.
using UnityEngine;

namespace GLTFast.Materials
{
    public interface IMaterialGenerator
    {
        Material GetDefaultMaterial();
    }
}

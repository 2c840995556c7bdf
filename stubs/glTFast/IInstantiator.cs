// Stand-in for glTFast's GLTFast.IInstantiator (glTF import library): turns the loaded scene into engine objects.
namespace GLTFast
{
    public interface IInstantiator
    {
        void Instantiate(GltfImport gltf, int sceneIndex);
    }
}

// Stand-in for GPU Instancer's GPUInstancerPrefabManager (GPU instanced rendering plug-in): the manager of prefab prototypes.
namespace GPUInstancer
{
    public class GPUInstancerPrefabManager : GPUInstancerManager
    {
    }
}

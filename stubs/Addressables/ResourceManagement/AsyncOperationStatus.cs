// Stand-in for Unity Addressables' UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationStatus (asset loading package): state of an operation.
namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus
    {
        None,
        Succeeded,
        Failed
    }
}

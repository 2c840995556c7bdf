// Stand-in for Infinity Code Online Maps' OnlineMapsControlBaseDynamicMesh (map plug-in): a control drawing the map as a mesh; raises OnUpdateMeshAfter when the map changes.
using System;

public abstract class OnlineMapsControlBaseDynamicMesh : OnlineMapsControlBase
{
    public event Action OnUpdateMeshAfter;

    internal void RaiseMeshUpdated() => OnUpdateMeshAfter?.Invoke();
}

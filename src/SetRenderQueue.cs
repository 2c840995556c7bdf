/*
 * On Awake, assigns a render queue to each material on this object's renderer, taking values in
 * order from m_queues.
 */
using UnityEngine;

// Set render queue of attached renderer's materials
[AddComponentMenu("Rendering/SetRenderQueue")]
public class SetRenderQueue : MonoBehaviour
{
    [SerializeField] protected int[] m_queues = new int[] { 3000 };

    protected void Awake()
    {
        // In Unity, Renderer.materials gives this renderer's own material instances.
        Material[] materials = GetComponent<Renderer>().materials;

        // Stops at the shorter array, so extra materials keep their own queues.
        for (int i = 0; (i < materials.Length && i < m_queues.Length); i++)
        {
            materials[i].renderQueue = m_queues[i];
        }
    }
}

/*
 * A MonoBehaviour with a Zenject placeholder factory, so the DI container can create instances.
 */
using UnityEngine;
using Zenject;

namespace CalriNia.ARES.Systems.ObjectInteraction.CompareTool
{
    public class ComparingPanel : MonoBehaviour
    {
        public class Factory : PlaceholderFactory<ComparingPanel>
        { }
    }
}

/*
 * An empty MonoBehaviour whose nested Factory lets Zenject create panel instances by injection.
 */
using Zenject;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.StackTool
{
    public class StackingPanel : MonoBehaviour
    {
        public class Factory : PlaceholderFactory<StackingPanel>
        {

        }
    }
}

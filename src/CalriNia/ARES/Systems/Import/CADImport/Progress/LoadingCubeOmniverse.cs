/*
 * On Start, places its object one unit ahead of the main camera and turns it only about the
 * vertical axis, the same placement ARESObjectLoader uses for a lone loader.
 */
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.ARES.Systems.Import.CADImport.Progress
{
    public class LoadingCubeOmniverse : MonoBehaviour
    {
        void Start()
        {
            var head = CameraCache.Main.transform;
            var spawn = head.position + head.forward * 1;
            var dir = spawn - head.position;
            var up = head.up;

            var rotation = Quaternion.LookRotation(dir, up);

            transform.position = spawn;
            transform.rotation = new Quaternion(0, rotation.y, 0, rotation.w);
        }
    }
}

/*
 * Static slots holding a shared shader and layer; nothing here assigns them.
 */
using CalriNia.VeldeLin.Utilities.UnityEngineUtils;
using UnityEngine;

namespace Unity.Formats.USD
{
    public class USDImporterVariables
    {
        public static Shader DefaultShader;
        public static UnityLayer UnityLayer;
    }
}

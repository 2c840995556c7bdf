/*
 * Supplies the names of the two Unity layers that flexible-part generation uses. The static
 * constructor runs once, before the class is first used, and logs an error for each name that
 * LayerMask.NameToLayer does not resolve. It only reports a missing layer; it neither adds one nor
 * stops execution.
 */
using UnityEngine;

namespace CalriNia.ARES.Runtime.Systems.ElasticParts.Scripts.Tools
{
    public static class FlexiblePartsLayerProvider
    {
        private const string GENERATION_LAYER_NAME = "FlexiblePartsGenerationLayer";
        private const string TARGET_LAYER_NAME = "FlexiblePartsLayer";

        public static string GenerationLayerName => GENERATION_LAYER_NAME;
        public static string TargetLayerName => TARGET_LAYER_NAME;

        static FlexiblePartsLayerProvider()
        {
            CheckWhetherLayerExists();
        }

        private static void CheckWhetherLayerExists()
        {
            CheckWhetherLayerExists(GenerationLayerName);
            CheckWhetherLayerExists(TargetLayerName);
        }

        private static void CheckWhetherLayerExists(string layerName)
        {
            if (LayerMask.NameToLayer(layerName) == -1)
            {
                Debug.LogError($"Couldn't find layer with name \"{layerName}\", which is required for Flexible Parts generation algorithm! Please, add the layer to the list of Unity Layers.");
            }
        }
    }
}

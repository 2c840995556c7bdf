// Stand-in for Unity USD's import enums (USD importer package): handedness conversion, material import mode and the importer's layer.
namespace Unity.Formats.USD
{
    public enum BasisTransformation
    {
        None,
        FastWithNegativeScale,
        SlowAndSafe,
        SlowAndSafeAsFBX
    }

    public enum MaterialImportMode
    {
        None,
        ImportDisplayColor,
        ImportPreviewSurface
    }

    public enum USDImporterVariables
    {
        /// <summary>Layer given to imported objects (Unity's default layer).</summary>
        UnityLayer = 0
    }
}

/*
 * Supplies the CAD and 3D model extensions that BaseExtensionFilter uses to keep only model files
 * in a listing.
 */
using System.Collections.Generic;

namespace CalriNia.ARES.Systems.FileBrowser
{
    public class CadModelExtensionFilter : BaseExtensionFilter
    {
        /// <summary>
        /// Entries are lowercase with a leading dot, and the base filter lowercases both sides
        /// before it compares them.
        /// </summary>
        static readonly List<string> _fileExtensions = new()
        {
            ".obj", ".fbx", ".jt", ".manifest", ".peldevik", ".gltf", ".glb", ".stl",
            ".usd", ".usda", ".usdc",
            ".ipt", ".iam", ".catpart", ".catproduct", ".prt", ".stp", ".step",
            ".sldprt", ".sldasm", ".asm", ".par", ".psm", ".ifc"
        };

        public override IReadOnlyList<string> FileExtensions => _fileExtensions.AsReadOnly();
    }
}

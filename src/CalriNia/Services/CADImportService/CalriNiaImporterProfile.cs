using System.Collections.Generic;
using UnityEngine;

namespace CalriNia.Services.CADImportService
{
    public class CalriNiaImporterProfile
    {
        /// <summary>
        /// Finds the default shader based on a list of default shaders
        /// that must be used as fallback without file extensions
        /// </summary>
        /// <returns>The default shader or null on failure</returns>
        public static Shader FindDefaultShader()
        {
            Shader shader = null;

            // Tries the names in list order and returns the first shader present in the build,
            // since Shader.Find yields null for missing ones. If none is found, it logs an error
            // and returns null.
            foreach (var defaultShader in DefaultShaders)
            {
                shader = Shader.Find(defaultShader);

                if (shader)
                {
                    return shader;
                }
            }

            Debug.LogError("Default shader not found!");
            return shader;
        }

        public static Material FindDefaultMaterial()
        {
            var shader = FindDefaultShader();

            if (shader != null)
            {
                // A new Material is created on every call.
                return new Material(shader);
            }

            Debug.LogError("Default shader not found!");
            return null;
        }
        
        /// <summary>
        /// A list of default shaders
        /// </summary>
        public static readonly IReadOnlyList<string> DefaultShaders = new List<string>
        {
            "Universal Render Pipeline/Lit",
            "Mixed Reality Toolkit/Standard",
            "Standard"
        };
    }
}

/*
 * Groups an import identifier and its file with the root GameObjects produced for post-processing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CalriNia.VeldeLin.Definitions.GeneralImportService
{
    public class PostProcedureContainer
    {
        public readonly int ImportID;
        public readonly Definitions.FileIOService.ICalriNiaFile File;
        public List<GameObject> RootGameObjects = new List<GameObject>();

        public PostProcedureContainer(int importID, Definitions.FileIOService.ICalriNiaFile file)
        {
            ImportID = importID;
            File = file;
        }
        /// <summary>
        /// Chains to the first constructor, then replaces the default empty list with the given
        /// one, which is stored by reference.
        /// </summary>
        public PostProcedureContainer(int importID, Definitions.FileIOService.ICalriNiaFile file, List<GameObject> rootGameObjects) : this(importID, file)
        {
            RootGameObjects = rootGameObjects;
        }
    }
}

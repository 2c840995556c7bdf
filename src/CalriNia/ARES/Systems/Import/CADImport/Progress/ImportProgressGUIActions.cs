/*
 * Holds the delegates through which the import progress GUI reports loader and user events to
 * subscribers. Each delegate is keyed by import id. The KeyValuePair variants pair that id with
 * the user's chosen option index, and Mirror takes the axis as a second argument.
 */
using System;
using System.Collections.Generic;
using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;

namespace CalriNia.ARES.Systems.Import.CADImport.Progress
{
    public class ImportProgressGUIActions : CalriNiaGUIActions
    {
        public Action<int, Vector3, Quaternion> ReleaseLoader;

        public Action<int> FinishedLoader; 
        
        public Action<object> OnObjectHandlerIsPicked;
        public Action<object> OnObjectHandlerIsPlaced;

        public Action<int> ConfirmImport;
        public Action<int> CancelImporting;
        public Action<int> DeleteImportedObject;
        public Action<KeyValuePair<int, int>> ApplyImportedScale;
        public Action<KeyValuePair<int, int>> ApplyUpVector;
        public Action<KeyValuePair<int, int>> ApplyImportUnit;
        public Action<KeyValuePair<int, int>> ApplyPivot;
        public Action<int> PreviewScale;
        public Action<int, MirrorAxis> Mirror;
    }
}

/*
 * Tracks one file's local import: the FileImportEventArgs given at construction, a clamped
 * progress value, the imported root transforms, and state fields that SceneFileInfo updates.
 * ImportID, FullDisplayPath and Extension are read through ImportArgs on each access.
 */
using System;
using System.Collections.Generic;
using CalriNia.VeldeLin.Definitions.GeneralImportService;
using UnityEngine;
using UnityEngine.Serialization;
using CalriNia.VeldeLin.Definitions.SceneManagement;
using CalriNia.VeldeLin.Utilities;
using Action = System.Action;

namespace CalriNia.ARES.Systems.SceneManagement
{
    [Serializable]
    public class SceneFileContainer
    {
        [SerializeField]    private float                _progress;
        /// <summary>
        /// Serialized and initialised empty, so HasRoot stays false until roots are added or the
        /// list is replaced.
        /// </summary>
        [SerializeField]    private List<Transform>      _roots = new List<Transform>();

        /// <summary>
        /// The setter clamps to 0..1, so 1.3 is stored as 1 and -0.2 as 0.
        /// </summary>
        public float                                        Progress              { get => _progress; set => _progress = Mathf.Clamp(value, 0, 1); }
        public int                                          ImportID              => ImportArgs.ImportId;
        public List<Transform>                              Roots                 { get => _roots; set => _roots = value; }
        /// <summary>
        /// Get-only; only the constructor sets it.
        /// </summary>
        public FileImportEventArgs                          ImportArgs            { get; }
        public SourceImportStates                           OriginalStates        { get; set; }
        public string                                       FullDisplayPath       => ImportArgs.File.FullDisplayPath;
        public string                                       Extension             => ImportArgs.File.Extension;
        public bool                                         HasRoot               => Roots.Count > 0;
        public ContainerState                               CurrentState          { get; set; }
        public CalriNia.VeldeLin.Utilities.TypeUtils.UpVector                           UpVector              { get; set; } = CalriNia.VeldeLin.Utilities.TypeUtils.UpVector.Y;

        public SceneFileContainer(FileImportEventArgs importArgs)
        {
            ImportArgs = importArgs;
        }
    }

}

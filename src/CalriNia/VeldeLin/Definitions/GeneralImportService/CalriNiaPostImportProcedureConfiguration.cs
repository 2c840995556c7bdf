/*
 * Defines the inspector-editable settings for one post-import procedure. At runtime the import
 * service creates one instance of the configured procedure type for each configuration entry,
 * using Activator.CreateInstance.
 */
using CalriNia.VeldeLin.Utilities.InterfaceUtils;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.VeldeLin.Definitions.GeneralImportService
{
    public abstract class CalriNiaPostImportProcedureConfiguration : ScriptableObject
    {
        /// <summary>
        /// The Implements attribute limits the inspector picker to types that implement
        /// ICalriNiaPostImportProcedure, so the import service's cast of the created instance
        /// succeeds.
        /// </summary>
        [SerializeField]
        [Implements(typeof(ICalriNiaPostImportProcedure), TypeGrouping.None)]
        [Tooltip("Post import procedure type to instantiate at runtime.")]
        private SystemType _postImportProcedure;
        
        [SerializeField]
        [Tooltip("Post import procedure type to instantiate at runtime.")]
        private bool _continueOnFailed;

        /// <summary>
        /// Returns the full name of the concrete configuration subclass, not the procedure type.
        /// </summary>
        public string Name => GetType().ToString();
        /// <summary>
        /// Virtual, so a subclass can return a fixed procedure type instead of the serialized one.
        /// </summary>
        public virtual SystemType PostImportProcedureImplementation => _postImportProcedure;
        public bool ContinueOnFailed => _continueOnFailed;
    }
}

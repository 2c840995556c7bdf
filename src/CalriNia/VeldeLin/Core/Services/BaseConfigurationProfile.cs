using System;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.VeldeLin.Core.Services
{
    /// <summary>
    /// Abstract class for any <see cref="BaseVeldeLinService"/> configuration.
    /// This class only contains a reference to the concrete <see cref="SystemType"/>
    /// implementation of the target <see cref="BaseVeldeLinService"/> to instantiate at
    /// runtime and a reference to the initialization priority of the service.
    /// </summary>
    public abstract class BaseCalnoDexServiceConfiguration : ScriptableObject
    {
        /// <summary>
        /// Flag to indicate whether this <see cref="BaseCalnoDexServiceConfiguration" />
        /// is custom or default.
        /// </summary>
        public bool IsCustomConfiguration => _isCustomConfiguration;

        /// <summary>
        /// Defaults to true, so a newly created asset counts as custom until this flag is cleared
        /// in the inspector.
        /// </summary>
        [SerializeField]
        private bool _isCustomConfiguration = true;

        /// <summary>
        /// The structure used in the handle the configuration of the target <see cref="BaseVeldeLinService"/>.
        /// </summary>
        public VeldeLinServiceConfiguration AppServiceConfiguration
        {
            get => _appServiceConfiguration;
            // The setter replaces the whole struct. Because it is a value type, the getter hands
            // out a copy, and the struct has no setters for editing it in place.
            set => _appServiceConfiguration = value;
        }

        /// <summary>
        /// Holds the implementation type, name, priority and profile for the service. Until set,
        /// priority is 0 and both dispatcher flags are false.
        /// </summary>
        [SerializeField]
        private VeldeLinServiceConfiguration _appServiceConfiguration;

        /// <summary>
        /// Flag used to allow the Main thread dispatcher to be enabled
        /// right before the service attempts initialization.
        /// </summary>
        public bool StartMainThreadDispatcherDuringInitialization => _startMainThreadDispatcherDuringInitialization;

        /// <summary>
        /// False by default, so the dispatcher is started before initialization only when this is
        /// ticked. It is separate from the flag of the same name inside AppServiceConfiguration,
        /// and nothing here keeps the two in step.
        /// </summary>
        [SerializeField]
        private bool _startMainThreadDispatcherDuringInitialization;

        /// <summary>
        /// Flag used to stop the Main thread dispatcher once the service
        /// is fully initialized.
        /// </summary>
        public bool StopMainThreadDispatcherAfterInitialization => _stopMainThreadDispatcherAfterInitialization;

        /// <summary>
        /// False by default. Together with the start flag, it brackets initialization: start
        /// before, stop once the service is fully initialized.
        /// </summary>
        [SerializeField]
        private bool _stopMainThreadDispatcherAfterInitialization;
    }

    /// <summary>
    /// A struct to handle the initialization settings of the target <see cref="BaseVeldeLinService"/>.
    /// </summary>
    [Serializable]
    public struct VeldeLinServiceConfiguration {
        #region Constructors
        
        /// <summary>
        /// Parameterized constructor to instantiate required members.
        /// </summary>
        /// <param name="appServiceImplementationType">
        /// The concrete <see cref="SystemType"/> of the target <see cref="BaseVeldeLinService"/>
        /// </param>
        /// <param name="appServiceName">The name of the target <see cref="BaseVeldeLinService"/></param>
        /// <param name="initializationPriority">
        /// The initialization priority of this target <see cref="BaseVeldeLinService"/>
        /// </param>
        /// <param name="configurationProfile">
        /// The <see cref="ScriptableObject"/> used to hold the configuration information
        /// of this target <see cref="BaseVeldeLinService"/>
        /// </param>
        /// <param name="startMainThreadDispatcherDuringInitialization">
        /// Should the Main thread dispatcher be enabled during the target <see cref="BaseVeldeLinService"/> initialization?
        /// </param>
        /// <param name="stopMainThreadDispatcherAfterInitialization">
        /// Should the Main thread dispatcher be disabled after the target <see cref="BaseVeldeLinService"/> initialization?
        /// </param>
        /// <param name="writeDebugOutput">Should the target <see cref="BaseVeldeLinService"/> debug output?</param>
        public VeldeLinServiceConfiguration(SystemType appServiceImplementationType, string appServiceName,
            uint initializationPriority, ScriptableObject configurationProfile,
            bool startMainThreadDispatcherDuringInitialization,
            bool stopMainThreadDispatcherAfterInitialization, bool writeDebugOutput = false)
        {
            // Every field is assigned here because a struct constructor must set all fields.
            _appServiceImplementationType = appServiceImplementationType;
            _appServiceName = appServiceName;
            // Unsigned, so a priority can never be negative. Zero is the smallest value it can
            // hold.
            _initializationPriority = initializationPriority;
            // Stored as given, null included. The struct does not check it.
            _configurationProfile = configurationProfile;
            // These two flags come from the caller and are not read from the owning configuration
            // asset.
            _startMainThreadDispatcherDuringInitialization = startMainThreadDispatcherDuringInitialization;
            _stopMainThreadDispatcherAfterInitialization = stopMainThreadDispatcherAfterInitialization;
            // Debug output stays off unless the caller passes true, since the parameter defaults
            // to false.
            _writeDebugOutput = writeDebugOutput;
        }
        
        #endregion

        #region Public Members

        /// <summary>
        /// The concrete <see cref="SystemType"/> of the target <see cref="BaseVeldeLinService"/>.
        /// </summary>
        public SystemType AppServiceImplementationType => _appServiceImplementationType;

        /// <summary>
        /// The name to use when referring to the target <see cref="BaseVeldeLinService"/>
        /// </summary>
        public string AppServiceName => _appServiceName;

        /// <summary>
        /// The initialization priority of this target <see cref="BaseVeldeLinService"/>.
        /// </summary>
        public uint InitializationPriority => _initializationPriority;

        /// <summary>
        /// The <see cref="ScriptableObject"/> used to hold the configuration information
        /// of this target <see cref="BaseVeldeLinService"/>.
        /// </summary>
        public ScriptableObject ConfigurationProfile => _configurationProfile;

        /// <summary>
        /// Should the Main thread dispatcher be enabled during the target <see cref="BaseVeldeLinService"/> initialization?.
        /// </summary>
        public bool StartMainThreadDispatcherDuringInitialization => _startMainThreadDispatcherDuringInitialization;

        /// <summary>
        /// Should the Main thread dispatcher be disabled after the target <see cref="BaseVeldeLinService"/> initialization?.
        /// </summary>
        public bool StopMainThreadDispatcherAfterInitialization => _stopMainThreadDispatcherAfterInitialization;

        /// <summary>
        /// Should the target <see cref="BaseVeldeLinService"/> debug output?.
        /// </summary>
        public bool WriteDebugOutput => _writeDebugOutput;

        #endregion Public Members

        #region Private Members

        /// <summary>
        /// The concrete <see cref="SystemType"/> of the target <see cref="BaseVeldeLinService"/>.
        /// </summary>
        [Implements(typeof(IVeldeLinService), TypeGrouping.ByNamespaceFlat)]
        [SerializeField]
        private SystemType _appServiceImplementationType;
       
        /// <summary>
        /// The name to use when referring to the target <see cref="BaseVeldeLinService"/>
        /// </summary>
        [SerializeField]
        private string _appServiceName;
        /// <summary>
        /// The initialization priority of this target <see cref="BaseVeldeLinService"/>.
        /// </summary>
        [SerializeField]
        private uint _initializationPriority;
        
        /// <summary>
        /// The <see cref="ScriptableObject"/> used to hold the configuration information
        /// of this target <see cref="BaseVeldeLinService"/>.
        /// </summary>
        [SerializeField]
        private ScriptableObject _configurationProfile;
        
        /// <summary>
        /// Should the Main thread dispatcher be enabled during the target <see cref="BaseVeldeLinService"/> initialization?
        /// </summary>
        private bool _startMainThreadDispatcherDuringInitialization;
        /// <summary>
        /// Should the Main thread dispatcher be disabled after the target <see cref="BaseVeldeLinService"/> initialization?
        /// </summary>
        private bool _stopMainThreadDispatcherAfterInitialization;
        /// <summary>
        /// Should the target <see cref="BaseVeldeLinService"/> debug output?
        /// </summary>
        private bool _writeDebugOutput;

        #endregion Private Members
    }
}

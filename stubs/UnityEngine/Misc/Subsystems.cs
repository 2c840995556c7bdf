// Stand-in for Unity's UnityEngine subsystem registry (subsystems module): ISubsystem, ISubsystemDescriptor and SubsystemManager (descriptors registered by code, instances created from them).
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SubsystemsImplementation;

namespace UnityEngine
{
    public interface ISubsystem
    {
        bool running { get; }

        void Start();

        void Stop();

        void Destroy();
    }

    public interface ISubsystemDescriptor
    {
        string id { get; }

        ISubsystem Create();
    }

    public static class SubsystemManager
    {
        static readonly List<ISubsystemDescriptor> s_Descriptors = new List<ISubsystemDescriptor>();
        static readonly List<ISubsystem> s_Instances = new List<ISubsystem>();

        /// <summary>
        /// These two events are never raised in this stub, whereas Unity raises them around a
        /// reload of its subsystems.
        /// </summary>
        public static event System.Action beforeReloadSubsystems;
        public static event System.Action afterReloadSubsystems;

        internal static void Add(ISubsystem s) => s_Instances.Add(s);

        internal static void Remove(ISubsystem s) => s_Instances.Remove(s);

        internal static T FindByDescriptor<T>(SubsystemDescriptorWithProvider d) where T : SubsystemWithProvider
            => s_Instances.OfType<T>().FirstOrDefault(s => s.descriptorBase == d);

        /// <summary>Registers a descriptor (what a provider package does at start).</summary>
        public static void RegisterDescriptor(ISubsystemDescriptor descriptor)
        {
            if (descriptor != null && !s_Descriptors.Contains(descriptor)) s_Descriptors.Add(descriptor);
        }

        public static void GetSubsystemDescriptors<T>(List<T> descriptors) where T : ISubsystemDescriptor
        {
            descriptors.Clear();
            descriptors.AddRange(s_Descriptors.OfType<T>());
        }

        public static void GetSubsystems<T>(List<T> subsystems) where T : ISubsystem
        {
            subsystems.Clear();
            subsystems.AddRange(s_Instances.OfType<T>());
        }

        public static void GetInstances<T>(List<T> subsystems) where T : ISubsystem => GetSubsystems(subsystems);
    }
}

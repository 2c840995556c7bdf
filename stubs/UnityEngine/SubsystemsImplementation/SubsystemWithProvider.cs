// Stand-in for Unity's UnityEngine.SubsystemsImplementation (subsystems module): bases of subsystems that run through a provider; Start/Stop/Destroy call the provider.
using System;

namespace UnityEngine.SubsystemsImplementation
{
    public abstract class SubsystemProvider
    {
        internal bool m_Running;

        public bool running => m_Running;
    }

    public abstract class SubsystemProvider<TSubsystem> : SubsystemProvider where TSubsystem : SubsystemWithProvider, new()
    {
        protected internal virtual bool TryInitialize() => true;

        public abstract void Start();

        public abstract void Stop();

        public abstract void Destroy();
    }

    public abstract class SubsystemWithProvider : ISubsystem
    {
        public bool running { get; private set; }

        internal SubsystemProvider providerBase { get; set; }

        internal SubsystemDescriptorWithProvider descriptorBase { get; set; }

        public void Start()
        {
            if (running) return;
            OnStart();
            if (providerBase != null) providerBase.m_Running = true;
            running = true;
        }

        public void Stop()
        {
            if (!running) return;
            OnStop();
            if (providerBase != null) providerBase.m_Running = false;
            running = false;
        }

        public void Destroy()
        {
            Stop();
            OnDestroy();
            SubsystemManager.Remove(this);
        }

        protected abstract void OnStart();

        protected abstract void OnStop();

        protected abstract void OnDestroy();

        internal abstract void Initialize(SubsystemDescriptorWithProvider descriptor, SubsystemProvider subsystemProvider);
    }

    public abstract class SubsystemWithProvider<TSubsystem, TSubsystemDescriptor, TProvider> : SubsystemWithProvider
        where TSubsystem : SubsystemWithProvider, new()
        where TSubsystemDescriptor : SubsystemDescriptorWithProvider
        where TProvider : SubsystemProvider<TSubsystem>
    {
        public TSubsystemDescriptor subsystemDescriptor { get; private set; }

        protected internal TProvider provider { get; private set; }

        protected virtual void OnCreate() { }

        protected override void OnStart() => provider.Start();

        protected override void OnStop() => provider.Stop();

        protected override void OnDestroy() => provider.Destroy();

        internal sealed override void Initialize(SubsystemDescriptorWithProvider descriptor, SubsystemProvider provider)
        {
            providerBase = provider;
            this.provider = (TProvider)provider;
            descriptorBase = descriptor;
            subsystemDescriptor = (TSubsystemDescriptor)descriptor;
            OnCreate();
        }
    }

    public abstract class SubsystemDescriptorWithProvider : ISubsystemDescriptor
    {
        public string id { get; set; }

        protected internal Type providerType { get; set; }

        protected internal Type subsystemTypeOverride { get; set; }

        internal abstract ISubsystem CreateImpl();

        ISubsystem ISubsystemDescriptor.Create() => CreateImpl();

        internal abstract void ThrowIfInvalid();
    }

    public class SubsystemDescriptorWithProvider<TSubsystem, TProvider> : SubsystemDescriptorWithProvider
        where TSubsystem : SubsystemWithProvider, new()
        where TProvider : SubsystemProvider<TSubsystem>
    {
        internal override ISubsystem CreateImpl() => Create();

        public TSubsystem Create()
        {
            var existing = SubsystemManager.FindByDescriptor<TSubsystem>(this);
            if (existing != null) return existing;
            var provider = (TProvider)Activator.CreateInstance(providerType, true);
            if (!provider.TryInitialize()) return null;
            var subsystem = subsystemTypeOverride != null ? (TSubsystem)Activator.CreateInstance(subsystemTypeOverride, true) : new TSubsystem();
            subsystem.Initialize(this, provider);
            SubsystemManager.Add(subsystem);
            return subsystem;
        }

        internal sealed override void ThrowIfInvalid()
        {
            if (providerType == null) throw new InvalidOperationException("Invalid descriptor: providerType is null.");
            if (!typeof(TProvider).IsAssignableFrom(providerType)) throw new InvalidOperationException($"Invalid descriptor: providerType is not a {typeof(TProvider).Name}.");
        }
    }
}

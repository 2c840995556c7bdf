namespace CalriNia.Services.MultiUser.Modules.Threading
{
    /// <summary>
    /// Work that runs on a background thread owned by a thread manager.
    /// </summary>
    public interface IManagedRunnable
    {
        string Name { get; }
        bool IsRunning { get; }
        IThreadManager ThreadManager { get; set; }
        ManagedNetworkingResources NetworkingResources { get; }

        void Run();
        void Reset();
    }
}

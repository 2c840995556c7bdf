using System.Threading;

namespace CalriNia.Services.MultiUser.Modules.Threading
{
    /// <summary>
    /// Owns the background thread of a managed runnable.
    /// </summary>
    public interface IThreadManager
    {
        int Id { get; }
        Thread Thread { get; }
        bool IsExited { get; }
        bool UseRegistration { get; set; }

        bool Start();
        void Stop();
        void Deregister();
        void Abort();
        void ResetReference();
    }
}

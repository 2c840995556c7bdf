/*
 * Adds to ManagedRunnable a single on/off handle that the runnable's loop checks. It starts in the
 * waiting state. SetHandle lets the loop process work, and ResetHandle sends it back to waiting.
 */
namespace CalriNia.Services.MultiUser.Modules.Threading
{
    public abstract class ManagedResetRunnable : ManagedRunnable
    {
        public override string Name => "ManagedResetRunnable";
        public bool IsWaiting => _isWaiting;

        /// <summary>
        /// Starts true, so a new runnable waits until SetHandle is called.
        /// </summary>
        private bool _isWaiting = true;

        protected ManagedResetRunnable(MultiUserService service) : base(service)
        {
        }

        protected void SetHandle()
        {
            _isWaiting = false;
        }

        protected void ResetHandle()
        {
            _isWaiting = true;
        }
    }
}

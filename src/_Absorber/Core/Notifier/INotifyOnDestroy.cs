/*
 * Exposes a Disposed event that uses the parameterless Destroyed delegate.
 */
namespace _Absorber.Core.Notifier
{
    public interface INotifyOnDestroy
    {
        public delegate void Destroyed();

        public event Destroyed Disposed;
    }
}

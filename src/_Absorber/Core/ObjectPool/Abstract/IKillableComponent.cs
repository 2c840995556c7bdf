/*
 * Reset hooks with empty default bodies; implementers provide only those they need.
 */
namespace _Absorber.Core.ObjectPool.Abstract
{
    public interface IKillableComponent
    {
        public void KillableAwake() { }
        public void KillableStart() { }
        public void KillableDestroy() { }
    }
}

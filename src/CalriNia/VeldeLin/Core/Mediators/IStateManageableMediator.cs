/*
 * Declares a single method, StartInitialization, that a mediator implements to begin its
 * initialization.
 */
namespace CalriNia.VeldeLin.Core.Mediators
{
    public interface IStateManageableMediator
    {
        void StartInitialization();
    }
}

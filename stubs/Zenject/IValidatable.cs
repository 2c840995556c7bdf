// Stand-in for Zenject's Zenject.IValidatable: an object that can check its bindings.
namespace Zenject
{
    public interface IValidatable
    {
        void Validate();
    }
}

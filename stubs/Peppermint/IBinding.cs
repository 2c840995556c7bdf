// Stand-in for Peppermint Data Binding's Peppermint.DataBinding.IBinding: a binding a data context binds to its source.
namespace Peppermint.DataBinding
{
    public interface IBinding
    {
        bool IsBound { get; }
        object Source { get; }
        void Bind(object source);
        void Unbind();
        void UpdateTarget();
        void UpdateSource();
    }
}

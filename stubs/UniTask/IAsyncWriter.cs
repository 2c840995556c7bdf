// Stand-in for UniTask's Cysharp.Threading.Tasks.Linq.IAsyncWriter<T>: the writer handed to UniTaskAsyncEnumerable.Create.
namespace Cysharp.Threading.Tasks.Linq
{
    public interface IAsyncWriter<in T>
    {
        UniTask YieldAsync(T value);
    }
}

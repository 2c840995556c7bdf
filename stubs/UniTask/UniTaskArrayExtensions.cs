// Stand-in for UniTask's awaiting of task collections (Cysharp.Threading.Tasks.UniTaskExtensions.GetAwaiter on arrays and sequences): await them all.
using System.Collections.Generic;

namespace Cysharp.Threading.Tasks
{
    public static class UniTaskArrayExtensions
    {
        public static UniTask.Awaiter GetAwaiter(this UniTask[] tasks) => UniTask.WhenAll(tasks).GetAwaiter();

        public static UniTask.Awaiter GetAwaiter(this IEnumerable<UniTask> tasks) => UniTask.WhenAll(tasks).GetAwaiter();

        public static UniTask<T[]>.Awaiter GetAwaiter<T>(this UniTask<T>[] tasks) => UniTask.WhenAll(tasks).GetAwaiter();

        public static UniTask<T[]>.Awaiter GetAwaiter<T>(this IEnumerable<UniTask<T>> tasks) => UniTask.WhenAll(tasks).GetAwaiter();
    }
}

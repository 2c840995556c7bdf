using System;
using Cysharp.Threading.Tasks;

namespace _Absorber.Core.Utility.Extensions
{
    /// <summary>
    /// One ticket of a UniMutex: await AwaitOrEnterMutex to enter, dispose to leave.
    /// </summary>
    public interface IUniMutexInstance : IDisposable
    {
        UniTask AwaitOrEnterMutex();
    }
}

/*
 * Ticket-based async gate that lets at most maxThreads holders run at once, in the order they
 * arrived. Each instance from GetMutex shares two counters. _mutexPos hands out tickets and
 * _mutexIndex counts releases. A holder must await AwaitOrEnterMutex before its work and Dispose
 * afterwards to free a slot.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;

namespace _Absorber.Core.Utility.Extensions
{
    public class UniMutex
    {
        private readonly uint _maxThreads;
        private readonly MutexCounter _mutexIndex = new();
        private readonly MutexCounter _mutexPos = new();

        public UniMutex(uint maxThreads = 1)
        {
            // maxThreads is unsigned, so zero is the only value rejected here.
            if (maxThreads <= 0)
            {
                throw new ArgumentOutOfRangeException();
            }

            _maxThreads = maxThreads;
        }

        public IUniMutexInstance GetMutex(CancellationToken token = default)
        {
            return new UniMutexInstance(_mutexIndex, _mutexPos, _maxThreads, token);
        }

        private class MutexCounter
        {
            private int _value;
            public int Value => _value;

            public int Increment()
            {
                return Interlocked.Increment(ref _value);
            }
        }

        private class UniMutexInstance : IUniMutexInstance
        {
            private readonly MutexCounter _mutexIndex;
            private readonly MutexCounter _mutexPos;
            private readonly uint _maxThreads;
            private readonly CancellationToken _token;
            private bool _isDisposed;
            private bool _isUsed;

            public UniMutexInstance(MutexCounter index, MutexCounter position, uint maxThreads, CancellationToken token)
            {
                _mutexIndex = index;
                _mutexPos = position;
                _maxThreads = maxThreads;
                _token = token;
            }

            public async UniTask AwaitOrEnterMutex()
            {
                // Each instance takes at most one ticket. A repeated call, or a call after
                // Dispose, returns at once without waiting.
                if (_isUsed || _isDisposed)
                {
                    return;
                }

                _isUsed = true;
                var position = _mutexPos.Increment();

                // With maxThreads 1, the first ticket is 1 and the release count is 0, so 0+1<1 is
                // false and it enters. The second ticket is 2, so it waits until the first Dispose
                // raises the count to 1.
                if (_mutexIndex.Value + _maxThreads < position)
                {
                    await UniTask.WaitUntil(() => _mutexIndex.Value + _maxThreads >= position, PlayerLoopTiming.Update,
                        _token);
                    return;
                }

                // Even an immediate entry resumes only on the next frame.
                await UniTask.NextFrame(_token);
            }

            public void Dispose()
            {
                // An instance that never took a ticket does not release a slot, so Dispose without
                // AwaitOrEnterMutex frees nothing.
                if (_isDisposed || !_isUsed)
                {
                    return;
                }

                _isDisposed = true;
                _mutexIndex.Increment();
            }
        }
    }
}

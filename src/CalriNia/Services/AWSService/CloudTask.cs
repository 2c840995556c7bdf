/*
 * Pairs a numeric task ID with the CancellationTokenSource for its work, so Terminate can cancel
 * whatever observes that source's token.
 */
using System.Threading;

namespace CalriNia.Services.AWSService
{
    internal class CloudTask
    {
        public readonly int CloudTaskId;
        
        private readonly CancellationTokenSource _tokenSource;

        public CloudTask(int cloudTaskId, CancellationTokenSource tokenSource)
        {
            this.CloudTaskId = cloudTaskId;
            this._tokenSource = tokenSource;
        }

        public void Terminate()
        {
            this._tokenSource.Cancel();
        }
    }
}

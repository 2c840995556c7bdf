/*
 * A connection that sends and receives nothing: every worker task finishes immediately.
 */
using System;
using System.Threading.Tasks;
using _Absorber.Core.Managers.ServerConnection;

namespace _Absorber.Infrastructure.Managers.Connection.ServerConnection
{
    public class MockServerConnection : ServerConnection
    {
        public override void Dispose()
        {
            //nothing to dispose
        }

        protected override async Task MessageInWork()
        {
            await Task.CompletedTask;
        }

        protected override async Task MessageOutWork(IServerConnection.AbsorberMessage msg, System.Threading.CancellationToken token)
        {
            await Task.CompletedTask;
        }

        /// <summary>
        /// Nothing ever takes from the request queue, so after one SendRequest every later request
        /// receives the queue-full reply.
        /// </summary>
        protected override async Task RequestWork()
        {
            await Task.CompletedTask;
        }

        
    }
}

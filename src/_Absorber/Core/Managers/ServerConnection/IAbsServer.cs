/*
 * Server lifecycle: Init with an address and port, then start or stop. Both of these return
 * UniTaskVoid, which callers cannot await.
 */
using Cysharp.Threading.Tasks;

namespace _Absorber.Core.Managers.ServerConnection
{
    public interface IAbsServer
    {
        void Init(string addr, int port);
        UniTaskVoid StartServer();
        UniTaskVoid StopServer();

    }
}

/*
 * A piece of a session, set up by Init and torn down by CleanUp.
 */
namespace _Absorber.Core.Managers.Session
{
    public interface ISessionComponent
    {
        void Init();
        void CleanUp();
    }
}

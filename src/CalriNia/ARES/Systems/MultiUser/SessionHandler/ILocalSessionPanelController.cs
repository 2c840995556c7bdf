/*
 * Extends the session panel contract with calls to add, remove, update or clear all listed local
 * sessions.
 */
using CalriNia.Services.MultiUser;

namespace CalriNia.ARES.Systems.MultiUser.SessionHandler
{
    public interface ILocalSessionPanelController : ISessionPanelController
    {
        void AddSession(SessionInfo session);
        void RemoveSession(SessionInfo session);
        void UpdateSession(SessionInfo session);
        void ClearSessionList();
    }
}

/*
 * Account panel contract: set up with a user name and a display name, each of which can be set
 * again later, and raises an event carrying a requested display name.
 */
using System;

namespace CalriNia.ARES.Systems.UserManagement
{
    public interface IUserAccountPanel
    {
        public event Action<String> NewDisplayNameRequested;
        public void Initialize(String initialUserName, String initialDisplayName);
        public void SetUserName(String newUserName);
        public void SetDisplayName(String newDisplayName);
    }
}

using System;
using CalriNia.VeldeLin.Core.GUI;

namespace CalriNia.ARES.Systems.UserManagement
{
    public interface IUserManagementGUIController : IGuiController
    {
        //This interface is used to convert the function calls to Agave.
        //Do not allow properties or heavily used functions in this interface.

        //Agave functions
        void SetUserName(String newUserName);
        /// <summary>
        /// Same two setters as IUserAccountPanel, without its event or Initialize.
        /// </summary>
        void SetDisplayName(String newDisplaName);
    }
}

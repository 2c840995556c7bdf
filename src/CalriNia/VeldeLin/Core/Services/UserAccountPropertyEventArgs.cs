/*
 * Event data carrying a user account, one of its properties, and that property's interface and
 * concrete Type, all held in public mutable fields.
 */
using System;
using CalriNia.VeldeLin.Definitions.UserManagementService;

namespace CalriNia.VeldeLin.Core.Services
{
    public class UserAccountPropertyEventArgs : EventArgs
    {
        public ICalriNiaUserAccount UserAccount;
        public ICalriNiaUserAccountProperty UserAccountProperty;
        /// <summary>
        /// The constructor does not check that this type is implemented by the concrete type, or
        /// that either matches UserAccountProperty's runtime type.
        /// </summary>
        public Type UserAccountPropertyInterfaceType;
        public Type UserAccountPropertyConcreteType;

        /// <summary>
        /// Stores each argument as given, including nulls.
        /// </summary>
        public UserAccountPropertyEventArgs(ICalriNiaUserAccount userAccount, ICalriNiaUserAccountProperty userAccountProperty,
            Type userAccountPropertyInterfaceType, Type userAccountPropertyConcreteType)
        {
            UserAccount = userAccount;
            UserAccountProperty = userAccountProperty;
            UserAccountPropertyInterfaceType = userAccountPropertyInterfaceType;
            UserAccountPropertyConcreteType = userAccountPropertyConcreteType;
        }
    }
}

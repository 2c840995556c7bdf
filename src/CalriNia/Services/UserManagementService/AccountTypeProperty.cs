/*
 * Stores a user's AccountType as an account property and converts it to and from an integer XML
 * attribute named AccountType. The container constructor copies the value in. The parameterless
 * constructor leaves the enum at its default until DeserializePropertyAttributes fills it.
 */
using System.Xml.Linq;
using CalriNia.VeldeLin.Definitions.UserManagementService;

using UnityEngine;

namespace CalriNia.Services.UserManagementService
{
    public class AccountTypeProperty : BaseCalriNiaUserAccountProperty, IAccountTypeUserAccountProperty
    {
        protected AccountType _userAccountType;
        public AccountType Property { get => _userAccountType; set => _userAccountType = value; }

        public AccountTypeProperty(AccountTypePropertyContainer propertyContainer) : base(propertyContainer)
        {
            _userAccountType = propertyContainer.UserAccountType;
        }

        /// <summary>
        /// UserAccountSerializer needs this constructor because it creates properties through
        /// Activator before loading their attributes.
        /// </summary>
        public AccountTypeProperty() { }

        protected override object[] SerializePropertyAttributes()
        {
            var serializedAccountType = new XAttribute("AccountType", (int)_userAccountType);
            return new object[] { serializedAccountType };
        }

        public override void DeserializePropertyAttributes(string serializedProperty)
        {
            XElement element = XElement.Parse(serializedProperty);

            // Any integer is cast through, even one that matches no named member. Non-numeric text
            // falls back to Normal and logs an error.
            if (System.Int32.TryParse(element.Attribute("AccountType").Value, out int accountTypeAsInt))
            {
                _userAccountType = (AccountType)accountTypeAsInt;
            }
            else
            {
                _userAccountType = AccountType.Normal;
                Debug.LogError("Could not retrieve Account Type. Account Set to Standard");
            }
        }
    }
}

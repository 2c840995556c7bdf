/*
 * Exception that ties a hierarchy sync failure to either a tree or a tree element by its network
 * ID, and optionally to a property type.
 */
using System;

namespace CalriNia.Services.MultiUser
{
    public class HierarchySyncException : Exception
    {
        public enum HierarchySyncExceptionType
        {
            Tree,
            TreeElement
        }

        public readonly HierarchySyncExceptionType ExceptionType;
        public readonly uint NetworkID;
        /// <summary>
        /// Left null by the constructor that takes no property type.
        /// </summary>
        public readonly Type PropertyType;

        public HierarchySyncException(string message, HierarchySyncExceptionType exceptionType, uint networkID, Type propertyType) : base(message)
        {
            ExceptionType = exceptionType;
            NetworkID = networkID;
            PropertyType = propertyType;
        }

        public HierarchySyncException(string message, HierarchySyncExceptionType exceptionType, uint networkID) : base(message)
        {
            ExceptionType = exceptionType;
            NetworkID = networkID;
        }
    }
}

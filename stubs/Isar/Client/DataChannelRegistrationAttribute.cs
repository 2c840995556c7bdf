// Stand-in for the Isar remote-rendering SDK's CalriNia.Isar.DataChannelRegistration attribute (streaming SDK): marks the static method that registers a data channel type.
using System;

namespace CalriNia.Isar
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class DataChannelRegistrationAttribute : Attribute
    {
    }
}

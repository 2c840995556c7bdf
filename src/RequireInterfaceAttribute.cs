/*
 * Field attribute for Unity property drawers that carries an interface type, exposed as
 * InterfaceType.
 */
using UnityEngine;
using System;

[AttributeUsage(AttributeTargets.Field)]
public class RequireInterfaceAttribute : PropertyAttribute
{
    public readonly Type InterfaceType;

    public RequireInterfaceAttribute(Type interfaceType)
    {
        InterfaceType = interfaceType;
    }
}

/*
 * Delegate signature for reporting a registered input handler: its GameObject, its execution
 * priority and the interface types it implements.
 */
using System;
using CalriNia.VeldeLin.Definitions.InputService;
using UnityEngine;

namespace CalriNia.VeldeLin.Core.Services
{
    public delegate void InputHandlerRegisteredEvent(GameObject handlerGameObject, InputHandlerExecutionPriority executionPriority, Type[] implementedInterfaces);
}

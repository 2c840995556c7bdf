/*
 * Keeps, for each HierarchyStatus, a list of callbacks and runs them when that status is raised.
 * Register creates the list the first time a status is used. Unregister removes a callback from
 * its list. InvokeTreeEvents calls each registered callback in turn with the same event args. A
 * callback that throws is caught and reported by WriteErrorMessage, and the remaining callbacks
 * still run.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;
using CalriNia.VeldeLin.Definitions.HierarchyService;
using UnityEngine;

namespace CalriNia.Services.HierarchyService
{
    internal class TreeEventContainer
    {
        private readonly ConcurrentDictionary<HierarchyStatus, List<Action<BaseTreeEventArgs>>> _registeredTreeEvents =
            new();

        public void Register(HierarchyStatus status, Action<BaseTreeEventArgs> action)
        {
            // The first registration for a status creates its list, and later registrations add to
            // that same list.
            if (!_registeredTreeEvents.ContainsKey(status))
            {
                _registeredTreeEvents[status] = new List<Action<BaseTreeEventArgs>>();
            }

            // The list holds no uniqueness check, so registering the same delegate twice makes it
            // run twice per invocation.
            _registeredTreeEvents[status]?.Add(action);
        }

        public void Unregister(HierarchyStatus status, Action<BaseTreeEventArgs> action)
        {
            if (!_registeredTreeEvents.TryGetValue(status, out var actionList))
            {
                return;
            }

            // List.Remove takes out only the first matching delegate, so a callback that was
            // registered twice stays registered once.
            if (actionList != null && action != null)
            {
                actionList.Remove(action);
            }
        }

        public void InvokeTreeEvents(HierarchyStatus status, BaseTreeEventArgs treeEventArgs)
        {
            // If the status has no list, or the args are null, nothing is invoked.
            if (!_registeredTreeEvents.TryGetValue(status, out var registeredActions) || treeEventArgs == null)
            {
                return;
            }

            foreach (var action in registeredActions)
            {
                if (action == null)
                {
                    continue;
                }

                // Each callback has its own try block, so one failing callback does not stop the
                // ones after it.
                try
                {
                    action.Invoke(treeEventArgs);
                }
                catch (Exception e)
                {
                    WriteErrorMessage(status, treeEventArgs, action, e);
                }
            }
        }

        private static void WriteErrorMessage(HierarchyStatus status, BaseTreeEventArgs treeEventArgs,
            Action<BaseTreeEventArgs> action, Exception e)
        {
            var sb = new StringBuilder();

            sb.AppendLine($"Invoke Failed Exception");
            sb.AppendLine($"-- Tree Event Container --");
            
            // Only the first root is printed, and only when the args carry a non-empty Roots list.
            if (treeEventArgs is {Roots: { }} && treeEventArgs.Roots.Count > 0)
            {
                sb.AppendLine($"Tree: ");
                var tree = treeEventArgs.Roots[0];
                sb.AppendLine(tree.ToString());
            }
            
            sb.AppendLine($"Status: ");

            sb.AppendLine(status.ToString());
            sb.AppendLine($"Action: ");

            // Lambdas and static methods are shown by declaring type and method name. The line is
            // left out when there is no declaring type.
            if (action.Method.DeclaringType != null)
            {
                sb.AppendLine($"{action.Method.DeclaringType.FullName}.{action.Method.Name}");
            }

            sb.AppendLine($"Error message: ");

            // Only the exception message goes into the log; the stack trace does not.
            sb.AppendLine(e.Message);

            Debug.LogError(sb.ToString());
        }
    }
}

/*
 * Gives each hierarchy tree element an identifier Guid derived from the root name and the
 * element's position in the array, so the same root name and order always produce the same Guids.
 * AssignGuidsAsync starts one task per element, and each task passes its index to GenerateGuid.
 * GenerateGuid hashes "rootName + index" with one shared SHA-256 instance and keeps the first 16
 * bytes as the Guid. ApplyGuidToHierarchyTreeElement then hands the index and the Guid to the
 * element. After all tasks finish, the identifiers are checked for duplicates and an error is
 * logged if any are found, followed by a timing log.
 */
using CalriNia.VeldeLin.Definitions.HierarchyService;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CalriNia.VeldeLin.Core.Application;

namespace CalriNia.Services.HierarchyService
{
    public static class HierarchyGuidGenerator
    {
        /// <summary>
        /// One hash instance is shared by every call, so callers must use it one at a time;
        /// AssignGuidsAsync does this by holding its lock around GenerateGuid.
        /// </summary>
        private static readonly Lazy<SHA256> SHA256 = new(() => System.Security.Cryptography.SHA256.Create());

        /// <summary>
        /// An empty array starts no tasks, passes the duplicate check trivially and only logs the
        /// timing.
        /// </summary>
        public static async Task AssignGuidsAsync(HierarchyTreeElement[] hierarchyTreeElements, string rootName)
        {
            var stopWatch = new Stopwatch();
            stopWatch.Start();
            
            // Limits how many tasks run their body at once to the processor count.
            var semaphore = new SemaphoreSlim(Environment.ProcessorCount);
            var tasks = new List<Task>();
            var lockObject = new object();
            
            for (var i = 0; i < hierarchyTreeElements.Length; i++)
            {
                // Copies the loop variable so each task keeps its own index instead of reading the
                // counter after it has moved on.
                var localIndex = i;
                tasks.Add(Task.Run(async () =>
                {
                    var element = hierarchyTreeElements[localIndex];

                    await semaphore.WaitAsync();
                    try
                    {
                        // Only one GenerateGuid call runs at a time, because all of them use the
                        // same shared SHA-256 object.
                        lock (lockObject)
                        {
                            GenerateGuid(element, rootName, localIndex);
                        }
                    }
                    finally
                    {
                        semaphore.Release();
                    }
                }));
            }

            await Task.WhenAll(tasks);

            // Groups elements by the identifier the element now reports; any group with more than
            // one member means two elements ended up with the same identifier.
            if (!hierarchyTreeElements.GroupBy(h => h.HierarchyTreeElementIdentifier).All(g => g.Count() == 1))
            { 
                hierarchyTreeElements.GroupBy(h => h.HierarchyTreeElementIdentifier)
                    .Where(g => g.Count() > 1)
                    .ToDictionary(g => g.Key, g => g.ToList());
                
                CalnoDex.DebugLogError($"Duplicate Identifiers were generated for Hierarchy Tree Elements in " +
                                                    $"\"{rootName}\"..");
            }

            stopWatch.Stop();
            CalnoDex.DebugLog(
                $"The Guid assignment for {nameof(HierarchyTreeElement)}s in \"{rootName}\"" +
                $" took '{stopWatch.ElapsedMilliseconds}' ms");
        }

        private static void GenerateGuid(HierarchyTreeElement hierarchyTreeElement, string rootName,
            int index)
        {
            // For example, rootName "Level" and index 3 give the input "Level3". Within one call
            // the rootName is fixed, so every index produces a different input.
            var input = $"{rootName}{index}";
            var hashBytes = SHA256.Value.ComputeHash(Encoding.UTF8.GetBytes(input));
            var guidBytes = new byte[16];
            // The Guid(byte[]) constructor needs exactly 16 bytes, so only the first half of the
            // 32-byte digest is used.
            Array.Copy(hashBytes, guidBytes, 16);
            var guid = new Guid(guidBytes);
            ApplyGuidToHierarchyTreeElement(hierarchyTreeElement, guid, index);
        }

        private static void ApplyGuidToHierarchyTreeElement(HierarchyTreeElement hierarchyTreeElement, Guid guid,
            int index)
        {
            hierarchyTreeElement.SetupHierarchyTreeElementIdentification(index, guid);
        }
    }
}

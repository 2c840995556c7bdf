// Stand-in helper for Unity's job system (Unity engine): after an inline job ran, disposes its [DeallocateOnJobCompletion] fields.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using Unity.Collections;

namespace Unity.Jobs.LowLevel.Unsafe
{
    internal static class JobCompletion
    {
        private static readonly ConcurrentDictionary<Type, FieldInfo[]> DeallocatedFields = new();

        /// <summary>
        /// Frees the marked fields as soon as an inline Execute returns, where Unity frees them
        /// when the scheduled job finishes.
        /// </summary>
        public static void Finish<T>(ref T jobData) where T : struct
        {
            var fields = DeallocatedFields.GetOrAdd(typeof(T), t => t
                .GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(f => f.GetCustomAttribute<DeallocateOnJobCompletionAttribute>() != null && typeof(IDisposable).IsAssignableFrom(f.FieldType))
                .ToArray());
            if (fields.Length == 0)
                return;
            object boxed = jobData;
            foreach (var field in fields)
                ((IDisposable)field.GetValue(boxed))?.Dispose();
        }
    }
}

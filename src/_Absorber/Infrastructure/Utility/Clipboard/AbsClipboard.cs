/*
 * Keeps one clipboard slot per struct type in a single lazily created instance, so any code can
 * store a value of type T and later read it back by the same type. The static methods forward to
 * private instance methods, which look up a wrapper in a dictionary keyed by typeof(T). SetData
 * creates the ClipboardBase<T> wrapper on first use, and the other methods treat a missing wrapper
 * as empty.
 */
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Input.Abstract;
using _Absorber.Infrastructure.Visual;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace _Absorber.Infrastructure.Utility.Clipboard
{
    /// <summary>
    /// In-game clipboard for storing and retrieving data across the application.
    /// </summary>
    [AbsLog]
    public class AbsClipboard
    {
        /// <summary>
        /// Created on first access to any public method; the reset hook below replaces only the
        /// logger, never this instance or its dictionary.
        /// </summary>
        private static readonly Lazy<AbsClipboard> Instance = new(() => new AbsClipboard());

        /// <summary>
        /// Each value is a ClipboardBase&lt;T&gt; whose T matches its key, which is what makes the
        /// casts in the internal methods valid.
        /// </summary>
        private readonly Dictionary<Type, IClipboardWrapper> _clipboards = new();
        
        // Logger setup
        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<AbsClipboard>());
        private static ILogger Logger => _loggerLazy.Value;

        /// <summary>
        /// Runs in Unity's earliest startup phase; if a logger was already fetched, the lazy is
        /// replaced so the next Logger access fetches a new one.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<AbsClipboard>());
            }
        }

        /// <summary>
        /// Checks if there is data of the specified type in the clipboard.
        /// </summary>
        public static bool HasData<T>() where T : struct
        {
            return Instance.Value.HasDataInternal<T>();
        }

        /// <summary>
        /// Sets the data in the clipboard for the specified type.
        /// </summary>
        public static void SetData<T>(T data) where T : struct
        {
            Instance.Value.SetDataInternal(data);
        }

        /// <summary>
        /// Gets the data from the clipboard for the specified type.
        /// </summary>
        public static bool TryGetData<T>(out T? data) where T : struct
        {
            return Instance.Value.TryGetDataInternal(out data);
        }

        /// <summary>
        /// Clears the clipboard of the specified type.
        /// </summary>
        public static void Clear<T>() where T : struct
        {
            Instance.Value.ClearInternal<T>();
        }

        /// <summary>
        /// Clears the clipboards, also deletes data
        /// </summary>
        public static void ClearAll()
        {
            Instance.Value.ClearAllInternal();
        }

        private bool HasDataInternal<T>() where T : struct
        {
            var type = typeof(T);
            if (!_clipboards.TryGetValue(type, out var wrapper))
            {
                return false;
            }

            return ((ClipboardBase<T>)wrapper).HasData;
        }

        private void SetDataInternal<T>(T data) where T : struct
        {
            var type = typeof(T);
            if (!_clipboards.TryGetValue(type, out var wrapper))
            {
                wrapper = new ClipboardBase<T>();
                _clipboards[type] = wrapper;
            }

            ((ClipboardBase<T>)wrapper).SetData(data);
        }

        private bool TryGetDataInternal<T>(out T? data) where T : struct
        {
            var type = typeof(T);
            // Set first because an out parameter must be assigned on every path; callers get null
            // whenever the method returns false.
            data = null;
            
            if (!_clipboards.TryGetValue(type, out var wrapper))
            {
                return false;
            }

            // A wrapper can exist but be empty after Clear, so presence in the dictionary alone
            // does not mean data is available.
            if (!wrapper.HasData)
            {
                return false;
            }

            var typedWrapper = (ClipboardBase<T>)wrapper;
            data = typedWrapper.GetData();
            
            return true;
        }

        private void ClearInternal<T>() where T : struct
        {
            var type = typeof(T);
            if (!_clipboards.TryGetValue(type, out var wrapper))
            {
                return;
            }

            // The wrapper stays registered, so a later SetData of the same type reuses it instead
            // of creating a new one.
            wrapper.Clear();
        }

        private void ClearAllInternal()
        {
            foreach (var wrapper in _clipboards.Values)
            {
                wrapper.Clear();
            }
        }
    }
}

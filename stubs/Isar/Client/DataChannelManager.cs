// Stand-in for the Isar remote-rendering SDK's CalriNia.Isar.DataChannelManager (streaming SDK): the registry of data channel types opened with each client.
using System;
using System.Collections.Generic;
using System.Linq;

namespace CalriNia.Isar
{
    public static class DataChannelManager
    {
        private static readonly Dictionary<string, DataChannelDescription> Registered = new Dictionary<string, DataChannelDescription>();

        public static IReadOnlyCollection<DataChannelDescription> Descriptions => Registered.Values;

        public static void RegisterDataChannel(DataChannelDescription description)
        {
            if (description == null) throw new ArgumentNullException(nameof(description));
            if (!typeof(DataChannel).IsAssignableFrom(description.ChannelType))
                throw new ArgumentException($"{description.ChannelType} is not a {nameof(DataChannel)}.", nameof(description));
            Registered[description.Name] = description;
        }

        /// <summary>Runs every [DataChannelRegistration] method of the loaded assemblies once.</summary>
        public static void RegisterAll()
        {
            var methods = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a =>
                {
                    try { return a.GetTypes(); }
                    catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
                })
                .SelectMany(t => t.GetMethods(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
                .Where(m => m.GetCustomAttributes(typeof(DataChannelRegistrationAttribute), false).Length > 0 && m.GetParameters().Length == 0);
            foreach (var method in methods) method.Invoke(null, null);
        }
    }
}

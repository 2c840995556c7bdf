// Stand-in for Unity's script type lookup (engine internals): finds a script type by name in the loaded assemblies.
using System;
using System.Linq;

namespace UnityEngine
{
    internal static class TypeResolver
    {
        internal static Type Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = null;
                try { t = asm.GetType(name, false); } catch { }
                if (t != null) return t;
            }
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = asm.GetTypes(); }
                catch (System.Reflection.ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
                var t = types.FirstOrDefault(x => x.Name == name);
                if (t != null) return t;
            }
            return null;
        }
    }
}

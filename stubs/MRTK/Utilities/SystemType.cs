// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Utilities.SystemType: a serializable type reference that resolves its type by name.
using System;
using System.Reflection;
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Utilities
{
    [Serializable]
    public sealed class SystemType
    {
        [SerializeField]
        private string reference = string.Empty;

        [NonSerialized]
        private Type type;

        public SystemType(string assemblyQualifiedClassName)
        {
            reference = assemblyQualifiedClassName ?? string.Empty;
            type = string.IsNullOrEmpty(reference) ? null : Resolve(reference);
        }

        public SystemType(Type type)
        {
            Type = type;
        }

        /// <summary>The referenced type; resolved from the stored name when first read.</summary>
        public Type Type
        {
            get
            {
                if (type == null && !string.IsNullOrEmpty(reference))
                {
                    type = Resolve(reference);
                }

                return type;
            }
            set
            {
                reference = GetReference(value);
                type = value;
            }
        }

        /// <summary>The name a type is stored under: "Full.Name, AssemblyName".</summary>
        public static string GetReference(Type type)
        {
            if (type == null)
            {
                return string.Empty;
            }

            return type.FullName + ", " + type.Assembly.GetName().Name;
        }

        /// <summary>Finds a type by assembly-qualified name or, failing that, by full name in every loaded assembly.</summary>
        public static Type Resolve(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            Type found = Type.GetType(name, false);
            if (found != null)
            {
                return found;
            }

            string typeName = name;
            string assemblyName = null;
            int comma = TopLevelComma(name);
            if (comma >= 0)
            {
                typeName = name.Substring(0, comma).Trim();
                string rest = name.Substring(comma + 1);
                int next = rest.IndexOf(',');
                assemblyName = (next >= 0 ? rest.Substring(0, next) : rest).Trim();
            }

            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            if (assemblyName != null)
            {
                foreach (Assembly assembly in assemblies)
                {
                    if (assembly.GetName().Name == assemblyName)
                    {
                        found = assembly.GetType(typeName, false);
                        if (found != null)
                        {
                            return found;
                        }
                    }
                }
            }

            foreach (Assembly assembly in assemblies)
            {
                found = assembly.GetType(typeName, false);
                if (found != null)
                {
                    return found;
                }
            }

            if (assemblyName != null)
            {
                try
                {
                    return Assembly.Load(new AssemblyName(assemblyName)).GetType(typeName, false);
                }
                catch (Exception)
                {
                    // The named assembly is not there: the reference stays unresolved.
                }
            }

            return null;
        }

        private static int TopLevelComma(string name)
        {
            int depth = 0;
            for (int i = 0; i < name.Length; i++)
            {
                char c = name[i];
                if (c == '[') depth++;
                else if (c == ']') depth--;
                else if (c == ',' && depth == 0) return i;
            }

            return -1;
        }

        public static implicit operator string(SystemType type) => type?.reference;

        public static implicit operator Type(SystemType type) => type?.Type;

        public static implicit operator SystemType(Type type) => new SystemType(type);

        public override string ToString() => Type?.FullName ?? "(None)";
    }
}

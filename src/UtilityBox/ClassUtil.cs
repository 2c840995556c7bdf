using System;
using System.Linq;
using System.Reflection;

namespace UtilityBox
{
    /// <summary>
    /// Reflection helpers over types and method signatures.
    /// </summary>
    public static class ClassUtil
    {
        /// <summary>
        /// True when one of the parameters can take the given argument (a null argument fits any reference or nullable parameter).
        /// </summary>
        public static bool Contains(ParameterInfo[] parameters, object argument)
        {
            if (parameters == null)
            {
                return false;
            }

            if (argument == null)
            {
                return parameters.Any(p => !p.ParameterType.IsValueType || Nullable.GetUnderlyingType(p.ParameterType) != null);
            }

            Type argumentType = argument.GetType();
            return parameters.Any(p => p.ParameterType.IsAssignableFrom(argumentType));
        }
    }
}

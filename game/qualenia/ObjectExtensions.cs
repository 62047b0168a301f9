using System;
using System.Linq;

namespace Qualenia.Object
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// Creates an instance of the class with that name, from any loaded assembly.
        /// </summary>
        public static T CreateFromString<T>(string typeName)
        {
            var type = AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetType(typeName))
                .FirstOrDefault(t => t != null);
            if (type == null)
            {
                throw new TypeLoadException("Unknown type " + typeName);
            }
            return (T)Activator.CreateInstance(type);
        }
    }
}

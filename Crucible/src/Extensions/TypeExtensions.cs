/*
 * Tests whether a type is the given type itself or a subclass of it.
 */
using System;

namespace Crucible.Extensions
{
    public static class TypeExtensions
    {
        public static bool IsOrIsSubclassOf(this Type t, Type type)
        {
            return (t == type) || t.IsSubclassOf(type);
        }
    }
}

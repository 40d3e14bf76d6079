// Stand-in for VoxelBusters.Utility's object extensions (the plugin is not here): InvokeMethod calls an
// instance method by its name.
using System;
using System.Reflection;

namespace VoxelBusters.Utility
{
    public static class ObjectExtensions
    {
        /// <summary>Calls the named parameterless instance method, public or not, declared on the
        /// object's class or a base class.</summary>
        public static void InvokeMethod(this object _object, string _method)
        {
            for (Type type = _object.GetType(); type != null; type = type.BaseType)
            {
                MethodInfo method = type.GetMethod(_method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method != null)
                {
                    method.Invoke(_object, null);
                    return;
                }
            }
            throw new MissingMethodException(_object.GetType().Name, _method);
        }
    }
}

/*
 * Checks at runtime that fields tagged with an expected byte offset really sit there in the
 * marshaled layout of their declaring type. CheckAll walks the public fields of every type in the
 * executing assembly and compares each tagged field's marshaled offset with the stored value. A
 * mismatch is logged as an error and a type that cannot be marshaled as a warning; nothing is
 * thrown.
 */
using HarmonyLib;
using System;
using System.Linq;
using System.Reflection;

namespace MoonGlasses.Native
{
    [AttributeUsage(AttributeTargets.Field)]
    class AssertOffsetAttribute : Attribute
    {
        private int m_offset;

        public AssertOffsetAttribute(int offset)
        {
            m_offset = offset;
        }

        public static void CheckAll()
        {
            Assembly asmb = Assembly.GetExecutingAssembly();

            asmb.GetTypes()
            .SelectMany(type => type.GetFields())
            .Where(field => Attribute.IsDefined(field, typeof(AssertOffsetAttribute)))
            .Do(field => {
                var attr = field.GetCustomAttribute<AssertOffsetAttribute>();

                if (attr == null || field.DeclaringType == null)
                    return;

                // An open generic type cannot be laid out, so each generic parameter is closed
                // with long; for example Pair<T> is checked as Pair<long>, while concrete
                // arguments are kept.
                Type[] arguments = field.DeclaringType
                    .GetGenericArguments()
                    .Select(p => p.IsGenericParameter ? typeof(long) : p)
                    .ToArray();

                var declaringType = field.DeclaringType.ContainsGenericParameters
                    ? field.DeclaringType.MakeGenericType(arguments)
                    : field.DeclaringType;

                try
                {
                    var offset = System.Runtime.InteropServices.Marshal.OffsetOf(declaringType, field.Name);

                    if(attr.m_offset != offset.ToInt32())
                    {
                        Addon.Log.Error($"Field offset mismatch: {declaringType}.{field.Name} expected at {attr.m_offset}, found at {offset.ToInt32()}");
                    }
                }
                catch
                {
                    Addon.Log.Warn($"Failed marshaling: {declaringType}.{field.Name} expected at {attr.m_offset}");
                }
            });
        }
    }
}

/*
 * Looks up a type by full name inside an assembly loaded from its display name.
 */
using System;
using System.Reflection;
using AddonFramework;

namespace MoonGlasses.Snag {

    public static class Snag {

        public static Type GetTypeFromAssembly(string identity, string typeName) {
            return Assembly.Load(identity).GetType(typeName);
        }
    }
}

using System;
using System.Reflection;
using AddonFramework;

namespace MoonGlasses.Snag {

    public static class Snag {

        public static Type GetTypeFromAssembly(string identity, string type) {
            return Assembly.Load(identity).GetType(type);
        }
    }
}

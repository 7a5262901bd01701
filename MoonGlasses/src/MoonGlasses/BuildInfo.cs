namespace MoonGlasses
{
    public enum BuildEnv
    {
        PrivateBeta,
        PublicBeta,
        Release
    }

    public static class BuildInfo
    {
#if DEBUG
        public static readonly bool Debug = true;
#else
        public static readonly bool Debug = false;
#endif
        public static readonly BuildEnv Env = BuildEnv.Release;
    }
}

// Stand-in for the toolkit: the engine's C++ types of namespace ls, as opaque structs.
namespace ls
{
    public struct GameRenderView
    {
    }

    // The engine's resource: the field the stand-in engine (stubs/native) writes, its mod name (an ls::FixedString index).
    public struct Resource
    {
        public uint ModName;
    }

    public struct Scene
    {
    }
}

// Stand-in for the toolkit: the engine's C++ types of namespace ls, as opaque structs.
namespace ls
{
    public struct GameRenderView
    {
    }

    public struct Resource
    {
    }

    public struct Scene
    {
    }
}

// Stand-in for the toolkit: the engine's C++ types of namespace ecs, as opaque structs.
namespace ecs
{
    public struct EntityWorld
    {
    }
}

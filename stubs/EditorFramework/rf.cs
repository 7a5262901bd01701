// Stand-in for the toolkit: the renderer's C++ types of namespace rf, as opaque structs.
namespace rf
{
    public struct CameraController
    {
    }
}

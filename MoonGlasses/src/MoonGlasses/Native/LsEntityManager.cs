namespace MoonGlasses.Native
{
    /// <summary>
    /// The engine's entity manager (ls::EntityManager), handed out by <see cref="BaseApp.EntityManager"/>.
    /// </summary>
    public struct LsEntityManager
    {
    }
} // namespace MoonGlasses.Native

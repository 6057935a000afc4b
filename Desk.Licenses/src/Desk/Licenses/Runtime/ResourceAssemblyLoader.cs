namespace Desk.Licenses.Runtime
{
    /// <summary>
    /// The library's resources are embedded in its own assembly, so there is nothing to load.
    /// </summary>
    internal static class ResourceAssemblyLoader
    {
        internal static void EnsureInitialized()
        {
        }
    }
}

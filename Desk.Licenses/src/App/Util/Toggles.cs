namespace App.Util
{
    /// <summary>
    /// Feature switches of the licensing code. There are none yet, so initialising sets nothing.
    /// </summary>
    internal static class Toggles
    {
        internal static void Initialize()
        {
        }
    }
}

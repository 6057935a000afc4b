namespace Desk.Licenses._localization
{
    /// <summary>
    /// The hash that the C# compiler uses for a switch on strings (32-bit FNV-1a), so that the
    /// case labels in Messages match the keys they were computed from.
    /// </summary>
    internal static class StringHasher
    {
        internal static uint ComputeStringHash(string s)
        {
            uint hash = 2166136261;
            if (s != null)
            {
                foreach (char c in s)
                    hash = (c ^ hash) * 16777619;
            }
            return hash;
        }
    }
}

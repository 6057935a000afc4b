namespace PropertyNames
{
    /// <summary>
    /// Stand-in for the hidden string table: every entry is a placeholder made from its number
    /// alone ("S" and the number). No text of the table is decoded or known here.
    /// </summary>
    internal static class StringTable
    {
        internal static string GetString(int id) => "S" + id;

        internal static string Get(int id) => GetString(id);

        internal static string zfqIi2uh6b(int id) => GetString(id);
    }
}

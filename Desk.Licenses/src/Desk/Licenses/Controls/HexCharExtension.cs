namespace Desk.Licenses.Controls
{
    /// <summary>
    /// A HexChar extension.
    /// </summary>
    public static class HexCharExtension
    {
        /// <summary>
        /// Determines whether the character is a hexadecimal digit.
        /// </summary>
        /// <param name="c">The c to act on.</param>
        /// <returns>True if the character is a hexadecimal digit, otherwise false.</returns>
        public static bool IsHexDigit(this char c)
        {
            // char.IsDigit also accepts Unicode decimal digits beyond '0'-'9', so the result is
            // wider than ASCII hex.
            return ((char.IsDigit(c) || ((c >= 'A') && (c <= 'F'))) || ((c >= 'a') && (c <= 'f')));
        }
    }
}

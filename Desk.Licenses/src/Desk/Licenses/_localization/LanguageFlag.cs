namespace Desk.Licenses._localization
{
    /// <summary>
    /// The language whose table Messages reads first.
    /// </summary>
    internal enum LanguageFlag
    {
        Default,
        Alternate
    }
}

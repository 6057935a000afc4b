namespace rqx1SuxGdr8eSQDg28L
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

namespace Desk.Licenses.Controls.Resources
{
    /// <summary>
    /// Texts of the controls.
    /// </summary>
    internal static class CommonResources
    {
        internal static string PlaceholderCannotBeHyphen => "Der Platzhalter darf kein Bindestrich sein.";
    }
}

namespace Desk.Buchungsimport.ClearingBasic.Models.Converter
{
    /// <summary>
    /// Home of the converters of the import models. Has no members yet.
    /// </summary>
    public static class Converters
    {
    }
}

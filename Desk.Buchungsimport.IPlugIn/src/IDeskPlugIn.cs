/*
 * Declares what an import plug-in must offer: identity, an Icon, the accepted file extension,
 * settings with their System.Type, and ParseImportFile, which turns a file into a
 * ParseImportFileResult.
 */
using System.Drawing;

namespace Desk.Buchungsimport.IPlugIn
{
    public interface IDeskPlugIn
    {
        string Name { get; }
        string Version { get; }
        string ValidFileExtension { get; }
        Image Icon { get; }
        ParseImportFileResult ParseImportFile(string Filename, System.DateTime Buchungsdatum);
        /// <summary>
        /// Overload that also passes a config string alongside Filename and Buchungsdatum.
        /// </summary>
        ParseImportFileResult ParseImportFile(string Filename, System.DateTime Buchungsdatum, string config);
        string TransactionIDFieldName { get; set; }
        object Settings { get; set; }
        System.Type SettingsType { get; }
    }
}

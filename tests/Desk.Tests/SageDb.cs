using System;
using System.Collections.Generic;
using System.IO;
using Desk.Buchungsimport.ClearingBasic;
using Desk.Buchungsimport.IPlugIn;
using Newtonsoft.Json.Linq;
using Sagede.OfficeLine.Engine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Desk.Tests
{
    /// <summary>A new stand-in database with 001's tables and the sample master data, joined as the host does.</summary>
    public static class SageDb
    {
        public static Mandant Open()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".db");
            var mandant = new Mandant(file, 1);
            mandant.MainDevice.ConnectionAdoNet.ExecuteNonQuery(File.ReadAllText(Path.Combine(dir, "sql", "BRAVOVEL.sql")));
            mandant.MainDevice.ConnectionAdoNet.ExecuteNonQuery(File.ReadAllText(Path.Combine(dir, "sample.sql")));
            new BasicTools(mandant);
            BasicTools.ClearSitzungen();
            ClearingBuchungsautomat.Init(mandant);
            return mandant;
        }

        /// <summary>
        /// Imports a report as the host does: settings from the example's JSON with some values
        /// changed, the order field, and the stored import definition where one is given.
        /// </summary>
        public static ParseImportFileResult Import(IDeskPlugIn plugin, string example, string report, string content = null,
            object changes = null, string definition = null, string field = "WSBestellNr")
        {
            content = content ?? Example(example, report);
            return ImportFile(plugin, example, Temp(report, content), changes, definition, field);
        }

        public static ParseImportFileResult ImportFile(IDeskPlugIn plugin, string example, string file,
            object changes = null, string definition = null, string field = "WSBestellNr")
        {
            var settings = JObject.Parse(Example(example, "settings.json"));
            if (changes != null) settings.Merge(JObject.FromObject(changes));
            plugin.Settings = settings.ToObject(plugin.SettingsType);
            plugin.TransactionIDFieldName = field;
            LastFile = file;
            return definition == null ? plugin.ParseImportFile(file, new DateTime(2026, 3, 31))
                : plugin.ParseImportFile(file, new DateTime(2026, 3, 31), definition);
        }

        public static string LastFile { get; private set; }

        /// <summary>A file of examples/ImportHost as copied beside the tests.</summary>
        public static string Example(params string[] path) =>
            File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "examples", Path.Combine(path)));

        /// <summary>The bookings stored in the holding table that the condition selects.</summary>
        public static int Stored(Mandant mandant, string where = "1 = 1", params object[] parameters) =>
            mandant.MainDevice.Lookup.GetInt16("COUNT(*)", "BRAVOVELBuchungsautomat", where, parameters);

        public static List<BuchungsTransferObject> Rows(int sitzung) => ClearingBuchungsautomat.LoadeBuchungenBySitzungsID(sitzung);

        /// <summary>Puts a file of the same name into the Archiv folder beside the report, as an earlier import leaves it.</summary>
        public static string Archived(string file)
        {
            Directory.CreateDirectory(Path.Combine(Path.GetDirectoryName(file), "Archiv"));
            File.WriteAllText(Path.Combine(Path.GetDirectoryName(file), "Archiv", Path.GetFileName(file)), "alt");
            return file;
        }

        /// <summary>The last report was moved into Archiv beside the file of the same name that was there before.</summary>
        public static bool MovedBesideArchived() =>
            !File.Exists(LastFile) && Directory.GetFiles(Path.Combine(Path.GetDirectoryName(LastFile), "Archiv")).Length == 2
            && File.ReadAllText(Path.Combine(Path.GetDirectoryName(LastFile), "Archiv", Path.GetFileName(LastFile))) == "alt";

        public static string Temp(string name, string content)
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, name), content);
            return Path.Combine(dir, name);
        }
    }
}

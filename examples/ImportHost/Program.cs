using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Desk.Buchungsimport.ClearingBasic;
using Desk.Buchungsimport.IPlugIn;
using Newtonsoft.Json;
using Sagede.OfficeLine.Engine;

namespace ImportHost
{
    /// <summary>
    /// Does the plug-in host's part: opens a client of the Sage stand-in, loads a plug-in, imports a
    /// report through it, and lists, posts or deletes an import session.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            Console.SetOut(new StreamWriter(Console.OpenStandardOutput(), new System.Text.UTF8Encoding(false)) { AutoFlush = true });
            var list = args.ToList();
            string Option(string name, string fallback)
            {
                int i = list.IndexOf(name);
                if (i < 0 || i + 1 >= list.Count) return fallback;
                string value = list[i + 1];
                list.RemoveRange(i, 2);
                return value;
            }
            string db = Option("--db", null);
            short id = short.Parse(Option("--mandant", "1"));
            string date = Option("--date", null);
            string field = Option("--field", "WSBestellNr");
            if (db == null || list.Count < 2)
            {
                Console.Error.WriteLine("ImportHost --db FILE [--mandant N] define PLUGIN.dll CONFIG.json | import PLUGIN.dll SETTINGS.json FILE [--date yyyy-MM-dd] [--field NAME] | list|post|delete SESSION");
                return 2;
            }

            var mandant = new Mandant(db, id);
            mandant.MainDevice.ConnectionAdoNet.ExecuteNonQuery(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sql", "BRAVOVEL.sql")));
            var tools = new BasicTools(mandant);
            ClearingBuchungsautomat.Init(mandant);

            switch (list[0])
            {
                case "define":
                    tools.SetImportFileDefinition(Load(list[1]).Name, File.ReadAllText(list[2]));
                    return 0;
                case "import":
                    var plugin = Load(list[1]);
                    plugin.Settings = JsonConvert.DeserializeObject(File.ReadAllText(list[2]), plugin.SettingsType);
                    plugin.TransactionIDFieldName = field;
                    var buchungsdatum = date == null ? DateTime.Today : DateTime.ParseExact(date, "yyyy-MM-dd", null);
                    string config = tools.GetImportFileDefinition(plugin.Name);
                    ParseImportFileResult result;
                    try
                    {
                        result = string.IsNullOrEmpty(config)
                            ? plugin.ParseImportFile(Path.GetFullPath(list[3]), buchungsdatum)
                            : plugin.ParseImportFile(Path.GetFullPath(list[3]), buchungsdatum, config);
                    }
                    catch (Exception ex)
                    {
                        result = new ParseImportFileResult(-1, ex, null);
                    }
                    Console.WriteLine("Plug-in: {0} {1}, Icon {2}", plugin.Name, plugin.Version, plugin.Icon?.Size);
                    Console.WriteLine("StapelID: {0}", result.StapelID);
                    Console.WriteLine("Info: {0}", result.Info);
                    if (result.Exception != null) Console.WriteLine("Exception: {0}", result.Exception);
                    return result.StapelID > 0 ? 0 : 1;
                case "list":
                case "post":
                    var buchungen = ClearingBuchungsautomat.LoadeBuchungenBySitzungsID(int.Parse(list[1]));
                    if (list[0] == "post") ClearingBuchungsautomat.BucheBuchungen(buchungen);
                    foreach (var b in buchungen)
                    {
                        var loaded = list[0] == "post" ? ClearingBuchungsautomat.LoadBuchungsautomat(b.ID) : b;
                        string tan = mandant.MainDevice.Lookup.GetString("Tan", "BRAVOVELBuchungsautomat", "ID = @p0", b.ID);
                        Console.WriteLine("{0}\t{1:d}\t{2} {3}\t{4} -> {5}\t{6}\t{7}\tTan {8}\t{9}", b.ID, b.Belegdatum, b.Betrag, b.WKZ, b.KontoSoll, b.KontoHaben,
                            b.Attribut, b.Buchungstext, tan, loaded.error?.Trim());
                    }
                    return 0;
                case "delete":
                    ClearingBuchungsautomat.LoescheSitzungBySitzungsID(int.Parse(list[1]));
                    return 0;
            }
            Console.Error.WriteLine("unknown command " + list[0]);
            return 2;
        }

        /// <summary>Loads a plug-in assembly and creates its IDeskPlugIn, as the host does.</summary>
        private static IDeskPlugIn Load(string path)
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(path));
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
            {
                string file = Path.Combine(dir, new AssemblyName(e.Name).Name + ".dll");
                return File.Exists(file) ? Assembly.LoadFrom(file) : null;
            };
            var type = Assembly.LoadFrom(path).GetTypes().First(t => typeof(IDeskPlugIn).IsAssignableFrom(t) && !t.IsAbstract);
            return (IDeskPlugIn)Activator.CreateInstance(type);
        }
    }
}

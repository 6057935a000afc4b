using System;
using System.IO;
using Desk.Buchungsimport.ClearingBasic;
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

        public static string Temp(string name, string content)
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, name), content);
            return Path.Combine(dir, name);
        }
    }
}

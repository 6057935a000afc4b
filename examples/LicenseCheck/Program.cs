using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Desk.Licenses.Controls;
using Desk.Licenses.Contracts;
using Desk.Licenses.Provider;

namespace LicenseCheck
{
    /// <summary>Writes the library's log to the console.</summary>
    public class ConsoleLog : ILogWrapper
    {
        public void Debug(string message) => Console.WriteLine("DEBUG " + message);
        public void Error(string message) => Console.WriteLine("ERROR " + message);
        public void Error(Exception error) => Console.WriteLine("ERROR " + error.Message);
        public void Info(string message) => Console.WriteLine("INFO  " + message);
        public void Warn(string message) => Console.WriteLine("WARN  " + message);
        public void Warn(Exception error) => Console.WriteLine("WARN  " + error.Message);
    }

    /// <summary>
    /// Does what a host of the licensing library does: checks the licence of a product and asks
    /// the service for its features, count and values.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            var list = args.ToList();
            string Option(string name)
            {
                int i = list.IndexOf(name);
                if (i < 0 || i + 1 >= list.Count) return null;
                string value = list[i + 1];
                list.RemoveRange(i, 2);
                return value;
            }
            string key = Option("--key");
            string dir = Option("--dir");
            bool framework = list.Remove("--framework");
            if (list.Remove("--guid"))
            {
                // Shows the key box alone, without any licence check.
                var box = new GuidTextBox { Location = new Point(12, 12) };
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(12, 40) };
                var form = new Form { Text = "GuidTextBox", AcceptButton = ok, ClientSize = new Size(268, 72) };
                form.Controls.AddRange(new Control[] { box, ok });
                form.FormClosing += (s, e) => form.ActiveControl = ok;
                form.ShowDialog();
                Console.WriteLine("GUID: {0} {1}", box.GUID?.ToString() ?? "none", box.IsValid ? "valid" : "not valid");
                return box.IsValid ? 0 : 1;
            }
            if (list.Count != 1)
            {
                Console.Error.WriteLine("LicenseCheck PRODUCT [--framework] [--key KEY] [--dir DIR] | LicenseCheck --guid");
                return 2;
            }

            LicensingProvider provider = framework ? new LicensingProviderDefault(list[0]) : new LicensingProvider(list[0]);
            provider.Log = new ConsoleLog();
            provider.OverridePath = dir;
            var license = key == null ? provider.ValidateLicense() : provider.ValidateLicense(key);
            Console.WriteLine("Licence: {0}", license == null ? "none" : (license.Valid ? "valid " : "not valid ") + license);
            Console.WriteLine("Features: [{0}]", string.Join(", ", provider.GetKnwonFeatures()));
            Console.WriteLine("Count: {0}", provider.GetCurrentCount());
            Console.WriteLine("Value: '{0}'", provider.GetValue("Wert"));
            provider.AddCount(1);
            Console.WriteLine("AddCount(1) called");
            provider.SetValue("Wert", "1");
            Console.WriteLine("SetValue(Wert, 1) called");
            return license != null && license.Valid ? 0 : 1;
        }
    }
}

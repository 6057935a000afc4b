using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Desk.Buchungsimport.PlugIn.Amazon
{
    /// <summary>
    /// Lets the user choose the account of the import from the entries "account; country". After
    /// ShowDialog, Sachkonto holds the account of the chosen entry, or is empty when none was chosen.
    /// </summary>
    public class frmSachkontenauswahl : Form
    {
        private readonly ListBox lstSachkonten = new ListBox { Dock = DockStyle.Fill };
        private readonly Button btnOK = new Button { Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };

        public frmSachkontenauswahl()
        {
            Text = "Sachkonto auswählen";
            StartPosition = FormStartPosition.CenterScreen;
            Controls.Add(lstSachkonten);
            Controls.Add(btnOK);
            AcceptButton = btnOK;
            lstSachkonten.DoubleClick += (s, e) => btnOK.PerformClick();
            FormClosed += (s, e) => Sachkonto = lstSachkonten.SelectedItem?.ToString().Split(';')[0].Trim() ?? string.Empty;
        }

        public List<string> Sachkontenliste { get; set; } = new List<string>();

        public string Sachkonto { get; private set; } = string.Empty;

        public void LoadItems()
        {
            lstSachkonten.Items.Clear();
            lstSachkonten.Items.AddRange(Sachkontenliste.ToArray());
        }
    }
}

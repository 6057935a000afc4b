/*
 * Licensing handler that obtains a license by showing a modal LicensingView for the product and
 * this machine's id, then returns the check result and the key.
 */
using System.Windows.Forms;
using Desk.Licenses.Base;
using Desk.Licenses.Contracts;
using Desk.Licenses.Model;
using Desk.Licenses.Model.Checked;
using Desk.Licenses.Views;

namespace Desk.Licenses.Dialogs
{
    internal class LicenseDialogProvider : LicenseHandler
    {
        internal LicenseDialogProvider(string product) : base(product)
        {
        }

        /// <summary>
        /// Any close other than OK yields (null, empty string); the view is disposed either way.
        /// </summary>
        internal override (PreCheckLicenseCheckedResponsePreCheckLicenseCheckedResult, string) RequestLicense()
        {
            using (var view = new LicensingView(ProductName, ResolveMachineId()) {Log = GetLogger()})
                if (view.ShowDialog() == DialogResult.OK) return (view.Check, view.LicenseKey);
            return (null, string.Empty);
        }
    }
}

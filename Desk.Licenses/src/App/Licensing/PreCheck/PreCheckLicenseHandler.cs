using App.Util;
using Desk.Licenses.Base;
using LicenseActivation;
using System.Windows.Forms;
namespace App.Licensing.PreCheck
{
    /// <summary>
    /// Обработчик предварительной проверки лицензий.
    /// </summary>
    internal class PreCheckLicenseHandler : LicenseHandler
    {
        internal PreCheckLicenseHandler(string serverType) : base(serverType)
        {
            // Toggles are initialized when the handler is constructed, before any license request.
            Toggles.Initialize();
        }
        /// <summary>
        /// Метод отображает форму активации лицензии
        /// </summary>
        /// <returns>Типизированный ответ проверки лицензий</returns> 
        internal override (Desk.Licenses.Model.Checked.PreCheckLicenseCheckedResponsePreCheckLicenseCheckedResult result, string licenseKey) RequestLicense()
        {
            // The form is disposed when the using block exits, so the check result and entered key
            // have to be read inside the block, before disposal.
            using (LicenseActivationForm form = new LicenseActivationForm(ProductName, ResolveMachineId()))
            {
                form.SetLogger(GetLogger());
                // если выбрали продолжить то возвращаем проверяемые лицензии
                if (form.ShowDialog() == DialogResult.OK)
                {
                    return (form.Check, form.GetEnteredKey());
                }
            }
            // If the dialog is closed with any result other than OK, there is no check result, and
            // the key is an empty string rather than null.
            return (null, string.Empty);
        }
    }

}

/*
 * Exposes licensing operations by forwarding each property and method to one LicenseHandler chosen
 * at construction. Apart from that handler no state is kept here, so every value read or written
 * lives in the handler.
 */
using Desk.Licenses.Contracts;
using Desk.Licenses.Model;
using Desk.Licenses.Dialogs;
using Desk.Licenses.Base;
using App.Licensing.PreCheck;
using System.Collections.Generic;
namespace Desk.Licenses.Provider
{
    public class LicensingProvider
    {
        /// <summary>
        /// Set only in the constructors and never replaced, so the handler chosen there serves the
        /// whole lifetime of the object.
        /// </summary>
        LicenseHandler handler;

        public LicensingProvider(string product)
        {
            handler = new PreCheckLicenseHandler(product);
        }

        /// <summary>
        /// When framework is true the handler is a LicenseDialogProvider; otherwise it is the same
        /// PreCheckLicenseHandler that the one-argument constructor creates.
        /// </summary>
        public LicensingProvider(string product, bool framework)
        {
            if (framework)
                handler = new LicenseDialogProvider(product);
            else
                handler = new PreCheckLicenseHandler(product);
        }

        /// <summary>
        /// The names differ from the handler settings they map to: this property reads and writes
        /// the daily check flag.
        /// </summary>
        public bool Activation
        {
            get { return handler.GetDailyCheckEnabled(); }
            set { handler.SetDailyCheckEnabled(value); }
        }

        /// <summary>
        /// Maps to the handler's offline check flag.
        /// </summary>
        public bool AllwaysActivate
        {
            get { return handler.GetOfflineCheckAllowed(); }
            set { handler.SetOfflineCheckAllowed(value); }
        }

        /// <summary>
        /// Maps to the handler's serial-number-invalid flag.
        /// </summary>
        public bool NoView
        {
            get { return handler.GetSerialNumberInvalid(); }
            set { handler.SetSerialNumberInvalid(value); }
        }

        public List<string> GetKnwonFeatures()
        {
            return handler.ListLicenseFeatures();
        }

        public ILogWrapper Log
        {
            get { return handler.GetLogger(); }
            set { handler.SetLogger(value); }
        }

        public string OverridePath
        {
            get { return handler.GetLicenseDirectory(); }
            set { handler.SetLicenseDirectory(value); }
        }

        public License ValidateLicense()
        {
            return handler.LoadLicense();
        }

        public void AddCount(int amount)
        {
            handler.RegisterLicenseCount(amount);
        }

        public void SetValue(string token, string value)
        {
            handler.SubmitLicenseUpdate(token, value);
        }

        public int GetCurrentCount()
        {
            return handler.GetLicenseCount();
        }

        public string GetValue(string token)
        {
            return handler.GetLicenseValueByToken(token);
        }

        /// <summary>
        /// Same as the two-argument overload with throwex set to true.
        /// </summary>
        public License ValidateLicense(string license)
        {
            return ValidateLicense(license, true);
        }

        public License ValidateLicense(string license, bool throwex)
        {
            return handler.LoadLicenseCore(license, throwex);
        }
    }
}

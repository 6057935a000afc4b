/*
 * License validity, blocking state and customer-or-supplier role as enumerations; unset values
 * default to the zero members Invalid, Ok and Customer.
 */
namespace Desk.Licenses
{
    public enum LicenseType
    {
        Invalid = 0,
        Valid = 1,
        /// <summary>
        /// Staging-/ Dev installation
        /// </summary>
        Develop = 2
    }

    public enum LicenseState
    {
        Ok = 0,
        Blocked = 1,
    }

    public enum CustomerTyp
    {
        Customer = 0,
        Supplier = 1,
    }
}

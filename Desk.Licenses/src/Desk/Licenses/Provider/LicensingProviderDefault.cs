/*
 * Public provider whose one-argument constructor passes true as the base framework flag.
 */
namespace Desk.Licenses.Provider
{
    public class LicensingProviderDefault : LicensingProvider
    {
        public LicensingProviderDefault(string product) : base(product, true)
        {
        }

        public LicensingProviderDefault(string product, bool framework) : base(product, framework)
        {
        }
    }
}

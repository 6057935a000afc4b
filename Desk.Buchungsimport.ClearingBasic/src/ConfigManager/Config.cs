/*
 * Declares a configuration class that has no fields or methods.
 */
namespace Desk.Buchungsimport.ClearingBasic.ConfigManager
{
    public class Config
    {
   

    }

}

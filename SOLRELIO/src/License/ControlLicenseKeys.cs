/*
 * Returns one fixed, hard-coded license key string from an instance method.
 */
namespace SOLRELIO.License
{
    public class ControlLicenseKeys
    {
        public string GetChartDirectorLicense() {
            return "XXXX-XXXX-XXXX-XXXX-XXXX-XXXX";
        }
    }
}

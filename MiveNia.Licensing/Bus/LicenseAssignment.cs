/*
 * Data object tying a license key to a user and a module name, sent and received as JSON by
 * LicensingService.
 */
namespace MiveNia.Licensing.Bus
{
    public class LicenseAssignment
    {
        public int LicenseAssignment_ID { get; set; }
        public string License_Key { get; set; }
        public string User_ID { get; set; }
        public string Module_Name { get; set; }
    }
}

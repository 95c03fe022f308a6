/*
 * Defines the license kinds passed to LicenseSubscription, with 0 meaning Unlicensed.
 */
namespace MiveNia.Licensing.Misc
{
    public enum LicenseTypes
    {
        Unlicensed = 0,
        Site = 1,
        ConcurrentUser = 2,
        Device = 3,
        StaticUser = 4,
        DeviceUserPair = 5
    }
}

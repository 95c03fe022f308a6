/*
 * Data object for a device activation record, serialized to and deserialized from JSON by
 * LicensingService's DeviceActivations calls.
 */
namespace MiveNia.Licensing.Bus
{
    public class DeviceActivation
    {
        public int DeviceActivation_ID { get; set; }
        public int Customer_ID { get; set; }
        public string User_ID { get; set; }
        public string Machine_ID { get; set; }
        public string Hardware_Version { get; set; }
        public string OS_Version { get; set; }
    }
}

using MiveNia.Licensing.Data;

namespace MiveNia.Exporter.Core.Licensing.Atlas
{
    /// <summary>
    /// Ties an integration id to the licensed software that covers it.
    /// </summary>
    public class SpSoftwareMap
    {
        public SpSoftwareMap(SPSoftware spSoftware, string integrationId)
        {
            SPSoftware = spSoftware;
            IntegrationId = integrationId;
        }

        public SPSoftware SPSoftware { get; }
        public string IntegrationId { get; }
    }
}

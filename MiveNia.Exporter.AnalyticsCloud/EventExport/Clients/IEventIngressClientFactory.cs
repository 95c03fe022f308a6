namespace MiveNia.Exporter.AnalyticsCloud.EventExport.Clients
{
    /// <summary>
    /// Creates an ingress client with the named company's options.
    /// </summary>
    public interface IEventIngressClientFactory
    {
        IEventIngressClient Create(string companyName);
    }
}

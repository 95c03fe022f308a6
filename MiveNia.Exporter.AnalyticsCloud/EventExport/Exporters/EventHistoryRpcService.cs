using System.Data.Common;
using Grpc.Core;
using Microsoft.Extensions.Logging;
using MiveNia.Exporter.AnalyticsCloud.EventExport.Clients;
using MiveNia.Exporter.AnalyticsCloud.EventExport.Clients.Models;
using MiveNia.Exporter.AnalyticsCloud.Protobuf;
using MiveNia.Exporter.Core.Repositories;
using MiveNia.Exporter.Core.Sql;
using MiveNia.Exporter.Core.Utilities;

namespace MiveNia.Exporter.AnalyticsCloud.EventExport.Exporters
{
    /// <summary>
    /// Exports the selected company's workflow event history since a start date: Created events of
    /// the sales documents created since then, WorkflowTransition events from their audit log and
    /// Closed events of the history documents, posted through the ingress client in chunks of
    /// ApiBatchSize. It answers once every chunk has been accepted.
    /// </summary>
    public class EventHistoryRpcService : Protobuf.EventHistoryRpcService.EventHistoryRpcServiceBase
    {
        private readonly ILogger<EventHistoryRpcService> _logger;
        private readonly IAnalyticsCloudContext _context;
        private readonly IDbConnectionFactory _dbConnectionFactory;
        private readonly IDapperWrapper _dapper;
        private readonly IEmbeddedResourceReader _embeddedResourceReader;
        private readonly IEventIngressClientFactory _ingressClientFactory;

        public EventHistoryRpcService(
            ILogger<EventHistoryRpcService> logger,
            IAnalyticsCloudContext context,
            IDbConnectionFactory dbConnectionFactory,
            IDapperWrapper dapper,
            IEmbeddedResourceReader embeddedResourceReader,
            IEventIngressClientFactory ingressClientFactory)
        {
            _logger = logger;
            _context = context;
            _dbConnectionFactory = dbConnectionFactory;
            _dapper = dapper;
            _embeddedResourceReader = embeddedResourceReader;
            _ingressClientFactory = ingressClientFactory;
        }

        public override async Task<ExportEventHistoryResponse> ExportEventHistory(ExportEventHistoryRequest request, ServerCallContext context)
        {
            // GP stores local dates; the request carries the start as a UTC timestamp.
            var parameters = new Dictionary<string, object>
            {
                ["startDate"] = request.StartDate.ToDateTime().ToLocalTime(),
            };

            var client = _ingressClientFactory.Create(_context.CompanyName);

            using var connection = await _dbConnectionFactory.OpenConnectionAsync(_context.CompanyOptions.ConnectionString, context.CancellationToken).ConfigureAwait(false);

            await ExportEvents<DocumentCreatedEventDetail>(connection, client, "EventHistory.Created.sql", parameters, context.CancellationToken).ConfigureAwait(false);
            await ExportEvents<DocumentWorkflowTransitionEventDetail>(connection, client, "EventHistory.Transitions.sql", parameters, context.CancellationToken).ConfigureAwait(false);
            await ExportEvents<DocumentClosedEventDetail>(connection, client, "EventHistory.Closed.sql", parameters, context.CancellationToken).ConfigureAwait(false);

            return new ExportEventHistoryResponse();
        }

        private async Task ExportEvents<T>(DbConnection connection, IEventIngressClient client, string resourceName, Dictionary<string, object> parameters, CancellationToken cancellationToken)
            where T : DocumentEventDetail
        {
            var sql = await _embeddedResourceReader.GetEmbeddedResourceAsync(resourceName).ConfigureAwait(false);

            // History queries scan the GP tables, so they get a longer timeout than the default.
            var events = await _dapper.QueryAsync<T>(connection, sql, parameters, 600, cancellationToken).ConfigureAwait(false);

            foreach (var chunk in events.Chunk(_context.IntegrationOptions.ApiBatchSize))
            {
                await client.PostEvents(chunk.Select(z => z.ToEvent<T>()).ToList(), cancellationToken).ConfigureAwait(false);
            }

            _logger.LogInformation($"Exported the {typeof(T).Name} history.");
        }
    }
}

/*
 * Serves paged, filtered and sorted error-log listings over gRPC. ListErrorLogs builds a SQL
 * filter fixed to the requested integration and can narrow it further with a text search. It reads
 * one page through the repository, maps the rows to protobuf messages and reports the total count
 * under the same filter.
 */
using AutoMapper;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using MiveNia.Exporter.Core.Repositories;
using MiveNia.Exporter.Core.Sql;
using MiveNia.Exporter.Protobuf;
using ErrorLog = MiveNia.Exporter.Core.ErrorLogs.Models.ErrorLog;

namespace MiveNia.Exporter.Core.ErrorLogs
{
    public class ErrorLogRpcService : Protobuf.ErrorLogRpcService.ErrorLogRpcServiceBase
    {
        /// <summary>
        /// Allowed sort columns, matched ignoring case. The requested column goes into the ORDER BY
        /// text only if it is listed here.
        /// </summary>
        private static readonly HashSet<string> SortColumns = new(StringComparer.OrdinalIgnoreCase)
        {
            nameof(ErrorLog.Id),
            nameof(ErrorLog.Description),
            nameof(ErrorLog.Timestamp),
            nameof(ErrorLog.InternalId),
            nameof(ErrorLog.ExternalId),
            nameof(ErrorLog.EntityType),
            nameof(ErrorLog.Integration)
        };

        private readonly IRepository<ErrorLog> _errorLogRepository;
        private readonly IMapper _mapper;

        public ErrorLogRpcService(IRepository<ErrorLog> errorLogRepository, IMapper mapper)
        {
            _errorLogRepository = errorLogRepository;
            _mapper = mapper;
        }

        public override async Task<ListErrorLogsResponse> ListErrorLogs(ListErrorLogsRequest request, ServerCallContext context)
        {
            var response = new ListErrorLogsResponse();

            var sqlw = new SqlWhere("Integration", "=", request.Integration, SqlLike.NotSet);
            
            // A search matches any of Description, InternalId, ExternalId or EntityType. That OR
            // group is joined to the integration filter with And.
            if (!string.IsNullOrWhiteSpace(request.SearchString))
            {
                var where = new SqlWhere("Description", "LIKE", request.SearchString, SqlLike.NotSet)
                    .Or("InternalId", "LIKE", request.SearchString)
                    .Or("ExternalId", "LIKE", request.SearchString)
                    .Or("EntityType", "LIKE", request.SearchString);
                sqlw.And(where);
            }

            // An empty or unknown column falls back to Timestamp, and SortAscending false gives
            // desc. For example, "description" with ascending gives "description asc", while "Foo"
            // gives "Timestamp desc".
            var sqlSort = $"{(string.IsNullOrWhiteSpace(request.SortColumn) || !SortColumns.Contains(request.SortColumn) ? "Timestamp" : request.SortColumn)} {(request.SortAscending ? "asc" : "desc")}";
            var errorLogs = await _errorLogRepository.ReadPageAsync(sqlw: sqlw, orderBy: sqlSort, pageSize: request.PageSize, startIndex: request.StartIndex, cancellationToken: context.CancellationToken).ConfigureAwait(false);
            response.ErrorLogs.AddRange(errorLogs.Select(log =>_mapper.Map<Protobuf.ErrorLog>(log)));
            // The count ignores paging, so TotalSize covers the matching rows on all pages.
            response.TotalSize = await _errorLogRepository.GetCountAsync(sqlw: sqlw).ConfigureAwait(false);
            return response;
        }
    }
}

/*
 * Turns one SQL row per company into flat configuration keys. Load fetches the load query once.
 * For each entry in Companies it then opens a connection, runs the query with transient retry,
 * maps the first row onto a new TOpt and writes each property as a key. Companies starts empty, so
 * keys appear only after it is filled and Load runs again.
 */
using System.Reflection;
using AutoMapper;
using Microsoft.Extensions.Configuration;
using Nito.AsyncEx;
using MiveNia.Exporter.Core.Repositories;
using MiveNia.Exporter.Core.Sql;

namespace MiveNia.Exporter.Core.Configuration.Sql
{
    public class SqlConfigurationProvider<TDb, TOpt> : ConfigurationProvider, ISqlConfigurationProvider where TDb : class where TOpt : class, new()
    {
        private readonly IDbConnectionFactory _connectionFactory;
        private readonly ISqlServerPolicies _policies;
        private readonly IDapperWrapper _dapper;
        private readonly ISqlQueryProvider<TDb> _queryProvider;
        private readonly IMapper _mapper;
        private readonly object _lockObj = new object();

        public CompanyOptionsDictionary Companies { get; set; } = new CompanyOptionsDictionary();

        public SqlConfigurationProvider(
            string tag,
            IDbConnectionFactory connectionFactory,
            ISqlServerPolicies policies,
            IDapperWrapper dapper,
            ISqlQueryProvider<TDb> queryProvider,
            IMapper mapper
        )
        {
            Tag = tag;
            _connectionFactory = connectionFactory;
            _policies = policies;
            _dapper = dapper;
            _queryProvider = queryProvider;
            _mapper = mapper;
        }

        public string Tag { get; set; }

        public override void Load()
        {
            // Load is synchronous, so the async query lookup runs to completion on an
            // AsyncContext.
            var query = AsyncContext.Run(() => _queryProvider.GetLoadQueryAsync());

            // The lock stops concurrent Load calls from interleaving their Clear and Add on Data.
            lock (_lockObj)
            {
                Data.Clear();
                
                foreach (var (company, options) in Companies)
                {
                    using var connection = _connectionFactory.OpenConnection(options.ConnectionString);
                    
                    // Only the first row is used. Each retry attempt has its own 30-second command
                    // timeout.
                    var db = AsyncContext.Run(() => _policies.RetryTransient.ExecuteAsync(() =>
                            _dapper.QueryAsync<TDb>(connection, query.Sql, commandTimeoutSeconds: 30))).FirstOrDefault();

                    var domain = new TOpt();
                    // With no row, the company's keys still appear, holding TOpt's default values.
                    if (db != null)
                        _mapper.Map(db, domain);

                    // For example, TOpt named ExportOptions, company acme and property PageSize
                    // give ExportOptions:acme:PageSize. Data ignores key case, so two company
                    // names that differ only in case make Add throw.
                    var prefix = $"{typeof(TOpt).Name}:{company}";
                    foreach (var prop in domain?.GetType().GetProperties() ?? Array.Empty<PropertyInfo>())
                        Data.Add($"{prefix}:{prop.Name}", prop.GetValue(domain)?.ToString());
                }
            }
        }
    }
}

/*
 * Dapper repository for entity map rows that adds nothing of its own. It differs from the base
 * only in taking the entity-map query provider, which supplies the SQL.
 */
using Microsoft.Extensions.Logging;
using MiveNia.Exporter.Bridge.Models;
using MiveNia.Exporter.Bridge.Sql;
using MiveNia.Exporter.Core.Company;
using MiveNia.Exporter.Core.Repositories;
using MiveNia.Exporter.Core.Sql;

namespace MiveNia.Exporter.Bridge.Repositories
{
	public class EntityMapRepository<T> : DapperRepository<T>, IEntityMapRepository<T> where T : class
	{
		public EntityMapRepository(ILogger<DapperRepository<T>> logger, IDapperWrapper dapper,
			IEntityMapSqlQueryProvider<T> queryProvider, ISqlServerPolicies policies,
			ICompanyContext companyContext) : base(logger, dapper, queryProvider, policies, companyContext)
		{
		}
	}
}

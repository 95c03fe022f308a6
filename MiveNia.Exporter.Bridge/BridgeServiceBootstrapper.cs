/*
 * Registers the bridge exporter's services for dependency injection. It registers AutoMapper
 * profiles and migrations from this assembly, options from configuration, open-generic
 * repositories, batch processors and exporters, and exporters and line loaders for three
 * transaction types. It also registers the initializer, the context types and a typed HTTP client
 * for Business Central.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Discovery;
using MiveNia.Exporter.Bridge.Clients;
using MiveNia.Exporter.Bridge.Exporters;
using MiveNia.Exporter.Bridge.Exporters.Lines;
using MiveNia.Exporter.Bridge.Models;
using MiveNia.Exporter.Bridge.Repositories;
using MiveNia.Exporter.Bridge.Sql;
using MiveNia.Exporter.Bridge.UserSettings.Models.Configuration;
using MiveNia.Exporter.Core.FluentMigrator;
using MiveNia.Exporter.Core.Http;
using MiveNia.Exporter.Core.Integrations;
using MiveNia.Exporter.Core.Licensing.Atlas;
using System.Reflection;

namespace MiveNia.Exporter.Bridge;

public class BridgeServiceBootstrapper : IServiceDiscoveryBootstrapper
{
    private readonly IConfiguration _configuration;

    public BridgeServiceBootstrapper(IConfiguration configuration)
    {
        _configuration = configuration;
    }

    public void ConfigureServices(IServiceCollection services)
    {
        services.AddAutoMapper(Assembly.GetExecutingAssembly());

        services.AddMigrations(Assembly.GetExecutingAssembly());

        // Binds the "BridgeOptions" configuration section, which makes it available through
        // IOptions<BridgeOptionsDictionary>.
        services.Configure<BridgeOptionsDictionary>(_configuration.GetSection("BridgeOptions"));

        // Open-generic registrations resolve for any entity type, so a new entity needs no extra
        // line here unless it requires special handling.
        services.AddSingleton(typeof(IEntityMapSqlQueryProvider<>), typeof(EntityMapSqlQueryProvider<>));
        services.AddTransient(typeof(IEntityMapRepository<>), typeof(EntityMapRepository<>));

        services.AddTransient(typeof(IBridgeBatchProcessor<>), typeof(BridgeBatchProcessor<>));
        services.AddTransient(typeof(IBridgeExporter<>), typeof(BridgeExporter<>));

        // When a single IBridgeExporter<T> is resolved for these three types, the container picks
        // these closed registrations over the open-generic BridgeExporter<>. Each type also has a
        // matching line loader below.
        services.AddTransient<IBridgeExporter<SalesDocument>, BridgeTransactionExporter<SalesDocument>>();
        services.AddTransient<IBridgeExporter<GLTransaction>, BridgeTransactionExporter<GLTransaction>>();
        services.AddTransient<IBridgeExporter<PurchaseDocument>, BridgeTransactionExporter<PurchaseDocument>>();

        services.AddTransient<ITransactionLineLoader<SalesDocument>, SalesDocumentLineLoader>();
        services.AddTransient<ITransactionLineLoader<GLTransaction>, GLTransactionLineLoader>();
        services.AddTransient<ITransactionLineLoader<PurchaseDocument>, PurchaseDocumentLineLoader>();

        services.AddSingleton<IBridgeInitializer, BridgeInitializer>();
        // The factory forwards to the IBridgeInitializer singleton, so both interfaces share one
        // instance instead of creating two.
        services.AddSingleton<IIntegrationInitializer>(ctx => ctx.GetRequiredService<IBridgeInitializer>());

        // The context is scoped, one per DI scope, while the factory that produces contexts is a
        // singleton.
        services.AddScoped<IBridgeContext, BridgeContext>();
        services.AddSingleton<IBridgeContextFactory, BridgeContextFactory>();

        services.AddSingleton(new SpSoftwareMap(Licensing.Data.SPSoftware.Bridge, "bridge"));

        services.ConfigureHttpClient<IBusinessCentralClient, BusinessCentralClient>(Integration.Id, 3, 3);
        services.AddSingleton<IBusinessCentralClientFactory, BusinessCentralClientFactory>();
    }
}

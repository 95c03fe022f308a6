/*
 * Starts the service in memory with WebApplicationFactory and adds one company through in-memory
 * configuration. It then calls ListCompanies over gRPC-Web through the test server's handler. The
 * company is listed even though its initialization cannot reach Ok, and disposing the factory must
 * finish within 30 seconds.
 */
using Grpc.Net.Client;
using Grpc.Net.Client.Web;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using MiveNia.Exporter.Protobuf;
using Xunit;

namespace MiveNia.Exporter.Tests.Service;

public class ServiceStartTests
{
    [Fact]
    public async Task ListCompaniesAnswersOverGrpcWebWithTheConfiguredCompanyAndItsStatus()
    {
        // The company's server is a closed local port, so its initialization cannot finish.
        var factory = new WebApplicationFactory<MiveNia.Exporter.Service.Program>()
            .WithWebHostBuilder(web => web.ConfigureAppConfiguration((_, config) => config.AddInMemoryCollection(new Dictionary<string, string>
            {
                ["Companies:TWO:ConnectionString"] = "Server=127.0.0.1,1;Database=TWO;User ID=sa;Password=x;Connect Timeout=1",
            })));
        // gRPC-Web framing runs over the test server's in-process handler, so no network socket is
        // opened for the call.
        var channel = GrpcChannel.ForAddress(factory.Server.BaseAddress, new GrpcChannelOptions
        {
            HttpHandler = new GrpcWebHandler(factory.Server.CreateHandler()),
        });

        var response = await new CompanyRpcService.CompanyRpcServiceClient(channel).ListCompaniesAsync(new ListCompaniesRequest());

        var company = Assert.Single(response.Companies);
        Assert.Equal("TWO", company.Name);
        // Only Ok is ruled out, because the status at the moment of the call depends on how far
        // initialization has gone.
        Assert.NotEqual(StatusCode.Ok, company.InitializationStatus.StatusCode);

        // A stop while the initialization job is still being built ends without waiting for it.
        var stop = Task.Run(factory.Dispose);
        // WhenAny returns whichever task finishes first. If the 30-second delay wins, the stop has
        // hung.
        Assert.Same(stop, await Task.WhenAny(stop, Task.Delay(TimeSpan.FromSeconds(30))));
    }
}

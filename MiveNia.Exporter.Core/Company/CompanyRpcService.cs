/*
 * Serves the company management gRPC calls: listing companies, testing and creating SQL
 * connections, reinitializing, refreshing licenses and removing a company. Each company-level step
 * goes through ICompanyInitializer and each integration step loops over every registered
 * IIntegrationInitializer in enumeration order. Statuses are mapped to transport DTOs with
 * AutoMapper, and the company list comes from the current options snapshot, so it reflects
 * configuration changes. Creation and reinitialization share one helper that initializes the
 * company first and initializes integrations only when that succeeded.
 */
using AutoMapper;
using Grpc.Core;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using MiveNia.Exporter.Core.Configuration;
using MiveNia.Exporter.Core.Integrations;
using MiveNia.Exporter.Core.Sql;
using MiveNia.Exporter.Protobuf;

namespace MiveNia.Exporter.Core.Company
{
    public class CompanyRpcService : Protobuf.CompanyRpcService.CompanyRpcServiceBase
    {
        /// <summary>
        /// Read through CurrentValue on each call, so ListCompanies picks up companies added to
        /// configuration after startup.
        /// </summary>
        private readonly IOptionsMonitor<CompanyOptionsDictionary> _companies;
        private readonly IMapper _mapper;
        private readonly ILogger<CompanyRpcService> _logger;
        /// <summary>
        /// Every registered integration; each RPC that touches integrations visits all of them in
        /// this order.
        /// </summary>
        private readonly IEnumerable<IIntegrationInitializer> _integrationInintializers;
        private readonly IDbConnectionFactory _dbConnectionFactory;
        private readonly ICompanyInitializer _companyInitializer;

        public CompanyRpcService(
            ILogger<CompanyRpcService> logger,
            IOptionsMonitor<CompanyOptionsDictionary> companies,
            IMapper mapper,
            ICompanyInitializer companyInitialier,
            IEnumerable<IIntegrationInitializer> integrationInitializers,
            IDbConnectionFactory dbConnectionFactory)
        {
            _companies = companies;
            _mapper = mapper;
            _logger = logger;
            _integrationInintializers = integrationInitializers;
            _dbConnectionFactory = dbConnectionFactory;
            _companyInitializer = companyInitialier;
        }

        public override async Task<ReinitializeCompanyResponse> ReinitializeCompany(ReinitializeCompanyRequest request, ServerCallContext context)
        {
            // Uses the call's cancellation token, so a client cancelling the RPC cancels
            // initialization.
            var companyDTO = await InitializeCompanyAndIntegrations(request.CompanyName, context.CancellationToken).ConfigureAwait(false);
            return new ReinitializeCompanyResponse
            {
                Company = companyDTO
            };
        }

        public override async Task<TestConnectionResponse> TestConnection(TestConnectionRequest request, ServerCallContext context)
        {
            // Builds a connection string purely from the request, so a connection can be tested
            // before any company is saved.
            var connetionStringBuilder = new SqlConnectionStringBuilder
            {
                DataSource = request.Company.SqlServer,
                InitialCatalog = request.Company.Database,
                IntegratedSecurity = request.Company.UseWindowsAuth,
                UserID = request.Company.User,
                Password = request.Company.Password,
                ApplicationName = App.ApplicationName,
                TrustServerCertificate = true,
            };

            try
            {
                // The connection is opened only to prove it works and is disposed at the end of
                // the try block.
                using var conn = await _dbConnectionFactory.OpenConnectionAsync(connetionStringBuilder.ConnectionString).ConfigureAwait(false);
                return new TestConnectionResponse
                {
                    Connected = true,
                };
            }
            catch (Exception ex)
            {
                return new TestConnectionResponse
                {
                    Connected = false,
                    ErrorMessage = ex.Message,
                };
            }
        }

        public override async Task<CreateCompanyResponse> CreateCompany(CreateCompanyRequest request, ServerCallContext context)
        {
            var connectionStringBuilder = new SqlConnectionStringBuilder
            {
                DataSource = request.NewCompany.SqlServer,
                InitialCatalog = request.NewCompany.Database,
                IntegratedSecurity = request.NewCompany.UseWindowsAuth,
                UserID = request.NewCompany.User,
                Password = request.NewCompany.Password,
                ApplicationName = App.ApplicationName,
                TrustServerCertificate = true,
            };

            var companyName = request.NewCompany.CompanyName;

            // The name check and the connection check both run before saving, so a duplicate by
            // either name or server and database never gets written.
            if (_companyInitializer.Exists(companyName))
            {
                // Grpc.Core.StatusCode is fully qualified because unqualified StatusCode here
                // resolves to the exporter's own status enum.
                throw new RpcException(new Status(global::Grpc.Core.StatusCode.AlreadyExists, $"A company named {companyName} already exists."));
            }

            if (_companyInitializer.Exists(connectionStringBuilder))
            {
                throw new RpcException(new Status(global::Grpc.Core.StatusCode.AlreadyExists, $"A company with the provided connection information already exists."));
            }

            try
            {
                await _companyInitializer.SaveConnectionStringAsync(companyName, connectionStringBuilder, context.CancellationToken).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // Save failures are wrapped as Internal with the original exception kept on the
                // status.
                throw new RpcException(new Status(global::Grpc.Core.StatusCode.Internal, "Unable to save new connection string", ex));
            }

            // The result of initialization is reported in the returned DTO; a failed
            // initialization does not undo the saved connection string.
            var companyDTO = await InitializeCompanyAndIntegrations(companyName, context.CancellationToken).ConfigureAwait(false);

            return new CreateCompanyResponse
            {
                Company = companyDTO
            };

        }

        public override async Task<ListCompaniesResponse> ListCompanies(ListCompaniesRequest request, ServerCallContext context)
        {
            // Awaiting an already completed task finishes synchronously; the method does no
            // asynchronous work.
            await Task.CompletedTask.ConfigureAwait(false);
            var response = new ListCompaniesResponse();

            // Builds one DTO per configured company, each carrying one entry per integration; 2
            // companies and 3 integrations give 2 companies with 3 integrations each.
            foreach (var (companyName, companyOptions) in _companies.CurrentValue)
            {
                var companyDto = new CompanyDTO
                {
                    Name = companyName,
                    InitializationStatus = _mapper.Map<InitializationStatusDTO>(_companyInitializer.GetStatus(companyName)),
                };

                foreach (var integrationInitializer in _integrationInintializers)
                {
                    var integrationDTO = new IntegrationDTO
                    {
                        DisplayName = integrationInitializer.DisplayName,
                        Id = integrationInitializer.Id,
                        InitializationStatus = _mapper.Map<InitializationStatusDTO>(integrationInitializer.GetStatus(companyName)),
                    };
                    companyDto.Integrations.Add(integrationDTO);
                }

                response.Companies.Add(companyDto);
            }

            return response;
        }

        public override async Task<RefreshLicensesResponse> RefreshLicenses(RefreshLicensesRequest request, ServerCallContext context)
        {
            // The company status is read before the licenses are refreshed and is not reread
            // afterwards.
            var companyDTO = new CompanyDTO
            {
                InitializationStatus = _mapper.Map<InitializationStatusDTO>(_companyInitializer.GetStatus(request.CompanyName)),
                Name = request.CompanyName
            };

            foreach (var integration in _integrationInintializers)
            {
                // Licenses are refreshed one integration at a time, and each status is read after
                // its own refresh so the DTO reflects the refreshed license.
                await integration.RefreshLicenseAsync(request.CompanyName, context.CancellationToken).ConfigureAwait(false);
                var integrationDTO = new IntegrationDTO
                {
                    DisplayName = integration.DisplayName,
                    Id = integration.Id,
                    InitializationStatus = _mapper.Map<InitializationStatusDTO>(integration.GetStatus(request.CompanyName)),
                };

                companyDTO.Integrations.Add(integrationDTO);
            }

            return new RefreshLicensesResponse
            {
                Company = companyDTO
            };
        }

        public override async Task<RemoveCompanyResponse> RemoveCompany(RemoveCompanyRequest request, ServerCallContext context)
        {
            // Integrations are reset before the company itself, each passing the same delete-data
            // flag.
            foreach (var integrationInitializer in _integrationInintializers)
            {
                await integrationInitializer.ResetAsync(request.CompanyName, request.DeleteExporterData, context.CancellationToken).ConfigureAwait(false);
            }

            var result = await _companyInitializer.ResetAsync(request.CompanyName, request.DeleteExporterData, context.CancellationToken).ConfigureAwait(false);

            return new RemoveCompanyResponse
            {
                CompanyName = request.CompanyName,
                ErrorMessage = result ?? string.Empty,
            };
        }

        /// <summary>
        /// Initializes the company, then each integration in turn; when the company status is not
        /// Ok, no integration is initialized and each is reported as NotReady instead.
        /// </summary>
        private async Task<CompanyDTO> InitializeCompanyAndIntegrations(string companyName, CancellationToken cancellationToken = default)
        {
            var companyStatus = await _companyInitializer.InitializeAsync(companyName, cancellationToken).ConfigureAwait(false);
            var companyDTO = new CompanyDTO
            {
                Name = companyName,
                InitializationStatus = _mapper.Map<InitializationStatusDTO>(companyStatus),
            };

            foreach (var integration in _integrationInintializers)
            {
                InitializationStatus integrationStatus;

                if (companyStatus.StatusCode == StatusCode.Ok)
                {
                    integrationStatus = await integration.InitializeAsync(companyName, cancellationToken).ConfigureAwait(false);
                }
                else
                {
                    // Marks the integration NotReady without calling it, because integrations
                    // depend on a working company.
                    integrationStatus = new(StatusCode.NotReady);
                }

                var integrationDTO = new IntegrationDTO
                {
                    DisplayName = integration.DisplayName,
                    Id = integration.Id,
                    InitializationStatus = _mapper.Map<InitializationStatusDTO>(integrationStatus),
                };

                companyDTO.Integrations.Add(integrationDTO);
            }

            return companyDTO;
        }
    }
}

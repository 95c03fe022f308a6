/*
 * Server-side gRPC interceptor that reads the caller's company id from the request headers before
 * any call runs and hands it to the company context initializer. All four handler kinds (unary,
 * client streaming, server streaming and duplex) run this same step first. Each then passes
 * control to the base interceptor, which invokes the service method. The service code therefore
 * runs with the company context already set for that call.
 */
using System.Threading.Tasks;
using Grpc.Core;
using Grpc.Core.Interceptors;
using Microsoft.Extensions.Http;
using Microsoft.Extensions.Primitives;
using MiveNia.Exporter.Core.Company;

namespace MiveNia.Exporter.Core.Grpc
{
    public class CompanyInterceptor : Interceptor
    {
        private readonly ICompanyContextInitializer _companyContext;

        public CompanyInterceptor(ICompanyContextInitializer companyContext)
        {
            this._companyContext = companyContext;
        }

        /// <summary>
        /// Shared by every override so each call type sets the company context the same way. It
        /// runs synchronously before the continuation is reached, so the service method cannot see
        /// the call before the company is chosen.
        /// </summary>
        private void ConfigureCompanySettings(ServerCallContext context)
        {
            string companyId = (string)context.RequestHeaders.GetValue("company-id");
            // A missing header, or an empty or whitespace-only value, leaves the company context
            // untouched. The call still goes ahead, and no error is returned to the client.
            if (string.IsNullOrWhiteSpace(companyId))
            {
                return;
            }

            this._companyContext.Initialize(companyId);
        }
        #region OverRides

        /// <summary>
        /// Each override calls the helper first and only then delegates to base. The company
        /// context must be in place before the service handler starts, because base is what starts
        /// the continuation.
        /// </summary>
        public override Task<TResponse> ClientStreamingServerHandler<TRequest, TResponse>(IAsyncStreamReader<TRequest> requestStream, ServerCallContext context, ClientStreamingServerMethod<TRequest, TResponse> continuation)
        {
            this.ConfigureCompanySettings(context);
            return base.ClientStreamingServerHandler(requestStream, context, continuation);
        }

        public override Task DuplexStreamingServerHandler<TRequest, TResponse>(IAsyncStreamReader<TRequest> requestStream, IServerStreamWriter<TResponse> responseStream, ServerCallContext context, DuplexStreamingServerMethod<TRequest, TResponse> continuation)
        {
            this.ConfigureCompanySettings(context);
            return base.DuplexStreamingServerHandler(requestStream, responseStream, context, continuation);
        }

        public override Task ServerStreamingServerHandler<TRequest, TResponse>(TRequest request, IServerStreamWriter<TResponse> responseStream, ServerCallContext context, ServerStreamingServerMethod<TRequest, TResponse> continuation)
        {
            this.ConfigureCompanySettings(context);
            return base.ServerStreamingServerHandler(request, responseStream, context, continuation);
        }

        public override Task<TResponse> UnaryServerHandler<TRequest, TResponse>(TRequest request, ServerCallContext context, UnaryServerMethod<TRequest, TResponse> continuation)
        {
            this.ConfigureCompanySettings(context);
            return base.UnaryServerHandler(request, context, continuation);
        }

        #endregion
    }
}

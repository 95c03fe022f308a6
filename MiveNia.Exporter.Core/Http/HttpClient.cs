/*
 * HTTP client helpers shared across the program: an HttpRequestException that can carry a typed
 * response body, a 2xx check on raw status codes, and registration helpers for IHttpClientFactory
 * clients. Every registration overload sets the handler lifetime to five minutes. Each one also
 * attaches a Polly policy built by CreateTransientFaultPolicy, in which a jittered retry wraps a
 * circuit breaker.
 */
using System;
using System.Net;
using System.Net.Http;
using Microsoft.Extensions.DependencyInjection;
using Polly;
using Polly.Contrib.WaitAndRetry;
using Polly.Extensions.Http;

namespace MiveNia.Exporter.Core.Http
{
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public class HttpRequestException<T> : HttpRequestException
    {
        public HttpRequestException()
        {
        }

        public HttpRequestException(string message) : base(message)
        {
        }

        public HttpRequestException(string message, Exception inner) : base(message, inner)
        {
        }

        public HttpRequestException(string message, Exception inner, HttpStatusCode? statusCode) : base(message, inner, statusCode)
        {

        }

        /// <summary>
        /// Keeps the parsed response payload next to the status code so the code that catches the
        /// exception can inspect what the server returned. No inner exception is set.
        /// </summary>
        public HttpRequestException(string message, HttpStatusCode? statusCode, T result) : base(message, null, statusCode)
        {
            this.Result = result;
        }

        public T Result { get; set; }
    }

    public static class HttpStatusCodeExtensions
    {
        /// <summary>
        /// Inclusive range check on the numeric code: 200 and 299 pass, while 199 and 300 fail. So
        /// 204 No Content counts as success and 301 does not.
        /// </summary>
        public static bool IsSuccessStatusCode(this HttpStatusCode statusCode)
        {
            return (int)statusCode is >= 200 and <= 299;
        }
    }
    public static class ServiceCollectionExtensions
    {
        /// <summary>
        /// Each overload builds its own policy instance, and AddPolicyHandler reuses that instance
        /// for every request through the registration. The circuit breaker's open or closed state
        /// is therefore shared by all clients created from it.
        /// </summary>
        public static IHttpClientBuilder ConfigureHttpClient(this IServiceCollection services, string name, int retryCount = 3, int exceptionsAllowedBeforeBreaking = 3)
        {
            return services
                .AddHttpClient(name)
                .SetHandlerLifetime(TimeSpan.FromMinutes(5))
                .AddPolicyHandler(CreateTransientFaultPolicy(retryCount, exceptionsAllowedBeforeBreaking));
        }

        public static IHttpClientBuilder ConfigureHttpClient<TClient, TImplementation>(this IServiceCollection services, string name, int retryCount = 3, int exceptionsAllowedBeforeBreaking = 3)
            where TClient : class
            where TImplementation : class, TClient
        {
            return services
                .AddHttpClient<TClient, TImplementation>(name)
                .SetHandlerLifetime(TimeSpan.FromMinutes(5))
                .AddPolicyHandler(CreateTransientFaultPolicy(retryCount, exceptionsAllowedBeforeBreaking));
        }

        public static IHttpClientBuilder ConfigureHttpClient<TClient, TImplementation>(this IServiceCollection services, int retryCount = 3, int exceptionsAllowedBeforeBreaking = 3)
            where TClient : class
            where TImplementation : class, TClient
        {
            return services
                .AddHttpClient<TClient, TImplementation>()
                .SetHandlerLifetime(TimeSpan.FromMinutes(5))
                .AddPolicyHandler(CreateTransientFaultPolicy(retryCount, exceptionsAllowedBeforeBreaking));
        }

        public static IAsyncPolicy<HttpResponseMessage> CreateTransientFaultPolicy(int retryCount, int exceptionsAllowedBeforeBreaking)
        {
            var breakDuration = TimeSpan.FromMinutes(15);
            // Produces retryCount delays drawn with decorrelated jitter around a one-second median
            // first delay, so concurrent callers do not retry in lockstep.
            var delay = Backoff.DecorrelatedJitterBackoffV2(TimeSpan.FromSeconds(1), retryCount);

            var retryPolicy = HttpPolicyExtensions
                .HandleTransientHttpError()
                .WaitAndRetryAsync(delay);

            // Both policies handle the same faults: HttpRequestException, 5xx responses and 408
            // Request Timeout. After exceptionsAllowedBeforeBreaking consecutive faults of this
            // kind, the breaker opens for fifteen minutes and fails calls at once with
            // BrokenCircuitException.
            var circuitBreaker = HttpPolicyExtensions.HandleTransientHttpError()
                                                     .CircuitBreakerAsync(exceptionsAllowedBeforeBreaking,
                                                                          breakDuration);

            // Retry is the outer policy, so every attempt passes through the breaker and counts
            // toward it. With the defaults of 3 and 3, attempts one to three fail and the third
            // opens the breaker. The fourth attempt then throws BrokenCircuitException, which the
            // retry policy does not handle, so it reaches the caller.
            return Policy.WrapAsync(retryPolicy, circuitBreaker);
        }
    }
}

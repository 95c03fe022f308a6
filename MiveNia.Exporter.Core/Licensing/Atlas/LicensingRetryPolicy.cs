/*
 * Builds a Polly policy that retries a LicensingException only when its status code is a bad
 * gateway, timeout, internal server or unavailable error. Any other code is rethrown at once.
 */
using Polly;
using Polly.Retry;
using MiveNia.Licensing.Misc;
using System;
using System.Linq;
using System.Net;

namespace MiveNia.Exporter.Core.Licensing.Atlas
{
    public class LicensingRetryPolicy
    {
        public LicensingRetryPolicy(int maxRetries = 8)
        {
            var retryCodes = new[]
            {
                HttpStatusCode.BadGateway,
                HttpStatusCode.GatewayTimeout,
                HttpStatusCode.InternalServerError,
                HttpStatusCode.RequestTimeout,
                HttpStatusCode.ServiceUnavailable
            };

            // Each wait is 2^attempt seconds. With the default of 8 retries that is 2, 4, … 256
            // seconds, 510 seconds in all before the last failure is rethrown.
            Policy = Polly.Policy
                .Handle<LicensingException>(resp => retryCodes.Contains(resp.StatusCode))
                .WaitAndRetry(maxRetries,
                    retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)));
        }

        public RetryPolicy Policy { get; }
    }
}

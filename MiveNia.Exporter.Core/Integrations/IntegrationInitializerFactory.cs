/*
 * Returns the first registered integration initializer whose Id equals the given id, compared
 * case-sensitively and ordinally, or null when none matches.
 */
using System.Collections.Generic;
using System.Linq;

namespace MiveNia.Exporter.Core.Integrations
{
    public class IntegrationInitializerFactory : IIntegrationInitializerFactory
    {
        private readonly IEnumerable<IIntegrationInitializer> _integrationInitializers;

        public IntegrationInitializerFactory(IEnumerable<IIntegrationInitializer> integrationInitializers)
        {
            this._integrationInitializers = integrationInitializers;
        }

        public IIntegrationInitializer Create(string integrationId)
        {
            return this._integrationInitializers.FirstOrDefault(z => z.Id == integrationId);
        }
    }
}

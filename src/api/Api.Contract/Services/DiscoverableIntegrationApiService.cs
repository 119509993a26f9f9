/*
 * Resolves the integration API service through the base discovery lookup, using the service name
 * defined by IntegrationApiContract.
 */
using Microsoft.Extensions.Configuration;
using ServiceRegister;
using CYVITIX.Service.Base.Services.Discovery;

namespace CYVITIX.Integration.Api.Contract.Services;

[SingletonService(false)]
public class DiscoverableIntegrationApiService : DiscoverableService<IIntegrationApiService>
{
    /// <summary>
    /// Used only for its ServiceName, so the name is defined in one place and shared by both
    /// overrides below.
    /// </summary>
    private readonly IntegrationApiContract _contract = new();

    public DiscoverableIntegrationApiService(IServiceProvider services, IConfiguration configuration)
        : base(services, configuration)
    {
    }

    public override string ServiceName => _contract.ServiceName;

    public override Task<IIntegrationApiService> GetServiceAsync(CancellationToken cancellationToken = default) =>
        GetServiceAsync(_contract.ServiceName, cancellationToken);
}

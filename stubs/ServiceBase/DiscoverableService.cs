// Stand-in for CYVITIX.Service.Base's service discovery (the maker's base library): the
// service's address comes from configuration under Services:{serviceName}.
using System.Collections.Concurrent;
using Grpc.Net.Client;
using Microsoft.Extensions.Configuration;
using ProtoBuf.Grpc.Client;

namespace CYVITIX.Service.Base.Services.Discovery;

public interface IDiscoverableService<T> where T : class
{
    Task<T> GetServiceAsync(CancellationToken cancellationToken = default);
}

public abstract class DiscoverableService<T> : IDiscoverableService<T> where T : class
{
    private readonly IConfiguration _configuration;
    private readonly ConcurrentDictionary<string, T> _clients = new();

    protected DiscoverableService(IServiceProvider services, IConfiguration configuration)
    {
        _configuration = configuration;
    }

    public abstract string ServiceName { get; }

    public virtual Task<T> GetServiceAsync(CancellationToken cancellationToken = default) =>
        GetServiceAsync(ServiceName, cancellationToken);

    /// <summary>A code-first gRPC client for the service, or null when no address is set.</summary>
    protected Task<T> GetServiceAsync(string serviceName, CancellationToken cancellationToken)
    {
        var address = _configuration[$"Services:{serviceName}"];
        if (string.IsNullOrWhiteSpace(address)) return Task.FromResult<T>(null);

        return Task.FromResult(_clients.GetOrAdd(address, a => GrpcChannel.ForAddress(a).CreateGrpcService<T>()));
    }
}

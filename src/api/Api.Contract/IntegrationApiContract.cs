using CYVITIX.Service.Base.Models.Discovery;

namespace CYVITIX.Integration.Api.Contract;

public class IntegrationApiContract : IServiceContract
{
    /// <summary>
    /// DiscoverableIntegrationApiService looks the service up by this name.
    /// </summary>
    public string ServiceName => "CYVITIX.IntegrationApi";
    /// <summary>
    /// A null assembly version interpolates to an empty string.
    /// </summary>
    public string ServiceVersion { get; } = $"{typeof(IntegrationApiContract).Assembly.GetName().Version}";
    public string SecurityKey { get; set; } = string.Empty;

    public string ServiceUrl { get; set; } = "https://localhost:5091";

    /// <summary>The gRPC gateway the portal talks to (the only public endpoint). See IntegrationApiConfiguration.</summary>
    public string GatewayUrl { get; set; } = "https://localhost:5000";
}

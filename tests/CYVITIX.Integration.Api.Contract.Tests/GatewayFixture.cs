/*
 * Starts the stub Integration API on a free loopback port, then builds an in-memory gateway host
 * whose service address points at that stub, plus a client that sends the gateway's own sign-in
 * token. InitializeAsync must finish before any test uses Gateway or Client. Tests also call
 * WithService and SignedIn to build extra gateways of their own.
 */
using System.Net.Http.Headers;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using CYVITIX.Integration.Api.Stub;

namespace CYVITIX.Integration.Api.Contract.Tests;

/// <summary>The stand-in Integration API service on a free loopback port, and the gateway example
/// pointed at it, called as the portal does.</summary>
public sealed class GatewayFixture : IAsyncLifetime
{
    public const string Route = "api/IntegrationMarketplace";

    private WebApplication _service = null!;

    public WebApplicationFactory<Program> Gateway { get; private set; } = null!;
    public HttpClient Client { get; private set; } = null!;

    public async Task InitializeAsync()
    {
        // Port 0 lets the OS pick a free port. The callback URL is the gateway's own route, so the
        // authorization URLs the stub builds send providers back through the gateway.
        _service = IntegrationApiStub.Build(["--urls=http://127.0.0.1:0", $"--OAuth:CallbackUrl=http://localhost/{Route}/oauth/callback"]);
        await _service.StartAsync();

        // Urls.Single() reads the address that was actually bound, so it only works after
        // StartAsync.
        Gateway = WithService(_service.Urls.Single());
        Client = SignedIn(Gateway);
    }

    public WebApplicationFactory<Program> WithService(string address) =>
        new WebApplicationFactory<Program>().WithWebHostBuilder(host => host.UseSetting("Services:CYVITIX.IntegrationApi", address));

    public HttpClient SignedIn(WebApplicationFactory<Program> gateway)
    {
        var client = gateway.CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });
        // The token comes from the gateway's configuration, so the client always matches whatever
        // that host accepts.
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", gateway.Services.GetRequiredService<IConfiguration>()["SignIn:Token"]);
        return client;
    }

    public async Task DisposeAsync()
    {
        await Gateway.DisposeAsync();
        await _service.DisposeAsync();
    }
}

// Stand-in for the CYVITIX Integration API service host: serves IIntegrationApiService over
// code-first gRPC (HTTP/2 without TLS) at the address in appsettings.json, state from the seed file.
using System.Text.Json;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using ProtoBuf.Grpc.Server;

namespace CYVITIX.Integration.Api.Stub;

public static class IntegrationApiStub
{
    public static void Main(string[] args) => Build(args).Run();

    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
        builder.WebHost.ConfigureKestrel(kestrel => kestrel.ConfigureEndpointDefaults(endpoint => endpoint.Protocols = HttpProtocols.Http2));
        builder.Services.AddCodeFirstGrpc();

        var seedPath = Path.Combine(builder.Environment.ContentRootPath, builder.Configuration["Seed"] ?? "seed.json");
        var seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(seedPath), JsonSerializerOptions.Web)!;
        foreach (var job in seed.Jobs.Where(j => j.MinutesAgo.HasValue))
            job.Item.CreatedAt = job.Item.OccurredAt = job.Item.UpdatedAt = DateTime.UtcNow.AddMinutes(-job.MinutesAgo!.Value);
        builder.Services.AddSingleton(new IntegrationApiService(seed, builder.Configuration["OAuth:CallbackUrl"] ?? string.Empty));

        var app = builder.Build();
        app.MapGrpcService<IntegrationApiService>();
        return app;
    }
}

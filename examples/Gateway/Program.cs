// The gateway host: serves IntegrationMarketplaceController, which finds the Integration API
// service through discovery (Services:CYVITIX.IntegrationApi) and forwards each call over gRPC.
using CYVITIX.Integration.Api.Contract;
using CYVITIX.SignIn.Stub;
using ServiceRegister;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddModule<IntegrationApiModule>();
builder.Services.AddControllers();
builder.Services.AddTokenSignIn();
builder.Services.AddAuthorization();

var app = builder.Build();
app.UseAuthentication();
app.UseAuthorization();
app.MapControllers();
app.Run();

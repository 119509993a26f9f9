// Stand-in for the sign-in behind [Authorize] (sign-in is not rebuilt): a request is signed in when
// its "Authorization: Bearer" token equals the setting SignIn:Token, and answered 401 otherwise.
using System.Security.Claims;
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace CYVITIX.SignIn.Stub;

public sealed class TokenSignInHandler : AuthenticationHandler<AuthenticationSchemeOptions>
{
    public const string SchemeName = "Bearer";

    private readonly IConfiguration _configuration;

    public TokenSignInHandler(IOptionsMonitor<AuthenticationSchemeOptions> options, ILoggerFactory logger, UrlEncoder encoder, IConfiguration configuration)
        : base(options, logger, encoder)
    {
        _configuration = configuration;
    }

    protected override Task<AuthenticateResult> HandleAuthenticateAsync()
    {
        var token = _configuration["SignIn:Token"];
        if (string.IsNullOrEmpty(token) || Request.Headers.Authorization.ToString() != $"Bearer {token}")
            return Task.FromResult(AuthenticateResult.NoResult());

        var identity = new ClaimsIdentity(new[] { new Claim(ClaimTypes.Name, "portal") }, SchemeName);
        return Task.FromResult(AuthenticateResult.Success(new AuthenticationTicket(new ClaimsPrincipal(identity), SchemeName)));
    }
}

public static class TokenSignInExtensions
{
    public static AuthenticationBuilder AddTokenSignIn(this IServiceCollection services) =>
        services.AddAuthentication(TokenSignInHandler.SchemeName)
            .AddScheme<AuthenticationSchemeOptions, TokenSignInHandler>(TokenSignInHandler.SchemeName, null);
}

/*
 * Each test drives the gateway with the fixture's signed-in client and checks status codes and
 * JSON bodies against the stub's seeded data. Send builds every request on the marketplace route
 * and adds the X-Tenant-Code header when a tenant is given. Read asserts 200 before deserializing,
 * Get combines the two, Put expects 204, and ConnectZoho makes a fresh API-key connection. One
 * stub instance is shared by the whole class. Tests that write data therefore use their own tenant
 * code, so the acme seed and other tests see no change.
 */
using System.Net;
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.WebUtilities;
using CYVITIX.Integration.Api.Contract.Models;

namespace CYVITIX.Integration.Api.Contract.Tests;

/// <summary>Each job of the gateway, through the example host and the stand-in service; the seed
/// holds one Salesforce connection of tenant "acme", which no test changes.</summary>
public sealed class IntegrationMarketplaceTests : IClassFixture<GatewayFixture>
{
    private const string Acme = "acme";
    private const string SeedConnection = "3f2b8c1e-5a4d-4e6f-9b7a-1c2d3e4f5a6b";

    private readonly GatewayFixture _fixture;

    public IntegrationMarketplaceTests(GatewayFixture fixture)
    {
        _fixture = fixture;
    }

    [Fact]
    public async Task BrowseCatalog()
    {
        var catalog = await Get<CatalogListResponse>("?category=CRM", Acme);
        // The CRM filter returns zoho-crm first and salesforce second. That is why index 1 is the
        // entry holding acme's seed connection.
        Assert.Equal(["zoho-crm", "salesforce"], catalog.Items.Select(i => i.Code));
        Assert.Equal(SeedConnection, catalog.Items[1].Connections.Single().Id.ToString());

        // No tenant header is sent, so a single catalog item is fetched by its code alone.
        var item = await Get<CatalogItemResponse>("/xero");
        Assert.Equal("Xero", item.Item!.Name);
        Assert.Equal("OAuth", item.Item.AuthenticationType);
    }

    [Fact]
    public async Task ListConnections()
    {
        var connections = await Get<ConnectionListResponse>("/connections", Acme);
        Assert.Equal("Acme Salesforce", Assert.Single(connections.Items).DisplayName);
    }

    [Fact]
    public async Task ConnectWithApiKey()
    {
        var connection = await ConnectZoho("tenant-apikey");
        Assert.Equal("Zoho CRM", connection.DisplayName);
        Assert.Equal("https://www.zohoapis.example", connection.InstanceUrl);
        Assert.True(connection.Enabled);
        // A brand-new tenant has exactly one connection, and it must be the one just created.
        Assert.Equal(connection.Id, Assert.Single((await Get<ConnectionListResponse>("/connections", "tenant-apikey")).Items).Id);
    }

    [Fact]
    public async Task ConnectThroughOAuth()
    {
        const string tenant = "tenant-oauth";
        var start = await Read<OAuthStartResponse>(await Send(HttpMethod.Post, "/oauth/start",
            new { tenantCode = tenant, integrationCode = "salesforce", redirectUri = "https://portal.example/done", displayName = "Sales" }));
        // Salesforce is not started as a mobile client, so the stub asks for no PKCE.
        Assert.False(start.PkceRequired);
        var query = QueryHelpers.ParseQuery(new Uri(start.AuthorizationUrl!).Query);
        Assert.Equal(start.State, query["state"]);
        // The redirect_uri is the callback URL set in the fixture, not the portal's redirectUri.
        // The portal address is only used later, when the gateway redirects.
        Assert.Equal($"http://localhost/{GatewayFixture.Route}/oauth/callback", query["redirect_uri"]);

        // The callback is called with no bearer token and with redirects off, so the gateway's 302
        // can be inspected directly.
        var callback = await _fixture.Gateway.CreateClient(new() { AllowAutoRedirect = false })
            .GetAsync($"{GatewayFixture.Route}/oauth/callback?code=abc&state={start.State}");
        Assert.Equal(HttpStatusCode.Redirect, callback.StatusCode);
        // The gateway forwards the provider's code and state unchanged to the redirectUri given at
        // start.
        Assert.Equal($"https://portal.example/done?code=abc&state={start.State}", callback.Headers.Location!.ToString());

        var connected = await Read<ConnectionResponse>(await Send(HttpMethod.Post, "/oauth/complete",
            new { tenantCode = tenant, integrationCode = "salesforce", code = "abc", state = start.State }));
        Assert.Equal("Sales", connected.Connection!.DisplayName);
        Assert.Equal(tenant, connected.Connection.TenantCode);
    }

    [Fact]
    public async Task UpdateConnection()
    {
        var connection = await ConnectZoho("tenant-update");
        var updated = await Read<ConnectionResponse>(await Send(HttpMethod.Put, $"/connections/{connection.Id}",
            new { displayName = "Renamed", enabled = false }, "tenant-update"));
        Assert.Equal("Renamed", updated.Connection!.DisplayName);
        Assert.False(updated.Connection.Enabled);
    }

    [Fact]
    public async Task TestConnection()
    {
        // Testing the seed connection is read-only, so acme's shared data stays the same.
        var tested = await Read<ConnectionResponse>(await Send(HttpMethod.Post, $"/connections/{SeedConnection}/test", null, Acme));
        Assert.Equal(SeedConnection, tested.Connection!.Id.ToString());
    }

    [Fact]
    public async Task Disconnect()
    {
        var connection = await ConnectZoho("tenant-disconnect");
        // A delete answers 204 with no body. The tenant's list is then empty again.
        Assert.Equal(HttpStatusCode.NoContent, (await Send(HttpMethod.Delete, $"/connections/{connection.Id}", null, "tenant-disconnect")).StatusCode);
        Assert.Empty((await Get<ConnectionListResponse>("/connections", "tenant-disconnect")).Items);
    }

    [Fact]
    public async Task Preferences()
    {
        var connection = await ConnectZoho("tenant-prefs");
        await Put($"/connections/{connection.Id}/preferences", new { preferences = new Dictionary<string, string> { ["logCalls"] = "true" } }, "tenant-prefs");
        var preferences = await Get<PreferenceListResponse>($"/connections/{connection.Id}/preferences", "tenant-prefs");
        Assert.Equal("true", preferences.Preferences["logCalls"]);
    }

    [Fact]
    public async Task Subscriptions()
    {
        var connection = await ConnectZoho("tenant-subs");
        await Put($"/connections/{connection.Id}/subscriptions", new { eventTypes = new[] { "call.ended" } }, "tenant-subs");
        var subscriptions = await Get<SubscriptionListResponse>($"/connections/{connection.Id}/subscriptions", "tenant-subs");
        Assert.Equal(["call.ended"], subscriptions.EventTypes);
        Assert.Equal("call.ended", Assert.Single(subscriptions.Catalog).EventType);
        // The list shows every event type in the catalog with an Enabled flag, not only the
        // subscribed ones.
        Assert.False(subscriptions.Subscriptions.Single(e => e.EventType == "call.created").Enabled);

        // This second PUT uses the per-event subscriptions shape instead of eventTypes. Enabling
        // call.created and disabling call.ended leaves only call.created subscribed.
        await Put($"/connections/{connection.Id}/subscriptions", new
        {
            subscriptions = new[] { new { eventType = "call.created", enabled = true }, new { eventType = "call.ended", enabled = false } }
        }, "tenant-subs");
        subscriptions = await Get<SubscriptionListResponse>($"/connections/{connection.Id}/subscriptions", "tenant-subs");
        Assert.Equal(["call.created"], subscriptions.EventTypes);
    }

    [Fact]
    public async Task AvailableEventTypes()
    {
        var available = await Get<SubscriptionListResponse>($"/connections/{SeedConnection}/available-event-types", Acme);
        Assert.Equal(["call.created", "call.ended", "call.missed"], available.EventTypes);
    }

    [Fact]
    public async Task CrmActivityConfigs()
    {
        var connection = await ConnectZoho("tenant-activity");
        await Put($"/connections/{connection.Id}/crm-activity-configs", new
        {
            items = new[] { new { kind = 1, targetObjectName = "Emails", enabled = false, fieldMappings = new[] { new { targetField = "Subject", sourceField = "{{phoneNumber}}", skipIfEmpty = false } } } }
        }, "tenant-activity");

        var configs = await Get<CrmActivityConfigListResponse>($"/connections/{connection.Id}/crm-activity-configs", "tenant-activity");
        var saved = Assert.Single(configs.Items);
        // The tuple compares three fields in one assertion, and the message shows all of them on
        // failure.
        Assert.Equal((1, "Emails", false), (saved.Kind, saved.TargetObjectName, saved.Enabled));
        Assert.NotNull(saved.Id);
        var mapping = Assert.Single(saved.FieldMappings);
        Assert.NotNull(mapping.Id);
        Assert.False(mapping.SkipIfEmpty);
        // Defaults and SourceFields are returned next to the saved items, so the portal can build
        // its editor from one call.
        Assert.Equal("Calls", Assert.Single(configs.Defaults).TargetObjectName);
        Assert.Contains(configs.SourceFields, f => f.Key == "phoneNumber");
    }

    [Fact]
    public async Task CrmLookupConfigs()
    {
        var connection = await ConnectZoho("tenant-lookup");
        await Put($"/connections/{connection.Id}/crm-lookup-configs", new
        {
            items = new[] { new { objectName = "Leads", kind = 0, enabled = false, priority = 2, strategy = 0, phoneFields = new[] { new { fieldName = "Mobile", matchMode = 0 } } } }
        }, "tenant-lookup");

        var configs = await Get<CrmLookupConfigListResponse>($"/connections/{connection.Id}/crm-lookup-configs", "tenant-lookup");
        var saved = Assert.Single(configs.Items);
        // Kind and Strategy travel as plain integers here, so the numbers must match the service's
        // enum values.
        Assert.Equal(("Leads", 0, false, 2, 0), (saved.ObjectName, saved.Kind, saved.Enabled, saved.Priority, saved.Strategy));
        Assert.NotNull(saved.Id);
        var phoneField = Assert.Single(saved.PhoneFields);
        Assert.NotNull(phoneField.Id);
        Assert.Equal(0, phoneField.MatchMode);
        Assert.Equal("Contacts", Assert.Single(configs.Defaults).ObjectName);
    }

    [Fact]
    public async Task DeliveryHistory()
    {
        var page = await Get<HistoryListResponse>($"/connections/{SeedConnection}/history?page=2&pageSize=3", Acme);
        // The seed holds 4 history records for this connection. With pageSize 3 that gives 2
        // pages, and page 2 holds the 4 − 3 = 1 remaining record.
        Assert.Equal((4, 2), (page.Total, page.TotalPages));
        Assert.Equal("evt-1001", Assert.Single(page.Items).EventId);

        // "From" is one hour ago written with a +02:00 offset, so it must be compared as an
        // instant. It is escaped because a raw '+' in a query string decodes as a space.
        var from = Uri.EscapeDataString(DateTimeOffset.UtcNow.AddHours(-1).ToOffset(TimeSpan.FromHours(2)).ToString("o"));
        var recent = await Get<HistoryListResponse>($"/connections/{SeedConnection}/history?from={from}&search=call-", Acme);
        // Combining the time filter with the "call-" search leaves evt-1003 alone.
        Assert.Equal(["evt-1003"], recent.Items.Select(i => i.EventId));

        // Status is lower-case and eventType upper-case, yet evt-1002 still matches, so both
        // filters ignore case.
        var failed = await Get<HistoryListResponse>($"/connections/{SeedConnection}/history?status=failed&eventType=CALL.ENDED", Acme);
        Assert.Equal("evt-1002", Assert.Single(failed.Items).EventId);
    }

    [Fact]
    public async Task RemoteMappings()
    {
        var mappings = await Get<MappingListResponse>("/mappings?localEntityType=CallRecord&localEntityId=call-1001", Acme);
        Assert.Equal(("Task", "00T5g000001AbCd"), (Assert.Single(mappings.Items).RemoteObjectType, mappings.Items[0].RemoteObjectId));
    }

    [Fact]
    public async Task UsageSummary()
    {
        // The header names another tenant, but the tenantCode query value decides which tenant's
        // usage is returned.
        var usage = await Get<UsageResponse>("/usage?tenantCode=acme", "someone-else");
        Assert.Equal(1, usage.TotalConnections);
        Assert.Equal("Salesforce", Assert.Single(usage.ByIntegration).Name);
        // The 24-hour counts 3 = 1 succeeded + 1 failed + 1 pending. The 7-day window adds the
        // fourth seeded record.
        Assert.Equal((3, 1, 1, 1), (usage.JobsLast24Hours.Total, usage.JobsLast24Hours.Succeeded, usage.JobsLast24Hours.Failed, usage.JobsLast24Hours.Pending));
        Assert.Equal(4, usage.JobsLast7Days.Total);
    }

    [Fact]
    public async Task UsageTimeSeries()
    {
        var series = await Get<UsageTimeSeriesResponse>("/usage/timeseries?tenantCode=acme&days=2");
        Assert.All(series.DailyVolume, p => Assert.Equal(Acme, p.TenantCode));
        // Summing over the two days gives one job of each status, and every point belongs to acme.
        Assert.Equal((1L, 1L, 1L), (series.DailyVolume.Sum(p => p.Succeeded), series.DailyVolume.Sum(p => p.Failed), series.DailyVolume.Sum(p => p.Pending)));
    }

    [Fact]
    public async Task ServiceNotAvailable()
    {
        // An empty service address leaves the gateway with no reachable service. It answers 503,
        // and the body names the missing service interface.
        using var gateway = _fixture.WithService("");
        var response = await _fixture.SignedIn(gateway).GetAsync($"{GatewayFixture.Route}/connections");
        Assert.Equal(HttpStatusCode.ServiceUnavailable, response.StatusCode);
        Assert.Contains("IIntegrationApiService", await response.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task TenantFromQueryOverHeader_BlankOrAllMeansEveryTenant()
    {
        await ConnectZoho("tenant-all");
        // The query's tenantCode overrides the acme header, so only tenant-all's connection is
        // listed.
        var only = await Get<ConnectionListResponse>("/connections?tenantCode=tenant-all", Acme);
        Assert.Equal(["tenant-all"], only.Items.Select(c => c.TenantCode));

        // "ALL" in any letter case means every tenant. Here that covers both the seed and the
        // connection just made.
        var every = await Get<CatalogListResponse>("?tenantCode=ALL", Acme);
        var tenants = every.Items.SelectMany(i => i.Connections).Select(c => c.TenantCode).ToList();
        Assert.Contains(Acme, tenants);
        Assert.Contains("tenant-all", tenants);
        // A blank header value also means every tenant. This differs from sending no header, which
        // Send does for a null tenant.
        var blank = await Get<ConnectionListResponse>("/connections", " ");
        Assert.Contains(blank.Items, c => c.TenantCode == "tenant-all");
    }

    [Fact]
    public async Task PlatformAliasInQueryWinsOnAvailableEventTypes()
    {
        var path = $"/connections/{SeedConnection}/available-event-types";
        // Another tenant sees no event types for the seed connection. The __platform__ alias in
        // the query sees all three.
        Assert.Empty((await Get<SubscriptionListResponse>(path, "someone-else")).EventTypes);
        Assert.Equal(3, (await Get<SubscriptionListResponse>($"{path}?tenantCode=__platform__", "someone-else")).EventTypes.Count);
    }

    [Fact]
    public async Task UnknownCatalogCodeIsNotFound()
    {
        Assert.Equal(HttpStatusCode.NotFound, (await Send(HttpMethod.Get, "/no-such-integration")).StatusCode);
    }

    [Fact]
    public async Task ServiceErrorsAnswerBadRequestWithTheBody()
    {
        // The API key is missing, so the service error comes back as 400 with its error body
        // passed through.
        var noKey = await Send(HttpMethod.Post, "/connections/api-key", new { tenantCode = "tenant-errors", integrationCode = "zoho-crm" });
        Assert.Equal(HttpStatusCode.BadRequest, noKey.StatusCode);
        Assert.Contains("API key", (await noKey.Content.ReadFromJsonAsync<ConnectionResponse>())!.Error);

        var notOAuth = await Send(HttpMethod.Post, "/oauth/start", new { tenantCode = "tenant-errors", integrationCode = "zoho-crm" });
        Assert.Equal(HttpStatusCode.BadRequest, notOAuth.StatusCode);
        Assert.NotNull((await notOAuth.Content.ReadFromJsonAsync<OAuthStartResponse>())!.Error);

        // A random id matches no connection, and the gateway answers 400 rather than 404.
        var unknown = await Send(HttpMethod.Put, $"/connections/{Guid.NewGuid()}", new { displayName = "x" }, "tenant-errors");
        Assert.Equal(HttpStatusCode.BadRequest, unknown.StatusCode);

        var disabled = await ConnectZoho("tenant-errors");
        // Disabling the connection first makes the test call fail with an error that mentions
        // "disabled".
        await Send(HttpMethod.Put, $"/connections/{disabled.Id}", new { enabled = false }, "tenant-errors");
        var test = await Send(HttpMethod.Post, $"/connections/{disabled.Id}/test", null, "tenant-errors");
        Assert.Equal(HttpStatusCode.BadRequest, test.StatusCode);
        Assert.Contains("disabled", (await test.Content.ReadFromJsonAsync<ConnectionResponse>())!.Error);
    }

    [Fact]
    public async Task OAuthPkceIsCheckedOnComplete()
    {
        const string tenant = "tenant-pkce";
        // ClientChannel 1 with a null codeChallenge is rejected at start. The anonymous object is
        // reused below through with-expressions.
        var mobile = new { tenantCode = tenant, integrationCode = "xero", clientChannel = 1, redirectUri = "https://app.example/done", codeChallenge = (string?)null };
        Assert.Equal(HttpStatusCode.BadRequest, (await Send(HttpMethod.Post, "/oauth/start", mobile)).StatusCode);

        const string verifier = "a-verifier-of-forty-three-characters-or-more-0123";
        // This is the S256 challenge: the base64url encoding of the SHA-256 hash of the verifier's
        // ASCII bytes.
        var challenge = Base64UrlTextEncoder.Encode(SHA256.HashData(Encoding.ASCII.GetBytes(verifier)));
        var start = await Read<OAuthStartResponse>(await Send(HttpMethod.Post, "/oauth/start", mobile with { codeChallenge = challenge }));
        Assert.True(start.PkceRequired);
        Assert.Contains($"code_challenge={challenge}", start.AuthorizationUrl);

        var complete = new { tenantCode = tenant, integrationCode = "xero", code = "c", state = start.State, codeVerifier = "wrong" };
        // A verifier that does not hash to the challenge is rejected. The right verifier then
        // completes the connection.
        Assert.Equal(HttpStatusCode.BadRequest, (await Send(HttpMethod.Post, "/oauth/complete", complete)).StatusCode);
        Assert.Equal("Xero", (await Read<ConnectionResponse>(await Send(HttpMethod.Post, "/oauth/complete", complete with { codeVerifier = verifier }))).Connection!.DisplayName);
        // Reusing the same state after a successful complete answers 400, so each state works only
        // once.
        Assert.Equal(HttpStatusCode.BadRequest, (await Send(HttpMethod.Post, "/oauth/complete", complete with { codeVerifier = verifier })).StatusCode);
    }

    [Fact]
    public async Task OAuthCallbackAnswersBadRequestOnProviderErrorOrUnknownState()
    {
        // The callback works without sign-in here: it answers 400 for these inputs, not 401.
        var anonymous = _fixture.Gateway.CreateClient();
        var denied = await anonymous.GetAsync($"{GatewayFixture.Route}/oauth/callback?error=access_denied&error_description=User%20declined");
        Assert.Equal(HttpStatusCode.BadRequest, denied.StatusCode);
        // The provider's error_description is carried into the error field of the 400 body.
        Assert.Contains("User declined", (await denied.Content.ReadFromJsonAsync<OAuthProviderCallbackResponse>())!.Error);
        Assert.Equal(HttpStatusCode.BadRequest, (await anonymous.GetAsync($"{GatewayFixture.Route}/oauth/callback?code=x&state=unknown")).StatusCode);
    }

    [Fact]
    public async Task SignedOutCallerIsUnauthorized()
    {
        // Without a bearer token, the connections route answers 401.
        var response = await _fixture.Gateway.CreateClient().GetAsync($"{GatewayFixture.Route}/connections");
        Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
    }

    /// <summary>
    /// Each call adds a new zoho-crm connection for the given tenant and returns the created
    /// connection.
    /// </summary>
    private async Task<ConnectionDto> ConnectZoho(string tenant) =>
        (await Read<ConnectionResponse>(await Send(HttpMethod.Post, "/connections/api-key",
            new { tenantCode = tenant, integrationCode = "zoho-crm", apiKey = "key", instanceUrl = "https://www.zohoapis.example" }))).Connection!;

    private async Task Put(string path, object body, string tenant) =>
        Assert.Equal(HttpStatusCode.NoContent, (await Send(HttpMethod.Put, path, body, tenant)).StatusCode);

    private async Task<T> Get<T>(string path, string? tenant = null) => await Read<T>(await Send(HttpMethod.Get, path, null, tenant));

    /// <summary>
    /// Checking for 200 first makes a failing call show its status code instead of a
    /// deserialization error.
    /// </summary>
    private static async Task<T> Read<T>(HttpResponseMessage response)
    {
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return (await response.Content.ReadFromJsonAsync<T>())!;
    }

    private Task<HttpResponseMessage> Send(HttpMethod method, string path, object? body = null, string? tenant = null)
    {
        // The path is appended directly to Route, so it starts with "/" or "?". A null body sends
        // no content at all.
        var request = new HttpRequestMessage(method, GatewayFixture.Route + path) { Content = body == null ? null : JsonContent.Create(body) };
        // A null tenant sends no header, while a blank string sends a blank header value.
        if (tenant != null) request.Headers.Add("X-Tenant-Code", tenant);
        return _fixture.Client.SendAsync(request);
    }
}

// Stand-in for the CYVITIX Integration API service: IIntegrationApiService over in-memory state
// loaded from the seed file, which plays its database. Every answer is computed from the request and that state.
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.WebUtilities;
using ProtoBuf.Grpc;
using CYVITIX.Integration.Api.Contract.Models;
using CYVITIX.Integration.Api.Contract.Services;
using CYVITIX.Integration.Core.Enums;

namespace CYVITIX.Integration.Api.Stub;

public sealed class IntegrationApiService : IIntegrationApiService
{
    private readonly object _gate = new();
    private readonly Seed _seed;
    private readonly string _callbackUrl;
    private readonly Dictionary<string, OAuthStartRequest> _oauthStates = new();
    private readonly Dictionary<Guid, Dictionary<string, string>> _preferences = new();
    private readonly Dictionary<Guid, List<SubscriptionEntryDto>> _subscriptions = new();
    private readonly Dictionary<Guid, List<CrmActivityConfigDto>> _activityConfigs = new();
    private readonly Dictionary<Guid, List<CrmLookupObjectConfigDto>> _lookupConfigs = new();

    public IntegrationApiService(Seed seed, string callbackUrl)
    {
        _seed = seed;
        _callbackUrl = callbackUrl;
    }

    public Task<CatalogListResponse> ListCatalogAsync(CatalogListRequest request, CallContext context = default) => Locked(() =>
        new CatalogListResponse
        {
            Items = _seed.Integrations
                .Where(d => request.Category == null || Same(d.Category, request.Category))
                .Select(d => ToItem(d, request.TenantCode)).ToList()
        });

    public Task<CatalogItemResponse> GetCatalogItemAsync(CatalogItemRequest request, CallContext context = default) => Locked(() =>
    {
        var definition = Definition(request.Code);
        return new CatalogItemResponse { Item = definition == null ? null : ToItem(definition, null) };
    });

    public Task<ConnectionListResponse> ListConnectionsAsync(ConnectionListRequest request, CallContext context = default) => Locked(() =>
        new ConnectionListResponse { Items = ConnectionsOf(request.TenantCode).ToList() });

    public Task<ConnectionResponse> ConnectApiKeyAsync(ConnectApiKeyRequest request, CallContext context = default) => Locked(() =>
    {
        var definition = Definition(request.IntegrationCode);
        if (definition == null) return new ConnectionResponse { Error = $"Unknown integration '{request.IntegrationCode}'." };
        if (Same(definition.AuthenticationType, "ApiKey") && string.IsNullOrWhiteSpace(request.ApiKey))
            return new ConnectionResponse { Error = $"{definition.Name} needs an API key." };

        var connection = AddConnection(request.TenantCode, definition, request.DisplayName, request.InstanceUrl);
        connection.WebhookSigningSecret = request.WebhookSigningSecret;
        connection.ClientId = request.ClientId;
        var secrets = SecretsOf(connection.Id);
        if (!string.IsNullOrEmpty(request.ApiKey)) secrets["ApiKey"] = request.ApiKey;
        if (!string.IsNullOrEmpty(request.ClientSecret)) secrets["ClientSecret"] = request.ClientSecret;
        return new ConnectionResponse { Connection = connection };
    });

    public Task<OAuthStartResponse> OAuthStartAsync(OAuthStartRequest request, CallContext context = default) => Locked(() =>
    {
        var definition = Definition(request.IntegrationCode);
        if (definition == null || !Same(definition.AuthenticationType, "OAuth") || definition.AuthorizationEndpoint == null)
            return new OAuthStartResponse { Error = $"'{request.IntegrationCode}' is not an OAuth integration." };

        var pkceRequired = request.ClientChannel is ClientChannel.Mobile or ClientChannel.CloudPlus;
        if (pkceRequired && string.IsNullOrEmpty(request.CodeChallenge))
            return new OAuthStartResponse { PkceRequired = true, Error = "This channel requires a PKCE code challenge." };

        var state = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
        _oauthStates[state] = request;
        var query = new Dictionary<string, string?>
        {
            ["response_type"] = "code",
            ["redirect_uri"] = _callbackUrl,
            ["state"] = state
        };
        if (!string.IsNullOrEmpty(request.CodeChallenge))
        {
            query["code_challenge"] = request.CodeChallenge;
            query["code_challenge_method"] = "S256";
        }

        return new OAuthStartResponse
        {
            AuthorizationUrl = QueryHelpers.AddQueryString(definition.AuthorizationEndpoint, query),
            State = state,
            PkceRequired = pkceRequired
        };
    });

    public Task<OAuthProviderCallbackResponse> OAuthProviderCallbackAsync(OAuthProviderCallbackRequest request, CallContext context = default) => Locked(() =>
    {
        if (!string.IsNullOrEmpty(request.Error))
            return new OAuthProviderCallbackResponse { Error = $"{request.Error}: {request.ErrorDescription}" };
        if (request.State == null || !_oauthStates.TryGetValue(request.State, out var start))
            return new OAuthProviderCallbackResponse { Error = "Unknown OAuth state." };

        return new OAuthProviderCallbackResponse
        {
            RedirectUrl = QueryHelpers.AddQueryString(start.RedirectUri, new Dictionary<string, string?> { ["code"] = request.Code, ["state"] = request.State })
        };
    });

    public Task<ConnectionResponse> OAuthCompleteAsync(OAuthCompleteRequest request, CallContext context = default) => Locked(() =>
    {
        if (request.State == null || !_oauthStates.TryGetValue(request.State, out var start)
            || !Same(start.TenantCode, request.TenantCode) || !Same(start.IntegrationCode, request.IntegrationCode))
            return new ConnectionResponse { Error = "Unknown OAuth state." };
        if (!string.IsNullOrEmpty(start.CodeChallenge)
            && start.CodeChallenge != Base64UrlTextEncoder.Encode(SHA256.HashData(Encoding.ASCII.GetBytes(request.CodeVerifier ?? string.Empty))))
            return new ConnectionResponse { Error = "The PKCE code verifier does not match the challenge." };

        _oauthStates.Remove(request.State);
        var connection = AddConnection(start.TenantCode, Definition(start.IntegrationCode)!, request.DisplayName ?? start.DisplayName, request.InstanceUrl);
        SecretsOf(connection.Id)["AuthorizationCode"] = request.Code ?? string.Empty;
        return new ConnectionResponse { Connection = connection };
    });

    public Task DisconnectAsync(DisconnectRequest request, CallContext context = default) => Locked(() =>
    {
        var connection = Find(request.TenantCode, request.ConnectionId);
        if (connection == null) return 0;
        _seed.Connections.Remove(connection);
        _seed.Secrets.Remove(connection.Id);
        _preferences.Remove(connection.Id);
        _subscriptions.Remove(connection.Id);
        _activityConfigs.Remove(connection.Id);
        _lookupConfigs.Remove(connection.Id);
        return 0;
    });

    public Task<ConnectionResponse> UpdateConnectionAsync(UpdateConnectionRequest request, CallContext context = default) => Locked(() =>
    {
        var connection = Find(request.TenantCode, request.ConnectionId);
        if (connection == null) return NotFound();

        if (request.DisplayName != null) connection.DisplayName = request.DisplayName;
        if (request.Enabled.HasValue) connection.Enabled = request.Enabled.Value;
        if (request.WebhookSigningSecret != null) connection.WebhookSigningSecret = request.WebhookSigningSecret;
        if (request.InstanceUrl != null) connection.InstanceUrl = request.InstanceUrl;
        if (request.ClientId != null && connection.ClientId == null) connection.ClientId = request.ClientId;
        if (request.ClientSecret != null) SecretsOf(connection.Id).TryAdd("ClientSecret", request.ClientSecret);
        return new ConnectionResponse { Connection = connection };
    });

    public Task<ConnectionResponse> TestConnectionAsync(TestConnectionRequest request, CallContext context = default) => Locked(() =>
    {
        var connection = Find(request.TenantCode, request.ConnectionId);
        if (connection == null) return NotFound();
        if (!connection.Enabled) return new ConnectionResponse { Connection = connection, Error = "The connection is disabled." };
        if (!SecretsOf(connection.Id).Values.Any(v => v.Length > 0))
            return new ConnectionResponse { Connection = connection, Error = "The connection has no credential." };
        return new ConnectionResponse { Connection = connection };
    });

    public Task<PreferenceListResponse> GetPreferencesAsync(PreferenceListRequest request, CallContext context = default) => Locked(() =>
    {
        var connection = Find(request.TenantCode, request.ConnectionId);
        return new PreferenceListResponse
        {
            Preferences = connection != null && _preferences.TryGetValue(connection.Id, out var map) ? new(map) : new()
        };
    });

    public Task UpsertPreferencesAsync(UpsertPreferencesRequest request, CallContext context = default) => Locked(() =>
    {
        var connection = Find(request.TenantCode, request.ConnectionId);
        if (connection == null) return 0;
        if (!_preferences.TryGetValue(connection.Id, out var map)) _preferences[connection.Id] = map = new();
        foreach (var (key, value) in request.Preferences) map[key] = value;
        return 0;
    });

    public Task<SubscriptionListResponse> GetSubscriptionsAsync(SubscriptionListRequest request, CallContext context = default) => Locked(() =>
    {
        var response = new SubscriptionListResponse();
        var connection = Find(request.TenantCode, request.ConnectionId);
        if (connection == null) return response;

        _subscriptions.TryGetValue(connection.Id, out var saved);
        foreach (var offered in Definition(connection.IntegrationCode)!.EventTypes)
        {
            var entry = saved?.FirstOrDefault(s => Same(s.EventType, offered.EventType));
            entry = entry == null
                ? new SubscriptionEntryDto { EventType = offered.EventType, EventVersion = offered.Version, Enabled = true, PayloadTemplateJson = offered.DefaultPayloadTemplateJson }
                : new SubscriptionEntryDto { EventType = offered.EventType, EventVersion = entry.EventVersion, Enabled = entry.Enabled, PayloadTemplateJson = entry.PayloadTemplateJson, HasCustomPayload = !string.IsNullOrEmpty(entry.PayloadTemplateJson) };
            response.Subscriptions.Add(entry);
            if (!entry.Enabled) continue;
            response.EventTypes.Add(entry.EventType);
            response.Catalog.Add(offered);
        }

        return response;
    });

    public Task<SubscriptionListResponse> GetAvailableSubscriptionEventTypesAsync(SubscriptionListRequest request, CallContext context = default) => Locked(() =>
    {
        var connection = Find(request.TenantCode, request.ConnectionId);
        var offered = connection == null ? new() : Definition(connection.IntegrationCode)!.EventTypes;
        return new SubscriptionListResponse { EventTypes = offered.Select(e => e.EventType).ToList(), Catalog = offered.ToList() };
    });

    public Task UpsertSubscriptionsAsync(UpsertSubscriptionsRequest request, CallContext context = default) => Locked(() =>
    {
        var connection = Find(request.TenantCode, request.ConnectionId);
        if (connection == null) return 0;
        _subscriptions[connection.Id] = request.Subscriptions.Count > 0
            ? request.Subscriptions
            : Definition(connection.IntegrationCode)!.EventTypes
                .Select(e => new SubscriptionEntryDto { EventType = e.EventType, EventVersion = e.Version, Enabled = request.EventTypes.Contains(e.EventType, StringComparer.OrdinalIgnoreCase) })
                .ToList();
        return 0;
    });

    public Task<HistoryListResponse> GetHistoryAsync(HistoryListRequest request, CallContext context = default) => Locked(() =>
    {
        var connection = Find(request.TenantCode, request.ConnectionId);
        var jobs = _seed.Jobs.Where(j => j.ConnectionId == connection?.Id).Select(j => j.Item)
            .Where(j => request.EventType == null || Same(j.EventType, request.EventType))
            .Where(j => request.Status == null || Same(j.Status, request.Status))
            .Where(j => request.Search == null || new[] { j.EventType, j.EventId, j.LastError, j.PayloadJson }
                .Any(text => text?.Contains(request.Search, StringComparison.OrdinalIgnoreCase) == true))
            .Where(j => (request.From == null || j.CreatedAt >= request.From) && (request.To == null || j.CreatedAt <= request.To))
            .OrderByDescending(j => j.CreatedAt)
            .ToList();
        var pageSize = Math.Max(request.PageSize, 1);

        return new HistoryListResponse
        {
            Items = jobs.Skip((Math.Max(request.Page, 1) - 1) * pageSize).Take(pageSize).ToList(),
            Total = jobs.Count,
            Page = request.Page,
            PageSize = request.PageSize,
            TotalPages = (jobs.Count + pageSize - 1) / pageSize
        };
    });

    public Task<MappingListResponse> GetMappingsAsync(MappingListRequest request, CallContext context = default) => Locked(() =>
        new MappingListResponse
        {
            Items = _seed.Mappings
                .Where(m => Same(m.TenantCode, request.TenantCode) && Same(m.LocalEntityType, request.LocalEntityType))
                .Where(m => string.IsNullOrEmpty(request.LocalEntityId) || m.LocalEntityId == request.LocalEntityId)
                .Select(m => m.Item).ToList()
        });

    public Task<UsageResponse> GetUsageAsync(UsageRequest request, CallContext context = default) => Locked(() =>
    {
        var connections = ConnectionsOf(request.TenantCode).ToList();
        var ids = connections.Select(c => c.Id).ToHashSet();
        var jobs = _seed.Jobs.Where(j => ids.Contains(j.ConnectionId)).Select(j => j.Item).ToList();

        return new UsageResponse
        {
            TotalConnections = connections.Count,
            EnabledCount = connections.Count(c => c.Enabled),
            SystemConnectionCount = connections.Count(c => c.IsSystem),
            TenantConnectionCount = connections.Count(c => !c.IsSystem),
            TenantsWithIntegrations = connections.Select(c => c.TenantCode).Distinct(StringComparer.OrdinalIgnoreCase).Count(),
            ByStatus = connections.GroupBy(c => c.Status).Select(g => new UsageCountDto { Key = g.Key, Count = g.Count() }).ToList(),
            ByIntegration = connections.GroupBy(c => c.IntegrationCode).Select(g => new UsageIntegrationDto
            {
                Code = g.Key,
                Name = Definition(g.Key)?.Name ?? g.Key,
                Count = g.Count(),
                EnabledCount = g.Count(c => c.Enabled),
                TenantCount = g.Select(c => c.TenantCode).Distinct(StringComparer.OrdinalIgnoreCase).Count()
            }).ToList(),
            ByTenant = connections.GroupBy(c => c.TenantCode, StringComparer.OrdinalIgnoreCase).Select(g => new UsageTenantDto
            {
                TenantCode = g.Key,
                IsSystem = g.Any(c => c.IsSystem),
                Count = g.Count(),
                EnabledCount = g.Count(c => c.Enabled),
                ErrorCount = g.Count(c => Same(c.Status, "Error"))
            }).ToList(),
            JobsLast24Hours = JobWindow(jobs, TimeSpan.FromHours(24)),
            JobsLast7Days = JobWindow(jobs, TimeSpan.FromDays(7))
        };
    });

    public Task<UsageTimeSeriesResponse> GetUsageTimeSeriesAsync(UsageTimeSeriesRequest request, CallContext context = default) => Locked(() =>
    {
        var tenantOf = ConnectionsOf(request.TenantCode).ToDictionary(c => c.Id, c => c.TenantCode);
        var since = DateTime.UtcNow.AddDays(-request.Days);

        return new UsageTimeSeriesResponse
        {
            DailyVolume = _seed.Jobs
                .Where(j => tenantOf.ContainsKey(j.ConnectionId) && j.Item.CreatedAt >= since)
                .GroupBy(j => (Date: j.Item.CreatedAt.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), Tenant: tenantOf[j.ConnectionId]))
                .OrderBy(g => g.Key)
                .Select(g => new UsageTimeSeriesPointDto
                {
                    Date = g.Key.Date,
                    TenantCode = g.Key.Tenant,
                    Succeeded = g.Count(j => Same(j.Item.Status, "Succeeded")),
                    Failed = g.Count(j => Same(j.Item.Status, "Failed")),
                    Pending = g.Count(j => Same(j.Item.Status, "Pending"))
                }).ToList()
        };
    });

    public Task<CrmActivityConfigListResponse> GetCrmActivityConfigsAsync(CrmActivityConfigListRequest request, CallContext context = default) => Locked(() =>
    {
        var connection = Find(request.TenantCode, request.ConnectionId);
        if (connection == null) return new CrmActivityConfigListResponse();
        return new CrmActivityConfigListResponse
        {
            Items = _activityConfigs.GetValueOrDefault(connection.Id) ?? new(),
            Defaults = Definition(connection.IntegrationCode)!.CrmActivityDefaults,
            SourceFields = _seed.SourceFields
        };
    });

    public Task UpsertCrmActivityConfigsAsync(UpsertCrmActivityConfigsRequest request, CallContext context = default) => Locked(() =>
    {
        var connection = Find(request.TenantCode, request.ConnectionId);
        if (connection == null) return 0;
        foreach (var config in request.Items)
        {
            config.Id ??= Guid.NewGuid();
            foreach (var mapping in config.FieldMappings) mapping.Id ??= Guid.NewGuid();
        }
        _activityConfigs[connection.Id] = request.Items;
        return 0;
    });

    public Task<CrmLookupConfigListResponse> GetCrmLookupConfigsAsync(CrmLookupConfigListRequest request, CallContext context = default) => Locked(() =>
    {
        var connection = Find(request.TenantCode, request.ConnectionId);
        if (connection == null) return new CrmLookupConfigListResponse();
        return new CrmLookupConfigListResponse
        {
            Items = _lookupConfigs.GetValueOrDefault(connection.Id) ?? new(),
            Defaults = Definition(connection.IntegrationCode)!.CrmLookupDefaults
        };
    });

    public Task UpsertCrmLookupConfigsAsync(UpsertCrmLookupConfigsRequest request, CallContext context = default) => Locked(() =>
    {
        var connection = Find(request.TenantCode, request.ConnectionId);
        if (connection == null) return 0;
        foreach (var config in request.Items)
        {
            config.Id ??= Guid.NewGuid();
            foreach (var field in config.PhoneFields) field.Id ??= Guid.NewGuid();
        }
        _lookupConfigs[connection.Id] = request.Items;
        return 0;
    });

    private Task<T> Locked<T>(Func<T> answer)
    {
        lock (_gate) return Task.FromResult(answer());
    }

    private static bool Same(string? a, string? b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

    private static bool IsPlatformAlias(string tenantCode) => Same(tenantCode, "rocket-phone") || Same(tenantCode, "__platform__");

    private static ConnectionResponse NotFound() => new() { Error = "Connection not found." };

    private IntegrationDefinition? Definition(string code) => _seed.Integrations.FirstOrDefault(d => Same(d.Code, code));

    private IEnumerable<ConnectionDto> ConnectionsOf(string? tenantCode) =>
        _seed.Connections.Where(c => tenantCode == null || Same(c.TenantCode, tenantCode));

    private ConnectionDto? Find(string tenantCode, Guid id) =>
        _seed.Connections.FirstOrDefault(c => c.Id == id && (IsPlatformAlias(tenantCode) || Same(c.TenantCode, tenantCode)));

    private Dictionary<string, string> SecretsOf(Guid connectionId)
    {
        if (!_seed.Secrets.TryGetValue(connectionId, out var secrets)) _seed.Secrets[connectionId] = secrets = new();
        return secrets;
    }

    private CatalogItemDto ToItem(IntegrationDefinition definition, string? tenantCode) => new()
    {
        Code = definition.Code,
        Name = definition.Name,
        Category = definition.Category,
        LogoUrl = definition.LogoUrl,
        Description = definition.Description,
        AuthenticationType = definition.AuthenticationType,
        Status = definition.Status,
        Connections = ConnectionsOf(tenantCode).Where(c => Same(c.IntegrationCode, definition.Code)).ToList()
    };

    private ConnectionDto AddConnection(string tenantCode, IntegrationDefinition definition, string? displayName, string? instanceUrl)
    {
        var connection = new ConnectionDto
        {
            Id = Guid.NewGuid(),
            IntegrationCode = definition.Code,
            DisplayName = string.IsNullOrWhiteSpace(displayName) ? definition.Name : displayName,
            Enabled = true,
            Status = "Connected",
            InstanceUrl = instanceUrl,
            CreatedAt = DateTime.UtcNow,
            TenantCode = tenantCode
        };
        _seed.Connections.Add(connection);
        return connection;
    }

    private static UsageJobWindowDto JobWindow(List<HistoryItemDto> jobs, TimeSpan window)
    {
        var since = DateTime.UtcNow - window;
        var recent = jobs.Where(j => j.CreatedAt >= since).ToList();
        return new UsageJobWindowDto
        {
            Total = recent.Count,
            Succeeded = recent.Count(j => Same(j.Status, "Succeeded")),
            Failed = recent.Count(j => Same(j.Status, "Failed")),
            Pending = recent.Count(j => Same(j.Status, "Pending"))
        };
    }
}

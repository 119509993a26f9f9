// Stand-in for the CYVITIX Integration API's database: the shape of seed.json, loaded at start.
using CYVITIX.Integration.Api.Contract.Models;

namespace CYVITIX.Integration.Api.Stub;

public sealed class Seed
{
    public List<IntegrationDefinition> Integrations { get; set; } = new();
    public List<CrmSourceFieldDto> SourceFields { get; set; } = new();
    public List<ConnectionDto> Connections { get; set; } = new();

    /// <summary>The secrets vault: each connection's credentials by name, never returned.</summary>
    public Dictionary<Guid, Dictionary<string, string>> Secrets { get; set; } = new();

    public List<SeedJob> Jobs { get; set; } = new();
    public List<SeedMapping> Mappings { get; set; } = new();
}

public sealed class IntegrationDefinition
{
    public string Code { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string Category { get; set; } = string.Empty;
    public string? LogoUrl { get; set; }
    public string? Description { get; set; }
    public string AuthenticationType { get; set; } = string.Empty;
    public string Status { get; set; } = string.Empty;
    public string? AuthorizationEndpoint { get; set; }
    public List<WebhookEventCatalogEntryDto> EventTypes { get; set; } = new();
    public List<CrmActivityConfigDto> CrmActivityDefaults { get; set; } = new();
    public List<CrmLookupObjectConfigDto> CrmLookupDefaults { get; set; } = new();
}

public sealed class SeedJob
{
    public Guid ConnectionId { get; set; }

    /// <summary>When set, the job was created this many minutes before the service started.</summary>
    public int? MinutesAgo { get; set; }

    public HistoryItemDto Item { get; set; } = new();
}

public sealed class SeedMapping
{
    public string TenantCode { get; set; } = string.Empty;
    public string LocalEntityType { get; set; } = string.Empty;
    public string LocalEntityId { get; set; } = string.Empty;
    public MappingDto Item { get; set; } = new();
}

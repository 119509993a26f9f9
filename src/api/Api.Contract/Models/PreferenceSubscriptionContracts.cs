using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CYVITIX.Integration.Api.Contract.Models;

[DataContract]
public sealed class PreferenceListRequest
{
    [DataMember(Order = 1)]
    public string TenantCode { get; set; } = string.Empty;

    [DataMember(Order = 2)]
    public Guid ConnectionId { get; set; }
}

[DataContract]
public sealed class PreferenceListResponse
{
    /// <summary>
    /// Keyed by preference name, so each key appears at most once and every value is a string.
    /// </summary>
    [DataMember(Order = 1)]
    public Dictionary<string, string> Preferences { get; set; } = new();
}

[DataContract]
public sealed class SubscriptionListRequest
{
    [DataMember(Order = 1)]
    public string TenantCode { get; set; } = string.Empty;

    [DataMember(Order = 2)]
    public Guid ConnectionId { get; set; }
}

/// <summary>
/// The connection's *resolved* subscription set: one entry per capability the
/// linked integration definition offers (doubling as the list the portal's
/// Subscriptions tab renders a toggle for), each flagged with whether the
/// caller has an explicit override row. EventTypes is the enabled-only slice
/// of the same resolution — the old flat list — kept because every existing
/// consumer (Service.Api.Udp's dispatch gate, service.api.integration.v3.zip's
/// vendored copy of it, the portal's Calls-tab Available-Events fallback)
/// reads exactly that shape, not the richer Subscriptions.
/// </summary>
[DataContract]
public sealed class SubscriptionListResponse
{
    [DataMember(Order = 1)]
    public List<string> EventTypes { get; set; } = new();

    [DataMember(Order = 2)]
    public List<SubscriptionEntryDto> Subscriptions { get; set; } = new();

    [DataMember(Order = 3)]
    public List<WebhookEventCatalogEntryDto> Catalog { get; set; } = new();
}

[DataContract]
public sealed class SubscriptionEntryDto
{
    [DataMember(Order = 1)]
    public string EventType { get; set; } = string.Empty;

    /// <summary>
    /// EventVersion 1 and Enabled true are the initial values, so IsRequired keeps a sent 0 or
    /// false from reverting to them.
    /// </summary>
    [DataMember(Order = 2, IsRequired = true)]
    public int EventVersion { get; set; } = 1;

    [DataMember(Order = 3, IsRequired = true)]
    public bool Enabled { get; set; } = true;

    /// <summary>
    /// The template and HasCustomPayload travel separately; nothing in this type derives the flag
    /// from the template.
    /// </summary>
    [DataMember(Order = 4)]
    public string? PayloadTemplateJson { get; set; }

    [DataMember(Order = 5)]
    public bool HasCustomPayload { get; set; }
}

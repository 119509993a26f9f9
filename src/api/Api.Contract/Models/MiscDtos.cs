/*
 * Defines the serializable request and response shapes for the API contract. These cover
 * preference and subscription upserts keyed by tenant code and connection id, and usage summaries
 * with breakdowns by status, integration and tenant plus 24-hour and 7-day job windows. They also
 * cover daily usage time series and a webhook event catalog that describes payload fields. Each
 * class is a plain property bag marked DataContract, and each DataMember Order gives the member's
 * position in the serialized form, so changing an Order value changes the contract. Strings and
 * collections are set to non-null values when an instance is constructed.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CYVITIX.Integration.Api.Contract.Models
{
    [DataContract]
    public sealed class UpsertPreferencesRequest
    {
        [DataMember(Order = 1)] public string TenantCode { get; set; } = string.Empty;
        [DataMember(Order = 2)] public Guid ConnectionId { get; set; }
        /// <summary>
        /// A Dictionary keeps one value per key, so a preference key sent twice cannot appear twice
        /// in this map.
        /// </summary>
        [DataMember(Order = 3)] public Dictionary<string, string> Preferences { get; set; } = new();
    }

    [DataContract]
    public sealed class UpsertSubscriptionsRequest
    {
        [DataMember(Order = 1)] public string TenantCode { get; set; } = string.Empty;
        [DataMember(Order = 2)] public Guid ConnectionId { get; set; }
        /// <summary>
        /// Two lists travel together: bare event-type names and fuller SubscriptionEntryDto
        /// entries, both empty rather than null on construction.
        /// </summary>
        [DataMember(Order = 3)] public List<string> EventTypes { get; set; } = new();
        [DataMember(Order = 4)] public List<SubscriptionEntryDto> Subscriptions { get; set; } = new();
    }

    [DataContract]
    public sealed class UsageRequest { [DataMember(Order = 1)] public string? TenantCode { get; set; } }
    [DataContract]
    public sealed class UsageResponse
    {
        /// <summary>
        /// The scalar totals sit beside the per-status, per-integration and per-tenant lists, and
        /// nothing in this class checks that the lists add up to them.
        /// </summary>
        [DataMember(Order = 1)] public int TotalConnections { get; set; }
        [DataMember(Order = 2)] public int EnabledCount { get; set; }
        [DataMember(Order = 3)] public int SystemConnectionCount { get; set; }
        [DataMember(Order = 4)] public int TenantConnectionCount { get; set; }
        [DataMember(Order = 5)] public int TenantsWithIntegrations { get; set; }
        [DataMember(Order = 6)] public List<UsageCountDto> ByStatus { get; set; } = new();
        [DataMember(Order = 7)] public List<UsageIntegrationDto> ByIntegration { get; set; } = new();
        [DataMember(Order = 8)] public List<UsageTenantDto> ByTenant { get; set; } = new();
        /// <summary>
        /// Both job windows reuse UsageJobWindowDto and are created empty, so a reader finds them
        /// non-null even when no counts were filled in.
        /// </summary>
        [DataMember(Order = 9)] public UsageJobWindowDto JobsLast24Hours { get; set; } = new();
        [DataMember(Order = 10)] public UsageJobWindowDto JobsLast7Days { get; set; } = new();
    }

    [DataContract]
    public sealed class UsageJobWindowDto
    {
        /// <summary>
        /// These four ints are independent, and nothing here forces Succeeded, Failed and Pending
        /// to sum to Total.
        /// </summary>
        [DataMember(Order = 1)] public int Total { get; set; }
        [DataMember(Order = 2)] public int Succeeded { get; set; }
        [DataMember(Order = 3)] public int Failed { get; set; }
        [DataMember(Order = 4)] public int Pending { get; set; }
    }
    [DataContract]
    public sealed class UsageCountDto { [DataMember(Order = 1)] public string Key { get; set; } = string.Empty; [DataMember(Order = 2)] public int Count { get; set; } }
    [DataContract]
    public sealed class UsageIntegrationDto
    {
        [DataMember(Order = 1)] public string Code { get; set; } = string.Empty;
        [DataMember(Order = 2)] public string Name { get; set; } = string.Empty;
        [DataMember(Order = 3)] public int Count { get; set; }
        [DataMember(Order = 4)] public int EnabledCount { get; set; }
        [DataMember(Order = 5)] public int TenantCount { get; set; }
    }
    [DataContract]
    public sealed class UsageTenantDto
    {
        [DataMember(Order = 1)] public string TenantCode { get; set; } = string.Empty;
        [DataMember(Order = 2)] public bool IsSystem { get; set; }
        [DataMember(Order = 3)] public int Count { get; set; }
        [DataMember(Order = 4)] public int EnabledCount { get; set; }
        [DataMember(Order = 5)] public int ErrorCount { get; set; }
    }

    [DataContract]
    public sealed class UsageTimeSeriesRequest
    {
        [DataMember(Order = 1)] public string? TenantCode { get; set; }
        /// <summary>
        /// On a freshly constructed request, Days is 90 unless the caller sets it. IsRequired marks
        /// the member as required in the data contract.
        /// </summary>
        [DataMember(Order = 2, IsRequired = true)] public int Days { get; set; } = 90;
    }

    [DataContract]
    public sealed class UsageTimeSeriesResponse
    {
        [DataMember(Order = 1)] public List<UsageTimeSeriesPointDto> DailyVolume { get; set; } = new();
    }

    [DataContract]
    public sealed class UsageTimeSeriesPointDto
    {
        /// <summary>
        /// Date is carried as a string, not a DateTime. The point counts are long, unlike the int
        /// counts in UsageJobWindowDto.
        /// </summary>
        [DataMember(Order = 1)] public string? Date { get; set; }
        [DataMember(Order = 2)] public string? TenantCode { get; set; }
        [DataMember(Order = 3)] public long Succeeded { get; set; }
        [DataMember(Order = 4)] public long Failed { get; set; }
        [DataMember(Order = 5)] public long Pending { get; set; }
    }

    [DataContract]
    public sealed class WebhookEventCatalogEntryDto
    {
        [DataMember(Order = 1)] public string EventType { get; set; } = string.Empty;
        /// <summary>
        /// Version starts at 1 and is marked required in the contract.
        /// </summary>
        [DataMember(Order = 2, IsRequired = true)] public int Version { get; set; } = 1;
        [DataMember(Order = 3)] public List<WebhookPayloadFieldDto> Fields { get; set; } = new();
        /// <summary>
        /// The default template "{}" is an empty JSON object, so an entry with no custom template
        /// still holds valid JSON.
        /// </summary>
        [DataMember(Order = 4)] public string DefaultPayloadTemplateJson { get; set; } = "{}";
    }

    [DataContract]
    public sealed class WebhookPayloadFieldDto
    {
        [DataMember(Order = 1)] public string Selector { get; set; } = string.Empty;
        [DataMember(Order = 2)] public string Label { get; set; } = string.Empty;
        [DataMember(Order = 3)] public string? Description { get; set; }
        /// <summary>
        /// ValueType defaults to "string" when a field does not set its own type.
        /// </summary>
        [DataMember(Order = 4)] public string ValueType { get; set; } = "string";
    }
}

/*
 * Paged history query for one connection's jobs. The request names the tenant and connection, the
 * page and page size, and optional filters for event type, status, search text and a date range.
 * The response returns one page of job items together with the total count, the echoed page and
 * page size, and the page count. Each item also carries its per-attempt records.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CYVITIX.Integration.Api.Contract.Models;

[DataContract]
public sealed class HistoryListRequest
{
    [DataMember(Order = 1)]
    public string TenantCode { get; set; } = string.Empty;

    [DataMember(Order = 2)]
    public Guid ConnectionId { get; set; }

    /// <summary>
    /// IsRequired marks Page and PageSize as required members. When a caller builds the request
    /// without setting them, they hold 1 and 20.
    /// </summary>
    [DataMember(Order = 3, IsRequired = true)]
    public int Page { get; set; } = 1;

    [DataMember(Order = 4, IsRequired = true)]
    public int PageSize { get; set; } = 20;

    /// <summary>
    /// These filters are nullable strings, so a filter left unset is sent as null rather than as an
    /// empty value.
    /// </summary>
    [DataMember(Order = 5)]
    public string? EventType { get; set; }

    [DataMember(Order = 6)]
    public string? Status { get; set; }

    [DataMember(Order = 7)]
    public string? Search { get; set; }

    /// <summary>
    /// From and To are nullable DateTimes, so either end of the range can be left unset.
    /// </summary>
    [DataMember(Order = 8)]
    public DateTime? From { get; set; }

    [DataMember(Order = 9)]
    public DateTime? To { get; set; }
}

[DataContract]
public sealed class HistoryListResponse
{
    [DataMember(Order = 1)]
    public List<HistoryItemDto> Items { get; set; } = new();

    [DataMember(Order = 2)]
    public int Total { get; set; }

    [DataMember(Order = 3)]
    public int Page { get; set; }

    [DataMember(Order = 4)]
    public int PageSize { get; set; }

    /// <summary>
    /// TotalPages is carried in the response alongside Total and PageSize rather than derived here.
    /// </summary>
    [DataMember(Order = 5)]
    public int TotalPages { get; set; }
}

[DataContract]
public sealed class HistoryItemDto
{
    [DataMember(Order = 1)]
    public Guid JobId { get; set; }

    [DataMember(Order = 2)]
    public string EventType { get; set; } = string.Empty;

    [DataMember(Order = 3)]
    public string Capability { get; set; } = string.Empty;

    [DataMember(Order = 4)]
    public string Status { get; set; } = string.Empty;

    [DataMember(Order = 5)]
    public string? LastError { get; set; }

    [DataMember(Order = 6)]
    public DateTime CreatedAt { get; set; }

    [DataMember(Order = 7)]
    public string EventId { get; set; } = string.Empty;

    [DataMember(Order = 8)]
    public int AttemptCount { get; set; }

    [DataMember(Order = 9)]
    public DateTime OccurredAt { get; set; }

    [DataMember(Order = 10)]
    public DateTime UpdatedAt { get; set; }

    /// <summary>
    /// Defaults to the JSON text "{}" rather than an empty string, so an unset payload still parses
    /// as an empty JSON object.
    /// </summary>
    [DataMember(Order = 11)]
    public string PayloadJson { get; set; } = "{}";

    /// <summary>
    /// Starts as an empty list, so an item without attempts reads as empty rather than null.
    /// </summary>
    [DataMember(Order = 12)]
    public List<HistoryAttemptDto> Attempts { get; set; } = new();
}

[DataContract]
public sealed class HistoryAttemptDto
{
    [DataMember(Order = 1)]
    public int AttemptNumber { get; set; }

    [DataMember(Order = 2)]
    public string Status { get; set; } = string.Empty;

    [DataMember(Order = 3)]
    public string? Message { get; set; }

    /// <summary>
    /// Nullable, unlike the item's PayloadJson, which falls back to "{}".
    /// </summary>
    [DataMember(Order = 4)]
    public string? DetailJson { get; set; }

    [DataMember(Order = 5)]
    public DateTime CreatedAt { get; set; }
}

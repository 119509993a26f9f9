/*
 * Request and response shapes for listing integration catalog entries, optionally narrowed by
 * category and tenant code, and for fetching one entry by its code. Each catalog entry also
 * carries its connections as ConnectionDto items. Every member is DataContract-serialized with an
 * explicit Order number, so those numbers fix the wire layout and must not be renumbered or
 * reused.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CYVITIX.Integration.Api.Contract.Models;

[DataContract]
public sealed class CatalogListRequest
{
    [DataMember(Order = 1)]
    public string? Category { get; set; }

    [DataMember(Order = 2)]
    public string? TenantCode { get; set; }
}

[DataContract]
public sealed class CatalogListResponse
{
    [DataMember(Order = 1)]
    public List<CatalogItemDto> Items { get; set; } = new();
}

[DataContract]
public sealed class CatalogItemRequest
{
    [DataMember(Order = 1)]
    public string Code { get; set; } = string.Empty;
}

[DataContract]
public sealed class CatalogItemResponse
{
    /// <summary>
    /// Nullable, so a response can carry no item at all.
    /// </summary>
    [DataMember(Order = 1)]
    public CatalogItemDto? Item { get; set; }
}

[DataContract]
public sealed class CatalogItemDto
{
    [DataMember(Order = 1)]
    public string Code { get; set; } = string.Empty;

    [DataMember(Order = 2)]
    public string Name { get; set; } = string.Empty;

    [DataMember(Order = 3)]
    public string Category { get; set; } = string.Empty;

    [DataMember(Order = 4)]
    public string? LogoUrl { get; set; }

    [DataMember(Order = 5)]
    public string? Description { get; set; }

    [DataMember(Order = 6)]
    public string AuthenticationType { get; set; } = string.Empty;

    [DataMember(Order = 7)]
    public string Status { get; set; } = string.Empty;

    /// <summary>
    /// Starts as an empty list, so an entry with no connections reads as empty rather than null.
    /// </summary>
    [DataMember(Order = 8)]
    public List<ConnectionDto> Connections { get; set; } = new();
}

/*
 * Looks up the remote objects linked to one local entity within a tenant. The request names the
 * local entity type and id. The response lists one entry per link, giving the connection id, the
 * integration code, and the remote object type and id.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CYVITIX.Integration.Api.Contract.Models;

[DataContract]
public sealed class MappingListRequest
{
    [DataMember(Order = 1)]
    public string TenantCode { get; set; } = string.Empty;

    /// <summary>
    /// Defaults to "CallRecord" when the caller leaves the type unset.
    /// </summary>
    [DataMember(Order = 2)]
    public string LocalEntityType { get; set; } = "CallRecord";

    [DataMember(Order = 3)]
    public string LocalEntityId { get; set; } = string.Empty;
}

[DataContract]
public sealed class MappingListResponse
{
    [DataMember(Order = 1)]
    public List<MappingDto> Items { get; set; } = new();
}

[DataContract]
public sealed class MappingDto
{
    [DataMember(Order = 1)]
    public Guid TenantIntegrationId { get; set; }

    [DataMember(Order = 2)]
    public string IntegrationCode { get; set; } = string.Empty;

    [DataMember(Order = 3)]
    public string RemoteObjectType { get; set; } = string.Empty;

    [DataMember(Order = 4)]
    public string RemoteObjectId { get; set; } = string.Empty;
}

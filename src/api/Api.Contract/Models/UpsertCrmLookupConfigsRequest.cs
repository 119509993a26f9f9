using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CYVITIX.Integration.Api.Contract.Models;

/// <summary>Replaces a connection's lookup-config list wholesale (the UI's customizable set),
/// mirroring UpsertCrmActivityConfigsRequest — both CRM dialects surface editable lookup
/// config, unlike activity mappings, which only Zoho does.</summary>
[DataContract]
public sealed record UpsertCrmLookupConfigsRequest
{
    /// <summary>
    /// The Order values act as wire field numbers for contract serializers. Renumbering breaks
    /// peers built against the old numbering.
    /// </summary>
    [DataMember(Order = 1)]
    public string TenantCode { get; set; } = string.Empty;

    [DataMember(Order = 2)]
    public System.Guid ConnectionId { get; set; }

    [DataMember(Order = 3)]
    public List<CrmLookupObjectConfigDto> Items { get; set; } = new();
}

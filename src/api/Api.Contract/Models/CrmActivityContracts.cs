using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CYVITIX.Integration.Api.Contract.Models;

/// <summary>
/// Lists the CRM activity-mapping configs for the selected connection. Every row is
/// scoped to one connection — a connection targets one dialect — so effectively there
/// are two panels under the integration's "Call logging" tab: the managed Zoho one and
/// the managed Salesforce one, each seeded as disabled defaults (reconciled server-side).
/// </summary>
[DataContract]
public sealed class CrmActivityConfigListRequest
{
    [DataMember(Order = 1)]
    public string TenantCode { get; set; } = string.Empty;

    [DataMember(Order = 2)]
    public Guid ConnectionId { get; set; }
}

/// <summary>One kind (Call or Email) as the tenant sees it: the DB row, or the seeded
/// default for that dialect when that kind has never been saved for that connection —
/// carrying one kind's seeded values under another's key reads disabled defaults as
/// customized in the UI. Items are the real rows; Defaults are the two built-in blueprints
/// (Call, Email) with their managed default mappings — shown when a customer has opened the
/// feature but hasn't saved their own yet. SourceFields is a vocabulary of the
/// {{token}} placeholders a filter template or constant value can reference (tenant
/// customization comes on top of self-service later).
/// </summary>
[DataContract]
public sealed class CrmActivityConfigListResponse
{
    /// <summary>
    /// Items and Defaults share CrmActivityConfigDto, so a Defaults entry has the same shape
    /// UpsertCrmActivityConfigsRequest.Items accepts.
    /// </summary>
    [DataMember(Order = 1)]
    public List<CrmActivityConfigDto> Items { get; set; } = new();

    [DataMember(Order = 2)]
    public List<CrmActivityConfigDto> Defaults { get; set; } = new();

    [DataMember(Order = 3)]
    public List<CrmSourceFieldDto> SourceFields { get; set; } = new();
}

/// <summary>
/// Replaces the tenant's config rows scoped to the given connection, with their mapping
/// rows. Certified-managed defaults can't be deleted and have their target locked to the
/// dialect's blueprint target, which authorizes everything else about them to the tenant
/// (match/record rules, disable, field-mapping overrides). Kinds with no managed
/// blueprint (Zoho: email) keep the full hand-managed editing rights.
/// </summary>
[DataContract]
public sealed class UpsertCrmActivityConfigsRequest
{
    [DataMember(Order = 1)]
    public string TenantCode { get; set; } = string.Empty;

    [DataMember(Order = 2)]
    public Guid ConnectionId { get; set; }

    [DataMember(Order = 3)]
    public List<CrmActivityConfigDto> Items { get; set; } = new();
}

/// <summary>
/// The envelope. Id == null creates a custom (non-managed) mapping for Zoho, or a new
/// managed default override for Salesforce; populated ids follow the kind's rules above.
/// </summary>
[DataContract]
public sealed class CrmActivityConfigDto
{
    [DataMember(Order = 1)]
    public Guid? Id { get; set; }

    /// <summary>0 = Call, 1 = Email.</summary>
    [DataMember(Order = 2)]
    public int Kind { get; set; }

    [DataMember(Order = 3)]
    public string TargetObjectName { get; set; } = string.Empty;

    /// <summary>
    /// Defaults to true, so IsRequired keeps an explicit false on the wire; were false dropped as a
    /// default value, the receiver's initializer would read it back as true.
    /// </summary>
    [DataMember(Order = 4, IsRequired = true)]
    public bool Enabled { get; set; } = true;

    /// <summary>0 = unmatched only (default), 1 = always log.</summary>
    [DataMember(Order = 5)]
    public int OwnerMode { get; set; }

    [DataMember(Order = 6)]
    public string? FallbackRemoteOwnerId { get; set; }

    /// <summary>
    /// Same rule as Enabled: true is the initial value, so a sent false must be written out or it
    /// reverts to true.
    /// </summary>
    [DataMember(Order = 7, IsRequired = true)]
    public bool WriteWhenUnmatched { get; set; } = true;

    /// <summary>
    /// AttachRecording and OwnerMode start at false and 0, which match an absent value, so they
    /// need no IsRequired.
    /// </summary>
    [DataMember(Order = 8)]
    public bool AttachRecording { get; set; }

    /// <summary>0 = Auto content, 1 = Link to recording, 2 = Attach file.</summary>
    [DataMember(Order = 9)]
    public int RecordingDelivery { get; set; }

    [DataMember(Order = 10)]
    public List<CrmFieldMappingDto> FieldMappings { get; set; } = new();
}

/// <summary>
/// targetField values for calls: Subject, Description, Status, StartTime,
/// DurationMinutes and each CallActivityConfig.OwnerReferenceField (the configured
/// connection's fixed custom owner-reference field CrmEngine can't target while
/// that's the config's OwnerMode) — Zoho's on custom modules only, Salesforce row
/// 105's on Task only. CustomField ≥0 targets the library slot (the client portal
/// opens 0..9); Transformation is a TransformationKind (0..10).
/// </summary>
[DataContract]
public sealed class CrmFieldMappingDto
{
    [DataMember(Order = 1)]
    public Guid? Id { get; set; }

    [DataMember(Order = 2)]
    public string TargetField { get; set; } = string.Empty;

    [DataMember(Order = 3)]
    public string SourceField { get; set; } = string.Empty;

    [DataMember(Order = 4)]
    public string? Transformation { get; set; }

    /// <summary>Serialized CrmEngine TransformationArgs</summary>
    [DataMember(Order = 5)]
    public string? TransformationArgsJson { get; set; }

    [DataMember(Order = 6)]
    public string? ConstantValue { get; set; }

    /// <summary>
    /// Enabled here and SkipIfEmpty below both start as true; IsRequired stops an explicit false
    /// from reverting to true on the receiving side.
    /// </summary>
    [DataMember(Order = 7, IsRequired = true)]
    public bool Enabled { get; set; } = true;

    /// <summary>
    /// Resolve to empty when the source is empty or placeholders
    /// are unresolved (default). False writes the empty value through — the dialect
    /// deletes the row / removes the field when present, stays silent when absent.
    /// </summary>
    [DataMember(Order = 8, IsRequired = true)]
    public bool SkipIfEmpty { get; set; } = true;

    /// <summary>
    /// int? keeps "no limit set" apart from a MaxLength of 0.
    /// </summary>
    [DataMember(Order = 9)]
    public int? MaxLength { get; set; }

    /// <summary>
    /// Per-mapping condition; stacks with the managed set's condition group
    /// (CrmFieldCondition integer).
    /// </summary>
    [DataMember(Order = 10)]
    public int Condition { get; set; }
}

/// <summary>
/// One {{...}} token the config forms can reference.
/// </summary>
[DataContract]
public sealed class CrmSourceFieldDto
{
    /// <summary>Placeholder name, inserted as {{Key}} — e.g. "phoneNumber", "CallLog.agent".</summary>
    [DataMember(Order = 1)]
    public string Key { get; set; } = string.Empty;

    [DataMember(Order = 2)]
    public string Label { get; set; } = string.Empty;

    [DataMember(Order = 3)]
    public string Description { get; set; } = string.Empty;

    [DataMember(Order = 4)]
    public string Example { get; set; } = string.Empty;
}

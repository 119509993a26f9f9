using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CYVITIX.Integration.Api.Contract.Models;

/// <summary>Lists a connection's CRM lookup configs. Same shape as CRM activity configs — every
/// row scoped to one connection, with a default stack returned alongside for the UI's
/// customize affordance (GET lazily seeds it on API-key connections so the custom UI loads).</summary>
[DataContract]
public sealed class CrmLookupConfigListRequest
{
    [DataMember(Order = 1)]
    public string TenantCode { get; set; } = string.Empty;

    [DataMember(Order = 2)]
    public Guid ConnectionId { get; set; }
}

[DataContract]
public sealed class CrmLookupConfigListResponse
{
    [DataMember(Order = 1)]
    public List<CrmLookupObjectConfigDto> Items { get; set; } = new();

    [DataMember(Order = 2)]
    public List<CrmLookupObjectConfigDto> Defaults { get; set; } = new();
}

/// <summary>One object in the lookup stack. A customer flips Enabled rather than deleting a
/// default; customized rows are removed via their id. Phone search fields ride along in
/// PhoneFields because the Salesforce strategy has exactly one relevant list (Phone/MobilePhone)
/// while Zoho has one per object.</summary>
[DataContract]
public sealed class CrmLookupObjectConfigDto
{
    [DataMember(Order = 1)]
    public Guid? Id { get; set; }

    [DataMember(Order = 2)]
    public string ObjectName { get; set; } = string.Empty;

    /// <summary>0 = Contact, 1 = Lead.</summary>
    [DataMember(Order = 3, IsRequired = true)]
    public int Kind { get; set; } = 1;

    /// <summary>
    /// Kind above, Enabled, Priority, Strategy and StopOnMatch all start non-zero or true, so
    /// IsRequired is what preserves a sent 0 or false; without it Kind 0 (Contact) would read back
    /// as 1 (Lead), and Strategy 0 as ExactPhoneOnly.
    /// </summary>
    [DataMember(Order = 4, IsRequired = true)]
    public bool Enabled { get; set; } = true;

    [DataMember(Order = 5, IsRequired = true)]
    public int Priority { get; set; } = 1;

    /// <summary>0 = PhoneIncrementalVariants (Zoho), 1 = ExactPhoneOnly (Salesforce).</summary>
    [DataMember(Order = 6, IsRequired = true)]
    public int Strategy { get; set; } = 1;

    [DataMember(Order = 7, IsRequired = true)]
    public bool StopOnMatch { get; set; } = true;

    /// <summary>
    /// Field names as one comma-separated string, not a list like PhoneFields.
    /// </summary>
    [DataMember(Order = 8)]
    public string DisplayFieldsCsv { get; set; } = string.Empty;

    [DataMember(Order = 9)]
    public string? AdditionalFilter { get; set; }

    [DataMember(Order = 10)]
    public List<CrmLookupFieldConfigDto> PhoneFields { get; set; } = new();

    /// <summary>
    /// SearchCondition bitmask (not a list, unlike PhoneFields) — def. 4
    /// (CallerNumber only) on every default the factory ships, zero here, and zero after a
    /// legacy connection's 0021 backfill unless the tenant customized a default.
    /// </summary>
    [DataMember(Order = 11)]
    public int Condition { get; set; }
}

/// <summary>One field of a PhoneFields match list. Normalization: 0=Raw 1=Digits 2=EnglishDigits
/// 3=RightSevenDigits. MatchMode: 0=Equals 1=EndsWith 2=Contains.</summary>
[DataContract]
public sealed class CrmLookupFieldConfigDto
{
    [DataMember(Order = 1)]
    public Guid? Id { get; set; }

    [DataMember(Order = 2)]
    public string FieldName { get; set; } = string.Empty;

    [DataMember(Order = 3, IsRequired = true)]
    public int Priority { get; set; } = 1;

    /// <summary>
    /// Starts at 1 (EndsWith); IsRequired keeps an explicit 0 (Equals) from reading back as
    /// EndsWith. Normalization starts at 0 (Raw), which needs no such flag.
    /// </summary>
    [DataMember(Order = 4, IsRequired = true)]
    public int MatchMode { get; set; } = 1;

    [DataMember(Order = 5)]
    public int Normalization { get; set; }

    [DataMember(Order = 6, IsRequired = true)]
    public bool UseForLookup { get; set; } = true;
}

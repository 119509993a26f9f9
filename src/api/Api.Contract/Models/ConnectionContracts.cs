using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CYVITIX.Integration.Api.Contract.Models;

[DataContract]
public sealed class ConnectionListRequest
{
    [DataMember(Order = 1)]
    public string? TenantCode { get; set; }
}

[DataContract]
public sealed class ConnectionListResponse
{
    [DataMember(Order = 1)]
    public List<ConnectionDto> Items { get; set; } = new();
}

/// <summary>
/// This type travels in ConnectionResponse, ConnectionListResponse and CatalogItemDto.Connections,
/// so every member added here reaches all three.
/// </summary>
[DataContract]
public sealed class ConnectionDto
{
    [DataMember(Order = 1)]
    public Guid Id { get; set; }

    [DataMember(Order = 2)]
    public string IntegrationCode { get; set; } = string.Empty;

    [DataMember(Order = 3)]
    public string DisplayName { get; set; } = string.Empty;

    [DataMember(Order = 4)]
    public bool Enabled { get; set; }

    [DataMember(Order = 5)]
    public string Status { get; set; } = string.Empty;

    [DataMember(Order = 6)]
    public string? InstanceUrl { get; set; }

    [DataMember(Order = 7)]
    public string? WebhookSigningSecret { get; set; }

    /// <summary>
    /// Orders 1–8 are followed by 9–11 below; a new member takes the next unused number rather than
    /// filling a gap or reusing one.
    /// </summary>
    [DataMember(Order = 8)]
    public DateTime CreatedAt { get; set; }

    /// <summary>The connection's own tenant — the admin's tenant for a direct connection,
    /// a customer tenant for an embedded one. The dispatcher routes by this (never the
    /// portal session), so partners can connect on behalf of their customers.</summary>
    [DataMember(Order = 9)]
    public string TenantCode { get; set; } = string.Empty;

    /// <summary>The admin's own CRM connection, managed by the admin from their own profile —
    /// not listed in a customer's connection list and not deletable from one.</summary>
    [DataMember(Order = 10)]
    public bool IsSystem { get; set; }

    /// <summary>The connected app's public OAuth client_id (Zoho only, set once
    /// connected). Lets the portal link straight to that app's OAuth console even
    /// though the secret lives in Key Vault.</summary>
    [DataMember(Order = 11)]
    public string? ClientId { get; set; }
}

[DataContract]
public sealed class TestConnectionRequest
{
    [DataMember(Order = 1)]
    public string TenantCode { get; set; } = string.Empty;

    [DataMember(Order = 2)]
    public Guid ConnectionId { get; set; }
}

/// <summary>
/// Both members are nullable, and nothing in the type ties them together, so a reader must allow
/// for Connection being null while Error is set.
/// </summary>
[DataContract]
public sealed class ConnectionResponse
{
    [DataMember(Order = 1)]
    public ConnectionDto? Connection { get; set; }

    [DataMember(Order = 2)]
    public string? Error { get; set; }
}

/// <summary>
/// TenantCode, IntegrationCode and DisplayName default to empty strings; the key, URL, webhook and
/// client credential fields stay null when not sent, so null marks an omitted value.
/// </summary>
[DataContract]
public sealed class ConnectApiKeyRequest
{
    [DataMember(Order = 1)]
    public string TenantCode { get; set; } = string.Empty;

    [DataMember(Order = 2)]
    public string IntegrationCode { get; set; } = string.Empty;

    [DataMember(Order = 3)]
    public string DisplayName { get; set; } = string.Empty;

    /// <summary>API-key authenticated integrations only (Zoho CRM): the API key and
    /// the data-center domain. Stored in the secrets vault, never in the database.</summary>
    [DataMember(Order = 4)]
    public string? ApiKey { get; set; }

    [DataMember(Order = 5)]
    public string? InstanceUrl { get; set; }

    /// <summary>Optional: set by the caller when linking a PABX system so enabled CRM
    /// integrations fire call.created / call.ringing / call.ended / call.missed webhooks
    /// with this system's native CallIds as EventKey — letting the receiving CYVITIX.CRM
    /// instance correlate completed call traffic counters with the correct toast and
    /// responder. Identical values to non-PABX connections; they are just ignored at
    /// dispatcher/consumer level when nothing subscribes to call.* events.</summary>
    [DataMember(Order = 6)]
    public string? WebhookTargetUrl { get; set; }

    [DataMember(Order = 7)]
    public string? WebhookSigningSecret { get; set; }

    /// <summary>The partner-registered Zoho "Self Client". Distinct from the OAuth
    /// client a customer API application later grants — mirrors CYVITIX.Zoho's separate
    /// "micro" (partner) and "obo" (application) credential sets. Stored in the
    /// vault like ClientSecret; the partner's token grants apply org-wide.</summary>
    [DataMember(Order = 8)]
    public string? ClientId { get; set; }

    [DataMember(Order = 9)]
    public string? ClientSecret { get; set; }
}

[DataContract]
public sealed class OAuthStartRequest
{
    [DataMember(Order = 1)]
    public string TenantCode { get; set; } = string.Empty;

    [DataMember(Order = 2)]
    public string IntegrationCode { get; set; } = string.Empty;

    /// <summary>
    /// ClientChannel travels as its enum's numeric value, so reordering or renumbering that enum
    /// changes what every stored or in-flight value means.
    /// </summary>
    [DataMember(Order = 3)]
    public CYVITIX.Integration.Core.Enums.ClientChannel ClientChannel { get; set; }

    [DataMember(Order = 4)]
    public string RedirectUri { get; set; } = string.Empty;

    [DataMember(Order = 5)]
    public string? DisplayName { get; set; }

    /// <summary>Base64url(SHA256(code_verifier)) for the PKCE connect flow (Xero). The
    /// matching verifier is generated and held by the caller, since the callback comes
    /// back through the shared OAuth callback host rather than back to the caller.</summary>
    [DataMember(Order = 6)]
    public string? CodeChallenge { get; set; }
}

[DataContract]
public sealed class OAuthStartResponse
{
    /// <summary>
    /// Nullable like Error at Order 6, so a response may carry an error with no authorization URL
    /// or state.
    /// </summary>
    [DataMember(Order = 1)]
    public string? AuthorizationUrl { get; set; }

    [DataMember(Order = 2)]
    public string? State { get; set; }

    /// <summary>S256 — every provider CYVITIX speaks supports it; none offer plain.</summary>
    [DataMember(Order = 3)]
    public string CodeChallengeMethod { get; set; } = "S256";

    /// <summary>True when the client channel mandates PKCE (Mobile, Cloud+ per
    /// docs/auth-architecture.md — Cloud+ also uses provider-declared shared public clients
    /// like zohols); the portal must send a challenge on OAuthStartRequest.</summary>
    [DataMember(Order = 5, IsRequired = true)]
    public bool PkceRequired { get; set; } = true;

    /// <summary>
    /// PkceRequired above defaults to true, so IsRequired keeps an explicit false on the wire;
    /// dropped as a default value, it would be read back as true. CodeVerifier keeps Order 4
    /// although declared after Order 5: wire order follows Order, not declaration order.
    /// </summary>
    [DataMember(Order = 4)]
    public string? CodeVerifier { get; set; }

    [DataMember(Order = 6)]
    public string? Error { get; set; }
}

[DataContract]
public sealed class OAuthCompleteRequest
{
    [DataMember(Order = 1)]
    public string TenantCode { get; set; } = string.Empty;

    [DataMember(Order = 2)]
    public string IntegrationCode { get; set; } = string.Empty;

    [DataMember(Order = 3)]
    public string? Code { get; set; }

    [DataMember(Order = 4)]
    public string? State { get; set; }

    /// <summary>Only opaque to the browser shims: the original PKCE verifier
    /// (Shared Public Client channels only) that pairs with the
    /// <see cref="OAuthStartRequest.CodeChallenge"/> sent at start.</summary>
    [DataMember(Order = 5)]
    public string? CodeVerifier { get; set; }

    /// <summary>Carried from <see cref="OAuthStartRequest.DisplayName"/>: the
    /// callback completes on the exchange leg across possible
    /// service boundaries (host forwards the exchange to gRPC);
    /// if the portal provided a display name for this connection, it's resent here because
    /// the original `side: "start"` request that carried it is gone.</summary>
    [DataMember(Order = 6)]
    public string? DisplayName { get; set; }

    /// <summary>ADR-023, Mobile channel only: the caller's configured CYVITIX-server URL
    /// (e.g. "https://api.example.com"), used verbatim as the tenant's instance URL
    /// since the tbl_Tenants.ServerURL is in the per-tenant, self-hosted MSSQL whose
    /// EF model this service doesn't share — so the client provides it instead. Null on
    /// Cloud+, where it's always the CYVITIX default.</summary>
    [DataMember(Order = 7)]
    public string? InstanceUrl { get; set; }
}

/// <summary>
/// Mirrors what an OAuth 2.0 provider appends to the redirect: code and state on success, error and
/// error_description on refusal, so Code is null on the error path.
/// </summary>
[DataContract]
public sealed class OAuthProviderCallbackRequest
{
    [DataMember(Order = 1)]
    public string? Code { get; set; }

    [DataMember(Order = 2)]
    public string? State { get; set; }

    [DataMember(Order = 3)]
    public string? Error { get; set; }

    [DataMember(Order = 4)]
    public string? ErrorDescription { get; set; }
}

[DataContract]
public sealed class OAuthProviderCallbackResponse
{
    [DataMember(Order = 1)]
    public string? RedirectUrl { get; set; }

    [DataMember(Order = 2)]
    public string? Error { get; set; }
}

/// <summary>
/// Every member after ConnectionId is nullable, Enabled included; bool? keeps "not sent" apart from
/// an explicit false, which a plain bool could not.
/// </summary>
[DataContract]
public sealed class UpdateConnectionRequest
{
    [DataMember(Order = 1)]
    public string TenantCode { get; set; } = string.Empty;

    [DataMember(Order = 2)]
    public Guid ConnectionId { get; set; }

    [DataMember(Order = 3)]
    public string? DisplayName { get; set; }

    [DataMember(Order = 4)]
    public bool? Enabled { get; set; }

    [DataMember(Order = 5)]
    public string? WebhookTargetUrl { get; set; }

    [DataMember(Order = 6)]
    public string? WebhookSigningSecret { get; set; }

    /// <summary>Sets a newly created Zoho connection's Self Client — it's
    /// entered here, in the connection's own wizard, not on the integration
    /// page. No-op once the connection exists (ConnectApiKeyRequest owns
    /// rotation on an existing one).</summary>
    [DataMember(Order = 7)]
    public string? ClientId { get; set; }

    [DataMember(Order = 8)]
    public string? ClientSecret { get; set; }

    [DataMember(Order = 9)]
    public string? InstanceUrl { get; set; }
}

[DataContract]
public sealed class DisconnectRequest
{
    [DataMember(Order = 1)]
    public string TenantCode { get; set; } = string.Empty;

    [DataMember(Order = 2)]
    public Guid ConnectionId { get; set; }
}

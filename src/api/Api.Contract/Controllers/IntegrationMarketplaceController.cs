/*
 * Serves the integration marketplace over HTTP: usage figures, the integration catalog, a tenant's
 * connections with API-key and OAuth setup, and per-connection preferences, CRM configs,
 * subscriptions, history and entity mappings. Each action first asks the discovery wrapper for the
 * integration service. If none comes back, the action answers with a not-available response and
 * never builds a request. Otherwise it merges route values, query strings and the X-Tenant-Code
 * header into a request model, awaits the matching service method and maps the result to 200, 204,
 * 302, 400 or 404. The only state is the injected discovery wrapper, and tenant precedence differs
 * from action to action as noted below.
 */
using System.Threading;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using CYVITIX.Service.Base.Controllers;
using CYVITIX.Service.Base.Models.Responses;
using CYVITIX.Service.Base.Services.Discovery;
using CYVITIX.Integration.Api.Contract.Models;
using CYVITIX.Integration.Api.Contract.Services;

namespace CYVITIX.Integration.Api.Contract.Controllers;

public class IntegrationMarketplaceController : ApiController
{
    /// <summary>
    /// Holds a lookup rather than a resolved service, so every action repeats the lookup on each
    /// request; a null result from it is what drives the not-available branch in all actions.
    /// </summary>
    private readonly IDiscoverableService<IIntegrationApiService> _discovery;

    /// <summary>
    /// The logger is handed only to the base controller; this class keeps nothing but the discovery
    /// wrapper.
    /// </summary>
    public IntegrationMarketplaceController(IDiscoverableService<IIntegrationApiService> discovery, ILogger<IntegrationMarketplaceController> logger)
        : base(logger)
    {
        _discovery = discovery;
    }

    [HttpGet("usage")]
    [Authorize]
    [ProducesResponseType(typeof(UsageResponse), 200)]
    public async Task<IActionResult> GetUsage(CancellationToken cancellationToken,
        [FromQuery] string? tenantCode,
        [FromHeader(Name = "X-Tenant-Code")] string? tenantCodeHeader)
    {
        // The tenant is taken from the query first and the header second, then passed on as is:
        // unlike the other listing actions, it is not trimmed and "all" is not mapped to null.
        var service = await GetServiceOrUnavailableAsync(cancellationToken);
        // With no service, the base FormatResponse builds the reply from a not-available response
        // tagged with this action's name, and nothing further runs; every action below opens with
        // this same pair of lines.
        if (service == null) return FormatResponse(new ServiceNotAvaliableResponse("IIntegrationApiService"), "GetUsage");

        var response = await service.GetUsageAsync(new UsageRequest
        {
            TenantCode = tenantCode ?? tenantCodeHeader
        });

        return Ok(response);
    }

    [HttpGet("usage/timeseries")]
    [Authorize]
    [ProducesResponseType(typeof(UsageTimeSeriesResponse), 200)]
    public async Task<IActionResult> GetUsageTimeSeries(
        [FromQuery] string? tenantCode,
        [FromHeader(Name = "X-Tenant-Code")] string? tenantCodeHeader,
        CancellationToken cancellationToken,
        [FromQuery] int days = 90)
    {
        var service = await GetServiceOrUnavailableAsync(cancellationToken);
        if (service == null) return FormatResponse(new ServiceNotAvaliableResponse("IIntegrationApiService"), "GetUsageTimeSeries");

        // Query outranks header, then NormalizeTenantFilter turns blank input or "all" into null,
        // so e.g. ?tenantCode= All sends a null TenantCode.
        var effectiveTenantCode = NormalizeTenantFilter(tenantCode ?? tenantCodeHeader);

        // Days is 90 when the query omits it and is forwarded without bounds checks, so zero or a
        // negative count reaches the service unchanged.
        var response = await service.GetUsageTimeSeriesAsync(new UsageTimeSeriesRequest
        {
            TenantCode = effectiveTenantCode,
            Days = days
        });

        return Ok(response);
    }

    [HttpGet]
    [Authorize]
    [ProducesResponseType(typeof(CatalogListResponse), 200)]
    public async Task<IActionResult> ListCatalog(
        [FromQuery] string? category,
        [FromHeader(Name = "X-Tenant-Code")] string? tenantCode,
        [FromQuery(Name = "tenantCode")] string? tenantCodeQuery,
        CancellationToken cancellationToken)
    {
        var service = await GetServiceOrUnavailableAsync(cancellationToken);
        if (service == null) return FormatResponse(new ServiceNotAvaliableResponse("IIntegrationApiService"), "ListCatalog");

        // The query parameter named tenantCode outranks the header even when it normalizes away:
        // with ?tenantCode=ALL and header t1, the coalesce picks ALL, which becomes null, and t1
        // is never used as a fallback.
        var effectiveTenantCode = NormalizeTenantFilter(tenantCodeQuery ?? tenantCode);

        var response = await service.ListCatalogAsync(new CatalogListRequest
        {
            Category = category,
            TenantCode = effectiveTenantCode
        });

        return Ok(response);
    }

    [HttpGet("{code}")]
    [Authorize]
    [ProducesResponseType(typeof(CatalogItemResponse), 200)]
    [ProducesResponseType(404)]
    public async Task<IActionResult> GetCatalogItem(string code, CancellationToken cancellationToken)
    {
        var service = await GetServiceOrUnavailableAsync(cancellationToken);
        if (service == null) return FormatResponse(new ServiceNotAvaliableResponse("IIntegrationApiService"), "GetCatalogItem");

        // The code comes straight from the route and is not trimmed or checked before the lookup.
        var response = await service.GetCatalogItemAsync(new CatalogItemRequest { Code = code });
        // Not found is decided only by a null Item on the response; any non-null Item returns 200
        // with the whole response object.
        return response.Item == null ? NotFound() : Ok(response);
    }

    [HttpGet("connections")]
    [Authorize]
    [ProducesResponseType(typeof(ConnectionListResponse), 200)]
    public async Task<IActionResult> ListConnections(
        [FromHeader(Name = "X-Tenant-Code")] string? tenantCode,
        [FromQuery(Name = "tenantCode")] string? tenantCodeQuery,
        CancellationToken cancellationToken)
    {
        var service = await GetServiceOrUnavailableAsync(cancellationToken);
        if (service == null) return FormatResponse(new ServiceNotAvaliableResponse("IIntegrationApiService"), "ListConnections");

        // Same precedence as the catalog: a non-null query value, even whitespace, shadows the
        // header; " " is then trimmed to empty and normalized to null.
        var effectiveTenantCode = NormalizeTenantFilter(tenantCodeQuery ?? tenantCode);

        var response = await service.ListConnectionsAsync(new ConnectionListRequest
        {
            TenantCode = effectiveTenantCode
        });

        return Ok(response);
    }

    [HttpPost("connections/api-key")]
    [Authorize]
    [ProducesResponseType(typeof(ConnectionResponse), 200)]
    [ProducesResponseType(typeof(ConnectionResponse), 400)]
    public async Task<IActionResult> ConnectApiKey([FromBody] ConnectApiKeyRequest request, CancellationToken cancellationToken)
    {
        var service = await GetServiceOrUnavailableAsync(cancellationToken);
        if (service == null) return FormatResponse(new ServiceNotAvaliableResponse("IIntegrationApiService"), "ConnectApiKey");

        // The bound body goes to the service unchanged; no route or header tenant is merged in,
        // unlike the connection-scoped actions further down.
        var result = await service.ConnectApiKeyAsync(request);
        return ConnectionResult(result);
    }

    [HttpPost("oauth/start")]
    [Authorize]
    [ProducesResponseType(typeof(OAuthStartResponse), 200)]
    [ProducesResponseType(typeof(OAuthStartResponse), 400)]
    public async Task<IActionResult> OAuthStart([FromBody] OAuthStartRequest request, CancellationToken cancellationToken)
    {
        var service = await GetServiceOrUnavailableAsync(cancellationToken);
        if (service == null) return FormatResponse(new ServiceNotAvaliableResponse("IIntegrationApiService"), "OAuthStart");

        var response = await service.OAuthStartAsync(request);
        // Success is judged only by Error: null or empty gives 200, and any other text gives 400,
        // with the same response object as the body either way.
        return string.IsNullOrEmpty(response.Error) ? Ok(response) : BadRequest(response);
    }

    [HttpPost("oauth/complete")]
    [Authorize]
    [ProducesResponseType(typeof(ConnectionResponse), 200)]
    [ProducesResponseType(typeof(ConnectionResponse), 400)]
    public async Task<IActionResult> OAuthComplete([FromBody] OAuthCompleteRequest request, CancellationToken cancellationToken)
    {
        var service = await GetServiceOrUnavailableAsync(cancellationToken);
        if (service == null) return FormatResponse(new ServiceNotAvaliableResponse("IIntegrationApiService"), "OAuthComplete");

        var result = await service.OAuthCompleteAsync(request);
        return ConnectionResult(result);
    }

    /// <summary>
    /// Marked AllowAnonymous, unlike every other action here, so it runs without an authenticated
    /// user; the four query values, including the provider-reported error and error_description,
    /// are forwarded untouched.
    /// </summary>
    [HttpGet("oauth/callback")]
    [AllowAnonymous]
    [ProducesResponseType(302)]
    [ProducesResponseType(400)]
    public async Task<IActionResult> OAuthProviderCallback(
        [FromQuery] string? code,
        [FromQuery] string? state,
        [FromQuery] string? error,
        [FromQuery(Name = "error_description")] string? errorDescription,
        CancellationToken cancellationToken)
    {
        var service = await GetServiceOrUnavailableAsync(cancellationToken);
        if (service == null) return FormatResponse(new ServiceNotAvaliableResponse("IIntegrationApiService"), "OAuthProviderCallback");

        var result = await service.OAuthProviderCallbackAsync(new OAuthProviderCallbackRequest
        {
            Code = code,
            State = state,
            Error = error,
            ErrorDescription = errorDescription
        });

        // A redirect needs both no error and a non-blank URL. For example, an empty Error with
        // RedirectUrl "   " still returns 400 with the result as the body.
        if (!string.IsNullOrEmpty(result.Error) || string.IsNullOrWhiteSpace(result.RedirectUrl))
            return BadRequest(result);

        // Redirect answers 302 with the URL the service produced in the Location header.
        return Redirect(result.RedirectUrl);
    }

    [HttpDelete("connections/{connectionId:guid}")]
    [Authorize]
    [ProducesResponseType(204)]
    public async Task<IActionResult> Disconnect(
        Guid connectionId,
        [FromHeader(Name = "X-Tenant-Code")] string? tenantCode,
        CancellationToken cancellationToken)
    {
        var service = await GetServiceOrUnavailableAsync(cancellationToken);
        if (service == null) return FormatResponse(new ServiceNotAvaliableResponse("IIntegrationApiService"), "Disconnect");

        // The tenant comes from the header alone; a missing header becomes an empty string, not
        // null.
        await service.DisconnectAsync(new DisconnectRequest
        {
            TenantCode = tenantCode ?? string.Empty,
            ConnectionId = connectionId
        });

        // Nothing returned by the service is inspected, so once the call completes without
        // throwing, the action answers 204.
        return NoContent();
    }

    [HttpPut("connections/{connectionId:guid}")]
    [Authorize]
    [ProducesResponseType(typeof(ConnectionResponse), 200)]
    [ProducesResponseType(typeof(ConnectionResponse), 400)]
    public async Task<IActionResult> UpdateConnection(
        Guid connectionId,
        [FromBody] UpdateConnectionRequest request,
        [FromHeader(Name = "X-Tenant-Code")] string? tenantCode,
        CancellationToken cancellationToken)
    {
        var service = await GetServiceOrUnavailableAsync(cancellationToken);
        if (service == null) return FormatResponse(new ServiceNotAvaliableResponse("IIntegrationApiService"), "UpdateConnection");

        // The route id always overwrites any ConnectionId in the body, so the path alone decides
        // which connection is updated.
        request.ConnectionId = connectionId;
        // A tenant sent in the body takes priority, and the header fills it only when the body
        // value is null, empty or whitespace. Body "t2" with header "t1" keeps "t2"; body " " with
        // header "t1" becomes "t1"; with neither, it is an empty string.
        if (string.IsNullOrWhiteSpace(request.TenantCode))
        {
            request.TenantCode = tenantCode ?? string.Empty;
        }
        var result = await service.UpdateConnectionAsync(request);
        // ConnectionResult maps the outcome, so a service-reported error becomes 400 instead of an
        // exception.
        return ConnectionResult(result);
    }

    [HttpPost("connections/{connectionId:guid}/test")]
    [Authorize]
    [ProducesResponseType(typeof(ConnectionResponse), 200)]
    [ProducesResponseType(typeof(ConnectionResponse), 400)]
    public async Task<IActionResult> Test(
        Guid connectionId,
        [FromHeader(Name = "X-Tenant-Code")] string? tenantCode,
        CancellationToken cancellationToken)
    {
        var service = await GetServiceOrUnavailableAsync(cancellationToken);
        if (service == null) return FormatResponse(new ServiceNotAvaliableResponse("IIntegrationApiService"), "Test");

        // The test outcome is reported through ConnectionResult, so a failed check surfaces as 400
        // with the service's error text in the body rather than as a separate status.
        var result = await service.TestConnectionAsync(new TestConnectionRequest
        {
            TenantCode = tenantCode ?? string.Empty,
            ConnectionId = connectionId
        });

        return ConnectionResult(result);
    }

    [HttpGet("connections/{connectionId:guid}/preferences")]
    [Authorize]
    [ProducesResponseType(typeof(PreferenceListResponse), 200)]
    public async Task<IActionResult> GetPreferences(
        Guid connectionId,
        [FromHeader(Name = "X-Tenant-Code")] string? tenantCode,
        CancellationToken cancellationToken)
    {
        var service = await GetServiceOrUnavailableAsync(cancellationToken);
        if (service == null) return FormatResponse(new ServiceNotAvaliableResponse("IIntegrationApiService"), "GetPreferences");

        // The read actions for preferences, CRM activity configs, CRM lookup configs and
        // subscriptions all build their request the same way: route connection id plus the header
        // tenant, with a missing header sent as an empty string.
        var response = await service.GetPreferencesAsync(new PreferenceListRequest
        {
            TenantCode = tenantCode ?? string.Empty,
            ConnectionId = connectionId
        });

        return Ok(response);
    }

    [HttpGet("connections/{connectionId:guid}/crm-activity-configs")]
    [Authorize]
    [ProducesResponseType(typeof(CrmActivityConfigListResponse), 200)]
    public async Task<IActionResult> GetCrmActivityConfigs(
        Guid connectionId,
        [FromHeader(Name = "X-Tenant-Code")] string? tenantCode,
        CancellationToken cancellationToken)
    {
        var service = await GetServiceOrUnavailableAsync(cancellationToken);
        if (service == null) return FormatResponse(new ServiceNotAvaliableResponse("IIntegrationApiService"), "GetCrmActivityConfigs");

        var response = await service.GetCrmActivityConfigsAsync(new CrmActivityConfigListRequest
        {
            TenantCode = tenantCode ?? string.Empty,
            ConnectionId = connectionId
        });

        return Ok(response);
    }

    [HttpPut("connections/{connectionId:guid}/crm-activity-configs")]
    [Authorize]
    [ProducesResponseType(204)]
    public async Task<IActionResult> UpsertCrmActivityConfigs(
        Guid connectionId,
        [FromBody] UpsertCrmActivityConfigsRequest request,
        [FromHeader(Name = "X-Tenant-Code")] string? tenantCode,
        CancellationToken cancellationToken)
    {
        var service = await GetServiceOrUnavailableAsync(cancellationToken);
        if (service == null) return FormatResponse(new ServiceNotAvaliableResponse("IIntegrationApiService"), "UpsertCrmActivityConfigs");

        // Same merge as UpdateConnection: the route id replaces the body's id, and the body tenant
        // is kept unless it is blank.
        request.ConnectionId = connectionId;
        if (string.IsNullOrWhiteSpace(request.TenantCode))
        {
            request.TenantCode = tenantCode ?? string.Empty;
        }

        await service.UpsertCrmActivityConfigsAsync(request);
        return NoContent();
    }

    [HttpGet("connections/{connectionId:guid}/crm-lookup-configs")]
    [Authorize]
    [ProducesResponseType(typeof(CrmLookupConfigListResponse), 200)]
    public async Task<IActionResult> GetCrmLookupConfigs(
        Guid connectionId,
        [FromHeader(Name = "X-Tenant-Code")] string? tenantCode,
        CancellationToken cancellationToken)
    {
        var service = await GetServiceOrUnavailableAsync(cancellationToken);
        if (service == null) return FormatResponse(new ServiceNotAvaliableResponse("IIntegrationApiService"), "GetCrmLookupConfigs");

        var response = await service.GetCrmLookupConfigsAsync(new CrmLookupConfigListRequest
        {
            TenantCode = tenantCode ?? string.Empty,
            ConnectionId = connectionId
        });

        return Ok(response);
    }

    [HttpPut("connections/{connectionId:guid}/crm-lookup-configs")]
    [Authorize]
    [ProducesResponseType(204)]
    public async Task<IActionResult> UpsertCrmLookupConfigs(
        Guid connectionId,
        [FromBody] UpsertCrmLookupConfigsRequest request,
        [FromHeader(Name = "X-Tenant-Code")] string? tenantCode,
        CancellationToken cancellationToken)
    {
        var service = await GetServiceOrUnavailableAsync(cancellationToken);
        if (service == null) return FormatResponse(new ServiceNotAvaliableResponse("IIntegrationApiService"), "UpsertCrmLookupConfigs");

        // Route id and header fallback applied exactly as for activity configs before the upsert
        // call.
        request.ConnectionId = connectionId;
        if (string.IsNullOrWhiteSpace(request.TenantCode))
        {
            request.TenantCode = tenantCode ?? string.Empty;
        }

        await service.UpsertCrmLookupConfigsAsync(request);
        return NoContent();
    }

    [HttpPut("connections/{connectionId:guid}/preferences")]
    [Authorize]
    [ProducesResponseType(204)]
    public async Task<IActionResult> UpsertPreferences(
        Guid connectionId,
        [FromBody] UpsertPreferencesRequest request,
        [FromHeader(Name = "X-Tenant-Code")] string? tenantCode,
        CancellationToken cancellationToken)
    {
        var service = await GetServiceOrUnavailableAsync(cancellationToken);
        if (service == null) return FormatResponse(new ServiceNotAvaliableResponse("IIntegrationApiService"), "UpsertPreferences");

        // The body is changed in place before the service sees it, so the service receives the
        // route id whatever the client sent.
        request.ConnectionId = connectionId;
        if (string.IsNullOrWhiteSpace(request.TenantCode))
        {
            request.TenantCode = tenantCode ?? string.Empty;
        }

        // As with the other upserts, no result is examined; completion without an exception yields
        // 204.
        await service.UpsertPreferencesAsync(request);
        return NoContent();
    }

    [HttpGet("connections/{connectionId:guid}/subscriptions")]
    [Authorize]
    [ProducesResponseType(typeof(SubscriptionListResponse), 200)]
    public async Task<IActionResult> GetSubscriptions(
        Guid connectionId,
        [FromHeader(Name = "X-Tenant-Code")] string? tenantCode,
        CancellationToken cancellationToken)
    {
        var service = await GetServiceOrUnavailableAsync(cancellationToken);
        if (service == null) return FormatResponse(new ServiceNotAvaliableResponse("IIntegrationApiService"), "GetSubscriptions");

        var response = await service.GetSubscriptionsAsync(new SubscriptionListRequest
        {
            TenantCode = tenantCode ?? string.Empty,
            ConnectionId = connectionId
        });

        return Ok(response);
    }

    [HttpGet("connections/{connectionId:guid}/available-event-types")]
    [Authorize]
    [ProducesResponseType(typeof(SubscriptionListResponse), 200)]
    public async Task<IActionResult> GetAvailableSubscriptionEventTypes(
        Guid connectionId,
        [FromHeader(Name = "X-Tenant-Code")] string? tenantCode,
        [FromQuery(Name = "tenantCode")] string? tenantCodeQuery,
        CancellationToken cancellationToken)
    {
        var service = await GetServiceOrUnavailableAsync(cancellationToken);
        if (service == null) return FormatResponse(new ServiceNotAvaliableResponse("IIntegrationApiService"), "GetAvailableSubscriptionEventTypes");

        // Only an exact platform alias in the query, ignoring case, beats the header; otherwise
        // the header wins and the query is a fallback. For example, query "__PLATFORM__" with
        // header t1 gives "__PLATFORM__", query t2 with header t1 gives t1, and neither gives "".
        var effectiveTenantCode = IsPlatformTenantAlias(tenantCodeQuery)
            ? tenantCodeQuery ?? string.Empty
            : tenantCode ?? tenantCodeQuery ?? string.Empty;

        var response = await service.GetAvailableSubscriptionEventTypesAsync(new SubscriptionListRequest
        {
            TenantCode = effectiveTenantCode,
            ConnectionId = connectionId
        });

        return Ok(response);
    }

    [HttpPut("connections/{connectionId:guid}/subscriptions")]
    [Authorize]
    [ProducesResponseType(204)]
    public async Task<IActionResult> UpsertSubscriptions(
        Guid connectionId,
        [FromBody] UpsertSubscriptionsRequest request,
        [FromHeader(Name = "X-Tenant-Code")] string? tenantCode,
        CancellationToken cancellationToken)
    {
        var service = await GetServiceOrUnavailableAsync(cancellationToken);
        if (service == null) return FormatResponse(new ServiceNotAvaliableResponse("IIntegrationApiService"), "UpsertSubscriptions");

        // Subscriptions follow the same merge rules; the route id wins and a blank body tenant
        // takes the header.
        request.ConnectionId = connectionId;
        if (string.IsNullOrWhiteSpace(request.TenantCode))
        {
            request.TenantCode = tenantCode ?? string.Empty;
        }

        await service.UpsertSubscriptionsAsync(request);
        return NoContent();
    }

    [HttpGet("connections/{connectionId:guid}/history")]
    [Authorize]
    [ProducesResponseType(typeof(HistoryListResponse), 200)]
    public async Task<IActionResult> GetHistory(
        Guid connectionId,
        [FromHeader(Name = "X-Tenant-Code")] string? tenantCode,
        [FromQuery] int page = 1,
        [FromQuery] int pageSize = 20,
        [FromQuery] string? eventType = null,
        [FromQuery] string? status = null,
        [FromQuery] string? search = null,
        [FromQuery] DateTime? from = null,
        [FromQuery] DateTime? to = null,
        CancellationToken cancellationToken = default)
    {
        var service = await GetServiceOrUnavailableAsync(cancellationToken);
        if (service == null) return FormatResponse(new ServiceNotAvaliableResponse("IIntegrationApiService"), "GetHistory");

        // Paging and filter values are forwarded as given, with page 1 and size 20 when absent.
        // ToUniversalTime leaves a Utc value unchanged but treats Local or Unspecified kinds as
        // server-local time, so an offset-less date is shifted by the server's UTC offset.
        var response = await service.GetHistoryAsync(new HistoryListRequest
        {
            TenantCode = tenantCode ?? string.Empty,
            ConnectionId = connectionId,
            Page = page,
            PageSize = pageSize,
            EventType = eventType,
            Status = status,
            Search = search,
            From = from?.ToUniversalTime(),
            To = to?.ToUniversalTime()
        });

        return Ok(response);
    }

    [HttpGet("mappings")]
    [Authorize]
    [ProducesResponseType(typeof(MappingListResponse), 200)]
    public async Task<IActionResult> GetMappings(
        [FromHeader(Name = "X-Tenant-Code")] string? tenantCode,
        [FromQuery] string localEntityType,
        [FromQuery] string? localEntityId,
        CancellationToken cancellationToken)
    {
        var service = await GetServiceOrUnavailableAsync(cancellationToken);
        if (service == null) return FormatResponse(new ServiceNotAvaliableResponse("IIntegrationApiService"), "GetMappings");

        // The tenant again comes only from the header. localEntityId is optional and may reach the
        // service as null to widen the lookup beyond one entity.
        var response = await service.GetMappingsAsync(new MappingListRequest
        {
            TenantCode = tenantCode ?? string.Empty,
            LocalEntityType = localEntityType,
            LocalEntityId = localEntityId
        });

        return Ok(response);
    }

    /// <summary>
    /// Shared by every action that returns a ConnectionResponse: a non-empty Error gives 400 and
    /// null or empty gives 200, with the same object as the body.
    /// </summary>
    private IActionResult ConnectionResult(ConnectionResponse result)
        => !string.IsNullOrEmpty(result.Error) ? BadRequest(result) : Ok(result);

    /// <summary>
    /// Compares against the two platform alias strings, ignoring case and without trimming, so
    /// null, " __platform__" or any other value returns false.
    /// </summary>
    private static bool IsPlatformTenantAlias(string? tenantCode)
        => string.Equals(tenantCode, "rocket-phone", StringComparison.OrdinalIgnoreCase)
           || string.Equals(tenantCode, "__platform__", StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Turns blank input or the word "all" into null and otherwise returns the trimmed code. For
    /// example, " t1 " gives "t1", " ALL " gives null, "" gives null and null gives null.
    /// </summary>
    private static string? NormalizeTenantFilter(string? tenantCode)
    {
        var normalized = tenantCode?.Trim();
        return string.IsNullOrWhiteSpace(normalized) || string.Equals(normalized, "all", StringComparison.OrdinalIgnoreCase)
            ? null
            : normalized;
    }

    /// <summary>
    /// Returns whatever the discovery wrapper yields, passing along the request's cancellation
    /// token; callers treat a null service as unavailable and stop before touching request data.
    /// </summary>
    private Task<IIntegrationApiService?> GetServiceOrUnavailableAsync(CancellationToken cancellationToken)
        => _discovery.GetServiceAsync(cancellationToken);
}

/*
 * Defines a code-first gRPC contract, read by protobuf-net.Grpc, for integration catalog lookup,
 * connection setup and upkeep, preferences, event subscriptions, history, mappings, usage figures
 * and CRM activity and lookup settings. Every operation takes one request message and an optional
 * CallContext and returns a Task. Clients and server share this interface in place of a .proto
 * file. Operations typed as plain Task carry no response data back.
 */
using System.ServiceModel;
using System.Threading.Tasks;
using ProtoBuf.Grpc;
using CYVITIX.Integration.Api.Contract.Models;

namespace CYVITIX.Integration.Api.Contract.Services;

/// <summary>
/// ServiceContract marks the interface as a service, and each OperationContract method becomes one
/// unary call, so renaming a method or changing its message types changes what existing clients
/// must call.
/// </summary>
[ServiceContract]
public interface IIntegrationApiService
{
    /// <summary>
    /// CallContext defaults to default so callers may leave it out; it carries per-call options
    /// such as headers and cancellation.
    /// </summary>
    [OperationContract] Task<CatalogListResponse> ListCatalogAsync(CatalogListRequest request, CallContext context = default);
    [OperationContract] Task<CatalogItemResponse> GetCatalogItemAsync(CatalogItemRequest request, CallContext context = default);

    [OperationContract] Task<ConnectionListResponse> ListConnectionsAsync(ConnectionListRequest request, CallContext context = default);
    /// <summary>
    /// ConnectApiKeyAsync, OAuthCompleteAsync, UpdateConnectionAsync and TestConnectionAsync all
    /// answer with ConnectionResponse, so a change to that message reaches all four calls.
    /// </summary>
    [OperationContract] Task<ConnectionResponse> ConnectApiKeyAsync(ConnectApiKeyRequest request, CallContext context = default);
    [OperationContract] Task<OAuthStartResponse> OAuthStartAsync(OAuthStartRequest request, CallContext context = default);
    [OperationContract] Task<ConnectionResponse> OAuthCompleteAsync(OAuthCompleteRequest request, CallContext context = default);
    [OperationContract] Task<OAuthProviderCallbackResponse> OAuthProviderCallbackAsync(OAuthProviderCallbackRequest request, CallContext context = default);
    [OperationContract] Task DisconnectAsync(DisconnectRequest request, CallContext context = default);
    [OperationContract] Task<ConnectionResponse> UpdateConnectionAsync(UpdateConnectionRequest request, CallContext context = default);
    [OperationContract] Task<ConnectionResponse> TestConnectionAsync(TestConnectionRequest request, CallContext context = default);

    [OperationContract] Task<PreferenceListResponse> GetPreferencesAsync(PreferenceListRequest request, CallContext context = default);
    [OperationContract] Task UpsertPreferencesAsync(UpsertPreferencesRequest request, CallContext context = default);

    [OperationContract] Task<SubscriptionListResponse> GetSubscriptionsAsync(SubscriptionListRequest request, CallContext context = default);
    /// <summary>
    /// Shares SubscriptionListRequest and SubscriptionListResponse with GetSubscriptionsAsync, so a
    /// field added to either message appears in both calls.
    /// </summary>
    [OperationContract] Task<SubscriptionListResponse> GetAvailableSubscriptionEventTypesAsync(SubscriptionListRequest request, CallContext context = default);
    [OperationContract] Task UpsertSubscriptionsAsync(UpsertSubscriptionsRequest request, CallContext context = default);

    [OperationContract] Task<HistoryListResponse> GetHistoryAsync(HistoryListRequest request, CallContext context = default);

    [OperationContract] Task<MappingListResponse> GetMappingsAsync(MappingListRequest request, CallContext context = default);
    [OperationContract] Task<UsageResponse> GetUsageAsync(UsageRequest request, CallContext context = default);
    [OperationContract] Task<UsageTimeSeriesResponse> GetUsageTimeSeriesAsync(UsageTimeSeriesRequest request, CallContext context = default);
    [OperationContract] Task<CrmActivityConfigListResponse> GetCrmActivityConfigsAsync(CrmActivityConfigListRequest request, CallContext context = default);
    [OperationContract] Task UpsertCrmActivityConfigsAsync(UpsertCrmActivityConfigsRequest request, CallContext context = default);
    [OperationContract] Task<CrmLookupConfigListResponse> GetCrmLookupConfigsAsync(CrmLookupConfigListRequest request, CallContext context = default);
    [OperationContract] Task UpsertCrmLookupConfigsAsync(UpsertCrmLookupConfigsRequest request, CallContext context = default);
}

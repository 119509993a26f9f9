// Stand-in for CYVITIX.Service.Base's ServiceNotAvaliableResponse (the maker's base library).
namespace CYVITIX.Service.Base.Models.Responses;

public class ServiceNotAvaliableResponse
{
    public ServiceNotAvaliableResponse(string serviceName)
    {
        Message = $"The service {serviceName} is not available.";
    }

    public int StatusCode => 503;
    public string Message { get; }
}

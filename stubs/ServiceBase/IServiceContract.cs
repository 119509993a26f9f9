// Stand-in for CYVITIX.Service.Base's service contract interface (the maker's base library).
namespace CYVITIX.Service.Base.Models.Discovery;

public interface IServiceContract
{
    string ServiceName { get; }
    string ServiceVersion { get; }
    string SecurityKey { get; set; }
    string ServiceUrl { get; set; }
}

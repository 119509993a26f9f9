// Stand-in for CYVITIX.Service.Base's ApiController (the maker's base library).
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using CYVITIX.Service.Base.Models.Responses;

namespace CYVITIX.Service.Base.Controllers;

[ApiController]
[Route("api/[controller]")]
public abstract class ApiController : ControllerBase
{
    private readonly ILogger _logger;

    protected ApiController(ILogger logger)
    {
        _logger = logger;
    }

    protected IActionResult FormatResponse(ServiceNotAvaliableResponse response, string operationName)
    {
        _logger.LogWarning("{Operation} answered {StatusCode}: {Message}", operationName, response.StatusCode, response.Message);
        return StatusCode(response.StatusCode, response);
    }
}

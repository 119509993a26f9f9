/*
 * Declares an empty IModule marker type for this contract assembly.
 */
using ServiceRegister;

namespace CYVITIX.Integration.Api.Contract;

public class IntegrationApiModule : IModule;

/*
 * Request contract carrying a setup action, a trace level and a trace file path.
 */
namespace TelveVo.Licensor.Internal.API
{
    internal interface ISetupTracingRequest : IRequest
    {
        SetupAction Action { get; set; }
        TraceLevels Level { get; set; }
        string FilePath { get; set; }
    }
}

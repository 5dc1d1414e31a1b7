/*
 * Sets the trace file path and the trace level. Each method returns a value of the type it takes.
 */
namespace TelveVo.Licensor.Internal.API
{
    internal interface ITracing
    {
        string SetTraceFilePath(string traceFilePath);
        TraceLevels SetTraceLevel(TraceLevels traceLevel);
    }
}

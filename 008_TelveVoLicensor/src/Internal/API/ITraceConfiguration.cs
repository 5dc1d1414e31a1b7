/*
 * Contract that reads or changes the trace level and trace file path. Every method returns a
 * TraceResult, and each setter also takes a one-byte whatIf flag.
 */
namespace TelveVo.Licensor.Internal.API
{
    using System.Runtime.InteropServices;

    internal interface ITraceConfiguration
    {
        TraceResult GetTraceSettings();

        TraceResult SetTraceLevel(
            TraceLevels traceLevel,
            [MarshalAs(UnmanagedType.U1)]bool whatIf);

        TraceResult SetTraceFilePath(
            string traceFilePath,
            [MarshalAs(UnmanagedType.U1)]bool whatIf);
    }
}

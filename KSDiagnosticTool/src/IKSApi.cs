/*
 * Diagnostics source that fetches a snapshot, resets error counters and runs an initialization
 * step.
 */
using System.Threading.Tasks;

namespace DiagnosticTool
{
    public interface IKSApi
    {
        Task ResetErrors();
        Task<SubsystemDiagnostics2> GetDiagnosticData();
        void WaitForSubsystemCreatedThenInitializeApi();
    }
}

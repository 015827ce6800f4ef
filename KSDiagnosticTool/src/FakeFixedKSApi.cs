/*
 * Serves diagnostic data from an XML file instead of a live subsystem. Each GetDiagnosticData call
 * deserializes the file again, so edits show on the next poll, while initialization and error
 * reset do nothing and complete at once.
 */
using System;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base.Api;

namespace DiagnosticTool
{
    public class FakeFixedKSApi : IKSApi
    {
        private readonly string _subsystemDiagnosticFile;

        public FakeFixedKSApi(string subsystemDiagnosticFile)
        {
            _subsystemDiagnosticFile = subsystemDiagnosticFile;
        }

        public async Task<SubsystemDiagnostics2> GetDiagnosticData()
        {
            var xml = new XmlSerializerHelper();
            var diag = xml.Deserialize<SubsystemDiagnostics2>(_subsystemDiagnosticFile);

            await Task.CompletedTask;
            return diag;
        }

        public void WaitForSubsystemCreatedThenInitializeApi()
        {
        }

        public Task ResetErrors()
        {
            return Task.CompletedTask;
        }
    }
}

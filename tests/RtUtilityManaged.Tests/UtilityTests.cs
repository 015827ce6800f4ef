/*
 * Checks static helpers of RennoLix.RTX64.Utility. They build a control-panel command message in
 * JSON or XML and parse it back, and they check the edition against a file under RTX64DIR. The
 * other helpers report the subsystem status from a state file and map error codes to messages.
 * Tests that change environment variables restore them in finally blocks and delete their temp
 * folders.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using RennoLix.RTX64.Utility;
using Xunit;

// The sender FormatCplCommand takes from its caller when none is given.
[assembly: Guid("6f1c2a3e-0b4d-4e5f-9a6b-7c8d9e0f1a2b")]

namespace RtUtilityManaged.Tests
{
    public class UtilityTests
    {
        [Fact]
        public void FormatCplCommand_GivesAMessageTheControlPanelReadsBack_InJsonAndXml()
        {
            // Message parses the JSON back, and Version comes back as 2.0.0 although no version
            // was passed in.
            var json = new Utility.Message(Utility.FormatCplCommand("NavigateToPageCmd", "HomePage.xaml", "", "*"));
            Assert.Equal(("NavigateToPageCmd", "HomePage.xaml", "*", "2.0.0"), (json.Command, json.Parameter, json.Target, json.Version));
            Assert.Equal("6f1c2a3e-0b4d-4e5f-9a6b-7c8d9e0f1a2b", json.Sender);

            // The overload taking false gives XML starting with <Message>. Its sender comes back
            // empty.
            var xml = Utility.FormatCplCommand("NavigateToPageCmd", "HomePage.xaml", false);
            Assert.StartsWith("<Message>", xml);
            var back = new Utility.Message(xml);
            Assert.Equal(("NavigateToPageCmd", "HomePage.xaml", ""), (back.Command, back.Parameter, back.Sender));
            // A message with only Version and Command makes FromXML return null rather than a
            // partial Message.
            Assert.Null(Utility.Message.FromXML("<Message><Version>2.0.0</Version><Command>x</Command></Message>"));
        }

        [Fact]
        public void CheckEdition_IsEvalOnlyWhenTheProductsEditionIniExists()
        {
            // The trailing separator lets the paths below be built by plain concatenation.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            string saved = Environment.GetEnvironmentVariable("RTX64DIR");
            try
            {
                Environment.SetEnvironmentVariable("RTX64DIR", dir);
                Directory.CreateDirectory(dir + "bin");
                // Without bin\Edition.ini the edition is RETAIL.
                Assert.Equal(Utility.RTX64_Edition.RETAIL, Utility.CheckEdition("RTX64", 4));
                File.WriteAllText(dir + @"bin\Edition.ini", "");
                // The file is empty, so its existence alone makes the edition EVAL.
                Assert.Equal(Utility.RTX64_Edition.EVAL, Utility.CheckEdition("RTX64", 4));
                // The lowercase product name gives RETAIL while the same file exists, so the
                // name's case matters here.
                Assert.Equal(Utility.RTX64_Edition.RETAIL, Utility.CheckEdition("rtx64", 4));
            }
            finally
            {
                Environment.SetEnvironmentVariable("RTX64DIR", saved);
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void GetExtendedStatus_DescribesTheSubsystemsState()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            try
            {
                Environment.SetEnvironmentVariable("RTX64_STANDIN_DIR", dir);
                Directory.CreateDirectory(dir);
                // An empty state folder reports Stopped, and a state file with
                // State=NOT_CONFIGURED reports Not configured.
                Assert.Equal("Stopped", Utility.GetExtendedStatus());
                File.WriteAllText(Path.Combine(dir, "subsystem.txt"), "State=NOT_CONFIGURED\n");
                Assert.Equal("Not configured", Utility.GetExtendedStatus());
            }
            finally
            {
                Environment.SetEnvironmentVariable("RTX64_STANDIN_DIR", null);
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void ErrorCodeToString_GivesTheErrorsMessage_AndRefusesAnUnknownCode()
        {
            Assert.Equal("Network interface configuration netmask is invalid.", Utility.ErrorCodeToString(0x2000004C));
            Assert.Equal("The system cannot find the file specified.", Utility.ErrorCodeToString(2));
            // An unknown code throws a plain Exception whose message carries the native call's
            // error number.
            var refused = Assert.Throws<Exception>(() => Utility.ErrorCodeToString(0x2FFFFFFF));
            Assert.Equal("Native API ErrorCodeToStringW failed: error = 317!", refused.Message);
        }
    }
}

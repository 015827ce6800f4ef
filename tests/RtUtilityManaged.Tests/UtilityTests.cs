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
            var json = new Utility.Message(Utility.FormatCplCommand("NavigateToPageCmd", "HomePage.xaml", "", "*"));
            Assert.Equal(("NavigateToPageCmd", "HomePage.xaml", "*", "2.0.0"), (json.Command, json.Parameter, json.Target, json.Version));
            Assert.Equal("6f1c2a3e-0b4d-4e5f-9a6b-7c8d9e0f1a2b", json.Sender);

            var xml = Utility.FormatCplCommand("NavigateToPageCmd", "HomePage.xaml", false);
            Assert.StartsWith("<Message>", xml);
            var back = new Utility.Message(xml);
            Assert.Equal(("NavigateToPageCmd", "HomePage.xaml", ""), (back.Command, back.Parameter, back.Sender));
            Assert.Null(Utility.Message.FromXML("<Message><Version>2.0.0</Version><Command>x</Command></Message>"));
        }

        [Fact]
        public void CheckEdition_IsEvalOnlyWhenTheProductsEditionIniExists()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            string saved = Environment.GetEnvironmentVariable("RTX64DIR");
            try
            {
                Environment.SetEnvironmentVariable("RTX64DIR", dir);
                Directory.CreateDirectory(dir + "bin");
                Assert.Equal(Utility.RTX64_Edition.RETAIL, Utility.CheckEdition("RTX64", 4));
                File.WriteAllText(dir + @"bin\Edition.ini", "");
                Assert.Equal(Utility.RTX64_Edition.EVAL, Utility.CheckEdition("RTX64", 4));
                Assert.Equal(Utility.RTX64_Edition.RETAIL, Utility.CheckEdition("rtx64", 4));
            }
            finally
            {
                Environment.SetEnvironmentVariable("RTX64DIR", saved);
                Directory.Delete(dir, true);
            }
        }
    }
}

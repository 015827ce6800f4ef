/*
 * Checks that CertificateCreator.RecreateCertificateIfNotValid makes the server's own certificate
 * when there is none, keeps it while it is far from expiry, and replaces it once the warning
 * period reaches past its lifetime. The shipped configuration is copied into a temp folder with
 * its store root pointing there and loaded into a server ApplicationInstance. Three calls follow,
 * and the .der files in own/certs are compared after each.
 */
using System;
using System.IO;
using System.Linq;
using Opc.Ua;
using Opc.Ua.Configuration;
using Xunit;

namespace RennoLix.KINGSTAR.OpcUa.Server.Tests
{
    public class CertificateTests : IDisposable
    {
        /// <summary>
        /// A new GUID for each test instance keeps runs from sharing a certificate store, and
        /// Dispose deletes the whole folder.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "ks-opcua-cert-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_dir))
                Directory.Delete(_dir, true);
        }

        private string[] Certificates() => Directory.GetFiles(Path.Combine(_dir, "own", "certs"), "*.der");

        [Fact]
        public void TheCertificateIsMadeWhenMissingAndRenewedOnlyNearItsExpiry()
        {
            Directory.CreateDirectory(_dir);
            string config = Path.Combine(_dir, "KingstarServer.Config.xml");
            File.WriteAllText(config, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "KingstarServer.Config.xml"))
                .Replace("%CommonApplicationData%/RennoLix/KINGSTAR/OpcUa/pki", _dir));
            var application = new ApplicationInstance { ApplicationType = ApplicationType.Server, ConfigSectionName = "KingstarServer" };
            application.LoadApplicationConfiguration(config, false).Wait();

            CertificateCreator.RecreateCertificateIfNotValid(application, 12, 1);
            string[] made = Certificates();
            Assert.Single(made);

            CertificateCreator.RecreateCertificateIfNotValid(application, 12, 1);
            // With one month of warning, the fresh twelve-month certificate is still valid, so the
            // same single file remains.
            Assert.Equal(made, Certificates());

            // 13 months of warning exceed the 12 months it is valid: renewed.
            CertificateCreator.RecreateCertificateIfNotValid(application, 12, 13);
            Assert.NotEqual(made, Certificates());
            Assert.Single(Certificates());
        }
    }
}

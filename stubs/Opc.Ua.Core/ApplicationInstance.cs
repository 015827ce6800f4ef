// Stand-in for the OPC UA stack (not served here): the application instance that loads the
// configuration, makes sure a certificate exists and starts a server.
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Opc.Ua.Security.Certificates;
using Opc.Ua.Server;

namespace Opc.Ua.Configuration
{
    public class ApplicationInstance
    {
        private StandardServer m_server;

        public ApplicationType ApplicationType { get; set; }
        /// <summary>LoadApplicationConfiguration(bool) reads "&lt;ConfigSectionName&gt;.Config.xml" beside the program.</summary>
        public string ConfigSectionName { get; set; }
        public ApplicationConfiguration ApplicationConfiguration { get; set; }

        /// <summary>Reads the file in the format ApplicationConfiguration.Load describes.</summary>
        public async Task<ApplicationConfiguration> LoadApplicationConfiguration(string filePath, bool silent)
        {
            ApplicationConfiguration = ApplicationConfiguration.Load(filePath, ApplicationType);
            return ApplicationConfiguration;
        }

        public Task<ApplicationConfiguration> LoadApplicationConfiguration(bool silent)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigSectionName + ".Config.xml");
            string lowerCase = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigSectionName + ".config.xml");
            return LoadApplicationConfiguration(File.Exists(path) || !File.Exists(lowerCase) ? path : lowerCase, silent);
        }

        /// <summary>A client configuration with its certificate store in the user's application data.</summary>
        public ApplicationConfiguration LoadDefaultClientApplicationConfiguration()
        {
            string pki = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "OPC UA stand-in", "pki");
            ApplicationConfiguration = new ApplicationConfiguration
            {
                ApplicationName = ConfigSectionName,
                ApplicationType = ApplicationType.Client,
                SecurityConfiguration = new SecurityConfiguration
                {
                    ApplicationCertificate = new CertificateIdentifier { StorePath = Path.Combine(pki, "own") },
                    TrustedPeerCertificates = new CertificateTrustList { StorePath = Path.Combine(pki, "trusted") },
                },
            };
            ApplicationConfiguration.FillDefaults();
            return ApplicationConfiguration;
        }

        /// <summary>Finds the instance certificate in its store, creating one valid for a year when there is none.</summary>
        public async Task<bool> CheckApplicationInstanceCertificate(bool silent, ushort minimumKeySize)
        {
            CertificateIdentifier identifier = ApplicationConfiguration.SecurityConfiguration.ApplicationCertificate;
            X509Certificate2 certificate = await identifier.Find().ConfigureAwait(false);
            // A certificate already in the store is used as found. This stub checks neither its
            // key size against minimumKeySize nor its expiry or host names, and never adds it to
            // the trusted store. The library's check replaces a certificate whose key is too small
            // and honours AddAppCertToTrustedStore.
            if (certificate == null)
            {
                certificate = CertificateFactory.CreateCertificate(ApplicationConfiguration.ApplicationUri, ApplicationConfiguration.ApplicationName, identifier.SubjectName, null)
                    .SetRSAKeySize(minimumKeySize).CreateForRSA();
                X509Utils.AddToStore(certificate, identifier.StoreType, identifier.StorePath, null);
            }
            identifier.Certificate = certificate;
            return true;
        }

        public async Task DeleteApplicationInstanceCertificate()
        {
            CertificateIdentifier identifier = ApplicationConfiguration.SecurityConfiguration.ApplicationCertificate;
            X509Certificate2 certificate = await identifier.Find().ConfigureAwait(false);
            if (certificate != null)
            {
                using (ICertificateStore store = identifier.OpenStore()) await store.Delete(certificate.Thumbprint).ConfigureAwait(false);
            }
            identifier.Certificate = null;
        }

        public async Task Start(StandardServer server)
        {
            server.Start(ApplicationConfiguration);
            m_server = server;
        }

        public void Stop()
        {
            m_server?.Stop();
            m_server = null;
        }
    }
}

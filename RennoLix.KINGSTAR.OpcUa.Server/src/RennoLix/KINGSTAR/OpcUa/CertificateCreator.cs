/*
 * Keeps the OPC UA application instance certificate usable by checking the newest matching .der
 * file. It regenerates the certificate when no file exists, when the certificate is not yet valid,
 * or when it expires within a threshold. RecreateCertificateIfNotValid finds the file and tests
 * its validity window; on failure it deletes the old certificate and runs the creation routine
 * synchronously. Creation first removes the previous certificate from its own store and from the
 * trusted-peer store. It then builds a new RSA certificate, stores it, optionally trusts it,
 * reloads it with its private key and refreshes the certificate validator.
 */
using Microsoft.Extensions.Logging;
using Opc.Ua;
using Opc.Ua.Configuration;
using Opc.Ua.Security.Certificates;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.OpcUa
{
    internal static class CertificateCreator
    {
        /// <summary>
        /// The threshold makes renewal happen before expiry rather than after: with a threshold of
        /// 3, a certificate that expires in two months is recreated now. When no file is found,
        /// deletion is skipped and creation runs directly. The Wait call blocks the caller until
        /// the async creation, including the store updates, has finished.
        /// </summary>
        public static void RecreateCertificateIfNotValid(
            ApplicationInstance application,
            ushort defaultCertificateLifeTimeInMonths,
            ushort certificateRecreationThresholdInMonths)
        {
            var applicationCertificateDerFile = GetApplicationCertificateDerFile(application);
            var applicationCertificateDerFileFound = !string.IsNullOrEmpty(applicationCertificateDerFile);

            if (applicationCertificateDerFileFound && IsCertificateValid(applicationCertificateDerFile, certificateRecreationThresholdInMonths))
            {
                return;
            }
            if (applicationCertificateDerFileFound)
            {
                application.DeleteApplicationInstanceCertificate();
            }

            // The 0 passed here is the minimum key size handed on to SetRSAKeySize.
            CreateApplicationInstanceCertificate(application.ApplicationConfiguration, 0, defaultCertificateLifeTimeInMonths).Wait();
        }

        private static string GetApplicationCertificateDerFile(ApplicationInstance application)
        {
            // The configured store path may contain the %CommonApplicationData% placeholder, which
            // is expanded here so the Directory calls get a real folder. Certificate files are
            // looked for in its certs subfolder.
            var certificateStorePath = Path.Combine(application.ApplicationConfiguration.SecurityConfiguration.ApplicationCertificate.StorePath, "certs").Replace("%CommonApplicationData%", Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));
            var certificateName = application.ApplicationConfiguration.SecurityConfiguration.ApplicationCertificate.SubjectName;
            // Keeps only the common name: for a subject "CN=MyServer, O=Example" this yields
            // "MyServer", which is then matched as a substring of each file name.
            certificateName = certificateName.Substring(0, certificateName.IndexOf(",")).Replace("CN=", "");
            var fileCertificates = !Directory.Exists(certificateStorePath)
                ? Enumerable.Empty<string>()
                : Directory.GetFiles(certificateStorePath, "*.der").Where(f => Path.GetFileName(f).Contains(certificateName)).ToList();

            // Several files can match, so the most recently written one wins. Returns null when
            // the folder is missing or no file matches.
            return fileCertificates.OrderByDescending(f => new FileInfo(f).LastWriteTime).FirstOrDefault();
        }

        /// <summary>
        /// Valid means the validity period has begun and still covers at least the threshold number
        /// of months from now. A threshold of 0 only checks that the certificate has not expired. A
        /// file that cannot be parsed as a certificate makes the constructor throw.
        /// </summary>
        public static bool IsCertificateValid(string applicationCertificateDerFilePath, ushort certificateRecreationThresholdInMonths)
        {
            var applicationCertificateDerFile = new X509Certificate2(applicationCertificateDerFilePath);
            
            var currentDate = DateTime.UtcNow;
            return currentDate >= applicationCertificateDerFile.NotBefore && currentDate.AddMonths(certificateRecreationThresholdInMonths) <= applicationCertificateDerFile.NotAfter;
        }

        private static async Task<X509Certificate2> CreateApplicationInstanceCertificate(ApplicationConfiguration configuration, ushort minimumKeySize, ushort lifeTimeInMonths)
        {
            // Removing the old certificate first keeps the stores from holding both the stale and
            // the new certificate under the same subject.
            await DeleteApplicationInstanceCertificate(configuration).ConfigureAwait(continueOnCapturedContext: false);
            Utils.LogInfo("Creating application instance certificate.");
            CertificateIdentifier applicationCertificate = configuration.SecurityConfiguration.ApplicationCertificate;
            // The domain names go into the certificate; when the configuration lists none, the
            // local host name is added so the list is never empty.
            IList<string> value = configuration.GetServerDomainNames();
            if (value.Count == 0)
            {
                value.Add(Utils.GetHostName());
            }
            // For directory stores the folder is created if missing and checked for write access
            // before the certificate is written; a failure throws.
            if (applicationCertificate.StoreType == "Directory")
            {
                Utils.GetAbsoluteDirectoryPath(applicationCertificate.StorePath, createIfNotExists: true, throwOnError: true, checkWrite: true);
            }
            ICertificatePasswordProvider certificatePasswordProvider = configuration.SecurityConfiguration.CertificatePasswordProvider;
            X509Certificate2 x509Certificate = CertificateFactory.CreateCertificate(
                configuration.ApplicationUri,
                configuration.ApplicationName,
                applicationCertificate.SubjectName,
                value)
                .SetLifeTime(lifeTimeInMonths)
                .SetRSAKeySize(minimumKeySize)
                .CreateForRSA();
            applicationCertificate.Certificate = x509Certificate;
            // The password comes from the configured provider for this certificate; with no
            // provider, null is passed.
            X509Utils.AddToStore(x509Certificate, applicationCertificate.StoreType, applicationCertificate.StorePath, certificatePasswordProvider?.GetPassword(applicationCertificate));
            if (configuration.SecurityConfiguration.AddAppCertToTrustedStore)
            {
                await AddToTrustedStore(configuration, x509Certificate).ConfigureAwait(continueOnCapturedContext: false);
            }
            // The stored certificate is reloaded with its private key and replaces the in-memory
            // one, so the returned certificate carries that key. The validator update that follows
            // picks up the new certificate.
            applicationCertificate.Certificate = await configuration.SecurityConfiguration.ApplicationCertificate.LoadPrivateKeyEx(certificatePasswordProvider).ConfigureAwait(continueOnCapturedContext: false);
            await configuration.CertificateValidator.Update(configuration.SecurityConfiguration).ConfigureAwait(continueOnCapturedContext: false);
            Utils.LogCertificate("Certificate created for {0}.", x509Certificate, configuration.ApplicationUri);
            return applicationCertificate.Certificate;
        }

        /// <summary>
        /// Adds only the public part of the certificate, a copy built from RawData, to the trusted
        /// peer store. A missing store path or store only logs a warning, and a matching thumbprint
        /// already present ends the call without change. Any other exception is logged and
        /// swallowed, so certificate creation still completes.
        /// </summary>
        private static async Task AddToTrustedStore(ApplicationConfiguration configuration, X509Certificate2 certificate)
        {
            if (certificate == null)
            {
                throw new ArgumentNullException("certificate");
            }
            string storePath = null;
            if (configuration != null && configuration.SecurityConfiguration != null && configuration.SecurityConfiguration.TrustedPeerCertificates != null)
            {
                storePath = configuration.SecurityConfiguration.TrustedPeerCertificates.StorePath;
            }
            if (string.IsNullOrEmpty(storePath))
            {
                Utils.LogWarning("WARNING: Trusted peer store not specified.");
                return;
            }
            try
            {
                ICertificateStore certificateStore = configuration.SecurityConfiguration.TrustedPeerCertificates.OpenStore();
                if (certificateStore == null)
                {
                    Utils.LogWarning("Could not open trusted peer store.");
                    return;
                }
                try
                {
                    if ((await certificateStore.FindByThumbprint(certificate.Thumbprint).ConfigureAwait(continueOnCapturedContext: false)).Count > 0)
                    {
                        return;
                    }
                    Utils.LogCertificate("Adding application certificate to trusted peer store.", certificate);
                    List<string> subjectName = X509Utils.ParseDistinguishedName(certificate.Subject);
                    X509Certificate2Collection x509Certificate2Collection = await certificateStore.Enumerate().ConfigureAwait(continueOnCapturedContext: false);
                    // Only the first stored certificate with the same distinguished name is
                    // replaced; the loop breaks after one deletion, so any further entries with
                    // that subject stay in the store.
                    for (int i = 0; i < x509Certificate2Collection.Count; i++)
                    {
                        if (X509Utils.CompareDistinguishedName(x509Certificate2Collection[i], subjectName))
                        {
                            if (x509Certificate2Collection[i].Thumbprint == certificate.Thumbprint)
                            {
                                return;
                            }
                            Utils.LogCertificate("Delete Certificate from trusted store.", certificate);
                            await certificateStore.Delete(x509Certificate2Collection[i].Thumbprint).ConfigureAwait(continueOnCapturedContext: false);
                            break;
                        }
                    }
                    X509Certificate2 certificate2 = new X509Certificate2(certificate.RawData);
                    await certificateStore.Add(certificate2, null).ConfigureAwait(continueOnCapturedContext: false);
                    Utils.LogInfo("Added application certificate to trusted peer store.");
                }
                finally
                {
                    // Runs on every exit path, including the early returns, so the store is closed
                    // even when nothing is added.
                    certificateStore.Close();
                }
            }
            catch (Exception exception)
            {
                Utils.LogError(exception, "Could not add certificate to trusted peer store.");
            }
        }

        /// <summary>
        /// Removes the current application certificate from the trusted peer store and from its own
        /// store, then clears the in-memory reference. The thumbprint of the located certificate
        /// takes precedence over the configured one. If the certificate itself cannot be found, the
        /// trusted entry can still be removed by the configured thumbprint.
        /// </summary>
        private static async Task DeleteApplicationInstanceCertificate(ApplicationConfiguration configuration)
        {
            CertificateIdentifier certificateIdentifier = configuration.SecurityConfiguration.ApplicationCertificate;
            if (certificateIdentifier == null)
            {
                return;
            }
            X509Certificate2 x509Certificate = await certificateIdentifier.Find().ConfigureAwait(continueOnCapturedContext: false);
            if (x509Certificate != null)
            {
                Utils.LogCertificate((EventId)512, "Deleting application instance certificate and private key.", x509Certificate);
            }
            if (configuration.SecurityConfiguration != null && configuration.SecurityConfiguration.TrustedPeerCertificates != null)
            {
                string thumbprint = certificateIdentifier.Thumbprint;
                if (x509Certificate != null)
                {
                    thumbprint = x509Certificate.Thumbprint;
                }
                if (!string.IsNullOrEmpty(thumbprint))
                {
                    using (ICertificateStore certificateStore = configuration.SecurityConfiguration.TrustedPeerCertificates.OpenStore())
                    {
                        if (await certificateStore.Delete(thumbprint).ConfigureAwait(continueOnCapturedContext: false))
                        {
                            Utils.LogInfo((EventId)512, "Application Instance Certificate [{0}] deleted from trusted store.", thumbprint);
                        }
                    }
                }
            }
            // Deletion from its own store, which the log reports as also removing the private key,
            // happens only when the certificate was found.
            if (x509Certificate != null)
            {
                using (ICertificateStore certificateStore2 = certificateIdentifier.OpenStore())
                {
                    if (await certificateStore2.Delete(x509Certificate.Thumbprint).ConfigureAwait(continueOnCapturedContext: false))
                    {
                        Utils.LogCertificate((EventId)512, "Application certificate and private key deleted.", x509Certificate);
                    }
                }
            }
            certificateIdentifier.Certificate = null;
        }
    }
}

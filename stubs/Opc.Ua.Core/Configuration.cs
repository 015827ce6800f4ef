// Stand-in for the OPC UA stack (not served here): the application configuration, read from a plain
// XML file (see ApplicationConfiguration.Load), certificate stores kept as .der files in a folder,
// and the logging helpers the callers use.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.Extensions.Logging;
using Opc.Ua.Security.Certificates;

namespace Opc.Ua
{
    public enum ApplicationType { Server, Client }

    public class TransportQuotas
    {
        public int OperationTimeout { get; set; } = 120000;
        public int ChannelLifetime { get; set; } = 300000;
    }

    public class ServerConfiguration
    {
        /// <summary>The server listens on the first opc.tcp address.</summary>
        public List<string> BaseAddresses { get; } = new List<string>();
    }

    public interface ICertificatePasswordProvider
    {
        string GetPassword(CertificateIdentifier certificateIdentifier);
    }

    public class SecurityConfiguration
    {
        public CertificateIdentifier ApplicationCertificate { get; set; } = new CertificateIdentifier();
        public CertificateTrustList TrustedPeerCertificates { get; set; } = new CertificateTrustList();
        public bool AddAppCertToTrustedStore { get; set; }
        public ICertificatePasswordProvider CertificatePasswordProvider { get; set; }
    }

    /// <summary>The stand-in's channel carries no security, so there is nothing to validate peers against.</summary>
    public class CertificateValidator
    {
        public Task Update(SecurityConfiguration configuration) => Task.FromResult(0);
    }

    public class ApplicationConfiguration
    {
        private readonly List<XElement> m_extensions = new List<XElement>();

        public string ApplicationName { get; set; }
        public string ApplicationUri { get; set; }
        public ApplicationType ApplicationType { get; set; }
        public SecurityConfiguration SecurityConfiguration { get; set; } = new SecurityConfiguration();
        public ServerConfiguration ServerConfiguration { get; set; } = new ServerConfiguration();
        public TransportQuotas TransportQuotas { get; set; } = new TransportQuotas();
        public CertificateValidator CertificateValidator { get; } = new CertificateValidator();

        /// <summary>
        /// Reads the stand-in's configuration file:
        /// &lt;ApplicationConfiguration&gt; with ApplicationName, ApplicationUri, ApplicationType,
        /// SecurityConfiguration (ApplicationCertificate and TrustedPeerCertificates, each StoreType,
        /// StorePath and SubjectName; AddAppCertToTrustedStore), TransportQuotas (OperationTimeout,
        /// ChannelLifetime in ms), ServerConfiguration (BaseAddresses of Address elements; SecurityMode,
        /// which must be None) and Extensions (elements read by ParseExtension).
        /// </summary>
        internal static ApplicationConfiguration Load(string filePath, ApplicationType applicationType)
        {
            if (!File.Exists(filePath))
            {
                throw new ServiceResultException(StatusCodes.BadConfigurationError, "Configuration file not found: " + filePath);
            }
            // Element names here carry no XML namespace, so only elements without one are found.
            // In a file whose root declares a default namespace, as the library's configuration
            // files do, every setting keeps its default.
            XElement root = XElement.Load(filePath);
            string Text(XElement parent, string name) => parent?.Element(name)?.Value.Trim();
            int Number(XElement parent, string name, int fallback) => int.TryParse(Text(parent, name), out int n) ? n : fallback;

            var configuration = new ApplicationConfiguration
            {
                ApplicationName = Text(root, "ApplicationName"),
                ApplicationUri = Text(root, "ApplicationUri"),
                ApplicationType = Enum.TryParse(Text(root, "ApplicationType"), out ApplicationType type) ? type : applicationType,
            };

            XElement security = root.Element("SecurityConfiguration");
            XElement own = security?.Element("ApplicationCertificate");
            XElement trusted = security?.Element("TrustedPeerCertificates");
            configuration.SecurityConfiguration.ApplicationCertificate = new CertificateIdentifier { StoreType = Text(own, "StoreType"), StorePath = Text(own, "StorePath"), SubjectName = Text(own, "SubjectName") };
            configuration.SecurityConfiguration.TrustedPeerCertificates = new CertificateTrustList { StoreType = Text(trusted, "StoreType"), StorePath = Text(trusted, "StorePath") };
            // Only the exact text true counts. The value 1, which the library's data contract
            // reader also takes as true, reads as false here.
            configuration.SecurityConfiguration.AddAppCertToTrustedStore = Text(security, "AddAppCertToTrustedStore") == "true";

            XElement quotas = root.Element("TransportQuotas");
            configuration.TransportQuotas.OperationTimeout = Number(quotas, "OperationTimeout", configuration.TransportQuotas.OperationTimeout);
            configuration.TransportQuotas.ChannelLifetime = Number(quotas, "ChannelLifetime", configuration.TransportQuotas.ChannelLifetime);

            XElement server = root.Element("ServerConfiguration");
            configuration.ServerConfiguration.BaseAddresses.AddRange(server?.Element("BaseAddresses")?.Elements().Select(e => e.Value.Trim()) ?? Enumerable.Empty<string>());
            string mode = Text(server, "SecurityMode");
            if (mode != null && mode != "None")
            {
                throw new ServiceResultException(StatusCodes.BadConfigurationError, "The stand-in's channel has no security; SecurityMode must be None, not " + mode);
            }

            configuration.m_extensions.AddRange(root.Element("Extensions")?.Elements() ?? Enumerable.Empty<XElement>());
            configuration.FillDefaults();
            return configuration;
        }

        /// <summary>A certificate subject needs a comma-separated name; one is made from the application name.</summary>
        internal void FillDefaults()
        {
            ApplicationName = ApplicationName ?? "OPC UA Application";
            ApplicationUri = ApplicationUri ?? "urn:" + Utils.GetHostName() + ":" + ApplicationName;
            CertificateIdentifier certificate = SecurityConfiguration.ApplicationCertificate;
            certificate.StoreType = certificate.StoreType ?? "Directory";
            certificate.SubjectName = certificate.SubjectName ?? "CN=" + ApplicationName + ", DC=" + Utils.GetHostName();
        }

        /// <summary>The extension element the data contract of T reads, deserialised; default when none.</summary>
        public T ParseExtension<T>()
        {
            var serializer = new DataContractSerializer(typeof(T));
            foreach (XElement extension in m_extensions)
            {
                using (var reader = extension.CreateReader())
                {
                    reader.MoveToContent();
                    if (serializer.IsStartObject(reader)) return (T)serializer.ReadObject(reader);
                }
            }
            return default(T);
        }

        /// <summary>The host names of the base addresses, localhost as this machine's name.</summary>
        public IList<string> GetServerDomainNames()
        {
            return ServerConfiguration.BaseAddresses
                .Select(a => Uri.TryCreate(a, UriKind.Absolute, out Uri uri) ? uri.Host : null)
                .Where(h => !string.IsNullOrEmpty(h))
                .Select(h => h == "localhost" ? Utils.GetHostName() : h)
                .Distinct().ToList();
        }
    }

    public class CertificateStoreIdentifier
    {
        public string StoreType { get; set; } = "Directory";
        public string StorePath { get; set; }

        /// <summary>Only "Directory" stores: the certificates are .der files in StorePath/certs.</summary>
        public ICertificateStore OpenStore()
        {
            if (StoreType != null && StoreType != "Directory")
            {
                throw new ServiceResultException(StatusCodes.BadConfigurationError, "The stand-in keeps certificates only in Directory stores, not " + StoreType);
            }
            return new DirectoryCertificateStore(StorePath);
        }
    }

    public class CertificateTrustList : CertificateStoreIdentifier { }

    public class CertificateIdentifier : CertificateStoreIdentifier
    {
        public string SubjectName { get; set; }
        public string Thumbprint { get; set; }
        public X509Certificate2 Certificate { get; set; }

        /// <summary>The store's certificate with this thumbprint, or else the latest one with this subject.</summary>
        public async Task<X509Certificate2> Find()
        {
            if (string.IsNullOrEmpty(StorePath)) return null;
            using (ICertificateStore store = OpenStore())
            {
                X509Certificate2Collection all = await store.Enumerate().ConfigureAwait(false);
                List<string> subject = SubjectName == null ? null : X509Utils.ParseDistinguishedName(SubjectName);
                return all.Cast<X509Certificate2>()
                    .Where(c => !string.IsNullOrEmpty(Thumbprint) ? c.Thumbprint == Thumbprint : subject != null && X509Utils.CompareDistinguishedName(c, subject))
                    .OrderByDescending(c => c.NotAfter).FirstOrDefault();
            }
        }

        /// <summary>The stored certificate. The stand-in keeps no private keys: its channel signs nothing.</summary>
        public Task<X509Certificate2> LoadPrivateKeyEx(ICertificatePasswordProvider passwordProvider) => Find();
    }

    public interface ICertificateStore : IDisposable
    {
        Task<X509Certificate2Collection> Enumerate();
        Task<X509Certificate2Collection> FindByThumbprint(string thumbprint);
        Task Add(X509Certificate2 certificate, string password = null);
        Task<bool> Delete(string thumbprint);
        void Close();
    }

    internal sealed class DirectoryCertificateStore : ICertificateStore
    {
        private readonly string m_certs;

        public DirectoryCertificateStore(string storePath)
        {
            m_certs = string.IsNullOrEmpty(storePath) ? null : Path.Combine(Path.GetFullPath(Utils.ReplaceSpecialFolderNames(storePath)), "certs");
        }

        private IEnumerable<KeyValuePair<string, X509Certificate2>> Files()
        {
            if (m_certs == null || !Directory.Exists(m_certs)) yield break;
            foreach (string file in Directory.GetFiles(m_certs, "*.der"))
            {
                X509Certificate2 certificate;
                try { certificate = new X509Certificate2(file); }
                catch (Exception) { continue; }
                yield return new KeyValuePair<string, X509Certificate2>(file, certificate);
            }
        }

        public Task<X509Certificate2Collection> Enumerate() => Task.FromResult(new X509Certificate2Collection(Files().Select(f => f.Value).ToArray()));

        public Task<X509Certificate2Collection> FindByThumbprint(string thumbprint) =>
            Task.FromResult(new X509Certificate2Collection(Files().Select(f => f.Value).Where(c => c.Thumbprint == thumbprint).ToArray()));

        /// <summary>Writes "&lt;common name&gt; [&lt;thumbprint&gt;].der".</summary>
        public Task Add(X509Certificate2 certificate, string password = null)
        {
            // The password is ignored and only the public certificate is written. The library's
            // directory store puts a private key given with the certificate into a separate
            // private folder.
            if (m_certs == null) throw new ServiceResultException(StatusCodes.BadConfigurationError, "The certificate store has no path.");
            Directory.CreateDirectory(m_certs);
            string name = X509Utils.ParseDistinguishedName(certificate.Subject).FirstOrDefault(p => p.StartsWith("CN="))?.Substring(3) ?? "certificate";
            name = string.Concat(name.Select(ch => Path.GetInvalidFileNameChars().Contains(ch) ? '_' : ch));
            File.WriteAllBytes(Path.Combine(m_certs, name + " [" + certificate.Thumbprint + "].der"), certificate.RawData);
            return Task.FromResult(0);
        }

        public Task<bool> Delete(string thumbprint)
        {
            // Only the .der file is removed here. The library's store also deletes the matching
            // private key file.
            bool found = false;
            foreach (var file in Files().Where(f => f.Value.Thumbprint == thumbprint).ToList())
            {
                File.Delete(file.Key);
                found = true;
            }
            return Task.FromResult(found);
        }

        public void Close() { }

        public void Dispose() { }
    }

    public static class Utils
    {
        public static void Trace(string format, params object[] args) => Write("Trace", format, args);
        public static void LogInfo(string format, params object[] args) => Write("Info", format, args);
        /// <summary>
        /// The event id is dropped, and as with every level here the text goes to
        /// System.Diagnostics.Trace unfiltered. The library routes its log calls by level to its
        /// configured logger.
        /// </summary>
        public static void LogInfo(EventId eventId, string format, params object[] args) => Write("Info", format, args);
        public static void LogWarning(string format, params object[] args) => Write("Warning", format, args);
        public static void LogError(Exception exception, string format, params object[] args) => Write("Error", format + " " + exception, args);
        public static void LogCertificate(string message, X509Certificate2 certificate, params object[] args) => Write("Info", message + " " + certificate?.Subject + " [" + certificate?.Thumbprint + "]", args);
        public static void LogCertificate(EventId eventId, string message, X509Certificate2 certificate, params object[] args) => LogCertificate(message, certificate, args);

        private static void Write(string level, string format, object[] args)
        {
            string text = args == null || args.Length == 0 ? format : string.Format(format, args);
            System.Diagnostics.Trace.WriteLine("[OPC UA stand-in] " + level + ": " + text);
        }

        public static void SilentDispose(object objectToDispose)
        {
            try { (objectToDispose as IDisposable)?.Dispose(); }
            catch (Exception) { }
        }

        public static string GetHostName() => Dns.GetHostName();

        private static Assembly Application => Assembly.GetEntryAssembly() ?? Assembly.GetCallingAssembly();

        public static string GetAssemblySoftwareVersion() =>
            Application.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion ?? Application.GetName().Version.ToString();

        public static string GetAssemblyBuildNumber() => Application.GetName().Version.Build.ToString();

        public static DateTime GetAssemblyTimestamp() => File.GetLastWriteTimeUtc(Application.Location);

        /// <summary>Expands %SpecialFolder% and %VARIABLE% names, as the configurations write store paths.</summary>
        internal static string ReplaceSpecialFolderNames(string path)
        {
            return path == null ? null : Regex.Replace(path, "%([^%]+)%", m =>
                Enum.TryParse(m.Groups[1].Value, out Environment.SpecialFolder folder) ? Environment.GetFolderPath(folder)
                : Environment.GetEnvironmentVariable(m.Groups[1].Value) ?? m.Value);
        }

        /// <summary>The full path of the directory, created when asked; null (or an exception) when it is missing or unwritable.</summary>
        public static string GetAbsoluteDirectoryPath(string dirName, bool createIfNotExists, bool throwOnError, bool checkWrite)
        {
            try
            {
                string path = Path.GetFullPath(ReplaceSpecialFolderNames(dirName));
                if (!Directory.Exists(path))
                {
                    if (!createIfNotExists) return null;
                    Directory.CreateDirectory(path);
                }
                if (checkWrite)
                {
                    string probe = Path.Combine(path, Guid.NewGuid().ToString("N") + ".tmp");
                    File.WriteAllText(probe, "");
                    File.Delete(probe);
                }
                return path;
            }
            catch (Exception e)
            {
                if (throwOnError) throw new ServiceResultException(StatusCodes.BadConfigurationError, "Directory " + dirName + " is not usable: " + e.Message);
                return null;
            }
        }
    }
}

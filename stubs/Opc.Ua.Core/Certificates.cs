// Stand-in for the OPC UA stack (not served here): application instance certificates. It writes a
// plain self-signed X.509 certificate (RSA, SHA-256) in DER form by hand, without
// CertificateRequest; the callers only check its subject and validity dates, and the stand-in's
// channel uses no certificates, so the private key is not kept.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Opc.Ua.Security.Certificates
{
    public interface ICertificateBuilder
    {
        ICertificateBuilder SetLifeTime(ushort months);
        ICertificateBuilder SetRSAKeySize(ushort keySize);
        X509Certificate2 CreateForRSA();
    }

    public static class CertificateFactory
    {
        public static ICertificateBuilder CreateCertificate(string applicationUri, string applicationName, string subjectName, IList<string> domainNames)
        {
            // applicationUri and domainNames are ignored in this stub, so the certificate carries
            // no subject alternative name. The library's builder writes the URI and the domain
            // names into that extension.
            return new CertificateBuilder(subjectName ?? "CN=" + applicationName);
        }
    }

    internal sealed class CertificateBuilder : ICertificateBuilder
    {
        private static readonly Dictionary<string, string> NameOids = new Dictionary<string, string>
        {
            { "CN", "2.5.4.3" }, { "O", "2.5.4.10" }, { "OU", "2.5.4.11" }, { "DC", "0.9.2342.19200300.100.1.25" },
        };

        private readonly string m_subject;
        private ushort m_months = 12;
        private ushort m_keySize = 2048;

        public CertificateBuilder(string subject) { m_subject = subject; }

        public ICertificateBuilder SetLifeTime(ushort months) { m_months = months; return this; }

        /// <summary>0 keeps the default of 2048 bits.</summary>
        public ICertificateBuilder SetRSAKeySize(ushort keySize) { if (keySize > 0) m_keySize = keySize; return this; }

        /// <summary>Valid from a day ago (against clock skew) for the lifetime's months.</summary>
        public X509Certificate2 CreateForRSA()
        {
            using (var rsa = new RSACryptoServiceProvider(m_keySize))
            {
                RSAParameters key = rsa.ExportParameters(false);
                DateTime now = DateTime.UtcNow;
                DateTime notBefore = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second, DateTimeKind.Utc).AddDays(-1);
                byte[] serial = new byte[16];
                using (var random = RandomNumberGenerator.Create()) random.GetBytes(serial);
                serial[0] = (byte)((serial[0] & 0x7F) | 0x01);

                byte[] algorithm = Seq(Oid("1.2.840.113549.1.1.11"), Tlv(0x05));
                byte[] name = Name(m_subject);
                byte[] publicKey = Seq(Seq(Oid("1.2.840.113549.1.1.1"), Tlv(0x05)), BitString(Seq(Integer(key.Modulus), Integer(key.Exponent))));
                byte[] tbs = Seq(Integer(serial), algorithm, name, Seq(Time(notBefore), Time(notBefore.AddMonths(m_months))), name, publicKey);
                byte[] signature = rsa.SignData(tbs, "SHA256");
                return new X509Certificate2(Seq(tbs, algorithm, BitString(signature)));
            }
        }

        private byte[] Name(string subject)
        {
            // Encoded last part first, so that the certificate's Subject reads as written.
            var parts = X509Utils.ParseDistinguishedName(subject);
            parts.Reverse();
            return Seq(parts.Select(part =>
            {
                int eq = part.IndexOf('=');
                string type = part.Substring(0, eq), value = part.Substring(eq + 1);
                // Only CN, O, OU and DC parts are accepted here, and any other part throws. The
                // library's builder takes any attribute type a distinguished name can hold.
                if (!NameOids.TryGetValue(type, out string oid)) throw new ArgumentException("Unsupported name part " + type + " in " + subject);
                byte[] text = type == "DC" ? Tlv(0x16, Encoding.ASCII.GetBytes(value)) : Tlv(0x0C, Encoding.UTF8.GetBytes(value));
                return Tlv(0x31, Seq(Oid(oid), text));
            }).ToArray());
        }

        private static byte[] Time(DateTime time)
        {
            return time.Year < 2050
                ? Tlv(0x17, Encoding.ASCII.GetBytes(time.ToString("yyMMddHHmmss") + "Z"))
                : Tlv(0x18, Encoding.ASCII.GetBytes(time.ToString("yyyyMMddHHmmss") + "Z"));
        }

        private static byte[] Integer(byte[] unsignedBigEndian)
        {
            byte[] value = unsignedBigEndian.SkipWhile((b, i) => b == 0 && i < unsignedBigEndian.Length - 1).ToArray();
            return Tlv(0x02, (value[0] & 0x80) != 0 ? new byte[] { 0 }.Concat(value).ToArray() : value);
        }

        private static byte[] BitString(byte[] bytes) => Tlv(0x03, new byte[] { 0 }.Concat(bytes).ToArray());

        private static byte[] Oid(string oid)
        {
            uint[] arcs = oid.Split('.').Select(uint.Parse).ToArray();
            var body = new List<byte> { (byte)(arcs[0] * 40 + arcs[1]) };
            foreach (uint arc in arcs.Skip(2))
            {
                var chunk = new Stack<byte>();
                chunk.Push((byte)(arc & 0x7F));
                for (uint rest = arc >> 7; rest > 0; rest >>= 7) chunk.Push((byte)(0x80 | (rest & 0x7F)));
                body.AddRange(chunk);
            }
            return Tlv(0x06, body.ToArray());
        }

        private static byte[] Seq(params byte[][] items) => Tlv(0x30, items.SelectMany(i => i).ToArray());

        private static byte[] Tlv(byte tag, byte[] content = null)
        {
            content = content ?? new byte[0];
            var result = new MemoryStream();
            result.WriteByte(tag);
            if (content.Length < 0x80)
            {
                result.WriteByte((byte)content.Length);
            }
            else
            {
                byte[] length = BitConverter.GetBytes(content.Length).Reverse().SkipWhile(b => b == 0).ToArray();
                result.WriteByte((byte)(0x80 | length.Length));
                result.Write(length, 0, length.Length);
            }
            result.Write(content, 0, content.Length);
            return result.ToArray();
        }
    }

    public static class X509Utils
    {
        /// <summary>"CN=Name, DC=host" as ["CN=Name", "DC=host"].</summary>
        public static List<string> ParseDistinguishedName(string name)
        {
            // Values are split at every comma, quoted or not. The library's parser keeps a quoted
            // value whole.
            return (name ?? "").Split(',').Select(p => p.Trim()).Where(p => p.IndexOf('=') > 0)
                .Select(p => p.Substring(0, p.IndexOf('=')).Trim().ToUpperInvariant() + "=" + p.Substring(p.IndexOf('=') + 1).Trim())
                .ToList();
        }

        /// <summary>True when the certificate's subject has the same parts, in any order.</summary>
        public static bool CompareDistinguishedName(X509Certificate2 certificate, List<string> parsedName)
        {
            List<string> subject = ParseDistinguishedName(certificate.Subject);
            return subject.Count == parsedName.Count && !subject.Except(parsedName, StringComparer.OrdinalIgnoreCase).Any();
        }

        public static void AddToStore(X509Certificate2 certificate, string storeType, string storePath, string password)
        {
            using (ICertificateStore store = new CertificateStoreIdentifier { StoreType = storeType, StorePath = storePath }.OpenStore())
            {
                store.Add(certificate, password).Wait();
            }
        }
    }
}

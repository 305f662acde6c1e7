using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;
using Unbroken.ValtaLor;

namespace Unbroken.Managers
{
    /// <summary>
    /// Reads the licence document: an XML file whose root holds ProductId, Description, Details,
    /// CreationTime and ExpirationTime, signed as a whole by an enveloped XML signature.
    /// </summary>
    internal static class QueueStructManager
    {
        public const string LicenseFileName = "License.xml";

        /// <summary>
        /// Loads the licence document from the given path, or from License.xml in the root folder
        /// when the path is null. Returns null when there is no file or it is not well-formed XML.
        /// </summary>
        public static XmlDocument DestroyStatus(string asset)
        {
            var path = asset ?? Path.Combine(NamingHelper.RootFolder ?? string.Empty, LicenseFileName);
            if (!File.Exists(path))
            {
                return null;
            }
            try
            {
                var doc = new XmlDocument { PreserveWhitespace = true, XmlResolver = null };
                doc.Load(path);
                return doc;
            }
            catch (Exception ex) when (ex is XmlException || ex is IOException || ex is UnauthorizedAccessException)
            {
                return null;
            }
        }

        /// <summary>
        /// True only when the document holds one XML signature, over the whole document, that the
        /// given RSA public key verifies.
        /// </summary>
        public static bool PrepareStatus(string publicKeyXml, XmlDocument doc)
        {
            var signatures = doc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
            if (signatures.Count != 1)
            {
                return false;
            }
            try
            {
                using var rsa = RSA.Create();
                rsa.FromXmlString(publicKeyXml);
                var signedXml = new SignedXml(doc);
                signedXml.LoadXml((XmlElement)signatures[0]);
                if (signedXml.SignedInfo.References.Count != 1 || ((Reference)signedXml.SignedInfo.References[0]).Uri != string.Empty)
                {
                    return false;
                }
                return signedXml.CheckSignature(rsa);
            }
            catch (CryptographicException)
            {
                return false;
            }
        }

        /// <summary>
        /// Reads the licence fields from the root element; false when a field is missing or does
        /// not parse.
        /// </summary>
        public static bool CompareStatus(XmlDocument doc, out Guid productId, out string description, out string details,
            out DateTime creationTime, out DateTime expirationTime)
        {
            var root = doc.DocumentElement;
            description = root?["Description"]?.InnerText;
            details = root?["Details"]?.InnerText;
            var id = Guid.TryParse(root?["ProductId"]?.InnerText, out productId);
            var created = DateTime.TryParse(root?["CreationTime"]?.InnerText, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out creationTime);
            var expires = DateTime.TryParse(root?["ExpirationTime"]?.InnerText, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out expirationTime);
            return id && created && expires && description != null;
        }
    }
}

/*
 * Builds a license status from an XML asset. The constructor gets a document from
 * QueueStructManager.DestroyStatus and checks it with PrepareStatus against an embedded RSA key
 * value. It then loads the product id, texts and times through LoadLicense, and compares the
 * expiration time with the build date. The result is three read-only flags, set only in the
 * constructor, which the status methods expose. RateStatus caches one shared instance built
 * without an asset.
 */
using System;
using Unbroken.Managers;

namespace BigBox.Schemes
{
    internal class TestTagSchema
    {
        private static TestTagSchema _instance;
        private readonly bool _invalidSignature;
        private readonly bool _coversBuild;
        private readonly bool _expiredForBuild;
        private System.Guid _productId;
        private string _description;
        private string _details;
        private System.DateTime _expirationTime;
        private System.DateTime _creationTime;
        /// <summary>
        /// Creates the shared instance on the first call, with no asset, and returns that same
        /// object on every later call.
        /// </summary>
        internal static TestTagSchema RateStatus()
        {
            return _instance ?? (_instance = new TestTagSchema());
        }
        internal TestTagSchema(string asset = null)
        {
            System.Xml.XmlDocument assetDoc = QueueStructManager.DestroyStatus(asset);
            // With no document every flag stays false, and the loaded values keep their defaults,
            // such as Guid.Empty and DateTime.MinValue.
            if (assetDoc == null)
            {
                return;
            }
            // Only a false result from this check reaches the assignment that marks the status
            // invalid. Every other early return leaves that flag false.
            if (QueueStructManager.PrepareStatus("<RSAKeyValue><Modulus>uJzUXyvAUFQ/zaZlLOZ9yzMHogfzQWefh0eE9aBRFe+jo8+gBwT8YAUsY/f54k1vD0fS9mNrxSVL+I15tkAEF+c3D9X0BEy8WQ+PoiKMaQ54oFHJrjvLPJ0P1h+HuF0nm20yz2U74UHn3XAKP6o1eZVwIked7OC2ocQimH3dTbf3x2oZkV8twRI/9Y/jnprIzsz3/qEw2UGIplD0UBUlvHVUPwqKGUM0kfiLQC+nGFiXVnIepzichfsAuPM1nKuVaAk+Xsg832E11zsBIqCh67DiIyQLOH1HBT5qBrSWTf+VFtufii36gcT7XoBsVaoG07X8SolzEvgotDiDn85TCWNhK25e1DbsQueMyUDDHqnM4Re52dY911qrESe/Hb5XVdTgzMsdOtj6opa4ux8e4eXPoDhRdGe+yEx6ue5NkaO8RDpj+3mPjtQdUvBwbKBzkmN+sorlD7Z8ycZDgtlxkwizp8vUeYNYAPsjk+SQMYW/OpqBL+Cgw0ldKC4Qomw+Cm8d01LS3U72JENp/F5aGd5KLVn8Q3ABaicZpHUQP4U8j+I4doD/bMrON5w9s0d8VI+JM95Ba0uHKH/b8Pn06YSsgEYTnwIGdduSbzoXo2GhEGN0s2OApCCpwOD1ehCExcv1l8qe/5ryKs9jnR5V4r3+NgUSN+Z4S2ifyDOQNfBEJfPbCUwZoSg23tUTiqOR19NgMucUM3+Pv5QRr8KuuzUghii5Snce9URSotrmUpEsLQt/ixkRH5CNbGZZylIrUiKcjwTOP1+5YGQgwBQJ1MCJ/wm/YP4STc4raDh5ItHEYSTJaJkehPoukanhRrR0tE3WVVBdEOGSuYtHzW5bZwj9ICcDvSTumujlsHhAApd/NtPMlYYDnigBJBCJxOzYX/xSyi+EWjeFUqib+/ZR9qWcsFy8Yc7CSiJL/DbJUrLPopqeJESu+ixbzzUHgqwu2DdO3IEAPPM4xye2puxu7EFsrrq+KUqYbofPjghkJvbcufyGhegwL3DDESw3BVMqIkpvGNHKbPsbtIrDhZFD/MdLCac6srZt1aC2tds7gQbFLg/RaZ+hyGnsdGWGuxdQL59LukvTQg2HMjZ8fALtFdb+hZgQeoTscEeX44gR58ArZ0HmYm0ObhIwmnCTm0puPB3PtjAyXk/BPlVX0Bb0MKcZHAFo9jBvwox3MXsU6HuC3WZLPPqu6q9UXvrIpBEDQR9IUY2knGJvpLspTS5AOEohIkdNS1kUb8T0sXkuERYAxlGB7KPZYjW34MczHj6HRO6yF9MpJsTmd3n4EDUOmJicPGu+aIgCpIO7G0HhJApi9qCHzK/8q1hoVREtJnX8EzH7RW82Wo03ddplF7pkPQ==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>", assetDoc))
            {
                // An empty document returns before anything is loaded, leaving all three flags
                // false.
                if (assetDoc.FirstChild == null)
                {
                    return;
                }
                // LoadLicense has already stored whatever CompareStatus produced, so on failure
                // those values stay readable while all flags remain false.
                if (!LoadLicense(assetDoc))
                {
                    return;
                }
                // The comparison is inclusive. For example, a build date equal to the expiration
                // time still counts as covered.
                if (Unbroken.ValtaLor.Windows.Root.BuildDate <= MoveStatus())
                {
                    _coversBuild = true;
                    _expiredForBuild = false;
                    return;
                }
                // Reached only when the build date is later than the expiration time, so exactly
                // one of the two date flags is true after a successful load.
                _coversBuild = false;
                _expiredForBuild = true;
                return;
            }
            _invalidSignature = true;
        }
        /// <summary>
        /// Returns true only when PrepareStatus rejected the document. A missing or unloadable
        /// document is not reported here.
        /// </summary>
        public bool PrintStatus()
        {
            return _invalidSignature;
        }
        public bool InvokeStatus()
        {
            return _coversBuild;
        }
        public bool FillStatus()
        {
            return _expiredForBuild;
        }
        public System.Guid ComputeStatus()
        {
            return _productId;
        }
        private void SetProductId(System.Guid item)
        {
            _productId = item;
        }
        public string Description
        {
            get
            {
                return _description;
            }
            private set
            {
                _description = value;
            }
        }
        public string ResolveStatus()
        {
            return _details;
        }
        private void SetDetails(string value)
        {
            _details = value;
        }
        public System.DateTime MoveStatus()
        {
            return _expirationTime;
        }
        private void SetExpirationTime(System.DateTime item)
        {
            _expirationTime = item;
        }
        public System.DateTime SortStatus()
        {
            return _creationTime;
        }
        private void SetCreationTime(System.DateTime config)
        {
            _creationTime = config;
        }
        /// <summary>
        /// Stores every out value before returning the validity result, so the accessors reflect
        /// CompareStatus output even when it reports the license as invalid.
        /// </summary>
        private bool LoadLicense(System.Xml.XmlDocument def)
        {
            var valid = QueueStructManager.CompareStatus(def, out var productCode, out var descr, out var details, out var creationTime, out var expirationTime);
            SetProductId(productCode);
            Description = descr;
            SetDetails(details);
            SetCreationTime(creationTime);
            SetExpirationTime(expirationTime);
            return valid;
        }
    }
}

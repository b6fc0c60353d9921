// Stand-in for the Java runtime types that IKVM gives 004's chat code (java.lang, java.util, java.io, java.security,
// javax.net.ssl, javax.xml.namespace, ikvm.extensions): only the members 004 and the Smack stand-in call.
using System.Security.Cryptography.X509Certificates;

namespace java.lang
{
    /// <summary>java.lang.Exception: a .NET exception, as IKVM maps it.</summary>
    public class Exception : System.Exception
    {
        public Exception(string message = null, System.Exception cause = null) : base(message, cause) { }

        public string getMessage() => Message;
    }

    /// <summary>CharSequence as IKVM's ghost type: a string passes for it.</summary>
    public readonly struct CharSequence(string value)
    {
        public static implicit operator CharSequence(string value) => new(value);

        public string toString() => value ?? string.Empty;

        public override string ToString() => toString();
    }

    /// <summary>A Java enum constant: its name and its position in the declaration.</summary>
    public abstract class Enum(string constantName, int position)
    {
        public string name() => constantName;

        public int ordinal() => position;

        public override string ToString() => constantName;
    }

    public static class Integer
    {
        public static int parseInt(string s) => int.Parse(s, System.Globalization.NumberStyles.AllowLeadingSign, System.Globalization.CultureInfo.InvariantCulture);
    }

    public sealed class Class(Type type)
    {
        public string getCanonicalName() => type.FullName?.Replace('+', '.');
    }
}

namespace java.util
{
    public interface Iterator
    {
        bool hasNext();

        object next();
    }

    public interface Collection
    {
        Iterator iterator();

        int size();
    }

    public interface List : Collection
    {
        object get(int index);
    }

    /// <summary>The one list class: it backs every Collection and List the stand-in hands out.</summary>
    public class LinkedList : List
    {
        private readonly List<object> _items = [];

        public LinkedList() { }

        internal LinkedList(IEnumerable<object> items) => _items.AddRange(items);

        public bool add(object item)
        {
            _items.Add(item);
            return true;
        }

        public object get(int index) => _items[index];

        public int size() => _items.Count;

        public Iterator iterator() => new ItemIterator(_items.ToArray());

        private sealed class ItemIterator(object[] items) : Iterator
        {
            private int _next;

            public bool hasNext() => _next < items.Length;

            public object next() => _next < items.Length ? items[_next++] : throw new InvalidOperationException("No more elements");
        }
    }

    /// <summary>A point in time as milliseconds since 1970-01-01 UTC.</summary>
    public class Date(long time)
    {
        internal DateTime ToUtc() => DateTime.UnixEpoch.AddMilliseconds(time);
    }
}

namespace java.io
{
    public class File(string pathname)
    {
        internal string Path => pathname;

        public bool createNewFile()
        {
            if (System.IO.File.Exists(pathname))
            {
                return false;
            }

            System.IO.File.Create(pathname).Dispose();
            return true;
        }
    }
}

namespace java.security
{
    /// <summary>Taken by SSLContext.init; TLS here draws its randomness from the operating system.</summary>
    public class SecureRandom;
}

namespace java.security.cert
{
    public class CertificateException(string message = null) : java.lang.Exception(message);

    /// <summary>A certificate in its encoded form.</summary>
    public abstract class Certificate(byte[] encoded)
    {
        public byte[] getEncoded() => (byte[])encoded.Clone();
    }

    /// <summary>A certificate of the server's chain, in its DER encoding.</summary>
    public class X509Certificate(byte[] encoded) : Certificate(encoded);
}

namespace javax.net.ssl
{
    public interface TrustManager;

    public interface KeyManager;

    public interface X509TrustManager : TrustManager
    {
        void checkClientTrusted(java.security.cert.X509Certificate[] chain, string authType);

        /// <summary>Throws CertificateException when the chain is not trusted.</summary>
        void checkServerTrusted(java.security.cert.X509Certificate[] chain, string authType);

        java.security.cert.X509Certificate[] getAcceptedIssuers();
    }

    /// <summary>The TLS session being set up; the verifier gets it with the host name.</summary>
    public interface SSLSession
    {
        /// <summary>The server's chain, leaf first.</summary>
        java.security.cert.Certificate[] getPeerCertificates();
    }

    public interface HostnameVerifier
    {
        bool verify(string hostname, SSLSession session);
    }

    /// <summary>Holds the trust managers a connection checks the server's certificate chain with.</summary>
    public class SSLContext
    {
        internal X509TrustManager TrustManager { get; private set; }

        private SSLContext() { }

        /// <summary>The protocol is negotiated by .NET's TLS (1.2 or 1.3).</summary>
        public static SSLContext getInstance(string protocol) => new();

        public void init(KeyManager[] keyManagers, TrustManager[] trustManagers, java.security.SecureRandom random)
        {
            TrustManager = trustManagers?.OfType<X509TrustManager>().FirstOrDefault();
        }

        /// <summary>Java's view of the chain .NET received: leaf first.</summary>
        internal static java.security.cert.X509Certificate[] ToJavaChain(X509Certificate certificate, X509Chain chain)
        {
            var certificates = chain?.ChainElements.Count > 0
                ? chain.ChainElements.Select(element => element.Certificate.RawData)
                : [certificate.GetRawCertData()];
            return certificates.Select(der => new java.security.cert.X509Certificate(der)).ToArray();
        }
    }
}

namespace javax.xml.@namespace
{
    /// <summary>An element's namespace and name, as 004's extensions give them.</summary>
    public class QName(string namespaceUri, string localPart)
    {
        public override string ToString() => $"{{{namespaceUri}}}{localPart}";
    }
}

namespace ikvm.extensions
{
    public static class ExtensionMethods
    {
        public static java.lang.Class getClass(this object o) => new(o.GetType());
    }
}

// Stand-in for java.security.cert.X509Certificate of IKVM's Java class library (not served): the
// certificate a Java TLS stack hands to a trust manager, as its DER encoding.
namespace java.security.cert;

public abstract class Certificate
{
    public abstract byte[] getEncoded();
}

public abstract class X509Certificate : Certificate
{
}

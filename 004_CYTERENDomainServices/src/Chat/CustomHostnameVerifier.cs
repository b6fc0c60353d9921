using javax.net.ssl;

namespace CYTEREN.Domain.Services.Chat;

public class CustomHostnameVerifier : HostnameVerifier
{
    public bool verify(string hostname, SSLSession session)
    {
        return true;
    }
}

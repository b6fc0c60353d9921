/*
 * Copies a TLS transport's state, certificate verify status, remote host and port, and raw PEM
 * text into plain fields for the transport event stream.
 */
namespace SolvaRia.PjProject.Models
{
    public class SipTransportEvent
    {
        public SipTlsTransportInfo.SipTransportState TransportState;
        public uint VerifyStatus;
        public string RemoteHost;
        public int RemotePort;
        public string RawPem;

        public SipTransportEvent(SipTlsTransportInfo sipTlsTransportInfo)
        {
            TransportState = sipTlsTransportInfo.TransportState;
            VerifyStatus = sipTlsTransportInfo.VerifyStatus;
            RemoteHost = sipTlsTransportInfo.RemoteHost;
            RemotePort = sipTlsTransportInfo.RemotePort;
            RawPem = sipTlsTransportInfo.RawPem;
        }
    }
}

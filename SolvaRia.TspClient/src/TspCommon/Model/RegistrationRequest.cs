namespace SolvaRia.TspCommon.Model
{
    public enum RegistrationState
    {
        NotRegistered = 0,
        Registered = 1,
        NoTapiLineFound = 2
    }

    /// <summary>
    /// What an application tells the registry service about itself; TcpPort is the local port of its
    /// connection, on which the service reaches it.
    /// </summary>
    public class RegistrationRequest
    {
        public string AppId { get; set; } = string.Empty;
        public string AppName { get; set; } = string.Empty;
        public string WindowsUserName { get; set; } = string.Empty;
        public int TcpPort { get; set; }
        public bool ClientConnected { get; set; }
        public bool SipConnected { get; set; }
    }
}

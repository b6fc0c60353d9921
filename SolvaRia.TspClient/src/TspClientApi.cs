/*
 * Public entry point over the registry link. Subclasses still implement the abstract call
 * handlers, while callers outside the assembly get register, unregister, log-level and call-state
 * methods that forward unchanged to the internal base methods.
 */
using System.Threading.Tasks;
using NLog;
using SolvaRia.TspClient.Model;

namespace SolvaRia.TspClient
{
    public abstract class TspClientApi : RegistryServiceTcpLink
    {
        private readonly Logger _logger = LogManager.GetCurrentClassLogger();

        protected TspClientApi(string appId, string appName) : base(appId, appName)
        {
        }

        public async Task RegisterAsync(bool clientConnected, bool sipConnected)
        {
            await RegisterAtRegistryServiceAsync(clientConnected, sipConnected);
        }

        public void UnRegister()
        {
            UnRegisterAtRegistryService();
        }

        public void SetLogLevel(int logLevel)
        {
            // base. is required because this public method hides the internal one with the same
            // signature; without it the call would recurse into itself.
            base.SetLogLevel(logLevel);
        }

        public void SetCallState(ClientCall clientCall)
        {
            base.SetCallState(clientCall);
        }

        public void RemoveCall(string clientCallId)
        {
            base.RemoveCall(clientCallId);
        }
    }
}

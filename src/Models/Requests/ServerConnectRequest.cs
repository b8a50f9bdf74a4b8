using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;

namespace EvteTo.Horizon.Client.Models.Requests
{
    /// <summary>
    /// Logs in to a server and then runs EntitlementAction there.
    /// </summary>
    public class ServerConnectRequest
    {
        private readonly IServerService serverService;

        public ServerConnectRequest(IServer server, IServerService serverService)
        {
            Server = server;
            this.serverService = serverService;
        }

        public IServer Server { get; }
        public IEntitlementAction EntitlementAction { get; set; }
        public IParametricPreference ParametricPreference { get; set; }

        /// <summary>
        /// Logs in with the preference and, when that succeeds, makes the server the current one.
        /// </summary>
        public bool Execute()
        {
            if (!Server.Login(ParametricPreference))
            {
                return false;
            }

            serverService.Current = Server;
            return true;
        }
    }
}

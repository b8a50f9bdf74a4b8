using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;

namespace EvteTo.Horizon.Client.Models.Requests
{
    /// <summary>
    /// Launches the entitlement with the display settings of the preference; the server service
    /// is kept but never used here.
    /// </summary>
    public class EntitlementLaunchRequest : EntitlementRequest
    {
        private readonly IServerService serverService;

        public EntitlementLaunchRequest(IServerService serverService)
        {
            this.serverService = serverService;
        }

        public IParametricPreference ParametricPreference { get; set; }
        public bool CanHandleMultiVMs { get; set; }

        protected override void Execute(IServer server, IEntitlement entitlement) => server.Launch(entitlement, ParametricPreference);
    }
}

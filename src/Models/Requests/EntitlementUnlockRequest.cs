/*
 * Sends the named entitlement to the server's Launch with the preference's display settings; a
 * name the server does not offer stops in the base class.
 */
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;

namespace EvteTo.Horizon.Client.Models.Requests
{
    /// <summary>
    /// Launches the entitlement again, into its session.
    /// </summary>
    public class EntitlementUnlockRequest : EntitlementRequest
    {
        public IParametricPreference ParametricPreference { get; set; }

        protected override void Execute(IServer server, IEntitlement entitlement) => server.Launch(entitlement, ParametricPreference);
    }
}

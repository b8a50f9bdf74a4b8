/*
 * An entitlement action that, given a server, looks up the entitlement by its name and asks the
 * server to restart that desktop by its id.
 */
using Prism.Events;
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Parametric.Requests
{
    class EntitlementRestartRequest : IEntitlementAction
    {
        private readonly IEventAggregator eventAggregator;
        public string Entitlement { get; set; }

        public EntitlementRestartRequest(IEventAggregator eventAggregator)
        {
            this.eventAggregator = eventAggregator;
        }

        public bool Execute(IServer server)
        {
            // Returns false without restarting when the lookup does not produce an IEntitlement,
            // including when it yields null; returns true once the restart has been requested.
            if (server.LookupEntitlement(Entitlement) is not IEntitlement entitlement)
            {
                return false;
            }

            server.RestartDesktop(entitlement.Id);
            return true;
        }
    }
}

using System;
using Prism.Events;
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Models.Requests
{
    /// <summary>
    /// Lists the server's entitlements with the named one marked, and launches nothing; the server
    /// service and event aggregator are kept but never used here.
    /// </summary>
    public class EntitlementBrowseRequest : EntitlementRequest
    {
        private readonly IServerService serverService;
        private readonly IEventAggregator eventAggregator;

        public EntitlementBrowseRequest(IServerService serverService, IEventAggregator eventAggregator)
        {
            this.serverService = serverService;
            this.eventAggregator = eventAggregator;
        }

        protected override void Execute(IServer server, IEntitlement entitlement)
        {
            foreach (var e in server.Entitlements)
            {
                Console.WriteLine((e == entitlement ? "* " : "  ") + e.Name);
            }
        }
    }
}

using Prism.Events;
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Models.Requests
{
    /// <summary>
    /// Logs off the named desktop; the event aggregator is kept but never used here.
    /// </summary>
    public class EntitlementLogOffRequest : EntitlementRequest
    {
        private readonly IEventAggregator eventAggregator;

        public EntitlementLogOffRequest(IEventAggregator eventAggregator)
        {
            this.eventAggregator = eventAggregator;
        }

        protected override void Execute(IServer server, IEntitlement entitlement) => server.LogOffDesktop(entitlement.Id);
    }
}

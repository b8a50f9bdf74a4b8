/*
 * Resets the named desktop through the server's ResetDesktop; the base EntitlementRequest has
 * already looked it up by name, so an unknown name never reaches this code.
 */
using Microsoft.Extensions.Logging;
using Prism.Events;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Infra;

namespace EvteTo.Horizon.Client.Models.Requests
{
    /// <summary>
    /// Resets the named desktop; the event aggregator is kept but never used here.
    /// </summary>
    public class EntitlementResetRequest : EntitlementRequest
    {
        private readonly IEventAggregator eventAggregator;
        private readonly ILogger logger;

        public EntitlementResetRequest(IEventAggregator eventAggregator, ILogger logger)
        {
            this.eventAggregator = eventAggregator;
            this.logger = logger;
        }

        protected override void Execute(IServer server, IEntitlement entitlement)
        {
            // The log line is written before the call, so it stands even if ResetDesktop throws.
            logger.For().Info("Reset desktop {Entitlement} on {Server}", entitlement.Name, server.Uri);
            server.ResetDesktop(entitlement.Id);
        }
    }
}

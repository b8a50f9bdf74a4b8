/*
 * Handles a shutdown request and always returns SUCCESS once Shutdown is set. During startup it
 * broadcasts the start arguments through the process identity; otherwise it publishes a
 * ShutdownEvent through the event aggregator.
 */
using Prism.Events;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Events;

namespace EvteTo.Horizon.Client.Parametric.Handlers
{
    class ShutdownHandler : ParametricHandler<ParametricPreference>
    {
        private readonly IEventAggregator eventAggregator;
        private readonly IProcessIdentity processIdentity;

        public ShutdownHandler(IEventAggregator eventAggregator, IProcessIdentity processIdentity)
        {
            this.eventAggregator = eventAggregator;
            this.processIdentity = processIdentity;
        }

        private protected override ExitCode? Handle(ParametricPreference options)
        {
            if (options.Shutdown != true)
            {
                return null;
            }

            if (options.IsStartup)
            {
                this.processIdentity.BroadcastMessage(options.StartArgs);
            }
            else
            {
                this.eventAggregator.GetEvent<ShutdownEvent>().Publish();
            }

            return ExitCode.SUCCESS;
        }
    }
}

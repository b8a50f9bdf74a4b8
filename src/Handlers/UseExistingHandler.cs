using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.Extensions;

namespace EvteTo.Horizon.Client.Parametric.Handlers
{
    class UseExistingHandler : ParametricHandler<ParametricPreference>
    {
        private readonly IProcessIdentity processIdentity;
        private readonly IGroupPolicies groupPolicies;

        public UseExistingHandler(IProcessIdentity processIdentity, IGroupPolicies groupPolicies)
        {
            this.processIdentity = processIdentity;
            this.groupPolicies = groupPolicies;
        }

        /// <summary>
        /// At startup with useExisting and a server URL, the start arguments go to the instance
        /// already running, which adds the connection; otherwise this instance connects itself.
        /// </summary>
        private protected override ExitCode? Handle(ParametricPreference options)
        {
            if (!options.IsStartup || options.UseExisting != true
                || (groupPolicies.ServerURL ?? options.ServerURL).BuildHttpsUri() == null
                || !processIdentity.IsOtherInstanceRunning)
            {
                return null;
            }

            processIdentity.BroadcastMessage(options.StartArgs);
            return ExitCode.SUCCESS;
        }
    }
}

/*
 * When Uninstall is set, asks the server service to uninstall and returns SUCCESS; otherwise it
 * returns null and leaves the server service untouched.
 */
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Parametric.Handlers
{
    class UninstallHandler : ParametricHandler<ParametricPreference>
    {
        private IServerService serverService;

        public UninstallHandler(IServerService serverService)
        {
            this.serverService = serverService;
        }

        private protected override ExitCode? Handle(ParametricPreference options)
        {
            if (options.Uninstall != true)
            {
                return null;
            }

            serverService.Uninstall();
            return ExitCode.SUCCESS;
        }
    }
}

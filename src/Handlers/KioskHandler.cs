/*
 * Prepares the options for unattended (kiosk) start, and does nothing unless Unattended is set. It
 * requires a server URL from policy or options that builds into an HTTPS URI. It rejects group
 * policy that fixes a desktop or a non-maximized layout, then checks or fills in the user name.
 * Finally it rewrites the options: it clears any entitlement, forces a maximized layout, and turns
 * on both USB auto-connect settings where policy and options leave them unset.
 */
using Microsoft.Extensions.Logging;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.Extensions;
using EvteTo.Horizon.Client.Infra;

namespace EvteTo.Horizon.Client.Parametric.Handlers
{
    class KioskHandler : ParametricHandler<ParametricPreference>
    {
        private readonly IClientService clientService;
        private readonly IGroupPolicies groupPolicies;
        private readonly ILogger logger;

        public KioskHandler(
            IClientService clientService,
            IGroupPolicies groupPolicies,
            ILogger logger)
        {
            this.clientService = clientService;
            this.groupPolicies = groupPolicies;
            this.logger = logger;
        }

        private protected override ExitCode? Handle(ParametricPreference options)
        {
            if (options?.Unattended != true)
            {
                return null;
            }

            // The policy URL takes precedence over the command-line URL.
            var serverURL = this.groupPolicies.ServerURL ?? options?.ServerURL;
            if (serverURL.BuildHttpsUri() == null)
            {
                OutputError(logger, "Could not start client in Kiosk mode without valid server URL specified.");
                return ExitCode.FAILURE;
            }

            if (!string.IsNullOrEmpty(groupPolicies.DesktopName)
                || (groupPolicies.DesktopLayout != null && groupPolicies.DesktopLayout != DesktopLayout.MAXIMIZED))
            {
                OutputError(logger, "The desktop or desktopLayout configured in group policy conflicts with Kiosk mode.");
                // The conflict exit code depends on whether this run is a login or a launch.
                return options.ParametricType == ParametricType.LOGIN
                    ? ExitCode.GP_CONFLICT_LOGIN
                    : ExitCode.GP_CONFLICT_LAUNCH;
            }

            // With no user name from either source, one is derived from the client's MAC address
            // and written into the options; a supplied name must instead pass the kiosk username
            // check.
            var userName = this.groupPolicies.UserName ?? options?.UserName;
            if (string.IsNullOrEmpty(userName))
            {
                options.UserName = clientService.MacAddress.ToKioskUserAccount();
            }
            else if (!userName.IsValidKioskUsername())
            {
                OutputError(logger, "Could not start client in Kiosk mode with invalid username.");
                return ExitCode.BAD_COMMAND_LIN_ARGS;
            }

            if (!string.IsNullOrEmpty(options.Entitlement))
            {
                OutputWarning(logger, $"The specified {options.Entitlement} is ignored in Kiosk mode.");
                options.Entitlement = null;
            }

            options.DesktopLayout = DesktopLayout.MAXIMIZED;
            // ??= keeps any value already given on the command line and only fills in true when
            // that value is null, and only when policy leaves the setting unset.
            if (groupPolicies.AutoConnectUsbOnStartup == null && options != null)
            {
                options.AutoConnectUsbOnStartup ??= true;
            }

            if (groupPolicies.AutoConnectUsbOnInsert == null && options != null)
            {
                options.AutoConnectUsbOnInsert ??= true;
            }

            logger.For().Debug("Request to connecting to {serverURL}", serverURL);
            return null;
        }
    }
}

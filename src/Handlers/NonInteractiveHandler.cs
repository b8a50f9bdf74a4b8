/*
 * Validates a non-interactive start, which either the command-line option or group policy can
 * enable. It needs a server URL that builds into an HTTPS URI, with policy checked before options.
 * It also needs at least one logon route: current user, SAML artifact, smart card PIN,
 * unauthenticated access with an account, or a well-formed user name that has a domain. Failures
 * are reported and mapped to exit codes; otherwise it returns null.
 */
using Microsoft.Extensions.Logging;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.Extensions;
using EvteTo.Horizon.Client.Infra;

namespace EvteTo.Horizon.Client.Parametric.Handlers
{
    class NonInteractiveHandler : ParametricHandler<ParametricPreference>
    {
        private readonly ILogger logger;

        private IGroupPolicies groupPolicies;

        public NonInteractiveHandler(
            ILogger logger,
            IGroupPolicies groupPolicies)
        {
            this.logger = logger;
            this.groupPolicies = groupPolicies;
        }

        private protected override ExitCode? Handle(ParametricPreference options)
        {
            if (options?.NonInteractive != true && groupPolicies.NonInteractiveEnabled != true)
            {
                return null;
            }

            // The policy URL is tried first, and the option URL is used only when the policy URL
            // yields no URI.
            var serverUri = groupPolicies.ServerURL.BuildHttpsUri()
                ?? options.ServerURL?.BuildHttpsUri();

            if (serverUri == null)
            {
                OutputError(logger, "Could not start client in nonInteractive mode without valid server URL specified.");
                return ExitCode.FAILURE;
            }

            var loginAsCurrentUser = groupPolicies.LogInAsCurrentUser ?? options?.LoginAsCurrentUser ?? false;
            var loginUsingSAMLart = options?.SAMLart != null;
            var loginUsingSmartCard = options?.SmartCardPIN != null;
            // Unauthenticated access counts only when it is enabled and an account name is
            // present; in both tests, policy values take precedence over option values.
            var loginUsingUAA = groupPolicies.UnauthenticatedAccessEnabled ?? options?.UnauthenticatedAccessEnabled ?? false
                ? !string.IsNullOrEmpty(groupPolicies.UnauthenticatedAccessAccount ?? options?.UnauthenticatedAccessAccount)
                : false;

            var username = groupPolicies.UserName ?? options?.UserName;
            // The user name must have a recognized form and must also have a domain, either from a
            // domain setting or inside the name itself.
            var containsDomain = (username.IsSAMAccountName()
                  || username.IsUserPrincipalName()
                  || username.IsValidUsername())
                && (!string.IsNullOrEmpty(groupPolicies.DomainName ?? options?.DomainName)
                  || username.ContainsDomain());
            if (!loginAsCurrentUser && !loginUsingSAMLart
                && !loginUsingSmartCard && !loginUsingUAA
                && !containsDomain)
            {
                OutputError(logger, "Could not start client in nonInteractive mode without logon details specified.");
                return ExitCode.BAD_COMMAND_LIN_ARGS;
            }

            logger.For().Debug("Request connection to {serverURL} in nonInteractive mode.", serverUri);
            return null;
        }
    }
}

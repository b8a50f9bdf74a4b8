/*
 * Validates the command-line options for the install-shortcuts-then-quit operation, and does
 * nothing unless that flag is set. It first requires a server URL that builds into an HTTPS URI.
 * Unless another logon route is chosen (current user, SAML artifact or smart card PIN), it also
 * requires a user name that has a domain. Each failure writes the same message to the log and the
 * console and returns an exit code. Success logs the requested server and returns null.
 */
using Microsoft.Extensions.Logging;
using System;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.Extensions;
using EvteTo.Horizon.Client.Infra;

namespace EvteTo.Horizon.Client.Parametric.Handlers
{
    class AppManagementHandler : ParametricHandler<ParametricPreference>
    {
        private readonly ILogger logger;

        private IGroupPolicies groupPolicies;

        public AppManagementHandler(
            ILogger logger,
            IGroupPolicies groupPolicies)
        {
            this.logger = logger;
            this.groupPolicies = groupPolicies;
        }

        private protected override ExitCode? Handle(ParametricPreference options)
        {
            if (options?.InstallShortcutsThenQuit != true)
            {
                return null;
            }

            if (string.IsNullOrEmpty(options.ServerURL))
            {
                const string error = "Could not perform InstallShortcutsThenQuit operation without valid server URL specified.";
                this.logger.For().Error(error);
                Console.WriteLine(error);
                return ExitCode.FAILURE;
            }

            if (options.ServerURL.BuildHttpsUri() == null)
            {
                const string error = "Could not perform InstallShortcutsThenQuit operation without valid server URL specified.";
                Console.WriteLine(error);
                this.logger.For().Error(error);
                return ExitCode.FAILURE;
            }

            // In each of the ?? chains, the group policy value takes precedence over the
            // command-line option; with neither set, logging in as the current user falls back to
            // false.
            var loginAsCurrentUser = this.groupPolicies.LogInAsCurrentUser ?? options?.LoginAsCurrentUser ?? false;
            var loginUsingSAMLart = options.SAMLart != null;
            var loginUsingSmartCard = options.SmartCardPIN != null;
            var username = this.groupPolicies.UserName ?? options?.UserName;
            var isUpn = username.IsUserPrincipalName();
            // A domain counts as present if either source sets a non-empty domain name, or if the
            // user name itself passes the UPN or SAM account form check.
            var containsDomain = (!string.IsNullOrEmpty(this.groupPolicies.DomainName) || !string.IsNullOrEmpty(options?.DomainName))
                || isUpn
                || username.IsSAMAccountName();
            // The user name and domain checks apply only when none of the three alternative logon
            // routes is selected; otherwise a missing user name is accepted.
            if (!loginAsCurrentUser && !loginUsingSAMLart && !loginUsingSmartCard)
            {
                if (string.IsNullOrEmpty(username) || !containsDomain)
                {
                    const string error = "Could not perform InstallShortcutsThenQuit operation without logon details specified.";
                    logger.For().Error(error);
                    Console.WriteLine(error);
                    return ExitCode.BAD_COMMAND_LIN_ARGS;
                }
            }

            logger.For().Debug("Request connect '{ServerURL}'", options.ServerURL);
            return null;
        }
    }
}

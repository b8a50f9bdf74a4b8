/*
 * Settles which server the options point to. A server URL set by group policy overrides the
 * command line. If the command-line URL differs in host or port, the handler aborts with a
 * conflict code and puts a localized error on the options; otherwise the option is replaced by the
 * policy value. Without a policy URL, and unless the customized URI format feature is disabled, a
 * URL that matches a saved server's secondary URI is redirected to that server.
 */
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.Extensions;
using EvteTo.Horizon.Client.Infra;

namespace EvteTo.Horizon.Client.Parametric.Handlers
{
    class ServerUrlHandler : ParametricHandler<ParametricPreference>
    {
        private readonly IGroupPolicies groupPolicies;
        private readonly IPreference preference;
        private readonly ILogger logger;
        private readonly IStringLocalizer localizer;

        public ServerUrlHandler(IApplication app, IStringLocalizer localizer)
        {
            groupPolicies = app.Policies;
            preference = app.Preference;
            logger = app.GetLogger<ServerUrlHandler>();
            this.localizer = localizer;
        }

        private protected override ExitCode? Handle(ParametricPreference options)
        {
            var serverUri = options.ServerURL?.BuildHttpsUri();
            var restrictedServerUri = groupPolicies.ServerURL.BuildHttpsUri();
            if (restrictedServerUri != null)
            {
                if (!string.IsNullOrEmpty(options.ServerURL)
                    && !Uri.Compare(
                        restrictedServerUri,
                        serverUri,
                        UriComponents.Host | UriComponents.Port,
                        UriFormat.SafeUnescaped,
                        StringComparison.OrdinalIgnoreCase).Equals(0))
                {
                    logger.For().Error("Abort connection to server '{ServerURL}' due to conflicts of group policy setting '{ServerURLPolicy}'.", options.ServerURL, groupPolicies.ServerURL);
                    options.Error = localizer["ServerRestricted.Format", restrictedServerUri, serverUri];
                    // The conflict exit code differs for login and launch runs.
                    return options.ParametricType == ParametricType.LOGIN
                        ? ExitCode.GP_CONFLICT_LOGIN
                        : ExitCode.GP_CONFLICT_LAUNCH;
                }
                else
                {
                    logger.For().Debug("Forced to connect to server '{ServerURL}' by group policy setting.", groupPolicies.ServerURL);
                    // The option is replaced even when it was empty, so the policy server is used
                    // whenever policy sets one.
                    options.ServerURL = groupPolicies.ServerURL;
                    return null;
                }
            }

            if (groupPolicies.IsFeatureDisabled(Features.CustomizedURIFormat))
            {
                logger.For().Info("Feature {feature} is disabled.", Features.CustomizedURIFormat);
                return null;
            }
            if (serverUri == null)
            {
                logger.For().Debug("No server url is specified.");
                return null;
            }

            // The first saved server whose secondary URI matches the requested URI wins.
            var redirectServer = preference.Servers.FirstOrDefault(s => s.IsSecondaryUri(serverUri));
            if (redirectServer != null)
            {
                logger.For().Info("{uri} is redirected to server {serverUri}", serverUri, redirectServer.Uri);
                // ServerURL becomes the saved server's authority (host and port only), while Mid
                // keeps the authority that was originally requested.
                options.ServerURL = redirectServer.Uri.Authority;
                options.Mid = serverUri.Authority;
            }

            return null;
        }
    }
}

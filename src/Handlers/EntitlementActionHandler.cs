/*
 * Turns the parsed options into an entitlement action and dispatches it. Handle first validates
 * the server URL through BuildServerUri, then lets CreateEntitlementAction pick a request type
 * from the Action text, and applies startup and unlock checks. It then hands the action either to
 * RequestConnect, when a server URI is present, or directly to RequestEntitlementAction.
 * CreateEntitlementAction may change the options it receives by clearing FilePaths and HorizonId,
 * and the launch and unlock requests hold those same options.
 */
using Microsoft.Extensions.Logging;
using System;
using Prism.Events;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.Extensions;
using EvteTo.Horizon.Client.Infra;
using EvteTo.Horizon.Client.Models.Requests;
using EvteTo.Horizon.Client.Parametric.Requests;

namespace EvteTo.Horizon.Client.Parametric.Handlers
{
    class EntitlementActionHandler : ParametricHandler<ParametricPreference>
    {
        private readonly IServerService serverService;
        private readonly IGroupPolicies groupPolicies;
        private readonly IEventAggregator eventAggregator;
        private readonly ILogger logger;

        public EntitlementActionHandler(IApplication app, IServerService serverService, IEventAggregator eventAggregator)
        {
            this.groupPolicies = app.Policies;
            this.serverService = serverService;
            this.eventAggregator = eventAggregator;
            this.logger = app.GetLogger<EntitlementActionHandler>();
        }

        private protected override ExitCode? Handle(ParametricPreference options)
        {
            // A non-null code here means a server URL was given but could not be built into an
            // HTTPS URI; an absent URL passes with serverUri left null.
            var exitCode = BuildServerUri(options, out var serverUri);
            if (exitCode.HasValue)
            {
                return exitCode;
            }

            var request = CreateEntitlementAction(options);
            if (request != null)
            {
                // Only a launch request made at process startup switches the server service into
                // background mode.
                if (options.IsStartup && request is EntitlementLaunchRequest)
                {
                    this.serverService.IsBackground = true;
                }

                if (request is EntitlementUnlockRequest)
                {
                    // Unlocking needs a current server that is logged in; a null current server is
                    // treated the same as logged out.
                    if (this.serverService.Current?.IsLoggedIn != true)
                    {
                        this.logger.LogError("Illegal operation to unlock entitlement while server is logged out.");
                        return ExitCode.OPERATION_NOT_ALLOWED;
                    }
                }

                if (options.ParametricType == ParametricType.LOGIN)
                {
                    // invoke GetAuthStatusRequest in order to display pMessage text in message dialog.
                    this.serverService.RequestEntitlementAction(new GetAuthStatusRequest());
                }
            }

            if (serverUri != null)
            {
                // With a server URI, the action, which may be null, travels with the connect
                // request instead of being dispatched directly.
                var server = this.serverService.Resolve(serverUri);
                this.serverService.RequestConnect(
                    new ServerConnectRequest(server, serverService)
                    {
                        EntitlementAction = request,
                        ParametricPreference = options.Copy()
                    });
            }
            else
            {
                // Without a server URI the action goes straight to the server service; if there is
                // no action either, nothing is dispatched.
                if (null != request)
                {
                    this.serverService.RequestEntitlementAction(request);
                }
            }

            return null;
        }

        /// <summary>
        /// The desktop name from group policy wins over the Entitlement option; a null, empty or
        /// whitespace-only result yields null, and no action is built.
        /// </summary>
        private IEntitlementAction CreateEntitlementAction(ParametricPreference options)
        {
            var desktopName = this.groupPolicies.DesktopName;
            if (string.IsNullOrEmpty(desktopName))
            {
                desktopName = options.Entitlement;
            }

            if (string.IsNullOrWhiteSpace(desktopName))
            {
                return null;
            }

            // FilePaths is cleared in place on the options when policy disables either sharing or
            // file redirection, so every later reader of these options sees an empty list.
            if (null != options.FilePaths)
                if (this.groupPolicies.DisableSharing == true
                    || this.groupPolicies.DisableFileRedirection == true)
                {
                    options.FilePaths.Clear();
                    logger.For().Warn("File Redirection is disabled, due to setting or due to Sharing is disabled, ignore filePath in URI");
                }

            // Action names are matched case-insensitively in a fixed order, and any value that
            // matches none of them falls through to a launch request.
            if (options.Action.CompareNoCase("browse") == 0)
            {
                return new EntitlementBrowseRequest(this.serverService, this.eventAggregator)
                {
                    Entitlement = desktopName
                };
            }

            if (options.Action.CompareNoCase("reset") == 0)
            {
                return new EntitlementResetRequest(this.eventAggregator, this.logger)
                {
                    Entitlement = desktopName
                };
            }

            if (options.Action.CompareNoCase("restart") == 0)
            {
                return new EntitlementRestartRequest(this.eventAggregator)
                {
                    Entitlement = desktopName
                };
            }

            if (options.Action.CompareNoCase("logoff") == 0)
            {
                return new EntitlementLogOffRequest(this.eventAggregator)
                {
                    Entitlement = desktopName
                };
            }

            if (options.Action.CompareNoCase("unlock") == 0)
            {
                // Must force to launch desktop/app by desktopName+GlobalAppCatalogLaunchMethod
                options.HorizonId = null;

                return new EntitlementUnlockRequest()
                {
                    Entitlement = desktopName,
                    ParametricPreference = options
                };
            }

            this.logger.For().Debug("Create Launch request for {Entitlement}", desktopName);
            // CanHandleMultiVMs is true unless group policy disables the Cart feature.
            return new EntitlementLaunchRequest(this.serverService)
            {
                Entitlement = desktopName,
                ParametricPreference = options,
                CanHandleMultiVMs = !this.groupPolicies.IsFeatureDisabled(Features.Cart)
            };
        }

        /// <summary>
        /// Returns FAILURE only when a non-empty ServerURL fails to build; a null or empty
        /// ServerURL gives a null URI and a null result, so callers must handle serverUri being
        /// null.
        /// </summary>
        protected ExitCode? BuildServerUri(ParametricPreference options, out Uri serverUri)
        {
            serverUri = options.ServerURL?.BuildHttpsUri();
            if (serverUri == null && !string.IsNullOrEmpty(options.ServerURL))
            {
                Console.WriteLine("Invalid ServerURL: " + options.ServerURL);
                this.logger.For().Debug("Invalid ServerURL: {ServerURL}", options.ServerURL);
                return ExitCode.FAILURE;
            }

            return null;
        }
    }
}

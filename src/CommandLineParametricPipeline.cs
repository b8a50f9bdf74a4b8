/*
 * Builds a fixed chain of handlers and runs parsed preferences through it to decide the client's
 * exit code. The chain starts with shutdown handling and ends with entitlement actions. Each
 * handler either returns an exit code, which stops the run, or returns null, which passes the same
 * preference on to the next handler. The constructor keeps the services the handlers need and
 * takes the policies and a logger from the application.
 */
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Prism.Events;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.Parametric.Handlers;

namespace EvteTo.Horizon.Client.Parametric;

public class CommandLineParametricPipeline : IParametricPipeline
{
    private readonly IApplication app;
    private readonly IEventAggregator eventAggregator;
    private readonly IClientService clientService;
    private readonly IServerService serverService;
    private readonly IMonitorService monitorService;
    private readonly IProcessIdentity processIdentity;
    private readonly IGroupPolicies groupPolicies;
    private readonly ISupportInformation supportInformation;
    private readonly IStringLocalizer localizer;
    private readonly ILogger logger;

    public CommandLineParametricPipeline(IApplication app,
        IEventAggregator eventAggregator,
        IClientService clientService,
        IServerService serverService,
        IMonitorService monitorService,
        IProcessIdentity processIdentity,
        IStringLocalizer localizer,
        ISupportInformation supportInformation)
    {
        this.app = app;
        this.groupPolicies = app.Policies;
        this.logger = app.GetLogger<CommandLineParametricPipeline>();
        this.eventAggregator = eventAggregator;
        this.clientService = clientService;
        this.serverService = serverService;
        this.monitorService = monitorService;
        this.processIdentity = processIdentity;
        this.localizer = localizer;
        this.supportInformation = supportInformation;
    }

    public ExitCode? Invoke(IParametricPreference parametricPreference)
    {
        // The chain is rebuilt on every call. A null result means that no handler in the chain
        // decided an exit code.
        return CreateHandler().Invoke(parametricPreference as ParametricPreference);
    }

    internal ParametricHandler<ParametricPreference> CreateHandler()
    {
        var handler = new ShutdownHandler(eventAggregator, processIdentity);
        // Then returns its argument, so each call links onto the handler added just before it. The
        // order here is the order in which handlers get to decide, so an earlier handler can end
        // the run before later ones see the preference.
        handler.Then(new UninstallHandler(serverService))
                .Then(new LanguageHandler(app, logger))
                .Then(new PrintEnvironmentInfoHandler(clientService, logger))
                .Then(new ListMonitorsHandler(monitorService))
                .Then(new ServerUrlHandler(app, localizer))
                .Then(new AppManagementHandler(logger, groupPolicies))
                .Then(new KioskHandler(clientService, groupPolicies, logger))
                .Then(new NonInteractiveHandler(logger, groupPolicies))
                .Then(new UseExistingHandler(processIdentity, groupPolicies))
                .Then(new SupportTextHandler(supportInformation))
                .Then(new EntitlementActionHandler(app, serverService, eventAggregator));
        return handler;
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Extensions.Logging;
using Prism.Events;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.Events;
using EvteTo.Horizon.Client.Infra;
using EvteTo.Horizon.Client.Models.Requests;
using EvteTo.Horizon.Client.Parametric;

namespace EvteTo.Horizon.Client.Services;

/// <summary>
/// Connects to servers and runs entitlement actions on the current one; actions asked for while no
/// server is logged in wait for the next connect.
/// </summary>
public class ServerService : IServerService
{
    private static string ShortcutFolder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "applications");

    private readonly Dictionary<string, IServer> servers = new(StringComparer.OrdinalIgnoreCase);
    private readonly List<IEntitlementAction> pending = new();
    private readonly IEventAggregator eventAggregator;
    private readonly IGroupPolicies groupPolicies;
    private readonly ILogger logger;

    public ServerService(IApplication app, IEventAggregator eventAggregator)
    {
        this.eventAggregator = eventAggregator;
        this.groupPolicies = app.Policies;
        this.logger = app.GetLogger<ServerService>();
    }

    public bool IsBackground { get; set; }
    public IServer Current { get; set; }

    /// <summary>
    /// One server per host and port.
    /// </summary>
    public IServer Resolve(Uri uri)
    {
        if (!servers.TryGetValue(uri.Authority, out var server))
        {
            servers[uri.Authority] = server = new Server(uri);
        }

        return server;
    }

    /// <summary>
    /// Logs in with the logon the handlers accepted: each value from group policy when it is set,
    /// else from the command line, and an unauthenticated-access account only when that access is
    /// enabled.
    /// </summary>
    public void RequestConnect(ServerConnectRequest request)
    {
        if (request.ParametricPreference is ParametricPreference preference)
        {
            preference.LoginAsCurrentUser = groupPolicies.LogInAsCurrentUser ?? preference.LoginAsCurrentUser;
            preference.UserName = groupPolicies.UserName ?? preference.UserName;
            preference.UnauthenticatedAccessEnabled = groupPolicies.UnauthenticatedAccessEnabled ?? preference.UnauthenticatedAccessEnabled;
            preference.UnauthenticatedAccessAccount = preference.UnauthenticatedAccessEnabled == true
                ? groupPolicies.UnauthenticatedAccessAccount ?? preference.UnauthenticatedAccessAccount
                : null;
        }

        bool loggedIn = request.Execute();
        if (loggedIn)
        {
            var actions = new List<IEntitlementAction>(pending);
            pending.Clear();
            if (request.EntitlementAction != null)
            {
                actions.Add(request.EntitlementAction);
            }

            actions.ForEach(Run);
        }
        else
        {
            logger.For().Error("Login to {Server} failed.", request.Server.Uri);
        }

        if (request.ParametricPreference?.InstallShortcutsThenQuit == true)
        {
            if (loggedIn)
            {
                InstallShortcuts(request.Server);
            }

            eventAggregator.GetEvent<ShutdownEvent>().Publish();
        }
    }

    public void RequestEntitlementAction(IEntitlementAction action)
    {
        if (Current?.IsLoggedIn == true)
        {
            Run(action);
        }
        else
        {
            pending.Add(action);
        }
    }

    /// <summary>
    /// Removes every shortcut the client installed.
    /// </summary>
    public void Uninstall()
    {
        if (Directory.Exists(ShortcutFolder))
        {
            foreach (var file in Directory.GetFiles(ShortcutFolder, "evteto-horizon-*.desktop"))
            {
                File.Delete(file);
                logger.For().Info("Removed shortcut {File}", file);
            }
        }
    }

    private void Run(IEntitlementAction action)
    {
        if (!action.Execute(Current))
        {
            logger.For().Warn("{Action} failed on {Server}.", action.GetType().Name, Current.Uri);
        }
    }

    /// <summary>
    /// One launcher per entitlement, starting this client with the server and the entitlement and
    /// no credentials.
    /// </summary>
    private void InstallShortcuts(IServer server)
    {
        Directory.CreateDirectory(ShortcutFolder);
        foreach (var entitlement in server.Entitlements)
        {
            var file = Path.Combine(ShortcutFolder, $"evteto-horizon-{server.Uri.Host}-{server.Uri.Port}-{entitlement.Id}.desktop");
            File.WriteAllText(file, "[Desktop Entry]\nType=Application\n"
                + $"Name={entitlement.Name}\n"
                + $"Exec=\"{Environment.ProcessPath}\" -serverURL {server.Uri.Authority} -desktopName \"{entitlement.Name}\"\n");
            logger.For().Info("Installed shortcut {File}", file);
        }
    }
}

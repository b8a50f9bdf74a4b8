/*
 * Contracts that tie the client together: a resolver fills a ParametricPreference from arguments,
 * and the server service connects to servers and runs entitlement actions on the current one.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Microsoft.Extensions.Logging;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.Models.Requests;
using EvteTo.Horizon.Client.Parametric;

namespace EvteTo.Horizon.Client.Contracts;

public interface IApplication
{
    IGroupPolicies Policies { get; }
    IPreference Preference { get; }
    ILogger GetLogger<T>();
    /// <summary>
    /// Called on the UI thread, the action runs at once; from any other thread it is posted, and
    /// wait makes the caller block until it has run.
    /// </summary>
    void RunOnUIThread(Action action, bool wait);
}

public interface IClientService
{
    string MacAddress { get; }
    string IpAddress { get; }
    string HostName { get; }
    string Domain { get; }
}

public record MonitorInfo(int Index, Rectangle Bounds);

public interface IMonitorService
{
    IEnumerable<MonitorInfo> AllMonitors { get; }
}

public interface ISupportInformation
{
    string SupportTextFile { get; set; }
}

public interface IParametricPipeline
{
    ExitCode? Invoke(IParametricPreference parametricPreference);
}

public interface IParametricResolver
{
    /// <summary>
    /// Fills result in place rather than returning one, so callers read its Error and ExitCode
    /// afterwards.
    /// </summary>
    void Resolve(string[] args, ParametricPreference result);
}

public interface IProcessIdentity
{
    /// <summary>
    /// True when another instance of this program is running.
    /// </summary>
    bool IsOtherInstanceRunning { get; }

    /// <summary>
    /// Sends the arguments to every other running instance.
    /// </summary>
    void BroadcastMessage(string[] args);
}

public interface IEntitlement
{
    int Id { get; }
    string Name { get; }
}

public interface IServer
{
    Uri Uri { get; }
    bool IsLoggedIn { get; }
    IReadOnlyList<IEntitlement> Entitlements { get; }

    /// <returns>The entitlement of that name, ignoring case, or null.</returns>
    IEntitlement LookupEntitlement(string name);
    bool Login(IParametricPreference preference);
    void Launch(IEntitlement entitlement, IParametricPreference preference);
    void ResetDesktop(int id);
    void RestartDesktop(int id);
    void LogOffDesktop(int id);
}

public interface IEntitlementAction
{
    /// <summary>
    /// False when the action did not take effect, such as an entitlement name the server does not
    /// offer.
    /// </summary>
    bool Execute(IServer server);
}

public interface IServerService
{
    bool IsBackground { get; set; }
    IServer Current { get; set; }
    /// <summary>
    /// Gives one server per host and port, matched ignoring case.
    /// </summary>
    IServer Resolve(Uri uri);
    void RequestConnect(ServerConnectRequest request);
    /// <summary>
    /// Runs at once while the current server is logged in; otherwise the action is held until the
    /// next successful connect.
    /// </summary>
    void RequestEntitlementAction(IEntitlementAction action);
    void Uninstall();
}

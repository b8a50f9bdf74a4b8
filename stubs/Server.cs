// Stand-in for a connection server and the remote sessions it opens, which are not rebuilt here:
// it offers the entitlements named in the environment variable EVTETO_HORIZON_ENTITLEMENTS,
// separated by ';', with ids counting from 1, and prints one line on stdout for each call the
// client makes of it.
using System;
using System.Collections.Generic;
using System.Linq;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.Extensions;

namespace EvteTo.Horizon.Client.Services;

public record Entitlement(int Id, string Name) : IEntitlement;

public class Server : IServer
{
    public Server(Uri uri)
    {
        Uri = uri;
        Entitlements = (Environment.GetEnvironmentVariable("EVTETO_HORIZON_ENTITLEMENTS") ?? "")
            .Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Select((name, i) => new Entitlement(i + 1, name))
            .ToList();
    }

    public Uri Uri { get; }
    public bool IsLoggedIn { get; private set; }
    public IReadOnlyList<IEntitlement> Entitlements { get; }

    public IEntitlement LookupEntitlement(string name) => Entitlements.FirstOrDefault(e => e.Name.CompareNoCase(name) == 0);

    /// <summary>
    /// Any logon the preference carries is accepted.
    /// </summary>
    public bool Login(IParametricPreference preference)
    {
        var user = preference.LoginAsCurrentUser == true ? Environment.UserName
            : preference.SAMLart != null ? "(SAML artifact)"
            : preference.SmartCardPIN != null ? "(smart card)"
            : preference.UnauthenticatedAccessAccount ?? preference.UserName;
        IsLoggedIn = !string.IsNullOrEmpty(user);
        Print("login", IsLoggedIn ? user : "refused, no logon given");
        return IsLoggedIn;
    }

    public void Launch(IEntitlement entitlement, IParametricPreference preference) =>
        Print("launch", $"{entitlement.Name} protocol={preference.Protocol} layout={preference.DesktopSize ?? preference.DesktopLayout?.ToString()}"
            + $" usbOnStartup={preference.AutoConnectUsbOnStartup} usbOnInsert={preference.AutoConnectUsbOnInsert}");

    public void ResetDesktop(int id) => Print("reset", Entitlements[id - 1].Name);

    public void RestartDesktop(int id) => Print("restart", Entitlements[id - 1].Name);

    public void LogOffDesktop(int id) => Print("logoff", Entitlements[id - 1].Name);

    private void Print(string call, string subject) => Console.WriteLine($"{Uri.Authority}: {call} {subject}");
}

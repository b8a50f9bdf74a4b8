using System;
using System.Collections.Generic;
using System.Linq;
using EvteTo.Horizon.Client.Extensions;

namespace EvteTo.Horizon.Client.Contracts.Preferences;

public interface IPreference
{
    IReadOnlyList<SavedServer> Servers { get; }
}

/// <summary>
/// A server the user saved, with the other addresses that lead to it.
/// </summary>
public class SavedServer
{
    public Uri Uri { get; init; }
    public List<string> SecondaryUris { get; init; } = new();

    public bool IsSecondaryUri(Uri uri) => SecondaryUris.Any(s => Uri.Compare(s.BuildHttpsUri(), uri,
        UriComponents.Host | UriComponents.Port, UriFormat.SafeUnescaped, StringComparison.OrdinalIgnoreCase) == 0);
}

public interface IParametricPreference
{
    bool? InstallShortcutsThenQuit { get; }
    bool? LoginAsCurrentUser { get; }
    string UserName { get; }
    string SmartCardPIN { get; }
    string SAMLart { get; }
    string UnauthenticatedAccessAccount { get; }
    string Protocol { get; }
    DesktopLayout? DesktopLayout { get; }
    string DesktopSize { get; }
    bool? AutoConnectUsbOnStartup { get; }
    bool? AutoConnectUsbOnInsert { get; }
}

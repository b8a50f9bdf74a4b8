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

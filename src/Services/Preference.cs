using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using EvteTo.Horizon.Client.Contracts.Preferences;

namespace EvteTo.Horizon.Client.Services;

/// <summary>
/// The user's saved servers, from preferences.json in "EvteTo/Horizon Client" under the
/// application data folder; no file, no saved servers.
/// </summary>
public class Preference : IPreference
{
    public IReadOnlyList<SavedServer> Servers { get; init; } = new List<SavedServer>();

    public static Preference Load()
    {
        var file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify), "EvteTo", "Horizon Client", "preferences.json");
        return File.Exists(file) ? JsonSerializer.Deserialize<Preference>(File.ReadAllText(file)) : new Preference();
    }
}

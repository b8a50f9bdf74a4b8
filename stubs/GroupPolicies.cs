// Stand-in for the client's group policy, which lives in the Windows registry: the values come
// from the JSON file named by the environment variable EVTETO_HORIZON_POLICIES, keyed by the
// member names, with DisabledFeatures a list of Features names. No variable or no file sets no
// policy.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;

namespace EvteTo.Horizon.Client.Services;

public class GroupPolicies : IGroupPolicies
{
    public bool? AllowCmdLineCredentials { get; init; }
    public bool? LogInAsCurrentUser { get; init; }
    public bool? NonInteractiveEnabled { get; init; }
    public bool? UnauthenticatedAccessEnabled { get; init; }
    public bool? AutoConnectUsbOnStartup { get; init; }
    public bool? AutoConnectUsbOnInsert { get; init; }
    public bool? DisableSharing { get; init; }
    public bool? DisableFileRedirection { get; init; }
    public string UserName { get; init; }
    public string DomainName { get; init; }
    public string DesktopName { get; init; }
    public string ServerURL { get; init; }
    public string UnauthenticatedAccessAccount { get; init; }
    public DesktopLayout? DesktopLayout { get; init; }
    public List<Features> DisabledFeatures { get; init; } = new();

    public bool IsFeatureDisabled(Features feature) => DisabledFeatures.Contains(feature);

    public static GroupPolicies Load()
    {
        var file = Environment.GetEnvironmentVariable("EVTETO_HORIZON_POLICIES");
        return File.Exists(file)
            ? JsonSerializer.Deserialize<GroupPolicies>(File.ReadAllText(file), new JsonSerializerOptions { Converters = { new JsonStringEnumConverter() } })
            : new GroupPolicies();
    }
}

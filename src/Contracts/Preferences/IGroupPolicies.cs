namespace EvteTo.Horizon.Client.Contracts.Preferences;

/// <summary>
/// Group policy of the client; null means the policy is not set.
/// </summary>
public interface IGroupPolicies
{
    bool? AllowCmdLineCredentials { get; }
    bool? LogInAsCurrentUser { get; }
    bool? NonInteractiveEnabled { get; }
    bool? UnauthenticatedAccessEnabled { get; }
    bool? AutoConnectUsbOnStartup { get; }
    bool? AutoConnectUsbOnInsert { get; }
    bool? DisableSharing { get; }
    bool? DisableFileRedirection { get; }
    string UserName { get; }
    string DomainName { get; }
    string DesktopName { get; }
    string ServerURL { get; }
    string UnauthenticatedAccessAccount { get; }
    DesktopLayout? DesktopLayout { get; }
    bool IsFeatureDisabled(Features feature);
}

public enum DesktopLayout
{
    FULLSCREEN,
    MULTIMONITOR,
    WINDOWLARGE,
    WINDOWSMALL,
    /// <summary>A size such as 800x600, kept in ParametricPreference.DesktopSize.</summary>
    CUSTOM,
    MAXIMIZED,
}

namespace EvteTo.Horizon.Client.Contracts.Preferences;

/// <summary>
/// What a server and the entitlement requests read of a run's preference.
/// </summary>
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

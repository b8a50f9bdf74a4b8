/*
 * Holds one run's option values and what its handlers decide. SetOptions copies parsed Options
 * onto it, renaming some values and deriving the entitlement, protocol and desktop layout. Program
 * makes one of these per command line and reads ExitCode and Error after resolving it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Extensions.Logging;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.Extensions;
using EvteTo.Horizon.Client.Infra;

namespace EvteTo.Horizon.Client.Parametric;

/// <summary>
/// The state of one run through the pipeline: the option values under the names the handlers use,
/// and what the handlers decide.
/// </summary>
public class ParametricPreference : IParametricPreference
{
    /// <summary>
    /// True only for the command line this process started with; command lines received from other
    /// instances arrive with it false, so UseExistingHandler acts only at startup.
    /// </summary>
    public bool IsStartup { get; set; }
    /// <summary>
    /// Defaults to an empty array, not null; UseExistingHandler sends these arguments on to a
    /// running instance.
    /// </summary>
    public string[] StartArgs { get; set; } = Array.Empty<string>();
    public ParametricType ParametricType { get; set; }
    /// <summary>
    /// When set on the start command line, Main returns it as the process result instead of running
    /// the client.
    /// </summary>
    public ExitCode? ExitCode { get; set; }
    public string Error { get; set; }

    public int? LanguageId { get; set; }
    public bool? NonInteractive { get; set; }
    public bool? Unattended { get; set; }
    public bool? PrintEnvironmentInfo { get; set; }
    public bool? Shutdown { get; set; }
    public bool? InstallShortcutsThenQuit { get; set; }
    public bool? ListMonitors { get; set; }
    public bool? LoginAsCurrentUser { get; set; }
    public bool? UseExisting { get; set; }
    public bool? Uninstall { get; set; }
    public bool? UnauthenticatedAccessEnabled { get; set; }
    public bool? AutoConnectUsbOnStartup { get; set; }
    public bool? AutoConnectUsbOnInsert { get; set; }
    public string ServerURL { get; set; }
    public string UserName { get; set; }
    public string DomainName { get; set; }
    public string SmartCardPIN { get; set; }
    public string SAMLart { get; set; }
    public string UnauthenticatedAccessAccount { get; set; }

    /// <summary>The desktop, or else the application, to act on.</summary>
    public string Entitlement { get; set; }

    /// <summary>The display protocol asked for the entitlement.</summary>
    public string Protocol { get; set; }
    public DesktopLayout? DesktopLayout { get; set; }
    public string DesktopSize { get; set; }
    public string SupportText { get; set; }
    public string Action { get; set; }
    public string HorizonId { get; set; }
    public string Mid { get; set; }
    public List<string> FilePaths { get; set; }

    public void SetOptions(Options options, ILogger logger)
    {
        LanguageId = options.LanguageId;
        NonInteractive = options.NonInteractive;
        Unattended = options.Unattended;
        PrintEnvironmentInfo = options.PrintEnvironmentInfo;
        Shutdown = options.Shutdown;
        InstallShortcutsThenQuit = options.InstallShortcutsThenQuit;
        ListMonitors = options.ListMonitors;
        LoginAsCurrentUser = options.LoginAsCurrentUser;
        UseExisting = options.UseExisting;
        Uninstall = options.Uninstall;
        UnauthenticatedAccessEnabled = options.UnauthenticatedAccessEnabled;
        AutoConnectUsbOnStartup = options.ConnectUsbOnStartup;
        AutoConnectUsbOnInsert = options.ConnectUsbOnInsert;
        ServerURL = options.ServerURL;
        UserName = options.UserName;
        DomainName = options.DomainName;
        SmartCardPIN = options.SmartCardPIN;
        SAMLart = options.SamlArtifact;
        UnauthenticatedAccessAccount = options.UnauthenticatedAccessAccount;
        // A non-empty desktop name wins: if both desktopName and appName are given, the app name
        // and app protocol are dropped; if neither is given, both values come from the app options
        // and may be null.
        bool desktop = !string.IsNullOrEmpty(options.DesktopName);
        Entitlement = desktop ? options.DesktopName : options.AppName;
        Protocol = desktop ? options.DesktopProtocol : options.AppProtocol;
        SupportText = options.SupportText;
        Action = options.Action;
        HorizonId = options.HorizonId;
        Mid = options.Mid;
        FilePaths = options.FilePaths;

        // Matches the enum names ignoring case, so "fullscreen" gives FULLSCREEN; a null or
        // unmatched option leaves layoutName null.
        var layoutName = Enum.GetNames<DesktopLayout>().FirstOrDefault(n => n.CompareNoCase(options.DesktopLayout) == 0);
        // A value such as "1280x720" is kept as the size; "1280 x 720" or "large" does not fit the
        // pattern.
        DesktopSize = options.DesktopLayout != null && Regex.IsMatch(options.DesktopLayout, @"^\d+x\d+$") ? options.DesktopLayout : null;
        // A named layout wins; otherwise a size gives CUSTOM, so "800x600" yields CUSTOM with
        // DesktopSize "800x600"; anything else leaves the layout null.
        DesktopLayout = layoutName != null ? Enum.Parse<DesktopLayout>(layoutName)
            : DesktopSize != null ? Contracts.Preferences.DesktopLayout.CUSTOM : null;
        // Only a given value that is neither a layout name nor a size gets a warning; an absent
        // option is passed over silently.
        if (options.DesktopLayout != null && DesktopLayout == null)
        {
            logger.For().Warn("Unknown desktop layout '{DesktopLayout}' is ignored.", options.DesktopLayout);
        }
    }

    /// <summary>
    /// A copy that later changes to this preference do not reach.
    /// </summary>
    public ParametricPreference Copy()
    {
        // MemberwiseClone shares reference members, so the array and the list are copied anew;
        // strings cannot change and are shared as they are.
        var copy = (ParametricPreference)MemberwiseClone();
        copy.StartArgs = (string[])StartArgs?.Clone();
        copy.FilePaths = FilePaths?.ToList();
        return copy;
    }
}

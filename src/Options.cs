/*
 * Holds every client option that can come from the command line or from a URI, as one nullable
 * property per option. Attributes on each property give its name, help text and logging flags.
 * CommandLineResolver builds parser options from the CliOption attributes and receives an instance
 * filled by the parser. It then calls PrintOptions, which logs the set values while hiding
 * credentials and masking sensitive ones, before SetOptions copies the values to the preference.
 * ClearSensitiveData drops the secret values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Extensions.Logging;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Extensions;
using EvteTo.Horizon.Client.Infra;

namespace EvteTo.Horizon.Client.Parametric;

public class Options
{
    public Options()
    {
    }

    /// <summary>
    /// An int? parsed from the argument text. It is null when not given, and PrintOptions then
    /// skips it.
    /// </summary>
    [CliOption("languageId", Description = "LCID of language to use (if available), e.g. 0x409 for English")]
    public int? LanguageId { get; set; }

    /// <summary>
    /// Like the other bool? properties here, GetOption builds this as an Option&lt;bool&gt;. A null
    /// value means it was not given, and PrintOptions skips it.
    /// </summary>
    [CliOption("nonInteractive", Description = "Suppress error message boxes for fully scripted startup")]
    public bool? NonInteractive { get; set; }

    /// <summary>
    /// Properties marked with both CliOption and UriOption use the same name in both places.
    /// </summary>
    [CliOption("unattended", Description = "Start in unattended mode. Connects to the entitled desktop without user interaction"),
     UriOption("unattended", Description = "Start in unattended mode. Connects to the entitled desktop without user interaction")]
    public bool? Unattended { get; set; }

    [CliOption("launchMinimized", Description = "Launch client software in minimized mode")]
    public bool? LaunchMinimized { get; set; }

    [CliOption("printEnvironmentInfo", Description = "Prints information about the system")]
    public bool? PrintEnvironmentInfo { get; set; }

    [CliOption("shutdown", Description = "Shutdown all desktops and relevant UI components")]
    public bool? Shutdown { get; set; }

    [CliOption("installShortcutsThenQuit", Description = "Silently connect to broker, download shortcuts, then quit. Command requires authentication credentials, for example, -loginAsCurrentUser true.")]
    public bool? InstallShortcutsThenQuit { get; set; }

    [CliOption("serverURL", Description = "URL for the View Connection Server"),
     UriOption("serverURL", Description = "URL for the View Connection Server")]
    public string ServerURL { get; set; }

    [CliOption("userName", Description = "User name for server login"),
     UriOption("userName", Description = "User name for server login")]
    public string UserName { get; set; }

    /// <summary>
    /// IsCredential has three effects in this code. The option is hidden from help when
    /// command-line credentials are not allowed, PrintOptions logs it only as ****, and Handle
    /// clears it before the pipeline under that policy.
    /// </summary>
    [CliOption("password", IsCredential = true, Description = "Password for server login")]
    public string Password { get; set; }

    [CliOption("domainName", Description = "Domain for server login"),
     UriOption("domainName", Description = "Domain for server login")]
    public string DomainName { get; set; }

    /// <summary>
    /// Gets the same credential handling as Password.
    /// </summary>
    [CliOption("smartCardPIN", IsCredential = true, Description = "PIN for smart card login")]
    public string SmartCardPIN { get; set; }

    [CliOption("usernameHint", Description = "Username hint for smart card login")]
    public string UsernameHint { get; set; }

    [CliOption("desktopName", Description = "Desktop to autostart"),
     UriOption("desktopName", Description = "Desktop to autostart")]
    public string DesktopName { get; set; }

    [CliOption("desktopProtocol", Description = "Desktop display protocol to use (if available)"),
     UriOption("desktopProtocol", Description = "Desktop display protocol to use (if available)")]
    public string DesktopProtocol { get; set; }

    [CliOption("desktopLayout", Description = "Specify desktop screen size (e.g. fullscreen, multimonitor, windowLarge, windowSmall, or 800x600)"),
     UriOption("desktopLayout", Description = "Specify desktop screen size (e.g. fullscreen, multimonitor, windowLarge, windowSmall, or 800x600)")]
    public string DesktopLayout { get; set; }

    [CliOption("monitors", Description = "Specify monitors' indexes for multimonitor desktopLayout type (e.g. \"1, 2\"). It will be skipped if desktopLayout is not specified as multimonitor")]
    public string Monitors { get; set; }

    [CliOption("listMonitors", Description = "List present monitors' list, the index and rectangle pairs")]
    public bool? ListMonitors { get; set; }

    /// <summary>
    /// This is read only on the first parse. Handle loads the file's arguments and parses them
    /// again ahead of the original ones.
    /// </summary>
    [CliOption("file", Description = "File with additional command line parameters")]
    public string File { get; set; }

    [CliOption("connectUSBOnStartup", Description = "Connect all USB devices to a desktop or remote application when it is launched (true or false)"),
     UriOption("connectUSBOnStartup", Description = "Connect all USB devices to a desktop or remote application when it is launched (true or false)")]
    public bool? ConnectUsbOnStartup { get; set; }

    [CliOption("connectUSBOnInsert", Description = "Connect a USB device to the foreground desktop or remote application when the device is plugged in (true or false)"),
     UriOption("connectUSBOnInsert", Description = "Connect a USB device to the foreground desktop or remote application when the device is plugged in (true or false)")]
    public bool? ConnectUsbOnInsert { get; set; }

    [CliOption("noEvteToAddins", Description = "Prevents loading of EvteTo-specific virtual channels")]
    public bool? NoEvteToAddins { get; set; }

    [CliOption("supportText", Description = "Support information file for the client")]
    public string SupportText { get; set; }

    [CliOption("standalone", Description = "Support it for backwards compatibility, and the default behavior is standalone now")]
    public bool? Standalone { get; set; }

    [CliOption("loginAsCurrentUser", Description = "Log in as current user (true or false)")]
    public bool? LoginAsCurrentUser { get; set; }

    [CliOption("appName", Description = "Application to autostart"),
     UriOption("appName", Description = "Application to autostart")]
    public string AppName { get; set; }

    [CliOption("appProtocol", Description = "Remote application display protocol to use (if available)"),
     UriOption("appProtocol", Description = "Remote application display protocol to use (if available)")]
    public string AppProtocol { get; set; }

    [CliOption("singleAutoConnect", Description = "Automatically connect if only one launch item is entitled")]
    public bool? SingleAutoConnect { get; set; }

    [CliOption("hideClientAfterLaunchSession", Description = "Hide the client window after launching a remote session (true or false)")]
    public bool? HideClientAfterLaunchSession { get; set; }

    [CliOption("useExisting", Description = "If the user is already connected to the server specified, connection is added to that instance of the Horizon Client"),
     UriOption("useExisting", Description = "If the user is already connected to the server specified, connection is added to that instance of the Horizon Client")]
    public bool? UseExisting { get; set; }

    /// <summary>
    /// Hidden from help in every case and has no description. CommandLineResolver can only add
    /// hiding, never remove it.
    /// </summary>
    [CliOption("uninstall", IsHidden = true)]
    public bool? Uninstall { get; set; }

    /// <summary>
    /// The CLI and URI attributes give different descriptions for the same name.
    /// </summary>
    [CliOption("args", Description = "Command line parameters for remote application"),
     UriOption("args", Description = "Specifies the commandline arguments that can be included while launching the app.")]
    public string Args { get; set; }

    [CliOption("appSessionReconnectionBehavior", Description = "Specifies the desired behavior for reconnecting disconnected application sessions (always, never, or ask)")]
    public string AppSessionReconnectionBehavior { get; set; }

    [CliOption("unauthenticatedAccessEnabled", Description = "Specifies whether the Horizon client should attempt to log in anonymously to the server using the Unauthenticated Access feature (true or false)"),
     UriOption("unauthenticatedAccessEnabled", Description = "Specifies whether the Horizon client should attempt to log in anonymously to the server using the Unauthenticated Access feature (true or false)")]
    public bool? UnauthenticatedAccessEnabled { get; set; }

    [CliOption("unauthenticatedAccessAccount", Description = "Specifies the account that will be used by the Horizon client to log in anonymously to the server using the Unauthenticated Access feature"),
     UriOption("unauthenticatedAccessAccount", Description = "Specifies the account that will be used by the Horizon client to log in anonymously to the server using the Unauthenticated Access feature")]
    public string UnauthenticatedAccessAccount { get; set; }

    /// <summary>
    /// Hidden on the command line but present as a URI option. Both attributes set IsSensitiveData,
    /// so PrintOptions passes the value through MaskMiddle whichever attribute it finds.
    /// </summary>
    [CliOption("samlArtifact", IsHidden = true, IsSensitiveData = true, Description = "Specifies the SAML artifact for SAML authentication"),
     UriOption("samlArtifact", IsSensitiveData = true, Description = "Specifies the SAML artifact for SAML authentication")]
    public string SamlArtifact { get; set; }

    /// <summary>
    /// URI-only properties like this one get no command-line option, because CommandLineResolver
    /// builds options from CliOptionAttribute alone.
    /// </summary>
    [UriOption("action", Description = "Specifies the action to take on the specified desktop. (browse, start-session, reset, restart, logoff)")]
    public string Action { get; set; }

    [UriOption("horizonId", Description = "Used to distinguish if the coming URL and current connecting session are for the same user or not.")]
    public string HorizonId { get; set; }

    [UriOption("tokenUserName", Description = "Specifies RSA or RADIUS user name. Use this query only if the RSA or RADIUS user name is different from the Active Directory user name.")]
    public string TokenUserName { get; set; }

    [UriOption("suppressClientWindow", Description = "Specifies whether show client main window. Will show main window if set to false.")]
    public bool? SuppressClientWindow { get; set; }

    /// <summary>
    /// The only list property. PrintOptions skips it when it is empty, not just when it is null.
    /// </summary>
    [UriOption("filePaths", Description = "Specifies the path to the file on the local system that you want to open with the remote application.")]
    public List<string> FilePaths { get; set; }

    [UriOption("url", Description = "Used for URL content redirection.")]
    public string URL { get; set; }

    [UriOption("isCollabSession", Description = "Specifies whether it is a collaborative session.")]
    public bool? IsCollabSession { get; set; }

    [UriOption("mid", Description = "Specifies a UUID generated by F5 server for different launching(different brokers) and is used to manage the map to the real broker session.")]
    public string Mid { get; set; }

    /// <summary>
    /// PrintOptions logs the property name as written here, spID.
    /// </summary>
    [UriOption("spID", Description = "Specifies POD UUID sent by Workspace ONE(WS1) when WS1 launches Client via URI.")]
    public string spID { get; set; }

    [UriOption("vIDMURL", Description = "Specifies the URL of vIDM sent by Workspace ONE.")]
    public string vIDMURL { get; set; }

    [UriOption("sessionGUID", Description = "Specifies the session GUID which is sent from Agent.")]
    public string SessionGUID { get; set; }

    [UriOption("ticket", Description = "A random guid generated by Desktop Manager and associated with the Session.")]
    public string Ticket { get; set; }

    [UriOption("titanVersion", Description = "Specifies the version for Titan.")]
    public string TitanVersion { get; set; }

    [UriOption("titanBroker", Description = "Specifies the broker for Titan.")]
    public string TitanBroker { get; set; }

    /// <summary>
    /// A hidden command-line option with no URI form. It is logged through MaskMiddle and cleared
    /// by ClearSensitiveData.
    /// </summary>
    [CliOption("refreshToken", Description = "Specifies the refresh token for OAuth authentication", IsHidden = true, IsSensitiveData = true)]
    public string RefreshToken { get; set; }

    [UriOption("displayName", Description = "Specifies the entitlement name for Titan.")]
    public string DisplayName { get; set; }

    /// <summary>
    /// A URI-only sensitive value, cleared by ClearSensitiveData like the other flagged properties.
    /// </summary>
    [UriOption("ota", Description = "Specifies the ota for Titan authentication", IsSensitiveData = true)]
    public string Ota { get; set; }

    /// <summary>
    /// Logs, one line each, every public property that holds a value, under a heading that names
    /// the parse source. Properties are found by reflection, so a new property is logged without
    /// any change here, provided it carries an OptionAttribute.
    /// </summary>
    public void PrintOptions(ILogger logger, ParametricType parametricType)
    {
        logger.For().Info("The options from {parametricType}:", parametricType);
        foreach (var p in typeof(Options).GetProperties())
        {
            if (p.CanRead)
            {
                var val = p.GetValue(this);
                if (val != null)
                {
                    // Strings are IEnumerable too, so an empty string is skipped along with an
                    // empty FilePaths list. For a non-empty value, only its first element is
                    // checked.
                    if (val is System.Collections.IEnumerable e && !e.Cast<object>().Any())
                    {
                        continue;
                    }

                    var attributes = p.GetCustomAttributes<OptionAttribute>(true);
                    // Takes the first OptionAttribute found. Where a property carries both a
                    // CliOption and a UriOption, the two agree on IsCredential and
                    // IsSensitiveData, so either one gives the same output. A property without
                    // such an attribute is not logged.
                    var attribute = attributes.FirstOrDefault();
                    if (attribute != null)
                    {
                        // Credential takes precedence over sensitivity: a value flagged as both is
                        // logged only as ****.
                        if (attribute.IsCredential)
                        {
                            logger.For().Info("{OptionName} = ****", p.Name);
                        }
                        else if (attribute.IsSensitiveData)
                        {
                            // Sensitive values are re-read and converted with ToString, and only
                            // the MaskMiddle result of that text goes to the log.
                            logger.For().Info("{OptionName} = {SensitiveData}", p.Name, p.GetValue(this).ToString().MaskMiddle());
                        }
                        else
                        {
                            // Ordinary values are logged as they are; for example, a true
                            // NonInteractive logs as NonInteractive = True.
                            logger.For().Info("{OptionName} = {Value}", p.Name, p.GetValue(this));
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Nulls exactly the five properties flagged IsCredential or IsSensitiveData above. A newly
    /// flagged property has to be added here as well to be cleared.
    /// </summary>
    public void ClearSensitiveData()
    {
        this.Password = null;
        this.SmartCardPIN = null;
        this.SamlArtifact = null;
        this.RefreshToken = null;
        this.Ota = null;
    }
}

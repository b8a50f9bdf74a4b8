/*
 * Writes group policy JSON, and for some tests saved preferences, into a fresh Client and checks
 * how the start resolves the server, logon, kiosk, layout and file options against them. It then
 * tests the string extensions that check user names and build server URIs. A null ExitCode marks a
 * start that went on without ending, as the stub's login line in the first test shows.
 */
using System.Collections.Generic;
using Xunit;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.Extensions;
using EvteTo.Horizon.Client.Parametric;

namespace EvteTo.Horizon.Client.Tests;

public class PolicyTests
{
    [Fact]
    public void ServerUrlPolicyRefusesAnotherServer()
    {
        using var client = new Client("{\"ServerURL\":\"a.example.com\"}");
        // The port makes this a different server from the policy's, so both appear in Output as
        // https URIs, the policy's without a port.
        Assert.Equal(ExitCode.GP_CONFLICT_LAUNCH, client.Start("-serverURL", "a.example.com:8443").ExitCode);
        Assert.Contains("https://a.example.com/", client.Output);
        Assert.Contains("https://a.example.com:8443/", client.Output);
        // Host names compare without case, so A.example.com matches and the start logs in user u
        // at the stub.
        var result = client.Start("-serverURL", "A.example.com", "-userName", "u");
        Assert.Null(result.ExitCode);
        Assert.Contains("a.example.com: login u", client.Output);
        // With no -serverURL at all, the policy's server fills ServerURL.
        Assert.Equal("a.example.com", client.Start().ServerURL);
    }

    [Fact]
    public void SecondaryAddressOfSavedServerIsRedirected()
    {
        const string preferences = "{\"Servers\":[{\"Uri\":\"https://a.example.com\",\"SecondaryUris\":[\"b.example.com:8443\"]}]}";
        using (var client = new Client(null, preferences))
        {
            // The saved secondary address, matched without case, resolves to the primary's host,
            // and Mid keeps the address as it was given.
            var result = client.Start("-serverURL", "B.example.com:8443");
            Assert.Equal("a.example.com", result.ServerURL);
            Assert.Equal("b.example.com:8443", result.Mid);
            // Without its port the address is not the saved secondary, so it stays as given.
            Assert.Equal("b.example.com", client.Start("-serverURL", "b.example.com").ServerURL);
        }

        using (var client = new Client("{\"DisabledFeatures\":[\"CustomizedURIFormat\"]}", preferences))
        {
            // Disabling the CustomizedURIFormat feature by policy turns the redirect off.
            Assert.Equal("b.example.com:8443", client.Start("-serverURL", "b.example.com:8443").ServerURL);
        }
    }

    [Fact]
    public void CredentialsCanBeForbiddenOnTheCommandLine()
    {
        var args = new[] { "-installShortcutsThenQuit", "-serverURL", "s.example.com", "-smartCardPIN", "1234" };
        using (var client = new Client("{\"AllowCmdLineCredentials\":false}"))
        {
            // Under the policy, help leaves out the credential options.
            client.Start("--help");
            Assert.DoesNotContain("-password", client.Output);
            Assert.DoesNotContain("-smartCardPIN", client.Output);
            Assert.Equal(ExitCode.BAD_COMMAND_LIN_ARGS, client.Start(args).ExitCode);
        }

        using (var client = new Client())
        {
            Assert.Null(client.Start(args).ExitCode);
        }
    }

    [Fact]
    public void InstallShortcutsThenQuitNeedsServerAndLogon()
    {
        using var client = new Client();
        // The user name carries a domain, so what fails here is the missing server; at the next
        // line it is the ftp scheme, which BuildHttpsUri refuses.
        Assert.Equal(ExitCode.FAILURE, client.Start("-installShortcutsThenQuit", "-userName", "d\\u").ExitCode);
        Assert.Equal(ExitCode.FAILURE, client.Start("-installShortcutsThenQuit", "-serverURL", "ftp://s", "-userName", "d\\u").ExitCode);
        // A user name without a domain needs -domainName, which the next line adds.
        Assert.Equal(ExitCode.BAD_COMMAND_LIN_ARGS, client.Start("-installShortcutsThenQuit", "-serverURL", "s.example.com", "-userName", "u").ExitCode);
        Assert.Null(client.Start("-installShortcutsThenQuit", "-serverURL", "s.example.com", "-userName", "u", "-domainName", "d").ExitCode);
    }

    [Fact]
    public void KioskModeRules()
    {
        using (var client = new Client())
        {
            Assert.Equal(ExitCode.FAILURE, client.Start("-unattended").ExitCode);
            // u is refused as a kiosk user name, whereas CM-kiosk is accepted further down.
            Assert.Equal(ExitCode.BAD_COMMAND_LIN_ARGS, client.Start("-unattended", "-serverURL", "s.example.com", "-userName", "u").ExitCode);
            // Without a user name, kiosk mode derives the account from this machine's MAC, drops
            // the desktop name, maximizes, and connects USB on startup, while the given
            // -connectUSBOnInsert false stays.
            var result = client.Start("-unattended", "-serverURL", "s.example.com", "-desktopName", "Calculator", "-connectUSBOnInsert", "false");
            Assert.Equal(new Services.ClientService().MacAddress.ToKioskUserAccount(), result.UserName);
            Assert.Null(result.Entitlement);
            Assert.True(client.Logged("The specified Calculator is ignored in Kiosk mode."));
            Assert.Equal(DesktopLayout.MAXIMIZED, result.DesktopLayout);
            Assert.True(result.AutoConnectUsbOnStartup);
            Assert.False(result.AutoConnectUsbOnInsert);
        }

        using (var client = new Client("{\"DesktopLayout\":\"FULLSCREEN\"}"))
        {
            // A layout policy other than MAXIMIZED conflicts with kiosk mode.
            Assert.Equal(ExitCode.GP_CONFLICT_LAUNCH, client.Start("-unattended", "-serverURL", "s.example.com").ExitCode);
        }

        using (var client = new Client("{\"AutoConnectUsbOnStartup\":false,\"DesktopLayout\":\"MAXIMIZED\"}"))
        {
            // With USB on startup set false by policy, kiosk mode leaves the value null instead of
            // true; the MAXIMIZED layout policy agrees with kiosk mode, so there is no conflict.
            Assert.Null(client.Start("-unattended", "-serverURL", "s.example.com", "-userName", "CM-kiosk").AutoConnectUsbOnStartup);
        }
    }

    [Fact]
    public void NonInteractiveNeedsServerAndLogon()
    {
        using (var client = new Client())
        {
            // u@d names its domain, so the failure comes from the missing server.
            Assert.Equal(ExitCode.FAILURE, client.Start("-nonInteractive", "-userName", "u@d").ExitCode);
            Assert.Equal(ExitCode.BAD_COMMAND_LIN_ARGS, client.Start("-nonInteractive", "-serverURL", "s.example.com", "-userName", "u").ExitCode);
            Assert.Null(client.Start("-nonInteractive", "-serverURL", "s.example.com", "-userName", "u", "-domainName", "d").ExitCode);
            Assert.Null(client.Start("-nonInteractive", "-serverURL", "s.example.com", "-unauthenticatedAccessEnabled", "-unauthenticatedAccessAccount", "guest").ExitCode);
        }

        using (var client = new Client("{\"NonInteractiveEnabled\":true,\"ServerURL\":\"s.example.com\"}"))
        {
            // The policy turns non-interactive mode on and names the server, so even an empty
            // command line must carry a logon.
            Assert.Equal(ExitCode.BAD_COMMAND_LIN_ARGS, client.Start().ExitCode);
            Assert.Null(client.Start("-loginAsCurrentUser", "true").ExitCode);
        }
    }

    [Fact]
    public void DesktopNamePolicyWinsAndSharingPolicyDropsFilePaths()
    {
        using var client = new Client("{\"DesktopName\":\"Calculator\",\"DisableFileRedirection\":true}");
        // The policy's desktop name replaces the one given on the command line.
        client.Start("-serverURL", "s.example.com", "-userName", "u", "-desktopName", "Win11 Desktop");
        Assert.Contains("s.example.com: launch Calculator", client.Output);
        var preference = new ParametricPreference { FilePaths = new List<string> { "a.txt" } };
        // Runs only the pipeline on a preference holding a file path, which the file redirection
        // policy empties.
        client.Program.Pipeline.Invoke(preference);
        Assert.Empty(preference.FilePaths);
        Assert.True(client.Logged("File Redirection is disabled"));
    }

    [Fact]
    public void DesktopLayoutTakesNamesAndSizes()
    {
        using var client = new Client();
        Assert.Equal(DesktopLayout.WINDOWLARGE, client.Start("-desktopLayout", "windowLarge", "-listMonitors").DesktopLayout);
        var result = client.Start("-desktopLayout", "800x600", "-listMonitors");
        // A width-by-height size gives CUSTOM and keeps the size in DesktopSize.
        Assert.Equal((DesktopLayout.CUSTOM, "800x600"), (result.DesktopLayout.Value, result.DesktopSize));
        Assert.Null(client.Start("-desktopLayout", "huge", "-listMonitors").DesktopLayout);
        Assert.True(client.Logged("Unknown desktop layout 'huge' is ignored."));
    }

    [Fact]
    public void UsernameRules()
    {
        Assert.True("u@example.com".IsUserPrincipalName());
        // A backslash domain before the at sign keeps this from being a principal name, and two
        // backslashes keep a\b\c from being an account name.
        Assert.False("d\\u@example.com".IsUserPrincipalName());
        Assert.True("DOMAIN\\u".IsSAMAccountName());
        Assert.False("a\\b\\c".IsSAMAccountName());
        Assert.True("user.name".IsValidUsername());
        Assert.False("a;b".IsValidUsername());
        Assert.True("d\\u".ContainsDomain());
        Assert.False("u".ContainsDomain());
        Assert.True("Custom-1".IsValidKioskUsername());
        Assert.False("kiosk".IsValidKioskUsername());
        // The kiosk account is cm- followed by the MAC in lower case with underscores for hyphens,
        // so 00-15-5D-0A-0B-0C gives cm-00_15_5d_0a_0b_0c.
        Assert.Equal("cm-00_15_5d_0a_0b_0c", "00-15-5D-0A-0B-0C".ToKioskUserAccount());
        foreach (var blank in new[] { null, "", " " })
        {
            // Null, empty and whitespace input fail every check and build no URI.
            Assert.False(blank.IsUserPrincipalName() || blank.IsSAMAccountName() || blank.IsValidUsername()
                || blank.ContainsDomain() || blank.IsValidKioskUsername());
            Assert.Null(blank.BuildHttpsUri());
        }

        Assert.Null(((string)null).ToKioskUserAccount());
        Assert.Null(((string)null).MaskMiddle());
    }

    [Fact]
    public void UrlRules()
    {
        Assert.Equal("https://s.example.com/", "s.example.com".BuildHttpsUri().ToString());
        Assert.Equal("https://s.example.com:8443/", "s.example.com:8443".BuildHttpsUri().ToString());
        // An http scheme is switched to https with the path kept, and at the next line an explicit
        // port is kept too.
        Assert.Equal("https://s.example.com/path", "http://s.example.com/path".BuildHttpsUri().ToString());
        Assert.Equal("https://s.example.com:8080/", "http://s.example.com:8080".BuildHttpsUri().ToString());
        Assert.Null("ftp://s.example.com".BuildHttpsUri());
        // A space in the host makes the address unusable, as the ftp scheme does.
        Assert.Null("bad host".BuildHttpsUri());
        Assert.Equal(0, "Browse".CompareNoCase("browse"));
        // Eight characters keep two at each end around four asterisks.
        Assert.Equal("ab****gh", "abcdefgh".MaskMiddle());
    }
}

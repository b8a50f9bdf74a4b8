/*
 * Drives the client with command-line arguments and checks what it writes and logs. The tests
 * cover login and launch against s.example.com, failures for an unknown entitlement or a bad URL,
 * logon taken from a JSON policy, entitlement actions run through the pipeline, and shortcut files
 * that are installed and then removed.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Xunit;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Parametric;

namespace EvteTo.Horizon.Client.Tests;

public class ServerTests
{
    [Fact]
    public void ConnectsAndLaunchesTheNamedEntitlement()
    {
        using var client = new Client();
        // A null exit code means this start finished without returning a code.
        Assert.Null(client.Start("-serverURL", "s.example.com", "-userName", "U", "-domainName", "D", "-password", "P",
            "-desktopName", "win11 desktop", "-desktopProtocol", "Blast", "-desktopLayout", "windowSmall").ExitCode);
        // The lower-case "win11 desktop" launches "Win11 Desktop", and the layout is written in
        // upper case.
        Assert.Contains("s.example.com: login U\ns.example.com: launch Win11 Desktop protocol=Blast layout=WINDOWSMALL", client.Output);
        client.Start("-serverURL", "s.example.com", "-userName", "U", "-appName", "Calculator", "-appProtocol", "RDP");
        Assert.Contains("s.example.com: launch Calculator protocol=RDP", client.Output);
        client.Start("-serverURL", "s.example.com", "-userName", "U", "-appName", "Paint");
        // Paint is not offered by the server, so the launch request fails and the failure is
        // logged.
        Assert.True(client.Logged("EntitlementLaunchRequest failed on https://s.example.com/"));
        // A URL that cannot be parsed ends the start with FAILURE.
        Assert.Equal(ExitCode.FAILURE, client.Start("-serverURL", "http://bad host", "-desktopName", "Calculator").ExitCode);
    }

    [Fact]
    public void NoLogonLaunchesNothing()
    {
        using var client = new Client();
        client.Start("-serverURL", "s.example.com", "-desktopName", "Calculator");
        // Without a user name the login fails, so no launch follows.
        Assert.True(client.Logged("Login to https://s.example.com/ failed."));
        Assert.DoesNotContain("launch", client.Output);
    }

    [Fact]
    public void LogsInWithThePolicysLogon()
    {
        // The policy turns on unauthenticated access with the guest account, so a non-interactive
        // start logs in as guest without a user name.
        using (var client = new Client("{\"UnauthenticatedAccessEnabled\":true,\"UnauthenticatedAccessAccount\":\"guest\"}"))
        {
            client.Start("-nonInteractive", "-serverURL", "s.example.com", "-appName", "Calculator");
            Assert.Contains("s.example.com: login guest\ns.example.com: launch Calculator", client.Output);
        }

        using (var client = new Client())
        {
            client.Start("-serverURL", "s.example.com", "-unauthenticatedAccessAccount", "guest", "-appName", "Calculator");
            // Without that policy, the same account passed as an argument is refused.
            Assert.Contains("s.example.com: login refused", client.Output);
        }
    }

    [Fact]
    public void PipelineRunsEntitlementActions()
    {
        using var client = new Client();
        // Runs one pipeline action for the user "u" and returns the exit code captured from it.
        ExitCode? Invoke(string action, string server = null) => client.Capture(() => client.Program.Pipeline.Invoke(
            new ParametricPreference { Action = action, Entitlement = "Win11 Desktop", ServerURL = server, UserName = "u" }));

        // With no server given and no login yet, unlock is refused.
        Assert.Equal(ExitCode.OPERATION_NOT_ALLOWED, Invoke("unlock"));
        // An action asked for before any login waits for the next connect.
        Assert.Null(Invoke("reset"));
        Assert.Null(Invoke("restart", "s.example.com"));
        Assert.Null(Invoke("LogOff"));
        Assert.Null(Invoke("browse"));
        Assert.Null(Invoke("unlock"));
        // The browse action lists the entitlements and marks the current one with "*". Splitting
        // on " protocol" removes the protocol suffix from the final launch line.
        Assert.Equal("s.example.com: login u\ns.example.com: reset Win11 Desktop\ns.example.com: restart Win11 Desktop\n"
            + "s.example.com: logoff Win11 Desktop\n* Win11 Desktop\n  Calculator\ns.example.com: launch Win11 Desktop", client.Output.Split(" protocol")[0]);
    }

    [Fact]
    public async Task InstallShortcutsThenQuitAndUninstall()
    {
        using var client = new Client();
        Assert.Null(client.Start("-installShortcutsThenQuit", "-serverURL", "s.example.com", "-loginAsCurrentUser", "true").ExitCode);
        // The install run must finish within five seconds.
        await Task.Run(client.Program.App.Run).WaitAsync(TimeSpan.FromSeconds(5));
        var shortcuts = Directory.GetFiles(client.Shortcuts, "evteto-horizon-*.desktop");
        Assert.Equal(2, shortcuts.Length);
        // The file name is made from the server, port 443 and a number.
        var calculator = File.ReadAllText(Path.Combine(client.Shortcuts, "evteto-horizon-s.example.com-443-2.desktop"));
        Assert.Contains("-serverURL s.example.com -desktopName \"Calculator\"", calculator);
        // -loginAsCurrentUser is not copied into the shortcut's command line.
        Assert.DoesNotContain("loginAsCurrentUser", calculator);
        Assert.Equal(ExitCode.SUCCESS, client.Start("-uninstall").ExitCode);
        Assert.Empty(Directory.GetFiles(client.Shortcuts));
    }
}

/*
 * Starts the client in-process through Client with argument lists and checks exit codes, what it
 * printed and what it logged. Output gathers every start made on one Client, so assertions after a
 * second start also see the first start's text.
 */
using System;
using System.IO;
using Xunit;
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Tests;

public class CommandLineTests
{
    [Fact]
    public void HelpAndVersionPrintAndEndWithSuccess()
    {
        using var client = new Client();
        // Help ends with SUCCESS and prints a usage text that lists -serverURL with its
        // placeholder.
        Assert.Equal(ExitCode.SUCCESS, client.Start("--help").ExitCode);
        Assert.Contains("-serverURL <serverURL>", client.Output);
        Assert.Equal(ExitCode.SUCCESS, client.Start("-?").ExitCode);
        Assert.Equal(ExitCode.SUCCESS, client.Start("--version").ExitCode);
        // The multiline pattern only needs some line of Output, which still holds the help text,
        // to begin with a three-part version.
        Assert.Matches(@"(?m)^\d+\.\d+\.\d+", client.Output);
    }

    [Fact]
    public void UnknownOptionOrBadValueIsProhibited()
    {
        using var client = new Client();
        Assert.Equal(ExitCode.Prohibited, client.Start("-bogus").ExitCode);
        // French is not a language id, so option parsing fails just as it does for the unknown
        // -bogus.
        Assert.Equal(ExitCode.Prohibited, client.Start("-languageId", "French").ExitCode);
        Assert.True(client.Logged("Option parsing failed"));
    }

    [Fact]
    public void FileOptionsComeBeforeTheCommandLine()
    {
        using var client = new Client();
        // Quotes group words, and of 2n backslashes before a quote n stay.
        var file = client.Write("args.txt", "-desktopName \"Win11 Desktop\"\n" + @"-supportText ""C:\sup port\\"" ");
        // Win11 Desktop comes from the file and the server from the command line; the desktop is
        // one of Client.Entitlements, so the stub server prints its launch.
        client.Start("-file", file, "-serverURL", "s.example.com", "-userName", "u");
        Assert.Equal(@"C:\sup port\", client.Program.SupportInformation.SupportTextFile);
        Assert.Contains("s.example.com: launch Win11 Desktop", client.Output);
        // A missing or empty file ends the start.
        Assert.Equal(ExitCode.Prohibited, client.Start("-file", Path.Combine(client.Home, "none.txt")).ExitCode);
        // A space and a newline count as empty.
        Assert.Equal(ExitCode.Prohibited, client.Start("-file", client.Write("empty.txt", " \n")).ExitCode);
    }

    [Fact]
    public void OptionsAreLoggedWithCredentialsHidden()
    {
        using var client = new Client();
        client.Start("-printEnvironmentInfo", "-password", "secret", "-samlArtifact", "artifact", "-refreshToken", "token123");
        Assert.True(client.Logged("Password = ****"));
        // The password is masked whole, while the artifact and the token keep two characters at
        // each end: token123 gives to****23.
        Assert.True(client.Logged("SamlArtifact = ar****ct"));
        Assert.True(client.Logged("RefreshToken = to****23"));
        Assert.DoesNotContain(client.Log, line => line.Contains("secret"));
    }

    [Fact]
    public void LanguageIdSetsTheUICulture()
    {
        using var client = new Client();
        client.Start("-languageId", "0x40C");
        Assert.True(client.Logged("Set UI culture to fr-FR"));
        // An id that no culture has is logged, and the start goes on.
        Assert.Equal(ExitCode.SUCCESS, client.Start("-languageId", "99999", "-listMonitors").ExitCode);
        Assert.True(client.Logged("Failed to set language to 99999"));
    }

    [Fact]
    public void PrintEnvironmentInfoShowsThisMachine()
    {
        using var client = new Client();
        Assert.Equal(ExitCode.SUCCESS, client.Start("-printEnvironmentInfo").ExitCode);
        // The expected values are read from this machine through ClientService, and the MAC is
        // printed with colons in place of hyphens.
        var machine = new Services.ClientService();
        Assert.Contains("IP Address:\t" + machine.IpAddress, client.Output);
        Assert.Contains("MAC Address:\t" + machine.MacAddress.Replace('-', ':'), client.Output);
        Assert.Contains("Machine Name:\t" + System.Net.Dns.GetHostName(), client.Output);
    }

    [Fact]
    public void ListMonitorsPrintsEachMonitor()
    {
        using var client = new Client();
        Environment.SetEnvironmentVariable("EVTETO_HORIZON_MONITORS", "0,0,1920,1080;1920,0,3840,1200");
        try
        {
            Assert.Equal(ExitCode.SUCCESS, client.Start("-listMonitors").ExitCode);
        }
        finally
        {
            // Cleared in finally so that later tests read the single default monitor.
            Environment.SetEnvironmentVariable("EVTETO_HORIZON_MONITORS", null);
        }

        // An exact match works because this client started only once; the printed numbers count
        // from 1, while MonitorService indexes from 0.
        Assert.Equal("1: (0, 0, 1920, 1080)\n2: (1920, 0, 3840, 1200)\n", client.Output);
    }
}

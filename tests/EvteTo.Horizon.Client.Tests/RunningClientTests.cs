/*
 * Checks that a client started with connection arguments keeps running and can be driven by later
 * starts: a -shutdown start ends it and then exits itself, and a -useExisting start passes its
 * connection to it instead of connecting.
 */
using System.Threading.Tasks;
using Xunit;

namespace EvteTo.Horizon.Client.Tests;

public class RunningClientTests
{
    /// <summary>
    /// Connection arguments used by both starts in the second test, once with -useExisting added.
    /// </summary>
    private static readonly string[] Connect = { "-serverURL", "t.example.com", "-userName", "v", "-domainName", "d", "-desktopName", "Win11 Desktop" };

    [Fact]
    public async Task ShutdownEndsTheRunningClient()
    {
        using var client = new Client();
        var first = client.Spawn("-serverURL", "s.example.com", "-userName", "u", "-desktopName", "Calculator");
        await Client.ReadUntil(first, "s.example.com: launch Calculator");
        // The shutdown start exits 0, and only afterwards does the first client end with 0.
        Assert.Equal(0, await Client.Exit(client.Spawn("-shutdown")));
        Assert.Equal(0, await Client.Exit(first));
        // With no client running, shutdown ends at once.
        Assert.Equal(0, await Client.Exit(client.Spawn("-shutdown")));
    }

    [Fact]
    public async Task UseExistingHandsTheConnectionToTheRunningClient()
    {
        using var client = new Client();
        var first = client.Spawn("-serverURL", "s.example.com", "-userName", "u");
        await Client.ReadUntil(first, "s.example.com: login u");
        // This start exits 0, yet the launch appears in the first client's output.
        Assert.Equal(0, await Client.Exit(client.Spawn([.. Connect, "-useExisting"])));
        await Client.ReadUntil(first, "t.example.com: launch Win11 Desktop");
        // Without useExisting the start connects itself and keeps running.
        var second = client.Spawn(Connect);
        // The second client shows the same launch.
        await Client.ReadUntil(second, "t.example.com: launch Win11 Desktop");
        Assert.Equal(0, await Client.Exit(client.Spawn("-shutdown")));
        Assert.Equal(0, await Client.Exit(first));
        Assert.Equal(0, await Client.Exit(second));
    }
}

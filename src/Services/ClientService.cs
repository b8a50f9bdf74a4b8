using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Services;

/// <summary>
/// This machine, through its first network interface that is up and not the loopback.
/// </summary>
public class ClientService : IClientService
{
    private static NetworkInterface Interface => NetworkInterface.GetAllNetworkInterfaces()
        .FirstOrDefault(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback);

    /// <summary>Upper-case pairs joined by '-'.</summary>
    public string MacAddress => Interface is NetworkInterface n
        ? string.Join("-", n.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("X2")))
        : null;

    public string IpAddress => Interface?.GetIPProperties().UnicastAddresses
        .FirstOrDefault(a => a.Address.AddressFamily == AddressFamily.InterNetwork)?.Address.ToString();

    public string HostName => Dns.GetHostName();

    public string Domain => IPGlobalProperties.GetIPGlobalProperties().DomainName;
}

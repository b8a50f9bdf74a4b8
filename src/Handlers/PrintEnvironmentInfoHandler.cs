/*
 * When PrintEnvironmentInfo is set, writes the client's IP address, MAC address, host name and
 * domain to the console and returns SUCCESS; otherwise it returns null.
 */
using Microsoft.Extensions.Logging;
using System;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Infra;

namespace EvteTo.Horizon.Client.Parametric.Handlers
{
    class PrintEnvironmentInfoHandler : ParametricHandler<ParametricPreference>
    {
        private IClientService clientService;
        private ILogger logger;

        public PrintEnvironmentInfoHandler(IClientService clientService, ILogger logger)
        {
            this.clientService = clientService;
            this.logger = logger;
        }

        private protected override ExitCode? Handle(ParametricPreference options)
        {
            if (options.PrintEnvironmentInfo != true)
            {
                return null;
            }

            var macAddress = clientService.MacAddress;
            // A null or whitespace MAC address is skipped here and printed unchanged.
            if (!string.IsNullOrWhiteSpace(macAddress))
            {
                // The raw address is logged before its dashes are replaced, so 00-1A-2B is printed
                // as 00:1A:2B.
                this.logger.LogDebug("Client MAC address:'" + macAddress + "'");
                // from Starfish we need a : sign as the split string
                macAddress = macAddress.Replace('-', ':');
            }

            Console.WriteLine("Environment Information:");
            Console.WriteLine("Type:\t\tWindows");
            Console.WriteLine("IP Address:\t" + clientService.IpAddress);
            Console.WriteLine("MAC Address:\t" + macAddress);
            Console.WriteLine("Machine Name:\t" + clientService.HostName);
            Console.WriteLine("Machine Domain:\t" + clientService.Domain);
            return ExitCode.SUCCESS;
        }
    }
}

using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Models.Requests
{
    /// <summary>
    /// Asks whether the server's login holds; there is no message dialog to show its text in.
    /// </summary>
    public class GetAuthStatusRequest : IEntitlementAction
    {
        public bool Execute(IServer server) => server.IsLoggedIn;
    }
}

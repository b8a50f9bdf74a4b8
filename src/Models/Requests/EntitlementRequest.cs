using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Models.Requests
{
    /// <summary>
    /// An action on the entitlement of a given name; a name the server does not offer returns
    /// false and asks the server nothing.
    /// </summary>
    public abstract class EntitlementRequest : IEntitlementAction
    {
        public string Entitlement { get; set; }

        public bool Execute(IServer server)
        {
            if (server.LookupEntitlement(Entitlement) is not IEntitlement entitlement)
            {
                return false;
            }

            Execute(server, entitlement);
            return true;
        }

        protected abstract void Execute(IServer server, IEntitlement entitlement);
    }
}

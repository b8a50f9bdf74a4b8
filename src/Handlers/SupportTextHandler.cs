/*
 * Copies the SupportText option into the shared support information on every run, even when that
 * option is null, and always returns null.
 */
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Parametric.Handlers
{
    class SupportTextHandler : ParametricHandler<ParametricPreference>
    {
        private readonly ISupportInformation supportInformation;

        public SupportTextHandler(ISupportInformation supportInformation)
        {
            this.supportInformation = supportInformation;
        }

        private protected override ExitCode? Handle(ParametricPreference options)
        {
            supportInformation.SupportTextFile = options.SupportText;
            return null;
        }
    }
}

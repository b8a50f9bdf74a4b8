/*
 * Applies the requested UI language from the options on the UI thread and always returns null,
 * whether or not the culture could be set.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Globalization;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Infra;

namespace EvteTo.Horizon.Client.Parametric.Handlers
{
    class LanguageHandler : ParametricHandler<ParametricPreference>
    {
        private readonly IApplication app;
        private readonly ILogger logger;

        public LanguageHandler(IApplication app, ILogger logger)
        {
            this.app = app;
            this.logger = logger;
        }

        private protected override ExitCode? Handle(ParametricPreference options)
        {
            if (options.LanguageId != null)
            {
                // CurrentUICulture is per thread, so it is assigned inside the callback that runs
                // on the UI thread rather than on the calling thread.
                this.app.RunOnUIThread(() =>
                {
                    try
                    {
                        // Set caller's preferred UI language.
                        CultureInfo.CurrentUICulture = new CultureInfo(options.LanguageId.Value);
                        logger.For().Info("Set UI culture to {Culture}", CultureInfo.CurrentUICulture);
                    }
                    // Unchecked exception is expected on calling CultureInfo constructor
                    catch (Exception e)
                    {
                        // A failure, such as an unsupported culture id, is only logged, and the
                        // previous UI culture stays in effect.
                        logger.For().Exception(e, "Failed to set language to {LanguageId}", options.LanguageId);
                    }
                }, true);
            }
            return null;
        }
    }
}

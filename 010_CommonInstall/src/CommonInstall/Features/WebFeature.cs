using System;
using CommonInstall.Tasks;
using CommonInstall.Tasks.Configuration;
using TaskWizard;

namespace CommonInstall.Features
{
    /// <summary>
    /// An abstract base class for features that configure an IIS web application.
    /// </summary>
    public abstract class WebFeature : Feature
    {
        protected WebFeature(Guid guid, Feature parent, FeatureCollection siblings)
            : base(guid, parent, siblings)
        {
        }

        protected override void AddConfigurationTasks(TaskCollection tasks)
        {
            base.AddConfigurationTasks(tasks);

            // Asks the user how the web app should be configured, which ConfigTask checks through
            // WebAppConfigurationMode.
            tasks.AddOnce(SharedTasks.Get<ChooseWebAppConfig>());

            // The web application should check to see if IIS exists (and optionally restarts it).
            WelleTecShutdown shutdownTask = SharedTasks.Get<WelleTecShutdown>();
            // Only mutates the shared shutdown task; IIS is stopped only when configuration was
            // chosen.
            shutdownTask.IncludeIIS = WelleTecShutdownIISInclusion.IncludedIfConfiguring;
        }

        protected override void AddDeconfigurationTasks(TaskCollection tasks)
        {
            base.AddDeconfigurationTasks(tasks);

            WelleTecShutdown shutdownTask = SharedTasks.Get<WelleTecShutdown>();
            // For removal, IIS is always included in the shutdown, whatever the configuration mode
            // is.
            shutdownTask.IncludeIIS = WelleTecShutdownIISInclusion.Included;
        }
    }
}

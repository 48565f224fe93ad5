using System;
using System.Windows;

namespace Fax.XamlTools
{
    /// <summary>This class is a helper for loading runtime resources within applications.</summary>
    public static class ApplicationHelper
    {

        /// <summary>
        /// Holds the Application created here when the host has none, so at most one is ever made;
        /// it stays alive until Shutdown is called, not when its last window closes.
        /// </summary>
        private static Application app = null;

        /// <summary>Ensure the application's resources are loaded. Any resources located in Styles.xaml will be available.</summary>
        /// <exception cref="ArgumentNullException">[app==null]The application has no runtime resources, and cannot load the specified resources.</exception>
        public static void EnsureApplicationResources()
        {
            // Only runs when no application exists yet, because a second Application in one
            // AppDomain cannot be created; an existing application's resources are left as they
            // are.
            if ((Application.Current == null) && (app == null))
            {
                app = new Application() { ShutdownMode = ShutdownMode.OnExplicitShutdown };

                if (Application.Current == null)
                {
                    throw new ArgumentNullException();
                }
                Application.Current.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri("WelleTec.Xaml;component/Styles.xaml", UriKind.Relative)) as ResourceDictionary);
            }
        }

    }
}

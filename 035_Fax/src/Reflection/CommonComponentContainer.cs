using System.ComponentModel.Composition.Hosting;
using Fax.Applications;
using Fax.Diagnostics;
using Fax.Localization;

namespace Fax.Reflection
{
    public static class CommonComponentContainer
    {
        private static readonly object ContainerLock = new object();
        /// <summary>
        /// Uses double-checked locking. The volatile field makes the published container visible to
        /// other threads, so GetContainer runs at most once for this field.
        /// </summary>
        private static volatile CompositionContainer container;
        
        /// <summary>
        /// Returns the shared WelleTec composition container.
        /// </summary>
        /// <remarks>
        /// The container is initialized (using GetContainer()) the first time this method is called.
        /// </remarks>
        /// <returns>An initialized CompositionContainer instance.</returns>
        public static CompositionContainer Container
        {
            get
            {
                if (container == null)
                {
                    lock (ContainerLock)
                    {
                        if (container == null)
                        {
                            container = GetContainer();
                        }
                    }
                }
                return container;
            }     
        } 

        /// <summary>
        /// Creates a new WelleTec composition container.
        /// </summary>
        /// <returns>An initialized CompositionContainer instance.</returns>
        public static CompositionContainer GetContainer()
        {
            // A registered factory takes precedence. Otherwise the default scans the current
            // directory for dll and exe files.
            IComposablePartCatalogFactory partCatalogFactory = ApplicationServices.TryGet<IComposablePartCatalogFactory>() ??
                                                               new FolderPartCatalogFactory(/* default configuration */);
            var catalog = partCatalogFactory.Create();
            return new CompositionContainer(catalog /* no ExportProviders */);
        }
    }
}

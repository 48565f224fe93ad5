using System.ComponentModel.Composition.Hosting;
using Fax.Applications;

namespace Fax.Reflection
{
    /// <summary>
    /// Provides a mechanism to describe the "default" or "standard" content container for Fax modular components.
    /// </summary>
    public static class CommonComponentContainer
    {
        private static readonly object ContainerLock = new object();
        private static volatile CompositionContainer container;

        /// <summary>
        /// Gets the default or standard content container for Fax modular components.
        /// </summary>
        public static CompositionContainer Container
        {
            get
            {
                // Double-checked locking makes sure only one shared container is ever built, and
                // volatile lets other threads see the fully assigned instance.
                if (container == null)
                {
                    lock (ContainerLock)
                    {
                        if (container == null)
                            container = GetContainer();
                    }
                }

                return container;
            }
        }

        /// <summary>
        /// Instantiates a new container.
        /// </summary>
        public static CompositionContainer GetContainer()
        {
            // A registered catalog factory takes priority, with the folder-based factory as the
            // fallback.
            var catalogFactory =
                ApplicationServices.TryGet<IComposablePartCatalogFactory>()
                ?? new FolderPartCatalogFactory();

            var catalog = catalogFactory.Create();
            // Every call builds a new container, and that container is not cached here.
            return new CompositionContainer(catalog);
        }
    }
}

using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Fax.Configuration;
using Fax.Diagnostics;
using Fax.Localization;

namespace Fax.Reflection
{
    /// <summary>
    /// Provides a mechanism to import components.
    /// </summary>
    /// <typeparam name="TImport">The type of component to import.</typeparam>
    /// <typeparam name="TMetadata">The metadata to retain for each component.</typeparam>
    public class ComponentImporter<TImport, TMetadata>
    {
        /// <summary>
        /// The log name includes the import type, for example "IFoo ComponentImporter".
        /// </summary>
        private readonly Log log = new Log(string.Format("{0} ComponentImporter", typeof(TImport).Name), "Imports components.");

        /// <summary>
        /// Instantiates a new <see cref="ComponentImporter{TImport, TMetadata}"/> and optionally immediately
        /// starts the import operation.
        /// </summary>
        /// <param name="deferImport">If false, <see cref="ImportComponents"/> will be called.</param>
        /// <param name="allowRecompose">If false, the exports are taken once from the container, so a later change of its catalog does not recompose them.</param>
        public ComponentImporter(bool deferImport = false, bool useSharedContainer = true, bool allowRecompose = true)
        {
            this.allowRecompose = allowRecompose;
            // Importing runs inside the constructor, before any derived constructor body has
            // executed.
            if (!deferImport)
                ImportComponents(useSharedContainer);
        }

        /// <summary>
        /// Starts importing components if they haven't already been imported.
        /// </summary>
        /// <param name="useSharedContainer">If true, the shared container is used; otherwise a new container is created.</param>
        [SuppressMessage("Microsoft.Globalization", "CA1303", Justification = "Localization not needed my importing code.")]
        public void ImportComponents(bool useSharedContainer = true)
        {
            // A non-null Imports marks the import as done. An empty result still counts, so a
            // failed search is not retried.
            if (Imports != null)
                return;

            try
            {
                var container = useSharedContainer ? CommonComponentContainer.Container : CommonComponentContainer.GetContainer();
                // ComposeParts fills the private [ImportMany] Imports property on this instance.
                if (allowRecompose)
                    container.ComposeParts(this);
                else
                    Imports = container.GetExports<TImport, TMetadata>().ToList();

                if (Imports == null)
                    throw new Exception(new LocalizedString(GetType(), "ComposePartsDidntHappen", "ComposeParts should have set Imports to a non-null value even if it didn't find any parts."));
            }
            catch (Exception e)
            {
                // Every failure is wrapped here, including the "ComposePartsDidntHappen" exception
                // thrown just above.
                throw new Exception(new LocalizedString(GetType(), "ComposePartsFailed", "Unable to import components."), e);
            }

            log.Info(LogLevel.Verbose, new LocalizedString(GetType(), "TotalImportedCount", "Imported {0} implementations of {1}.", Imports.Count(), typeof(TImport).Name));
        }

        /// <summary>
        /// Gets the list of imported component instances.
        /// </summary>
        public IEnumerable<TImport> Instances
        {
            // Accessors import from the shared container if importing has not happened yet, and
            // reading Value creates the component instances.
            get { ImportComponents(); return Imports.Select(import => import.Value); }
        }

        /// <summary>
        /// Gets the metadata associated with each component instance.
        /// </summary>
        public IEnumerable<TMetadata> Metadata
        {
            get { ImportComponents(); return Imports.Select(import => import.Metadata); }
        }

        /// <summary>
        /// Gets the number of component instances imported.
        /// </summary>
        public int Count
        {
            get
            {
                ImportComponents();
                // Count enumerates the Lazy wrappers without creating any component instances.
                return Imports.Count();
            }
        }

        [ImportMany(AllowRecomposition = true)]
        private IEnumerable<Lazy<TImport, TMetadata>> Imports { get; set; }

        private readonly bool allowRecompose;
    }

    /// <summary>
    /// Provides a mechanism to import components.
    /// </summary>
    /// <typeparam name="TImport">The type of component to import.</typeparam>
    /// <remarks>
    /// This type exists only for convenience as a common case is that the composition metadata is not needed.
    /// </remarks>
    public class ComponentImporter<TImport> : ComponentImporter<TImport, object>
    {
        /// <summary>
        /// Instantiates a new <see cref="ComponentImporter{TImport}"/> and optionally immediately
        /// starts the import operation.
        /// </summary>
        /// <param name="deferImport">If false, <see cref="ComponentImporter{TImport, TMetadata}.ImportComponents"/> will be called.</param>
        /// <param name="allowRecompose">If false, the exports are taken once from the container.</param>
        public ComponentImporter(bool deferImport = false, bool useSharedContainer = true, bool allowRecompose = true)
            : base(deferImport, useSharedContainer, allowRecompose)
        {
        }
    }
}

using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using Fax.Diagnostics;
using Fax.Localization;

namespace Fax.Reflection
{
    public class ComponentImporter<TImport, TMetadata>
    {
        [ImportMany]
        private IEnumerable<Lazy<TImport, TMetadata>> Imports { get; set; }

        private readonly Log log = new Log(string.Format("{0} ComponentImporter", typeof(TImport).Name), "Imports components.");

        public ComponentImporter(bool deferImport = false, bool useSharedContainer = true)
        {
            if (!deferImport) ImportComponents(useSharedContainer);
        }

        public void ImportComponents(bool useSharedContainer = true)
        {
            // Imports once per instance. Later calls, including those from the properties, return
            // immediately.
            if (Imports != null) return;

            // Issues encountered at this point most likely indicate a misconfigured container. Typically a solution exists for
            // one of the many external platform dependancies of the Fax.* assemblies (e.g. WelleTec.Toolbox) in the 
            // .\source\lib folder. 
            // Verify that the top level application has the correct project references, or that a FolderPartCatalogFactory is
            // properly configured to probe for the necessary dependancies (e.g. FolderPartCatalogFactory.SearchPatterns).
            try
            {
                // With false, a fresh container and catalog are built on every call, reloading the
                // folder scan.
                CompositionContainer container = useSharedContainer
                                                     ? CommonComponentContainer.Container
                                                     : CommonComponentContainer.GetContainer();
                // ComposeParts should result in an Imports instance, even if it doesn't find anything.
                AttributedModelServices.ComposeParts(container, this);
                if (Imports == null)
                {
                    throw new Exception(new LocalizedString(GetType(), "ComposePartsDidntHappen",
                        "ComposeParts should have set Imports to a non-null value even if it didn't find any parts."));
                }
            }
            catch (Exception e)
            {
                // Every failure, including the null-Imports check above, is wrapped here with the
                // original error kept as the inner exception.
                throw new Exception(new LocalizedString(GetType(), "ComposePartsFailed", "Unable to import components."), e);
            }

            log.Info(LogLevel.Normal, new LocalizedString(GetType(), "TotalImportedCount",
                "Imported {0} implementations of {1}.", Imports.Count(), typeof(TImport).Name));
        }

        public IEnumerable<TImport> Instances
        {
            get
            {
                ImportComponents();
                // Lazy values are created on enumeration, so the first read instantiates each
                // part.
                return Imports.Select(import => import.Value);
            }
        }

        public IEnumerable<TMetadata> Metadata
        {
            get
            {
                ImportComponents();
                return Imports.Select(import => import.Metadata);
            }
        }

        public int Count
        {
            get
            {
                ImportComponents();
                return Imports.Count();
            }
        }
    }

    /// <summary>
    /// For callers that do not need metadata.
    /// </summary>
    public class ComponentImporter<TImport> : ComponentImporter<TImport, object>
    {
        public ComponentImporter(bool deferImport = false, bool useSharedContainer = true) : base(deferImport, useSharedContainer) {}
    }
}

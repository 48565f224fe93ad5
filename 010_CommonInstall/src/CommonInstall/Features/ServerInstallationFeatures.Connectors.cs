/*
 * Defines a grouping feature for application connectors with no tasks of its own. Its constructor
 * sets the localized name and description and adds three connector sub-features in a fixed order.
 * Each sub-feature receives this feature as its parent and the SubFeatures collection as its
 * siblings.
 */
using System;
using TaskWizard;
using WelleTec.Tools.Localization;
using WelleTec.Install;
using CommonInstall.Tasks;

namespace CommonInstall.Features
{
    public class ConnectorsFeature : Feature
    {
        #region Constructors

        public ConnectorsFeature(Feature parent, FeatureCollection siblings)
            : base(new Guid("{B647E437-CBFE-4132-9F06-AD292BCCA687}"), parent, siblings)
        {
            this.Name = loc.Get("Name", "Application Connectors");
            this.Description = loc.Get("Description", "Exchange 2007/2010 and SharePoint 2007/2010 connectors.");

            this.SubFeatures.Add(new ExchangeConnectorFeature(this, this.SubFeatures));
            this.SubFeatures.Add(new SharePointConnectorFeature(this, this.SubFeatures));
            this.SubFeatures.Add(new SharePointConnectorAppFeature(this, this.SubFeatures));
        }

        #endregion

        #region Localization

        private static readonly Localizer loc = new Localizer();

        #endregion
    }
}

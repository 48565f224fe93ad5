/*
 * Serves per-owner fax settings read from the database. The owner id string is parsed to an
 * integer handle, the matching user row is loaded, and its fields are mapped into send-job
 * settings or user settings. Both readers turn every cover sheet row into a template reference and
 * pick the default by matching the user's stored model name against each reference Name. Each
 * reader opens and disposes its own entity context.
 */
using System;
using System.Collections.Generic;
using System.Data.Metadata.Edm;
using System.Linq;
using Fax.Text;
using Fax.WebApi;
using Fax.WebApi.Connector;
using Fax.Localization;
using WelleTec.Tools.Configuration;
using Grappler;
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace GrapplerService
{
    public class GrappleSettingsService : IGrappleSettingsService
    {
        /// <summary>
        /// The order of this list is the order GetAvailableLanguages returns.
        /// </summary>
        public readonly List<string> AvailableLanguages = new List<string>
  {
   "ar", "de", "es", "en-US", "fr", "fr-ca", "it", "ja", "pt-BR", "ru", "zh"
  };


        public GrappleSettingsService()
        {

        }

        public GrappleSendJobSettings GetSendJobSettings(string ownerId)
        {
            using (var context = new WelleTecEntities(true))
            {
                // A non-numeric id makes int.Parse throw, and Single throws when no user, or more
                // than one, has this handle.
                var handle = int.Parse(ownerId);
                var user = context.Users.Single(u => u.handle == handle);

                var result = new GrappleSendJobSettings
                {
                    AllowedAttachmentExtensions = ProductInfo.GetWhitelistExtensions("").Select(filter => "." + filter).ToArray(),
                    AvailableGrappleCoversheetTemplates = context.CoverSheets.AsEnumerable().Select(ToGrappler).ToArray(),
                    CanChangeCoversheet = true,
                    Resolution = (user.UserFlags & 32768/*FORCE FINE*/) > 0 ? "Fine" : "Standard",
                    AvailableTags = new Dictionary<string, string> {
                        { "FromName", user.STFromName },
                        { "FromCompany", user.STToCompany },
                        { "FromFaxNumber", user.STDIDNum },
                        { "FromVoiceNumber", user.STToContactNum},
                        { "FromEmailAddress", user.EmailAddr },
                        { "BillingCode1", user.DefaultBI1 },
                        { "BillingCode2", user.DefaultBI2 }
                    }
                };

                // An empty model name falls back to the first template, which throws if there are
                // no cover sheets; a name that matches no template, or several, makes Single
                // throw.
                result.CoversheetId = string.IsNullOrEmpty(user.FCSModelName) ?
                result.AvailableGrappleCoversheetTemplates.First().Id :
                result.AvailableGrappleCoversheetTemplates.Single(fcs => fcs.Name == user.FCSModelName).Id;

                return result;
            }
        }

        public List<Fax.Localization.LanguageDescriptor> GetAvailableLanguages()
        {
           var languages = new List<Fax.Localization.LanguageDescriptor>();

            foreach (var cultureName in this.AvailableLanguages)
            {
                // Each culture name is resolved only to read its native display name; every entry
                // is marked user-selectable.
                var cultureInfo = LocalizationHelper.GetCultureInfo(cultureName);

                var descriptor = new Fax.Localization.LanguageDescriptor
                {
                    CultureName = cultureName,
                    NativeName = cultureInfo.NativeName,
                    IsUserSelectable = true
                };

                languages.Add(descriptor);
            }

            return languages;
        }

        /// <summary>
        /// Reads the user's address, fax number, cover sheet and printer; the parameters list the cover sheets to
        /// choose from.
        /// </summary>
        public UserSettings GetUserSettings(string ownerId, bool includeParameters)
        {
            using (var context = new WelleTecEntities(true))
            {
                var handle = int.Parse(ownerId);
                var user = context.Users.Single(u => u.handle == handle);
                // AsEnumerable loads the rows into memory so that ToGrappler runs as ordinary code
                // rather than inside the database query.
                var coversheets = context.CoverSheets.AsEnumerable().Select(ToGrappler).ToArray();

                // Unlike the send-job reader, an unmatched model name leaves the default template
                // id null instead of throwing, and Parameters stays null unless requested.
                return new UserSettings
                {
                    EmailAddress = user.EmailAddr,
                    FaxNumber = user.UserDIDNumber,
                    DefaultCoversheetTemplateId = coversheets.Where(fcs => fcs.Name == user.FCSModelName).Select(fcs => fcs.Id).FirstOrDefault(),
                    DefaultPrinterId = user.DefaultPrinter,
                    Parameters = includeParameters
                        ? new Fax.WebApi.UserSettingsParameters { Coversheets = coversheets.Select(fcs => new ItemDescriptor { Value = fcs.Id, Description = fcs.Name }).ToArray() }
                        : null
                };
            }
        }

        public void SaveUserSettings(string ownerId, UserSettings settings)
        { }

        private static GrappleCoversheetTemplateReference ToGrappler(CoverSheet cover)
        {
            return new GrappleCoversheetTemplateReference {
                Id = ToCoverShortName(cover),
                Name = cover.CoverSheetID,
                Description = cover.Description
            };
        }

        private static string ToCoverShortName(CoverSheet cover)
        {
            // The id is a caret, the handle as uppercase hex padded to seven digits, then the file
            // extension passed through Truncate(4); handle 26 gives the prefix ^000001A.
            return string.Format("^{0:X7}{1}", cover.handle, System.IO.Path.GetExtension(cover.FileName).Truncate(4));
        }
    }
}

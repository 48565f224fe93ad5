/*
 * Adapts a per-module Globalization table to the LocalizationProvider lookup. Each Find asks that
 * table for the key in the culture's name and returns the element's text, falling back as
 * GetElementEx does.
 */
using System;

using System.Globalization;

using WelleTec.Api.Common;
using WelleTec.Tools.Localization;

namespace WelleTec.Api.Client
{
    public class ApiLocalizationProvider : LocalizationProvider
    {
        private Globalization moduleResources;

        private ApiLocalizationProvider()
        {
        }

        public ApiLocalizationProvider(Server server, object parent, string module, Boolean autoAdd)
        {
            moduleResources = new Globalization(server, parent, module, autoAdd);
        }

        public override string Find(string key, string referenceValue, CultureInfo culture, string moduleKey)
        {
            bool found = false;

            // The culture's name, such as "de" or "en-US", is used as the language value in the
            // lookup. The found flag is not passed back to the caller.
            return moduleResources.GetElementEx(key, culture.Name, referenceValue, ref found).Data;
        }
    }
}

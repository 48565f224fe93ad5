using System;
using System.Diagnostics;
using System.Globalization;

namespace Fax.Localization
{
    /// <summary>
    /// A localized string.
    /// </summary>
    [DebuggerDisplay("Pool={Pool}, Key={Key}, ReferenceValue={ReferenceValue}")]
    public class LocalizedString : LocalizedResource<string>
    {
        /// <summary>
        /// Stays null for the constructors without parameters, and then Get skips formatting.
        /// </summary>
        private readonly object[] parameters;

        /// <summary>
        /// Initializes a new instance of the <see cref="LocalizedString"/> class.
        /// </summary>
        public LocalizedString(Type context, string key, string referenceValue)
            : base(context, key, referenceValue)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LocalizedString"/> class.
        /// </summary>
        public LocalizedString(Type context, string key, string referenceValue, params object[] parameters)
            : base(context, key, referenceValue)
        {
            this.parameters = EvaluateParameters(parameters);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LocalizedString"/> class.
        /// </summary>
        public LocalizedString(Type context, ILocalizationProvider provider, string key, string referenceValue)
            : base(context, key, referenceValue, provider)
        {
        }

        /// <summary>
        /// Gets the value of the string for a specified culture.
        /// </summary>
        public override string Get(CultureInfo culture, bool? enableFeedback = null)
        {
            string result = Provider.Localize(Pool, Key, culture, ReferenceValue, enableFeedback);

            // Placeholders are only filled when parameters exist, so a localized text containing
            // braces is returned as is otherwise.
            if (parameters != null && parameters.Length > 0)
            {
                var parameterResults = new string[parameters.Length];
                for (int i = 0; i < parameters.Length; i++)
                {
                    var parameter = parameters[i] as LocalizedString;
                    if (parameter != null)
                    {
                        // Nested localized strings are resolved in the same culture as the outer
                        // text, but without passing on the feedback setting.
                        parameterResults[i] = parameter.Get(culture);
                    }
                    else
                    {
                        // Safe to cast because EvaluateParameters stores either a LocalizedString
                        // or a string.
                        parameterResults[i] = (string)parameters[i];
                    }
                }
                // string.Format throws if the localized text refers to a placeholder index beyond
                // the parameter count.
                result = string.Format(result, parameterResults);
            }

            return result;
        }

        /// <summary>
        /// Evaluates the parameters.
        /// </summary>
        private static object[] EvaluateParameters(object[] args)
        {
            var parameters = new object[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                // Non-localized arguments are turned into text once, at construction; null becomes
                // "(null)".
                parameters[i] = (args[i] is LocalizedString) ? args[i] : (args[i] != null) ? args[i].ToString() : "(null)";
            }
            return parameters;
        }

        public override string ToString()
        {
            return this.Get();
        }

        /// <summary>
        /// Gets the string in the UI culture of the calling thread.
        /// </summary>
        public string Value
        {
            get { return this.Get(); }
        }
    }
}

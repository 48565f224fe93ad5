/*
 * Wraps a localized value in markers that show how well its culture matched: NoMatch gives
 * -value-, MisMatch gives !value!, and GoodMatch gives $value$, or ~value~ when
 * referenceExistsAndChanged is true. For example, GoodMatch with "Save" and false gives $Save$.
 */
using System;

namespace Fax.Localization
{
    public class LocalizationDecorator
    {
        public string Decorate(string value, CultureMatchType match, bool referenceExistsAndChanged)
        {
            string formatString;
            switch (match)
            {
                case CultureMatchType.NoMatch:
                    formatString = "-{0}-";
                    break;
                case CultureMatchType.MisMatch:
                    formatString = "!{0}!";
                    break;
                case CultureMatchType.GoodMatch:
                    formatString = referenceExistsAndChanged ? "~{0}~" : "${0}$";
                    break;
                default:
                    throw new InvalidOperationException(string.Format("Unsupported CultureMatchType value '{0}'.", match));
            }

            return string.Format(formatString, value);
        }
    }
}

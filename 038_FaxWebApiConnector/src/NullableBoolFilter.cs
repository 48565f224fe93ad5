/*
 * Parses optional query text into a three-way boolean filter. Null, empty or whitespace text
 * leaves the filter inactive. Otherwise the text is trimmed, and 'null', 'true' or 'false', in any
 * case, activate the filter with that value.
 */
using System;

namespace Fax.WebApi.Connector
{
    public class NullableBoolFilter
    {
        public bool IsActive
        {
            get;
            private set;
        }

        public bool? Value
        {
            get;
            private set;
        }

        public NullableBoolFilter(string text)
        {
            if (text != null)
            {
                text = text.Trim();
            }
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            // Only IsActive separates a filter set to null from an unset one, because Value is
            // null in both. Any other word, such as 'yes', throws ApiBadRequestException quoting
            // the trimmed text.
            IsActive = true;
            if (text.Equals("null", StringComparison.OrdinalIgnoreCase))
            {
                Value = null;
            }
            else if (text.Equals("true", StringComparison.OrdinalIgnoreCase))
            {
                Value = true;
            }
            else if (text.Equals("false", StringComparison.OrdinalIgnoreCase))
            {
                Value = false;
            }
            else
            {
                throw new ApiBadRequestException(string.Format("Invalid value '{0}': must be 'True', 'False' or 'null' where case does not matter.", text), null);
            }
        }
    }
}

using System;
using System.Linq.Expressions;
using Fax.Localization;
using Fax.Validation;
using Fax.XamlTools;

namespace Outlook2010Tools
{
    /// <summary>
    /// Recipient text box whose validation rule depends on the selected message type.
    /// </summary>
    public class MultiAddressProperty : TextProperty
    {
        /// <summary>
        /// Compared against MessageTypes values, so it has to match the combobox item order (0 fax,
        /// 1 e-mail, 2 SMS).
        /// </summary>
        private int messageTypeIndex;

        public MultiAddressProperty(ModelBase model, Expression<Func<string>> modelProperty, Func<string> backingPropertyGet, Action<string> backingPropertySet, LocalizedString description)
            : base(model, modelProperty, backingPropertyGet, backingPropertySet, description)
        {
        }

        /// <summary>
        /// Use to specify index of current selection in message type combobox
        /// </summary>
        public int MessageTypeIndex
        {
            get { return messageTypeIndex; }

            set
            {
                messageTypeIndex = value;
            }
        }

        /// <summary>
        /// Modifies the input value, stripping leading and trailing whitespace
        /// </summary>
        /// <param name="value">Value to process</param>
        /// <returns>The processed value, or the input value if processing is not required.</returns>
        protected override string Process(string value)
        {
            return FieldHelper.TrimWhitespace(value);
        }

        /// <summary>
        /// Validate the property's value against this property's rules.
        /// </summary>
        /// <param name="value">Value to validate</param>
        /// <returns>An exception object if the validation fails, null otherwise.</returns>
        protected override Exception Validate(string value)
        {
            Exception result = null;

            // A disabled field always validates as success, whatever its text.
            if (IsEnabled)
            {
                // Only the fax, e-mail and SMS indexes are checked here; any other index skips
                // these checks and goes straight to the base rules.
                if (messageTypeIndex == (int)Outlook2010Tools.MessageTypes.Faxnumber)
                {
                    result = FieldHelper.ValidatePhoneNumber(value, Description);
                }
                else if (messageTypeIndex == (int)Outlook2010Tools.MessageTypes.Emailaddress)
                {
                    if (!EmailAddressValidator.ValidateEmail(value))
                    {
                        result = new Exception("This doesn't appear to be a valid e-mail address.");
                    }
                }
                else if (messageTypeIndex == (int)Outlook2010Tools.MessageTypes.Smsnumber)
                {
                    result = FieldHelper.ValidatePhoneNumber(value, Description);
                }

                // The base rules run only after the message-type check passes, so a type-specific
                // error is the one reported.
                if (result == null)
                {
                    result = base.Validate(value);
                }
            }

            return result;
        }
    }
}

/*
 * Checks a Windows user name text property, failing it when the inherited text rules pass but
 * IsAuthentic was set to false before validation.
 */
using System;
using System.Linq.Expressions;
using Fax.Localization;
using Fax.Validation;
namespace Fax.XamlTools
{
    public class WindowsUsernameProperty : TextProperty
    {
        public WindowsUsernameProperty(ModelBase model, Expression<Func<string>> modelProperty, Func<string> backingPropertyGet, Action<string> backingPropertySet, LocalizedString description)
            : base(model, modelProperty, backingPropertyGet, backingPropertySet, description)
        {
            IsAuthentic = true;    //until a potential update tells us otherwise
        }
        public bool IsAuthentic { get; set; }
        protected override Exception Validate(string value)
        {
            var baseException = base.Validate(value);
            // The flag is read and then reset to true, so a false value makes only the next
            // validation fail.
            var isAuthentic = IsAuthentic;
            IsAuthentic = true;

            if (baseException == null && !isAuthentic)
            {
                // The message is filled with the description and the rejected value.
                baseException = new Exception((string)new LocalizedString(GetType(), "UnknownWindowsAccount", "{0} '{1}' is not a valid Windows account.", Description, value));
            }

            return baseException;
        }
    }
}

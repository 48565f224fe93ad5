/*
 * Int-typed model property whose name comes from the lambda passed to GetName. Values pass through
 * Process unchanged and are checked by FieldHelper.ValidateInteger against Minimum and Maximum,
 * with Description supplied for the error.
 */
using System;
using System.Linq.Expressions;
using Fax.Localization;
using Fax.Validation;

namespace Fax.XamlTools
{
    public class IntProperty : ModelProperty<int>
    {
        public IntProperty(ModelBase model, Expression<Func<int>> modelProperty, Func<int> backingPropertyGet, Action<int> backingPropertySet, LocalizedString description)
            : base(model, GetName(modelProperty), backingPropertyGet, backingPropertySet, description)
        {
            // The defaults span the whole Int32 range, so no bound applies until a caller narrows
            // Minimum or Maximum.
            this.Minimum = Int32.MinValue;
            this.Maximum = Int32.MaxValue;
        }

        public IntProperty(ModelBase model, Expression<Func<int>> modelProperty, LocalizedString description)
            : base(model, GetName(modelProperty), description)
        {
            this.Minimum = Int32.MinValue;
            this.Maximum = Int32.MaxValue;
        }

        public int Minimum { get; set; }

        public int Maximum { get; set; }

        protected override int Process(int value)
        {
            return value;
        }

        protected override Exception Validate(int value)
        {
            return FieldHelper.ValidateInteger(value, this.Minimum, this.Maximum, Description);
        }
    }
}

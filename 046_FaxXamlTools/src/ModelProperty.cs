using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Fax.Localization;
using Fax.Validation;

namespace Fax.XamlTools
{
    /// <summary>
    /// Holds the value and validation state for a single model property.
    /// <para>When a ModelProperty modifies its Value property it should always go through BackingValue property. This way BackingValue can
    /// set the property value in the specified backing value class (as supplied in the ctor.) This is used regardless of whether
    /// the backingPropertyGet and backingPropertySet ctor parameters are supplied. This allows for changes in the property to be propagated
    /// from one model to the backing. When an alternate value is used, this means that the alternate value, like a default value,
    /// is assumed to be valid for both the model and the backing property,
    /// preventing exceptions from being thrown where the value is set via the Value property.</para>
    /// <para>When new property types are defined, the ModelProperty&lt;TModel, TBacking&gt; class should be used as the model and backing value
    /// don't often have the same data type (like a string or numeric value.)</para>
    /// </summary>
    /// <typeparam name="TModel">The model data type.</typeparam>
    /// <typeparam name="TBacking">The backing data type.</typeparam>
    public abstract partial class ModelProperty<TModel, TBacking>
    {
        #region ---------- Constructors ----------

        /// <summary>Creates a new instance of the ModelProperty class with a backingSetMethod parameter.</summary>
        /// <param name="model">The model to which this property belongs.</param>
        /// <param name="propertyName">The name of the property.</param>
        /// <param name="backingPropertyGet">The function used to get the backing property value, or null.</param>
        /// <param name="backingPropertySet">The action used to set the backing value, or null.</param>
        /// <param name="description">The descriptive name of the property used in exception messages.</param>
        protected ModelProperty(ModelBase model, string propertyName, Func<TBacking> backingPropertyGet, Action<TBacking> backingPropertySet, LocalizedString description)
        {
            this.model = model;
            this.PropertyName = propertyName;
            this.backingPropertyGet = backingPropertyGet ?? (() => this.DefaultProperty);
            this.backingPropertySet = backingPropertySet ?? (v => this.DefaultProperty = v);
            this.description = description;
            // IsEnabled's setter calls model.DoValidityChanged, so model must be assigned before
            // this line.
            this.IsEnabled = true;

            // The lambda reads IsValid each time the model calls it, so the model sees the current
            // value and settings, not those at construction time.
            model.RegisterValidator(() => { return this.IsValid; }, propertyName);
        }

        /// <summary>Creates a new instance of the ModelProperty class.</summary>
        /// <param name="model">The model to which this property belongs.</param>
        /// <param name="propertyName">The name of the property.</param>
        /// <param name="description">The descriptive name of the property used in exception messages.</param>
        protected ModelProperty(ModelBase model, string propertyName, LocalizedString description)
        {
            this.model = model;
            this.PropertyName = propertyName;
            // With no external delegates, the value lives in the private DefaultProperty, so the
            // property works without a member on the backing class.
            this.backingPropertyGet = delegate { return this.DefaultProperty; };
            this.backingPropertySet = delegate(TBacking value) { this.DefaultProperty = value; };
            this.description = description;
            this.IsEnabled = true;

            model.RegisterValidator(() => { return this.IsValid; }, propertyName);
        }

        #endregion

        #region ---------- Private Fields ----------

        /// <summary>The action for setting the backing property, may be null.</summary>
        private readonly Action<TBacking> backingPropertySet;

        /// <summary>The function for getting the backing property, may be null.</summary>
        private readonly Func<TBacking> backingPropertyGet;

        /// <summary>The alternate value for a given property.</summary>
        private TModel alternateBackingValue;

        /// <summary>Indicates whether or not to use an alternate value.</summary>
        private bool useAlternateBackingValue;

        /// <summary>
        /// Backing store used only by the constructor without delegates; it starts at
        /// default(TBacking).
        /// </summary>
        private TBacking DefaultProperty
        {
            get;
            set;
        }

        /// <summary>The descriptive name of the property, used in validation exceptions.</summary>
        private readonly LocalizedString description;

        /// <summary>A reference to the model to which this property belongs.</summary>
        private readonly ModelBase model;

        /// <summary>
        /// Setting these through IsRequired and IsEnabled notifies the model; writing the fields
        /// directly would skip that.
        /// </summary>
        private bool isRequired;

        private bool isEnabled;

        #endregion

        #region ---------- Properties ----------

        /// <summary>Gets and sets the name of the property, as defined by the property on the owning Model class.</summary>
        public string PropertyName
        {
            get;
            private set;
        }

        /// <summary>Gets a bool value indicating if the property is currently holding a valid value.</summary>
        public bool IsValid
        {
            get 
            { 
                // Runs the full Validate on the current Value on every read, with nothing cached.
                // For TextProperty this also clears IsDuplicate, because its Validate resets that
                // flag.
                return this.Validate(Value) == null; 
            }
        }

        /// <summary>Get and sets the current value for this property using the backing backing property exposed by the declaring model.</summary>
        /// <remarks>
        /// In the set accessor, the value is converted to the backing type. If the conversion fails, the value is kept as an alternate value
        /// and the backing property is set to its default value.</remarks>
        private TModel BackingValue
        {
            get
            {
                // While the last written value could not be converted, reads return that raw model
                // value instead of converting whatever sits in the backing store.
                if (this.useAlternateBackingValue)
                {
                    return this.alternateBackingValue;
                }

                TBacking value = this.backingPropertyGet();

                return this.ConvertFromBackingType(value);
            }

            set
            {
                // The model value is kept before conversion so it can be returned if conversion
                // fails.
                this.alternateBackingValue = value;

                TBacking convertedValue;

                // If conversion throws, the backing gets default(TBacking) and reads switch to the
                // kept model value, so invalid input is shown back unchanged.
                try
                {
                    convertedValue = this.ConvertToBackingType(value);

                    this.useAlternateBackingValue = false;
                }
                catch (Exception)
                {
                    convertedValue = default(TBacking);

                    this.useAlternateBackingValue = true;
                }

                // The backing setter runs in both cases, so the backing always reflects the last
                // write, even if only as its default.
                this.backingPropertySet(convertedValue);
            }
        }

        /// <summary>Get the current value for this property using the backing backing property exposed by the declaring model.</summary>
        public TModel Value
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return this.BackingValue;
            }
            [System.Diagnostics.DebuggerStepThrough]
            set
            {
                // Order matters: normalize with Process, store, validate the stored value, then
                // notify the model. The value is kept even when invalid, and any exception is
                // thrown only after the model has been told.
                TModel processedValue = this.Process(value);

                this.SetValue(processedValue);

                Exception ex = this.Validate(processedValue);
                this.model.DoValidityChanged();

                if (ex != null) // we are evaluating this after SetValue so that a value is still... set.
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Resets a value to the given value without impacting the NotifyPropertyChanged and DirtyState flags of the Model.
        /// </summary>
        /// <param name="value">The value to reset.</param>
        public void Reset(TModel value)
        {
            // Unlike the Value setter, this skips Process, Validate and DoValidityChanged, so the
            // value is stored as given, for example untrimmed text.
            this.SetValue(value);
        }

        /// <summary>Gets the descriptive name of the property, this is used in validation exceptions.</summary>
        public string Description
        {
            get
            {
                return (string)this.description;
            }
        }

        /// <summary>Gets or sets a value indicating whether this value is required.</summary>
        public bool IsRequired
        {
            get
            {
                return this.isRequired;
            }
            set
            {
                // Each change notifies the model; the new rule applies from the next IsValid read.
                this.isRequired = value;
                this.model.DoValidityChanged();
            }
        }

        /// <summary>Gets or sets a value indicating if validation is enabled for this property or not.</summary>
        public bool IsEnabled
        {
            get
            {
                return this.isEnabled;
            }
            set
            {
                // Each change notifies the model. Subclasses check this flag in their own
                // Validate, so false turns off their rules.
                this.isEnabled = value;
                this.model.DoValidityChanged();
            }
        }

        #endregion

        #region ---------- Protected Methods ----------

        /// <summary>Process the model value, returning the value that should be assigned to the backingPropertySetMethod.</summary>
        /// <param name="value">The user supplied object value.</param>
        /// <returns>The value to store in the backing field.</returns>
        protected abstract TModel Process(TModel value);

        /// <summary>Convert from model value type, to backing value type.</summary>
        /// <param name="value">The model value to convert.</param>
        /// <returns>The value to store in the backing field.</returns>
        protected abstract TBacking ConvertToBackingType(TModel value);

        /// <summary>Convert from backing value type, to model value type.</summary>
        /// <param name="value">The object value to convert.</param>
        /// <returns>A dynamic value converted from its type to the model's desired type.</returns>
        protected abstract TModel ConvertFromBackingType(TBacking value);

        /// <summary>Validates all fields for this property and returns an exception if any fail.</summary>
        /// <param name="value">The value to validate.</param>
        /// <returns>An exception containing the failed validation request. If no failures are found, returns null.</returns>
        protected virtual Exception Validate(TModel value)
        {
            Exception ex = null;

            // Only string values can fail the required check here; for other TModel types
            // IsRequired has no effect at this level.
            if (IsRequired && value is string)
            {
                // The cast goes through Object because a generic TModel cannot be cast straight to
                // string.
                ex = FieldHelper.ValidateRequired((string)(Object)value, this.Description);
            }

            return ex;
        }

        #endregion

        #region ---------- Protected Static Methods ----------

        /// <summary>Get the property name from a lambda expression. This means we can get the actual property without magic strings.</summary>
        /// <param name="propertyReference">A lambda expression representing a property.</param>
        /// <returns>The identifier for a property.</returns>
        protected static string GetName(Expression<Func<TModel>> propertyReference)
        {
            // The body must be a plain member access. For example, () => this.Name gives "Name";
            // any other lambda shape fails the cast with InvalidCastException.
            return ((MemberExpression)propertyReference.Body).Member.Name;
        }

        #endregion
    }

    /// <summary>Generic ModelProperty class holds the value for a specific model property.</summary>
    /// <typeparam name="T">The type for this property, so that ModelProperty class can return the actual type value rather than have to return an object.</typeparam>
    public abstract class ModelProperty<T> : ModelProperty<T, T>
    {
        #region ---------- Constructors ----------

        /// <summary>Create a new instance of the ModelProperty class with a backingSetMethod parameter.</summary>
        /// <param name="model">The model to which this property belongs.</param>
        /// <param name="propertyName">The name of the property.</param>
        /// <param name="backingPropertyGet">The function used to get the backing property value, or null.</param>
        /// <param name="backingPropertySet">The action used to set the backing value, or null.</param>
        /// <param name="description">The descriptive name of the property used in exception messages.</param>
        protected ModelProperty(ModelBase model, string propertyName, Func<T> backingPropertyGet, Action<T> backingPropertySet, LocalizedString description)
            : base(model, propertyName, backingPropertyGet, backingPropertySet, description)
        {
        }

        /// <summary>Create a new instance of the ModelProperty class.</summary>
        /// <param name="model">The model to which this property belongs.</param>
        /// <param name="propertyName">The name of the property.</param>
        /// <param name="description">The descriptive name of the property used in exception messages.</param>
        protected ModelProperty(ModelBase model, string propertyName, LocalizedString description)
            : base(model, propertyName, description)
        {
        }

        #endregion

        #region ---------- Overrides ----------

        /// <summary>Convert from backing value type, to model value type.</summary>
        /// <param name="value">The object value to convert.</param>
        /// <returns>A dynamic value converted from its type to the model's desired type.</returns>
        protected override T ConvertFromBackingType(T value)
        {
            // Model and backing types are the same, so both conversions pass the value through and
            // never throw; the alternate value in BackingValue is therefore never used.
            return value;
        }

        /// <summary>Convert the value to its desired type to match the backing data type.</summary>
        /// <param name="value">The object value to convert.</param>
        /// <returns>A dynamic value converted from its type to the model's desired type.</returns>
        protected override T ConvertToBackingType(T value)
        {
            return value;
        }

        #endregion
    }

    /// <summary>TextProperty class holds the current value for a text (or string) based model property.</summary>
    public class TextProperty : ModelProperty<string>
    {
        #region ---------- Constructors ----------

        /// <summary>Create a new instance of the TextProperty class with a backingSetMethod parameter.</summary>
        /// <param name="model">The model to which this property belongs.</param>
        /// <param name="modelProperty">A lambda expression representing the model property this applies to. This lets us get the member name from a lambda expression rather than use Magic Strings or extra Reflection.</param>
        /// <param name="backingPropertyGet">The function used to get the backing property value, or null.</param>
        /// <param name="backingPropertySet">The action used to set the backing value, or null.</param>
        /// <param name="description">The descriptive name of the property used in exception messages.</param>
        public TextProperty(ModelBase model, Expression<Func<string>> modelProperty, Func<string> backingPropertyGet, Action<string> backingPropertySet, LocalizedString description)
            : base(model, GetName(modelProperty), backingPropertyGet, backingPropertySet, description)
        {
            // Defaults are a length of 0 to 50, optional and trimmed. IsRequired's setter notifies
            // the model, which the base constructor has already set.
            this.MinimumLength = 0;
            this.MaximumLength = 50;
            this.IsRequired = false;
            this.TrimWhitespace = true;
        }

        /// <summary>Create a new instance of the TextProperty class.</summary>
        /// <param name="model">The model to which this property belongs.</param>
        /// <param name="modelProperty">A lambda expression representing the model property this applies to. This lets us get the member name from a lambda expression rather than use Magic Strings or extra Reflection.</param>
        /// <param name="description">The descriptive name of the property used in exception messages.</param>
        public TextProperty(ModelBase model, Expression<Func<string>> modelProperty, LocalizedString description)
            : base(model, GetName(modelProperty), description)
        {
            // This constructor leaves TrimWhitespace false, so values kept in DefaultProperty keep
            // their spaces; only the delegate constructor turns trimming on.
            this.MinimumLength = 0;
            this.MaximumLength = 50;
            this.IsRequired = false;
        }

        #endregion

        #region ---------- Protected Fields ----------

        /// <summary>The list of existing values for duplication validation.</summary>
        protected readonly List<string> ExistingValues = new List<string>();

        #endregion

        #region ---------- Properties ----------

        /// <summary>The property field is invalid if longer than this value. Default is 50.</summary>
        public int MaximumLength
        {
            get;
            set;
        }

        /// <summary>The property field is invalid if shorter than this value. Default is 0.</summary>
        public int MinimumLength
        {
            get;
            set;
        }

        /// <summary>Gets or sets whether leading and trailing whitespace is trimmed from the value.</summary>
        public bool TrimWhitespace
        {
            get;
            set;
        }

        /// <summary>The value this property is set to is a duplicate of another value. This raises a duplicate error.</summary>
        public bool IsDuplicate
        {
            get;
            set;
        }

        #endregion

        #region ---------- Overrides ----------

        /// <summary>Process the model value, returning the value that should be assigned to the backingPropertySetMethod.</summary>
        /// <param name="value">The user supplied object value.</param>
        /// <returns>The value to store in the backing field.</returns>
        protected override string Process(string value)
        {
            // Process runs before the value is stored, so both validation and the backing see the
            // trimmed text.
            if (!this.TrimWhitespace)
            {
                return value;
            }
            return FieldHelper.TrimWhitespace(value);
        }

        /// <summary>Validate whether the property value is valid.</summary>
        /// <param name="value">The value to validate.</param>
        /// <returns>A list of exceptions that describe any validation failures.</returns>
        protected override Exception Validate(string value)
        {
            Exception ex = null;

            // IsDuplicate is a one-shot flag. Every Validate reads and clears it, including each
            // IsValid read, so it must be set just before the value is validated.
            bool duplicate = this.IsDuplicate;

            this.IsDuplicate = false;

            // With validation off, nothing is checked, not even IsRequired.
            if (this.IsEnabled)
            {
                // Case is ignored under the current culture, so "Sales" clashes with an existing
                // "SALES". The processed value is the one compared.
                if (duplicate || ExistingValues.Any(val => string.Compare(val, value, StringComparison.CurrentCultureIgnoreCase) == 0))
                {
                    ex = new Exception((string)new LocalizedString(this.GetType(), "NameUnavailable",
                                       "{0} '{1}' is already in use.", this.Description, value));
                }

                // Checks run in a fixed order and stop at the first failure: duplicate, required,
                // minimum length, maximum length, then the base check. Only one message is ever
                // returned.
                if (ex == null && IsRequired)
                {
                    ex = FieldHelper.ValidateRequired(value, this.Description);
                }

                if (ex == null)
                {
                    ex = FieldHelper.ValidateMinLength(value, this.MinimumLength, this.Description);
                }

                if (ex == null)
                {
                    ex = FieldHelper.ValidateMaxLength(value, this.MaximumLength, this.Description);
                }

                if (ex == null)
                {
                    ex = base.Validate(value);
                }
            }

            return ex;
        }

        #endregion

        #region ---------- Public Methods ----------

        /// <summary>Add an existing value to the list of property values so that we ensure the property is unique and isn't duplicated.</summary>
        /// <param name="value">The unique value to add.</param>
        public void AddExistingValue(string value)
        {
            // Values are stored as given, without trimming, and compared ignoring case; adding the
            // same value twice does not change the result.
            this.ExistingValues.Add(value);
        }

        #endregion
    }

    /// <summary>BasicLoginNameProperty class holds the current value for a basic login name string based model property.</summary>
    public class BasicLoginNameProperty : TextProperty
    {
        #region ---------- Constructors ----------

        /// <summary>Create a new instance of the ModelProperty class with a backingSetMethod parameter.</summary>
        /// <param name="model">The model to which this property belongs.</param>
        /// <param name="modelProperty">A lambda expression representing the model property this applies to. This lets us get the member name from a lambda expression rather than use Magic Strings or extra Reflection.</param>
        /// <param name="backingPropertyGet">The function used to get the backing property value, or null.</param>
        /// <param name="backingPropertySet">The action used to set the backing value, or null.</param>
        /// <param name="description">The descriptive name of the property used in exception messages.</param>
        public BasicLoginNameProperty(ModelBase model, Expression<Func<string>> modelProperty, Func<string> backingPropertyGet, Action<string> backingPropertySet, LocalizedString description)
            : base(model, modelProperty, backingPropertyGet, backingPropertySet, description)
        {
            // The reduced character set is on by default and is passed to ValidateBasicLoginName
            // on every check.
            this.UseReducedCharacterSet = true;
        }

        #endregion

        #region ---------- Properties ----------

        /// <summary>Gets or sets whether this login name should use reduced character set validation.</summary>
        public bool UseReducedCharacterSet
        {
            get;
            set;
        }

        #endregion

        #region ---------- Overrides ----------

        /// <summary>Process the model value, returning the value that should be assigned to the backingPropertySetMethod.</summary>
        /// <param name="value">The user supplied object value.</param>
        /// <returns>The value to store in the backing field.</returns>
        protected override string Process(string value)
        {
            // This replaces TextProperty's trimming and always trims and collapses whitespace, so
            // TrimWhitespace has no effect here.
            return FieldHelper.TrimAndCollapseWhitespace(value);
        }

        /// <summary>Validates all fields for this property and returns an exception if any fail.</summary>
        /// <param name="value">The value to validate.</param>
        /// <returns>An exception containing the failed validation request. If no failures are found, returns null.</returns>
        protected override Exception Validate(string value)
        {
            // The text rules (duplicate, required, length) run first; the login-name check only
            // runs when they all pass and validation is enabled.
            Exception ex = base.Validate(value);

            if (ex == null && IsEnabled)
            {
                ex = FieldHelper.ValidateBasicLoginName(value, this.Description, UseReducedCharacterSet);
            }

            return ex;
        }

        #endregion
    }

    /// <summary>BoolProperty class holds the current value for a Boolean model property.</summary>
    public class BoolProperty : ModelProperty<bool>
    {
        #region ---------- Constructors ----------

        /// <summary>Create a new instance of the BoolProperty class with a backingSetMethod parameter.</summary>
        /// <param name="model">The model to which this property belongs.</param>
        /// <param name="modelProperty">A lambda expression representing the model property this applies to. This lets us get the member name from a lambda expression rather than use Magic Strings or extra Reflection.</param>
        /// <param name="backingPropertyGet">The function used to get the backing property value, or null.</param>
        /// <param name="backingPropertySet">The action used to set the backing value, or null.</param>
        /// <param name="description">The descriptive name of the property used in exception messages.</param>
        public BoolProperty(ModelBase model, Expression<Func<bool>> modelProperty, Func<bool> backingPropertyGet, Action<bool> backingPropertySet, LocalizedString description)
            : base(model, GetName(modelProperty), backingPropertyGet, backingPropertySet, description)
        {
            // With external delegates there is no required value by default, so any bool is valid.
            ValidValue = null;
        }

        /// <summary>Create a new instance of the BoolProperty class.</summary>
        /// <param name="model">The model to which this property belongs.</param>
        /// <param name="modelProperty">A lambda expression representing the model property this applies to. This lets us get the member name from a lambda expression rather than use Magic Strings or extra Reflection.</param>
        /// <param name="description">The descriptive name of the property used in exception messages.</param>
        public BoolProperty(ModelBase model, Expression<Func<bool>> modelProperty, LocalizedString description)
            : base(model, GetName(modelProperty), description)
        {
            // Without delegates the field is valid only when true, so an unticked box fails
            // validation.
            ValidValue = true; // usually used for check boxes.
        }

        #endregion

        #region ---------- Properties ----------

        /// <summary>Gets or sets the value that makes this field valid, or null for no defined valid value.</summary>
        public bool? ValidValue
        {
            get;
            set;
        }

        #endregion

        #region ---------- Overrides ----------

        /// <summary>Process the model value, returning the value that should be assigned to the backingPropertySetMethod. this is overriden and does nothing.</summary>
        /// <param name="value">The user supplied object value.</param>
        /// <returns>The value to store in the backing field.</returns>
        protected override bool Process(bool value)
        {
            return value;
        }

        /// <summary>Validates all fields for this property and returns an exception if any fail.</summary>
        /// <param name="value">The value to validate.</param>
        /// <returns>An exception containing the failed validation request. If no failures are found, returns null.</returns>
        protected override Exception Validate(bool value)
        {
            // This Validate ignores IsRequired; with validation on, only ValidValue decides the result.
            if (IsEnabled && ValidValue.HasValue)
            {
                if (value != ValidValue.GetValueOrDefault() || !ValidValue.HasValue)
                {
                    return new Exception((string)new LocalizedString(this.GetType(), "BoolNotTrue", "Boolean value is not true."));
                }
            }

            return null;
        }

        #endregion
    }

    /// <summary>EmailAddressProperty class holds the current value for an email address based model property.</summary>
    public class EmailAddressProperty : TextProperty
    {
        #region ---------- Constructors ----------

        /// <summary>Create a new instance of the EmailAddressProperty class with a backingSetMethod parameter.</summary>
        /// <param name="model">The model to which this property belongs.</param>
        /// <param name="modelProperty">A lambda expression representing the model property this applies to. This lets us get the member name from a lambda expression rather than use Magic Strings or extra Reflection.</param>
        /// <param name="backingPropertyGet">The function used to get the backing property value, or null.</param>
        /// <param name="backingPropertySet">The action used to set the backing value, or null.</param>
        /// <param name="description">The descriptive name of the property used in exception messages.</param>
        public EmailAddressProperty(ModelBase model, Expression<Func<string>> modelProperty, Func<string> backingPropertyGet, Action<string> backingPropertySet, LocalizedString description)
            : base(model, modelProperty, backingPropertyGet, backingPropertySet, description)
        {
        }

        #endregion

       #region ---------- Overrides ----------

        /// <summary>Process the model value, returning the value that should be assigned to the backingPropertySetMethod.</summary>
        /// <param name="value">The user supplied object value.</param>
        /// <returns>The value to store in the backing field.</returns>
        protected override string Process(string value)
        {
            // Always trims, whatever TrimWhitespace is set to.
            return FieldHelper.TrimWhitespace(value);
        }

        /// <summary>Validates all fields for this property and returns an exception if any fail.</summary>
        /// <param name="value">The value to validate.</param>
        /// <returns>An exception containing the failed validation request. If no failures are found, returns null.</returns>
        protected override Exception Validate(string value)
        {
            Exception ex = null;

            if (IsEnabled)
            {
                // The address format is checked before the text rules, so a malformed address
                // reports that error even if it is also too long or a duplicate.
                ex = FieldHelper.ValidateEmailAddress(value, this.Description);

                if (ex == null)
                {
                    ex = base.Validate(value);
                }
            }

            return ex;
        }

        #endregion
    }

    /// <summary>StandardTextProperty class holds the current value for a text (or string) based model property that has a default length requirement.</summary>
    public class StandardTextProperty : TextProperty
    {
        #region ---------- Constructors ----------

        /// <summary>Create a new instance of the StandardTextProperty class with a backingSetMethod parameter.</summary>
        /// <param name="model">The model to which this property belongs.</param>
        /// <param name="modelProperty">A lambda expression representing the model property this applies to. This lets us get the member name from a lambda expression rather than use Magic Strings or extra Reflection.</param>
        /// <param name="backingPropertyGet">The function used to get the backing property value, or null.</param>
        /// <param name="backingPropertySet">The action used to set the backing value, or null.</param>
        /// <param name="description">The descriptive name of the property used in exception messages.</param>
        public StandardTextProperty(ModelBase model, Expression<Func<string>> modelProperty, Func<string> backingPropertyGet, Action<string> backingPropertySet, LocalizedString description)
            : base(model, modelProperty, backingPropertyGet, backingPropertySet, description)
        {
            // Repeats the TextProperty defaults and turns validation on; each IsRequired or
            // IsEnabled assignment notifies the model again.
            this.MinimumLength = 0;
            this.MaximumLength = 50;
            this.IsRequired = false;
            this.IsEnabled = true;
        }

        #endregion
    }

    /// <summary>The PathProperty raises validation errors when any of the physical path properties such as relative and absolute paths are not set properly.</summary>
    public class PathProperty : StandardTextProperty
    {
        #region ---------- Constructors ----------

        /// <summary>Create a new instance of the PathProperty class with a backingSetMethod parameter.</summary>
        /// <param name="model">The model to which this property belongs.</param>
        /// <param name="modelProperty">A lambda expression representing the model property this applies to. This lets us get the member name from a lambda expression rather than use Magic Strings or extra Reflection.</param>
        /// <param name="backingPropertyGet">The function used to get the backing property value, or null.</param>
        /// <param name="backingPropertySet">The action used to set the backing value, or null.</param>
        /// <param name="description">The descriptive name of the property used in exception messages.</param>
        public PathProperty(ModelBase model, Expression<Func<string>> modelProperty, Func<string> backingPropertyGet, Action<string> backingPropertySet, LocalizedString description)
            : base(model, modelProperty, backingPropertyGet, backingPropertySet, description)
        {
            // Paths may be up to 260 characters instead of the text default of 50. They are
            // required, and every form is allowed until a caller narrows it.
            this.MaximumLength = 260;
            this.IsRequired = true;

            this.CanBeRelative = true;
            this.CanBeAbsolute = true;
            this.CanHaveDriveLetter = true;
            this.CanBeUnc = true;
        }

        #endregion

        #region ---------- Properties ----------
        
        /// <summary>Gets or sets whether this path can have a drive letter assigned to it. If true, this is allowed to be "C:\filepath", if false
        /// this is not allowed to have a drive letter and will not validate as C:\filepath but instead will just validate as \filepath.</summary>
        public bool CanHaveDriveLetter
        {
            get;
            set;
        }

        /// <summary>Gets or sets whether this path can be absolute.</summary>
        public bool CanBeAbsolute
        {
            get;
            set;
        }

        /// <summary>Gets or sets whether this path can be relative.</summary>
        public bool CanBeRelative
        {
            get;
            set;
        }

        /// <summary>Gets or sets whether the path can be UNC or not.</summary>
        public bool CanBeUnc
        {
            get;
            set;
        }

        /// <summary>Gets or sets whether this path is required to be UNC.</summary>
        public bool MustBeUnc
        {
            get;
            set;
        }

        /// <summary>Gets or sets whether the file must exist at the given path.</summary>
        public bool FileMustExist
        {
            get;
            set;
        }

        /// <summary>Gets or sets whether the folder must already exist at the given path.</summary>
        public bool FolderMustExist
        {
            get;
            set;
        }

        /// <summary>Gets and sets the list of folders already in use.</summary>
        public List<string> FoldersInUse
        {
            get;
            set;
        }

        #endregion

        #region ---------- Overrides ----------

        /// <summary>Validate whether the property value is valid.</summary>
        /// <param name="value">The value to validate.</param>
        /// <returns>A list of exceptions that describe any validation failures.</returns>
        protected override Exception Validate(string value)
        {
            Exception ex = null;

            if (IsEnabled)
            {
                // The text rules run first, and any failure there is returned before the path
                // checks.
                ex = base.Validate(value);

                if (ex != null)
                {
                    return ex;
                }

                // Each flag adds one check. They run in this order and stop at the first failure,
                // so setting both CanBeAbsolute and CanBeRelative to false makes every path fail.
                if (!CanBeAbsolute)
                {
                    ex = ExtendedFieldHelper.ValidatePathNotRooted(value, this.Description);
                }

                if (ex == null && !CanBeRelative)
                {
                    ex = ExtendedFieldHelper.ValidatePathRooted(value, this.Description);
                }

                if (ex == null && !CanHaveDriveLetter)
                {
                    ex = ExtendedFieldHelper.ValidatePathHasNoDriveLetter(value, this.Description);
                }

                if (ex == null && !CanBeUnc)
                {
                    ex = FieldHelper.ValidatePathIsNotUnc(value, this.Description);
                }

                // MustBeUnc together with CanBeUnc set to false rejects every path.
                if (ex == null && MustBeUnc)
                {
                    ex = FieldHelper.ValidatePathIsUnc(value, this.Description);
                }

                if (ex == null && FileMustExist)
                {
                    // The existence checks come after all the form checks, so only paths that
                    // passed those reach them.
                    ex = ExtendedFieldHelper.ValidateFilePathExists(value, this.Description);
                }

                if (ex == null && FolderMustExist)
                {
                    ex = ExtendedFieldHelper.ValidateFolderPathExists(value, this.Description);
                }

                // A null or empty FoldersInUse skips the uniqueness check.
                if (ex == null && FoldersInUse != null && FoldersInUse.Count > 0)
                {
                    ex = ValidateFolderIsUnique(value, this.Description);
                }
            }

            return ex;
        }

        /// <summary>
        /// Subroutine for validating path "FolderInUse" property.
        /// </summary>
        /// <param name="folderName">
        /// The folder Name.
        /// </param>
        /// <param name="description">
        /// The description.
        /// </param>
        /// <returns>
        /// The Exception associated with the error if there was one, otherwise null.
        /// </returns>
        private Exception ValidateFolderIsUnique(string folderName, string description)
        {
            Exception ex = null;

            // Compares lower-cased text with one trailing backslash removed, so C:\Fax\ and c:\fax
            // match. Only a single trailing backslash is dropped.
            string formattedFolderName = folderName.ToLower();

            if (formattedFolderName.EndsWith("\\"))
            {
                formattedFolderName = formattedFolderName.Remove(formattedFolderName.Length - 1, 1);
            }

            // Every entry is checked and any match gives the same message, which does not name the
            // matching entry.
            foreach (string f in this.FoldersInUse)
            {
                string checkFolderName = f.ToLower();

                if (f.EndsWith("\\"))
                {
                    checkFolderName = checkFolderName.Remove(checkFolderName.Length - 1, 1);
                }

                if (checkFolderName == formattedFolderName)
                {
                    ex = new Exception((string)new LocalizedString(typeof(FieldHelper), "FoldersInUse", "The folder is already being used. Please specify a different folder."));
                }
            }

            return ex;
        }

        #endregion
    }
}

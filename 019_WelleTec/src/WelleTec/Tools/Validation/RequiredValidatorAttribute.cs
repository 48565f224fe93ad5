/*
 * Property attribute that checks a required value. It converts the property's current value, and
 * an optional initial value given as a string, to the property's type and passes them to
 * Validation.IsRequiredValid. Supported types are int, byte, short, DateTime, decimal, float,
 * double, Guid and string; any other type throws ArgumentException.
 */
using System;

namespace WelleTec.Tools.Validation
{
  /// <summary>Class to validate values that must be present</summary>
  [AttributeUsage(AttributeTargets.Property)]
  public sealed class RequiredValidatorAttribute : ValidatorAttribute
  {
    /// <summary>
    /// Kept as text and converted on every evaluation. A value that doesn't parse as the property's
    /// type therefore throws at validation time, not when the attribute is built.
    /// </summary>
    private string initValue;

    public string InitialValue
    {
      get { return this.initValue; }
    }

    public RequiredValidatorAttribute(string initialValue, string errorMessage)
      : base(errorMessage)
    {
      this.initValue = initialValue;
    }

    public RequiredValidatorAttribute(string errorMessage)
      : this(null, errorMessage)
    {
    }

    protected override internal bool EvaluateIsValid()
    {
      if (PropertyToValidate.Type == typeof(Int32))
      {
        int val = Convert.ToInt32(PropertyToValidate.Value);
        // Without an initial value the comparison uses the type's default, 0 here; with
        // initialValue "5" on an int property it uses 5.
        int initVal = (this.initValue == null) ? 0 : Convert.ToInt32(this.initValue);
        return Validation.IsRequiredValid(val, initVal);
      }
      else if (PropertyToValidate.Type == typeof(Byte))
      {
        byte val = Convert.ToByte(PropertyToValidate.Value);
        byte initVal = (this.initValue == null) ? (byte)0 : Convert.ToByte(this.initValue);
        return Validation.IsRequiredValid(val, initVal);
      }
      else if (PropertyToValidate.Type == typeof(Int16))
      {
        Int16 val = Convert.ToInt16(PropertyToValidate.Value);
        Int16 initVal = (this.initValue == null) ? (Int16)0 : Convert.ToInt16(this.initValue);
        return Validation.IsRequiredValid(val, initVal);
      }
      else if (PropertyToValidate.Type == typeof(DateTime))
      {
        DateTime val = Convert.ToDateTime(PropertyToValidate.Value);
        // Falls back to the default DateTime when no initial value is given.
        DateTime initVal = (this.initValue == null) ? new DateTime() : Convert.ToDateTime(this.initValue);
        return Validation.IsRequiredValid(val, initVal);
      }
      else if (PropertyToValidate.Type == typeof(decimal))
      {
        decimal val = Convert.ToDecimal(PropertyToValidate.Value);
        decimal initVal = (this.initValue == null) ? 0 : Convert.ToDecimal(this.initValue);
        return Validation.IsRequiredValid(val, initVal);
      }
      else if (PropertyToValidate.Type == typeof(float))
      {
        float val = Convert.ToSingle(PropertyToValidate.Value);
        float initVal = (this.initValue == null) ? 0 : Convert.ToSingle(this.initValue);
        return Validation.IsRequiredValid(val, initVal);
      }
      else if (PropertyToValidate.Type == typeof(double))
      {
        double val = Convert.ToDouble(PropertyToValidate.Value);
        double initVal = (this.initValue == null) ? 0 : Convert.ToDouble(this.initValue);
        return Validation.IsRequiredValid(val, initVal);
      }
      else if (PropertyToValidate.Type == typeof(Guid))
      {
        // The value is turned into text and parsed back into a Guid; the fallback comparison value
        // is the default Guid.
        Guid val = new Guid(PropertyToValidate.Value.ToString());
        Guid initVal = (this.initValue == null) ? new Guid() : new Guid(this.initValue);
        return Validation.IsRequiredValid(val, initVal);
      }
      else if (PropertyToValidate.Type == typeof(string))
      {
        string val = (PropertyToValidate.Value == null) ? null : PropertyToValidate.Value.ToString();
        // Strings with no initial value use the one-argument overload instead of being compared
        // with a default.
        return (this.initValue == null) ? Validation.IsRequiredValid(val) : Validation.IsRequiredValid(val, this.initValue);
      }
      else
        throw new ArgumentException("Invalid data type to use for Required validator.");
    }
  }
}

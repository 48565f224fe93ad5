using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Fax.XamlTools
{
  /// <summary>
  /// Named checks: a Validator pairs a description with a bool predicate. A ValidatorCollection
  /// passes only when all its members pass, and it reports the descriptions of those that fail.
  /// Predicates and description functions run again on every call, so results follow the current
  /// state.
  /// </summary>
  [DebuggerDisplay("Description={Description}, IsValid={IsValid}")]
  public class Validator
  {
    private readonly Func<bool> function;
    private readonly Func<string> description;

    /// <summary>
    /// Sets no predicate, so a subclass built through this constructor must override Validate; a
    /// null or empty description throws.
    /// </summary>
    protected Validator(string description)
    {
      if (string.IsNullOrEmpty(description))
      {
        throw new ArgumentOutOfRangeException("description");
      }

      this.description = () => description;
    }

    public Validator(string description, Func<bool> function)
      : this(description)
    {
      if (function == null)
      {
        throw new ArgumentNullException("function");
      }

      this.function = function;
    }

    public Validator(Func<string> description, Func<bool> function)
    {
      if (function == null)
      {
        throw new ArgumentNullException("function");
      }

      if (description == null)
      {
        throw new ArgumentNullException("description");
      }

      this.function = function;
      this.description = description;
    }

    public string Description
    {
      get { return this.description(); }
    }

    /// <summary>
    /// Showing the object in the debugger reads this property, which runs the predicate.
    /// </summary>
    bool IsValid
    {
      get { return this.Validate(); }
    }

    public virtual bool Validate()
    {
      return this.function();
    }

    public virtual IEnumerable<string> GetFailedDescriptions()
    {
      // Returns one description on failure and an empty sequence on success.
      if (!Validate())
        return new string[] { Description };
      return new string[] { };
    }
  }

  public class ValidatorCollection : Validator
  {
    private readonly List<Validator> validators = new List<Validator>();

    public ValidatorCollection(string description)
      : base(description)
    {
    }

    public ValidatorCollection(string description, IEnumerable<Validator> collection)
      : this(description)
    {
      this.validators.AddRange(collection);
    }

    public void Add(Validator validator)
    {
      this.validators.Add(validator);
    }

    public override bool Validate()
    {
      // All stops at the first failing member and returns true for an empty collection.
      return this.validators.All(validator => validator.Validate());
    }

    public override IEnumerable<string> GetFailedDescriptions()
    {
      // Lists only member descriptions, never the collection's own; each member is validated once
      // here.
      return this.validators.Where(validator => !validator.Validate()).Select(validator => validator.Description).ToArray();
    }

    public void Clear()
    {
      this.validators.Clear();
    }
  }
}

/*
 * Wraps SaferString getter and setter delegates as a bindable string that never returns the
 * secret.
 */
using Fax.Security;
using System;

namespace Fax.XamlTools
{
  public class PasswordModel
  {
    private const string FillerPassword = "";

    private readonly Func<SaferString> getter;
    private readonly Action<SaferString> setter;

    public PasswordModel(Func<SaferString> getter, Action<SaferString> setter)
    {
      this.getter = getter;
      this.setter = setter;
    }

    public string Value
    {
      get { return getter().Value == null ? string.Empty : FillerPassword; }
      // Echoing back the filler leaves a stored secret untouched; other text, or any text while
      // nothing is stored, is forwarded.
      set { if(getter().Value == null || value != FillerPassword) setter(value); }
    }

    public int MaxLength
    {
      get { return 50; }
    }
  }
}

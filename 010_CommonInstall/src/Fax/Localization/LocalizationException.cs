/*
 * Defines the exception raised for localization failures, optionally wrapping an inner cause.
 */
using System;

namespace Fax.Localization {
  public class LocalizationException : Exception {
    public LocalizationException(string message)
      : base(message) { }
    public LocalizationException(string message, Exception inner)
      : base(message, inner) { }
  }
}

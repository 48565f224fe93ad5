/*
 * Holds a string as a byte array kept in reversed order, converting through StringHelper on every
 * read and write of Value. Assigning Value or finalizing the instance zeroes the old bytes before
 * dropping them. Equality and hashing compare the decoded strings, and implicit conversions let it
 * stand in for a string.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using Fax.Text;

namespace Fax.Security {
  [DataContract(Namespace = "")]
  [CLSCompliant(true)]
  public class SaferString : IEquatable<SaferString> {
    /// <summary>
    /// Serialized as it stands, so the stored form is the reversed byte sequence.
    /// </summary>
    [DataMember]
    public byte[] data = null;

    ~SaferString() {
      EraseData();
    }

    public string Value {
      get {
        return this.data == null ?
          null :
          StringHelper.ConvertBytesToString(
            this.data.
            Reverse().
            ToArray()
          );
      }

      set {
        // Zeroes the previous array first, so replaced contents do not linger in it.
        EraseData();
        this.data = value != null ?
          StringHelper.ConvertStringToBytes(value)
          .Reverse()
          .ToArray() :
          null;
      }
    }

    private void EraseData() {
      if(this.data != null) {
        for(int i = 0; i < this.data.Length; i++) {
          this.data[i] = 0;
        }

        this.data = null;
      }
    }

    public static implicit operator string(SaferString instance) {
      return Object.ReferenceEquals(instance, null) ? null : instance.Value;
    }

    public static implicit operator SaferString(string value) {
      return new SaferString() { Value = value };
    }

    public override bool Equals(object obj) {
      return this.Equals(obj as SaferString);
    }

    public bool Equals(SaferString other) {
      if(Object.ReferenceEquals(null, other)) {
        return false;
      }
      if(Object.ReferenceEquals(this, other)) {
        return true;
      }

      // Compares decoded strings, so instances with equal text in distinct arrays are equal, as
      // are two whose Value is null.
      return Object.Equals((string)this, (string)other);
    }

    public override int GetHashCode() {
      string value = this.Value;
      return value == null ? 0 : value.GetHashCode();
    }

    public static bool operator ==(SaferString left, SaferString right) {
      // Object.Equals handles null on either side before calling the virtual Equals.
      return Object.Equals(left, right);
    }

    public static bool operator !=(SaferString left, SaferString right) {
      return !Object.Equals(left, right);
    }
  }
}

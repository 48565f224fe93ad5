using System;
using System.Linq;
using System.Runtime.Serialization;
using Fax.Text;

namespace Fax.Security
{
    /// <summary>
    /// Implements a string value with extra protections against memory scraping attacks.
    /// </summary>
    [DataContract(Namespace = "")]
    [CLSCompliant(true)]
    public class SaferString : IEquatable<SaferString>
    {
        /// <summary>
        /// Public so the data contract can serialize it; it holds the reversed byte form of the
        /// value.
        /// </summary>
        [DataMember]
        public byte[] data;

        /// <summary>
        /// Deconstructor, will clear out all data before going out of scope.
        /// </summary>
        ~SaferString()
        {
            // The finalizer runs only when the garbage collector reclaims the object, so the bytes
            // remain until then.
            this.EraseData();
        }

        /// <summary>
        /// Gets or sets the wrapped value. When it is set, the old data will be erased.
        /// </summary>
        public string Value
        {
            get
            {
                if (this.data == null)
                {
                    return null;
                }
                // Each read creates a new managed string, and that string is not erased by this
                // class.
                return StringHelper.ConvertBytesToString(this.data.Reverse().ToArray());
            }
            set
            {
                // Old bytes are zeroed before replacement, so the previous array is not left
                // readable.
                this.EraseData();
                this.data = value == null ? null : StringHelper.ConvertStringToBytes(value).Reverse().ToArray();
            }
        }

        /// <summary>
        /// For each byte in the <see cref="data"/> array, sets its value to zero and then sets the <see cref="data"/> array to null.
        /// </summary>
        private void EraseData()
        {
            if (this.data != null)
            {
                for (var i = 0; i < this.data.Length; i++)
                {
                    this.data[i] = 0;
                }
                this.data = null;
            }
        }

        /// <summary>
        /// A null instance throws here.
        /// </summary>
        public static implicit operator string(SaferString instance)
        {
            return instance.Value;
        }

        public static implicit operator SaferString(string value)
        {
            return new SaferString {Value = value};
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as SaferString);
        }

        public bool Equals(SaferString other)
        {
            // If parameter is null, return false.
            if (object.ReferenceEquals(null, other))
                return false;

            // Optimization for a common success case.
            if (object.ReferenceEquals(this, other))
                return true;

            // Compares the decoded strings, so two instances that both hold null are equal.
            return object.Equals((string)this, (string)other);

        }

        public override int GetHashCode()
        {
            if( data == null)
                return 0;

            // The hash is taken over the stored reversed bytes, so equal values give equal hashes;
            // the value may overflow and wrap.
            unchecked
            {
                var hash = 17;
                foreach (var b in data)
                {
                    hash = hash * 31 + b;
                }
                return hash;
            }
        }

        public static bool operator ==(SaferString left, SaferString right)
        {
            return object.Equals(left, right);
        }

        public static bool operator !=(SaferString left, SaferString right)
        {
            return !object.Equals(left, right);
        }
    }
}

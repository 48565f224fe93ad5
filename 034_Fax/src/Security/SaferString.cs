using System.Linq;
using System.Runtime.Serialization;
using Fax.Text;

namespace Fax.Security
{
	/// <summary>
	/// Represents a string that is assumed to be more sensitive than most
	/// and could be hacked by seeing a core dump.
	/// </summary>
	/// <remarks>
	/// <para>This class will only safeguard string internally; while strings bound to
	/// this are guaranteed to be cleaned up after an object exits use, there is no
	/// way to completely erase a string which is bound to an object that has not
	/// yet exited use.</para>
	/// </remarks>
	[DataContract(Namespace = "")]
	[System.CLSCompliant(true)]
	public class SaferString : System.IEquatable<SaferString>
	{
		/// <summary>
		/// The array is public and a data member, so serialization writes the reversed bytes in
		/// clear form.
		/// </summary>
		[DataMember]
		public byte[] data;

		/// <summary>
		/// Cleans up data associated with strings when object is destroyed.
		/// </summary>
		~SaferString()
		{
			// Zeroes only the array the instance still holds; strings already read through Value
			// are not affected.
			EraseData();
		}

		/// <summary>
		/// Gets or sets the value of the safer string.
		/// </summary>
		/// <value>The value of the safer string.</value>
		public string Value
		{
			get
			{
				if (data == null)
					return null;

				// Bytes are stored reversed UTF-16, so they are reversed back before decoding.
				return StringHelper.ConvertBytesToString(data.Reverse().ToArray());
			}
			set
			{
				// The old buffer is zeroed before it is replaced so its bytes do not linger.
				EraseData();

				data = value != null ? StringHelper.ConvertStringToBytes(value).Reverse().ToArray() : null;
			}
		}


		/// <summary>
		/// Destroys all the data contained in the data array hosting the sensitive string.
		/// </summary>
		private void EraseData()
		{
			if (data != null)
			{
				for (var i = 0; i < data.Length; i++)
				{
					data[i] = 0;
				}

				data = null;
			}
		}

		/// <summary>
		/// Casts the instance as its underlying string value.
		/// </summary>
		/// <param name="instance">The instance.</param>
		/// <returns>Its value.</returns>
		public static implicit operator string(SaferString instance)
		{
			// Throws NullReferenceException when the instance is null.
			return instance.Value;
		}

		/// <summary>
		/// Casts the text as a safer string.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns>A cleaner-behaving string.</returns>
		public static implicit operator SaferString(string value)
		{
			return new SaferString
			{
				Value = value
			};
		}


		/// <summary>
		/// Determines whether the specified <see cref="System.Object"/> is equal to this instance.
		/// </summary>
		/// <param name="obj">The <see cref="System.Object"/> to compare with this instance.</param>
		/// <returns>
		///   <c>true</c> if the specified <see cref="System.Object"/> is equal to this instance; otherwise, <c>false</c>.
		/// </returns>
		public override bool Equals(object obj)
		{
			return Equals(obj as SaferString);
		}

		/// <summary>
		/// Determines whether the specified <see cref="Fax.Security.SaferString"/> is equal to this instance.
		/// </summary>
		/// <param name="other">The <see cref="Fax.Security.SaferString"/> to compare with this instance.</param>
		/// <returns>
		///   <c>true</c> if the specified <see cref="Fax.Security.SaferString"/> is equal to this instance; otherwise, <c>false</c>.
		/// </returns>
		public bool Equals(SaferString other)
		{
			if (ReferenceEquals(null, other)) return false;
			if (ReferenceEquals(this, other)) return true;
			// Compares the decoded values, so two instances with the same text are equal even
			// though each call decodes a new string.
			return Equals((string)this, (string)other);
		}

		/// <summary>
		/// Serves as a hash function for a particular type.
		/// </summary>
		/// <returns>
		/// A hash code for the current <see cref="T:System.Object"/>.
		/// </returns>
		public override int GetHashCode()
		{
			if (data == null)
				return 0;

			// The hash is built from the stored bytes, so equal values give equal hashes, as
			// Equals requires.
			unchecked
			{
				var hash = 17;
				foreach (var b in data)
					hash = hash * 31 + b;
				return hash;
			}
		}

		/// <summary>
		/// Tests for equality between two instances of SaferString.
		/// </summary>
		/// <param name="left">The first instance of SaferString.</param>
		/// <param name="right">The second instance of SaferString.</param>
		/// <returns></returns>
		public static bool operator ==(SaferString left, SaferString right)
		{
			return Equals(left, right);
		}

		/// <summary>
		/// Performs an inequality comparison between two SaferStrings.
		/// </summary>
		/// <param name="left">The first SaferString instance.</param>
		/// <param name="right">The second SaferString instance.</param>
		/// <returns></returns>
		public static bool operator !=(SaferString left, SaferString right)
		{
			return !Equals(left, right);
		}
	}
}

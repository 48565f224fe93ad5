using System.Runtime.Serialization;
using System.Security;
using System.Security.Cryptography;

namespace Fax.Security
{
	/// <summary>
	/// Wraps around <see cref="ProtectedData"/> to encrypt and decrypt a string (stored as a SecureString independently).
	/// </summary>
	[DataContract(Namespace = "")]
	public struct DataProtectionString
	{
		/// <summary>
		/// CurrentUser scope means only the same Windows user can decrypt; data saved under one
		/// account fails to unprotect under another.
		/// </summary>
		private const DataProtectionScope Scope = DataProtectionScope.CurrentUser;
		/// <summary>
		/// The same entropy bytes must be supplied to both Protect and Unprotect, so changing them
		/// makes every stored value unreadable.
		/// </summary>
		private static readonly byte[] Entropy = new byte[]
			{
					0x50, 0x4C, 0x41, 0x43, 0x45, 0x48, 0x4F, 0x4C, 0x44, 0x52
			};

		/// <summary>
		/// A null array is omitted from the serialized output and reads back as null, which Value
		/// maps to null.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		private byte[] protectedData;

		/// <summary>
		/// Gets or sets the protected string.
		/// </summary>
		/// <value>The string value.</value>
		public SecureString Value
		{
			get
			{
				if (this.protectedData == null)
				{
					return null;
				}

				// Each get decrypts again, so a reader can throw CryptographicException if the
				// data came from another user or machine.
				var nonSecureBytes = ProtectedData.Unprotect(this.protectedData, Entropy, Scope);
				return nonSecureBytes.FromNonSecureBytes();
			}
			set
			{
				this.protectedData = value == null ? null : ProtectedData.Protect(value.ToNonSecureBytes(), Entropy, Scope);
			}
		}

		#region Conversion things
		/// <summary>
		/// Performs an implicit conversion from <see cref="DataProtectionString"/> to <see cref="string"/>.
		/// </summary>
		/// <param name="instance">The data protection string.</param>
		/// <returns>
		/// The insecure string.
		/// </returns>
		public static implicit operator string(DataProtectionString instance)
		{
			return instance.Value == null ? null : instance.Value.ToNonSecureString();
		}

		/// <summary>
		/// Performs an implicit conversion from <see cref="string"/> to <see cref="DataProtectionString"/>.
		/// </summary>
		/// <param name="value">The insecure string.</param>
		/// <returns>
		/// The data protected string.
		/// </returns>
		public static implicit operator DataProtectionString(string value)
		{
			// A null string yields a default struct whose Value is null, so null round-trips
			// through the conversion.
			return value == null ? new DataProtectionString() : new DataProtectionString { Value = value.FromNonSecureString() };
		}

		/// <summary>
		/// Performs an implicit conversion from <see cref="DataProtectionString"/> to <see cref="SaferString"/>.
		/// </summary>
		/// <param name="instance">The data protected string.</param>
		/// <returns>
		/// The safer string.
		/// </returns>
		public static implicit operator SaferString(DataProtectionString instance)
		{
			return (SaferString)(instance.Value == null ? null : instance.Value.ToNonSecureString());
		}

		/// <summary>
		/// Performs an implicit conversion from <see cref="SaferString"/> to <see cref="DataProtectionString"/>.
		/// </summary>
		/// <param name="value">The safer string.</param>
		/// <returns>
		/// The data protected string.
		/// </returns>
		public static implicit operator DataProtectionString(SaferString value)
		{
			return value == null ? new DataProtectionString() : new DataProtectionString { Value = ((string)value).FromNonSecureString() };
		}
		#endregion
	}
}

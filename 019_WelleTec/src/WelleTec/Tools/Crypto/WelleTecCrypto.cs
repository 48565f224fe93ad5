/*
 * Turns password strings into hex text and back with a repeating character key, and picks the key
 * and format for each service and stored version. Encrypt and EncryptFixedLen add a key character
 * to each password character, multiply by seven and write three uppercase hex digits; Decrypt
 * reverses this three digits at a time. DefaultKey computes a shared key on first use and keeps it
 * in a static field. The nested Password class chooses a key by service and by whether the version
 * is below 9.4, and decrypts only input that IsEncrypted accepts, so plain stored values pass
 * through.
 */
#region Using Directives

using System;

using WelleTec.Tools.Configuration;
using WelleTec.Tools.Text;

#endregion


namespace WelleTec.Tools.Crypto
{
	/// <summary>
	/// Reversible obfuscation of stored passwords.
	/// </summary>
	public class WelleTecCrypto
	{
		private const string CONN_PASSWORD_ENCRYPTION_KEY_FS = "<server-password-key>";
		private const string CONN_PASSWORD_ENCRYPTION_KEY_DT = "<doctransport-password-key>";
		private const string CONN_PASSWORD_ENCRYPTION_KEY_COMMON = "<common-password-key>";
		private const string CONN_PASSWORD_ENCRYPTION_KEY_PROD = "";
		private const string RemotingEncryptedPasswordPrefix = "$Encrypted$";

		/// <summary>
		/// Cache for DefaultKey; empty means not yet computed.
		/// </summary>
		private static string encryptionKey = string.Empty;

		public static string Encrypt(string src)
		{
			return Encrypt(src, DefaultKey);
		}

		public static string Encrypt(string Src, string Key)
		{
			string result = string.Empty;
			long keyLength = Key.Length;
			long keyIndex = 0;
			foreach (char ch in Src)
			{
				// The key repeats: the character at position i uses key character i mod key
				// length, cut to its low byte.
				byte keyCode = (byte)Key[(int)(keyIndex++ % keyLength)];
				// Three hex digits hold (character + key) * 7 up to 0xFFF; a character beyond that keeps its low byte only.
				ulong code = (ulong)((((ch + keyCode) * 7 <= 0xFFF ? ch : ch & 0xFF) + keyCode) * 7);
				// Only the low twelve bits are written, as three uppercase hex digits; 'A' (65)
				// with key code 107 gives (65+107)*7 = 1204 = 0x4B4, so "4B4".
				result += (code & 0xFFF).ToString("X3");
			}
			return result;
		}

		public static string EncryptFixedLen(string src, int len)
		{
			return EncryptFixedLen(src, DefaultKey, len);
		}

		public static string EncryptFixedLen(string Src, string Key, int Len)
		{
			string result = string.Empty;
			long keyLength = Key.Length;
			long keyIndex = 0;
			// Output holds Len / 3 groups of three digits, so Len 10 gives 9 digits; characters
			// past that are dropped and missing ones are encoded as '\0', which Decrypt strips.
			for (int i = 0; i < Len / 3; i++)
			{
				char ch = '\0';
				if (i < Src.Length)
				{
					ch = Src[i];
				}
				byte keyCode = (byte)Key[(int)(keyIndex++ % keyLength)];
				ulong code = (ulong)(((ch + keyCode) * 7 <= 0xFFF ? ch : ch & 0xFF) + keyCode) * 7;
				result += (code & 0xFFF).ToString("X3");
			}
			return result;
		}

		public static string Decrypt(string src)
		{
			return Decrypt(src, DefaultKey);
		}

		public static string Decrypt(string Src, string Key)
		{
			string result = string.Empty;
			long keyLength = Key.Length;
			long keyIndex = 0;
			// Input length must be a multiple of three, otherwise Substring throws on the last
			// partial group.
			for (; Src.Length > 0; Src = Src.Substring(3))
			{
				string chunk = Src.Substring(0, 3);
				// Integer division undoes the multiply by seven: 0x4B4 = 1204, 1204 / 7 = 172,
				// minus key code 107 gives 65, 'A'.
				long code = Convert.ToInt64(chunk, 16) / 7;
				code -= Convert.ToInt64(Key[(int)(keyIndex++ % keyLength)]);
				result += Convert.ToChar(code).ToString();
			}
			// Removes the NUL padding that EncryptFixedLen adds.
			return result.Replace("\0", "");
		}

		public static bool IsEncrypted(string Src)
		{
			// A plain value made only of uppercase hex digits, with a length divisible by three,
			// also passes and is then treated as encrypted.
			return !string.IsNullOrEmpty(Src) && Src.Length % 3 == 0 && Strings.IndexOfNotAnyOf(Src, "0123456789ABCDEF".ToCharArray()) < 0;
		}

		public static string DefaultKey
		{
			get
			{
				// Computed once on first use and reused afterwards.
				if (encryptionKey.Length == 0)
				{
					encryptionKey = Decrypt("<encrypted-default-key>", "<default-key-seed>");
				}
				return encryptionKey;
			}
		}

		public WelleTecCrypto()
		{
		}

		/// <summary>
		/// Password handling that depends on the service and on the version that stored the password.
		/// </summary>
		internal class Password
		{
			private static bool IsLegacyVersion(Version version)
			{
				if (version == null)
				{
					return false;
				}
				// Versions below 9.4 count as legacy: 9.3.5 is legacy, while 9.4 and 10.0 are not;
				// a null version is treated as current.
				return version.CompareTo(new Version(9, 4)) < 0;
			}

			public static string EncryptSqlPassword(string password, ProductInfo.Service service, Version version)
			{
				bool isLegacy = IsLegacyVersion(version);
				string key;
				switch (service)
				{
					case ProductInfo.Service.Server:
						key = isLegacy ? CONN_PASSWORD_ENCRYPTION_KEY_FS : CONN_PASSWORD_ENCRYPTION_KEY_COMMON;
						break;
					case ProductInfo.Service.DocTransport:
						key = isLegacy ? CONN_PASSWORD_ENCRYPTION_KEY_DT : CONN_PASSWORD_ENCRYPTION_KEY_COMMON;
						break;
					case ProductInfo.Service.Production:
					case ProductInfo.Service.Mimesend:
						key = CONN_PASSWORD_ENCRYPTION_KEY_PROD;
						break;
					case ProductInfo.Service.Remoting:
						key = isLegacy ? WelleTecCrypto.DefaultKey : CONN_PASSWORD_ENCRYPTION_KEY_COMMON;
						break;
					default:
						throw new ArgumentOutOfRangeException("service", service, string.Format("Password.EncryptSqlPassword does not currently handle the {0} service.", service));
				}

				string encrypted;
				// A null or empty password or key returns the password unchanged instead of
				// encrypting it.
				if (string.IsNullOrEmpty(password) || string.IsNullOrEmpty(key))
				{
					encrypted = password;
				}
				else
				{
					encrypted = WelleTecCrypto.Encrypt(password, key);
				}
				// Legacy Remoting values carry a marker prefix so DecryptSqlPassword can tell
				// encrypted values from plain ones.
				if (isLegacy && service == ProductInfo.Service.Remoting && !string.IsNullOrEmpty(encrypted))
				{
					encrypted = RemotingEncryptedPasswordPrefix + encrypted;
				}
				return encrypted;
			}

			public static string DecryptSqlPassword(string encryptedPassword, ProductInfo.Service service, Version version)
			{
				bool isLegacy = IsLegacyVersion(version);
				string key;
				switch (service)
				{
					case ProductInfo.Service.Server:
						key = isLegacy ? CONN_PASSWORD_ENCRYPTION_KEY_FS : CONN_PASSWORD_ENCRYPTION_KEY_COMMON;
						break;
					case ProductInfo.Service.DocTransport:
						key = isLegacy ? CONN_PASSWORD_ENCRYPTION_KEY_DT : CONN_PASSWORD_ENCRYPTION_KEY_COMMON;
						break;
					case ProductInfo.Service.Production:
					case ProductInfo.Service.Mimesend:
						key = CONN_PASSWORD_ENCRYPTION_KEY_PROD;
						break;
					case ProductInfo.Service.Remoting:
						if (isLegacy)
						{
							// Without the prefix, a legacy Remoting value is plain text, so a null
							// key leaves it unchanged.
							if (encryptedPassword.StartsWith(RemotingEncryptedPasswordPrefix))
							{
								encryptedPassword = encryptedPassword.Substring(RemotingEncryptedPasswordPrefix.Length);
								key = WelleTecCrypto.DefaultKey;
							}
							else
							{
								key = null;
							}
						}
						else
						{
							key = CONN_PASSWORD_ENCRYPTION_KEY_COMMON;
						}
						break;
					default:
						throw new ArgumentOutOfRangeException("service", service, string.Format("Password.DecryptSqlPassword does not currently handle the {0} service.", service));
				}

				// Decrypts only when a key applies and the text looks like hex groups; otherwise
				// the value is returned as stored.
				if (!string.IsNullOrEmpty(key) && WelleTecCrypto.IsEncrypted(encryptedPassword))
				{
					return WelleTecCrypto.Decrypt(encryptedPassword, key);
				}
				return encryptedPassword;
			}

			public static string EncryptCommandLinePassword(string password, Version version)
			{
				// Legacy versions pass command-line passwords as plain text; newer ones use
				// DefaultKey.
				if (IsLegacyVersion(version))
				{
					return password;
				}
				return WelleTecCrypto.Encrypt(password);
			}

			public static string DecryptCommandLinePassword(string password, Version version)
			{
				// Mirrors EncryptCommandLinePassword, and also lets plain values from newer
				// versions through when they do not look encrypted.
				if (!IsLegacyVersion(version) && WelleTecCrypto.IsEncrypted(password))
				{
					return WelleTecCrypto.Decrypt(password);
				}
				return password;
			}

			public Password()
			{
			}
		}
	} // end class
}

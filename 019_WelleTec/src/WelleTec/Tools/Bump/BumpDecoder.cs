using System;
using WelleTec.Tools.Processes;

namespace WelleTec.Tools.Bump
{
	/// <summary>
	/// Summary description for BumpDecoder.
	/// </summary>
	public static class BumpDecoder
	{
		#region Fields

		/// <summary>
		/// Thirty-two symbols, one for each 5-bit value, in the order given here.
		/// </summary>
		private static char[] charset = "+-0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ".ToCharArray();
		private static byte[] table = null;

		#endregion

		#region Methods

		private static byte DEC(char c)
		{
			return table[c & 127];
		}

		// Checks whether the character is an uppercase letter
		private static bool DBS_ISUPPER(char c)
		{
			return (c >= 'A') && (c <= 'Z');
		}

		// Converts uppercase to lowercase (+32)
		private static char DBS_TOLOWER(char c)
		{
			return (char)((c) + ('a' - 'A'));
		}

		private static void InitTable()
		{
			if (null == table)
			{
				// Lower-case letters map to the same value as upper case, and characters not in
				// the set decode as 0.
				table = new byte[128];
				int i = 32;
				int j = 0;
				while (i > 0)
				{
					if (DBS_ISUPPER(charset[j]))
						table[DBS_TOLOWER(charset[j])] = (byte)(32 - i);
					table[charset[j]] = (byte)(32 - i);
					i--;
					j++;
				}
			}	
		}

		public static byte[] Decode(string bumpCode)
		{
			/* 
			  * Decodes the string to a series of bumpbits, to be used by ImgDBBump.
			  */

			int codeLen = (int)(bumpCode.Length / 8)*5;
			byte [] bumpBits = new byte[codeLen];

			InitTable();

			for(int i = 0, j = 0; i < bumpCode.Length && j+5 <= codeLen; i+= 8)
			{
				// The five bytes are the eight 5-bit values packed from the most significant bit
				// down; the cast to byte drops the bits shifted above 8.
				bumpBits[j++] = (byte)((DEC(bumpCode[i + 0]) << 3) | (DEC(bumpCode[i + 1]) >> 2));
				bumpBits[j++] = (byte)((DEC(bumpCode[i + 1]) << 6) | (DEC(bumpCode[i + 2]) << 1) | (DEC(bumpCode[i + 3]) >> 4));
				bumpBits[j++] = (byte)((DEC(bumpCode[i + 3]) << 4) | (DEC(bumpCode[i + 4]) >> 1));
				bumpBits[j++] = (byte)((DEC(bumpCode[i + 4]) << 7) | (DEC(bumpCode[i + 5]) << 2) | (DEC(bumpCode[i + 6]) >> 3)); 
				bumpBits[j++] = (byte)((DEC(bumpCode[i + 6]) << 5) | (DEC(bumpCode[i + 7]) >> 0));
			}
			return bumpBits;
		}

		[CLSCompliant(false)]
		public static UInt16 ComputeTextCheckSum(byte[] bump, int checksumIndex)
		{
			UInt16 sum = 0;
			for (int i = 0; i < bump.Length; i++)
			{
				// Do not checksum the checksum
				if (i < checksumIndex ||
					i > checksumIndex+1)
				{
					// Only bits 2 to 5 of each byte are summed, and the sum is moved into the high
					// bits, so the low nibble is always zero.
					sum += (UInt16)((bump[i] >> 2) & 0xF);
				}
			}
			return (UInt16)(sum << 4);
		}

		/// <summary>
		/// Check that the checksum on the bump is the same as is specified in the bump itself.  Returns true
		/// if the bits are okay.
		/// </summary>
		/// <param name="bytes"></param>
		/// <returns></returns>
		public static bool IsValid(byte[] bytes)
		{
			UInt16 fkey = ComputeTextCheckSum(bytes, 10);
			// The stored checksum is little-endian in bytes 10 and 11, which are left out of the
			// sum; the input must hold at least 12 bytes.
			UInt16 givenFkey = (UInt16)(bytes[11]*256 + bytes[10]);
			return fkey == givenFkey;
		}
		#endregion
	}
}

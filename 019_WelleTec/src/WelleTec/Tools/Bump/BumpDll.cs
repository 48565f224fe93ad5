/*
 * Wraps the native bump.dll exports that fetch a 20-byte bump chunk and a storage layer identifier
 * for a database host, either for the current version or for a given major and minor version. The
 * static constructor locates the library first and keeps its handle in modHandle. Each wrapper
 * turns a nonzero native return code into an ExternalException.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using WelleTec.Tools.Processes;

namespace WelleTec.Tools.Bump
{
	/// <summary>
	/// Summary description for BumpDll.
	/// </summary>
	public class BumpDll
	{
		public enum BumpLayer
		{
			Nil = 0,
			Raima = 1,
			Sql = 2,
			Solo = 3,
		};

		#region Constructors

		/// <summary>
		/// Runs before any static member is used, so the library is located before the first native
		/// call.
		/// </summary>
		static BumpDll()
		{
			DllUtils.FindLibrary("bump.dll", ref modHandle);
		}

		#endregion

		#region Native Methods

		/// <summary>
		/// Only this import names Cdecl; the other imports use the platform default convention.
		/// </summary>
		[DllImport("bump.dll", EntryPoint="GetBumpChunk", CallingConvention=CallingConvention.Cdecl)]
		private static extern int GetBumpChunkInternal(
			[MarshalAs(UnmanagedType.LPStr)] string pszDBHost, 
			[Out][MarshalAs(UnmanagedType.LPArray)] byte [] pabBump, 
			UInt32 ulMaxBytes, 
			out Int32 plBumpRunDate,
			[Out][MarshalAs(UnmanagedType.LPStr)] StringBuilder pszMsg, 
			UInt32 dwMsgLen);

		[DllImport("bump.dll", EntryPoint="GetBumpChunkForVersion")]
		private static extern int GetBumpChunkForVersionInternal(
			[MarshalAs(UnmanagedType.LPStr)] string pszDBHost, 
			[Out][MarshalAs(UnmanagedType.LPArray)] byte [] pabBump, 
			UInt32 ulMaxBytes, 
			out Int32 plBumpRunDate,
			UInt32 ulVersion,
			[Out][MarshalAs(UnmanagedType.LPStr)] StringBuilder pszMsg, 
			UInt32 dwMsgLen);

		[DllImport("bump.dll", EntryPoint="GetBumpLayerIdentifier")]
		private static extern int GetBumpLayerIdentifierInternal(
			[MarshalAs(UnmanagedType.LPStr)] string pszDBHost, 
			out BumpDll.BumpLayer pbumpLayerId);
		
		[DllImport("bump.dll", EntryPoint="GetBumpLayerIdentifierForVersion")]
		private static extern int GetBumpLayerIdentifierForVersionInternal(
			[MarshalAs(UnmanagedType.LPStr)] string pszDBHost, 
			UInt32 ulVersion,
			out BumpDll.BumpLayer pbumpLayerId);
		
		#endregion

		#region Methods

		public static BumpBits GetBumpChunk(string serverName)
		{
			// The native side receives both buffer sizes, so it may write up to 20 bytes and a
			// message of up to 4096 characters.
			byte[] bumpbits = new byte[20];
			StringBuilder sb = new StringBuilder(4096);
		
			Int32 date;
			int err = GetBumpChunkInternal(
				serverName,
				bumpbits,
				(UInt32)bumpbits.Length,
				out date,
				sb,
				(UInt32)sb.Capacity);
			
			// On failure the exception carries the native message text and its error code.
			if (err != 0)
			{
				throw new ExternalException(sb.ToString(), err);
			}

			return new BumpBits(bumpbits);			
		}

		public static BumpBits GetBumpChunk(string serverName, int major, int minor)
		{
			byte[] bumpbits = new byte[20];
			StringBuilder sb = new StringBuilder(4096);
		
			Int32 date;
			// The version is packed as major*100+minor and read as hex; for 4.12 that is 412,
			// passed as 0x412.
			int err = GetBumpChunkForVersionInternal(
				serverName,
				bumpbits,
				(UInt32)bumpbits.Length,
				out date,
				(uint)HexifyValue((major * 100) + minor),
				sb,
				(UInt32)sb.Capacity);
			
			if (err != 0)
			{
				throw new ExternalException(sb.ToString(), err);
			}

			return new BumpBits(bumpbits);			
		}

		public static BumpLayer GetBumpLayerIdentifier(string host)
		{
			BumpLayer layer;
			int err = GetBumpLayerIdentifierInternal(host, out layer);
			if (err != 0)
			{
				throw new ExternalException("Error getting bump layer identifier", err);
			}
			return layer;
		}

		/// <summary>
		/// Reverses HexifyValue for up to four hex digits: 0x412 gives 2 + 1*10 + 4*100 = 412.
		/// </summary>
		public static int UnhexifyValue(int val)
		{
			return ((val & 0xf)) +
				((((val / 0x10) & 0xf)) * 10) +
				((((val / 0x100) & 0xf)) * 100) +
				((((val / 0x1000) & 0xf)) * 1000);
		}

		/// <summary>
		/// A negative value fails here, because its "-" sign does not parse in the hex style.
		/// </summary>
		public static int HexifyValue(int val)
		{
			return Int32.Parse(val.ToString(), System.Globalization.NumberStyles.HexNumber);
		}

		public static BumpLayer GetBumpLayerIdentifierForVersion(string host, int major, int minor)
		{
			BumpLayer layer;
			int err = GetBumpLayerIdentifierForVersionInternal(host, (uint)HexifyValue((major*100)+minor), out layer);
			if (err != 0)
			{
				throw new ExternalException("Error getting bump layer identifier", err);
			}
			return layer;
		}
		#endregion

		private static readonly IntPtr modHandle;

	}
}

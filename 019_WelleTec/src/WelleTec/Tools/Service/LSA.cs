/*
 * Grants a Windows account a user right through the Local Security Authority: the name is resolved
 * to a SID, a policy handle is opened on the local computer, the right is added and the handle is
 * closed. Failures from LSA come back as Windows error codes rather than exceptions.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace WelleTec.Tools.Service
{
	/// <summary>
	/// Local Security Authority calls (advapi32): grants an account a user right such as
	/// "SeServiceLogonRight", which a service account needs to run the service.
	/// </summary>
	public static class LSA
	{
		/// <summary>
		/// Access bits ORed into the mask LsaOpenPolicy asks for: 0x10 | 0x800 = 0x810.
		/// </summary>
		private const int POLICY_CREATE_ACCOUNT = 0x10;
		private const int POLICY_LOOKUP_NAMES = 0x800;

		/// <summary>
		/// Returns 0 when the right was granted, otherwise the Windows error code.
		/// </summary>
		public static int SetRight(string accountName, string privilegeName)
		{
			// Translate throws when the name maps to no account, so that case surfaces as an
			// exception, not as a return code.
			SecurityIdentifier sid = (SecurityIdentifier)new NTAccount(accountName).Translate(typeof(SecurityIdentifier));
			byte[] sidBytes = new byte[sid.BinaryLength];
			sid.GetBinaryForm(sidBytes, 0);

			// A zeroed attributes struct is passed as is, and IntPtr.Zero as the system name opens
			// the local computer's policy.
			LSA_OBJECT_ATTRIBUTES attributes = new LSA_OBJECT_ATTRIBUTES();
			IntPtr policy;
			uint status = LsaOpenPolicy(IntPtr.Zero, ref attributes, POLICY_CREATE_ACCOUNT | POLICY_LOOKUP_NAMES, out policy);
			// NTSTATUS values are converted so callers get Windows error codes on every failure
			// path.
			if (status != 0)
				return LsaNtStatusToWinError(status);
			// finally closes the policy handle whether adding the right succeeds, fails or throws.
			try
			{
				LSA_UNICODE_STRING[] rights = { new LSA_UNICODE_STRING(privilegeName) };
				status = LsaAddAccountRights(policy, sidBytes, rights, 1);
				return status == 0 ? 0 : LsaNtStatusToWinError(status);
			}
			finally
			{
				LsaClose(policy);
			}
		}

		[StructLayout(LayoutKind.Sequential)]
		private struct LSA_OBJECT_ATTRIBUTES
		{
			public int Length;
			public IntPtr RootDirectory;
			public IntPtr ObjectName;
			public int Attributes;
			public IntPtr SecurityDescriptor;
			public IntPtr SecurityQualityOfService;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		private struct LSA_UNICODE_STRING
		{
			public ushort Length;
			public ushort MaximumLength;
			public string Buffer;

			public LSA_UNICODE_STRING(string s)
			{
				Buffer = s;
				// Length counts UTF-16 bytes without a terminator: "SeServiceLogonRight" has 19
				// characters, giving Length 38 and MaximumLength 40.
				Length = (ushort)(s.Length * 2);
				MaximumLength = (ushort)(Length + 2);
			}
		}

		[DllImport("advapi32.dll")]
		private static extern uint LsaOpenPolicy(IntPtr systemName, ref LSA_OBJECT_ATTRIBUTES attributes, int access, out IntPtr policy);

		[DllImport("advapi32.dll")]
		private static extern uint LsaAddAccountRights(IntPtr policy, byte[] accountSid, LSA_UNICODE_STRING[] rights, int count);

		[DllImport("advapi32.dll")]
		private static extern int LsaNtStatusToWinError(uint status);

		[DllImport("advapi32.dll")]
		private static extern uint LsaClose(IntPtr policy);
	}
}

/*
 * Installs the assembly-resolve hooks first, then creates RFWrapper by name from the assembly that
 * declares IRFWrapper.
 */
using System;

namespace RFeDocsOMExtender
{
	public static class RFWrapperFactory
	{
		public static IRFWrapper Create()
		{
            WelleTec.GlobalAppStart.SetupAssemblyHooks(false);
			return (IRFWrapper) Activator.CreateInstance(typeof (IRFWrapper).Assembly.GetType("RFeDocsOMExtender.RFWrapper"));
		}
	}
}

using System;
using WelleTec.Tools.Bump;
using Xunit;

namespace Fax.Suite.Tests.Tools
{
	/// <summary>
	/// The licence bump code is read only through the native bump.dll; without it the read refuses
	/// instead of granting anything.
	/// </summary>
	public class LicenceTests
	{
		[Fact]
		public void BumpChunkIsRefusedWithoutTheNativeLibrary()
		{
			Exception error = Record.Exception(() => BumpDll.GetBumpChunk("127.0.0.1"));
			Assert.NotNull(error);
			Assert.IsNotType<ArgumentException>(error);
		}
	}
}

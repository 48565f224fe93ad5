using System; 

namespace Fax.Installation
{
	/// <summary>
	/// Identifies an <see cref="IInstaller"/> that should be automatically discovered by the setup program.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple=false, Inherited=true)]
	public class SetupTargetAttribute : Attribute
	{
	}
}

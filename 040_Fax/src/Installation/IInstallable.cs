/*
 * Lets a component hand out the installers that set it up.
 */
using System.Collections.Generic;

namespace Fax.Installation
{
	public interface IInstallable
	{
		IEnumerable<IInstaller> GetInstallers();
	}
}

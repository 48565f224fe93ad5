/*
 * Adds no members; every call runs the inherited Iis5Helper code.
 */
using System.DirectoryServices;
using Microsoft.Win32;

namespace Fax.Configuration
{
	public class Iis6Helper : Iis5Helper
	{
	}
}

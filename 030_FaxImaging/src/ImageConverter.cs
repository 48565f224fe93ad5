/*
 * Declares ImageConverter as a public class that has no members.
 */
namespace Fax.Imaging
{
	public class ImageConverter
	{
	}
}

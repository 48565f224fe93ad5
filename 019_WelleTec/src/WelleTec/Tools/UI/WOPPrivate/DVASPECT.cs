/*
 * Display aspects as single-bit values 1, 2, 4 and 8.
 */
namespace WelleTec.Tools.UI.WOPPrivate
{
	internal enum DVASPECT
	{
		DVASPECT_CONTENT	= 1,
		DVASPECT_THUMBNAIL	= 2,
		DVASPECT_ICON		= 4,
		DVASPECT_DOCPRINT	= 8
	}
}

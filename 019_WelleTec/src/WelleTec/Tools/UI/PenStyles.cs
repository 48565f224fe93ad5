/*
 * Pen styles named as in GDI; the implicit values run 0 to 4 in declaration order.
 */
namespace WelleTec.Tools.UI
{
	public enum PenStyles
	{
		PS_SOLID,
		PS_DASH,
		PS_DOT,
		PS_DASHDOT,
		PS_DASHDOTDOT
	}	
}

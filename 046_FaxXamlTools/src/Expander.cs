/*
 * Subclasses the WPF Expander without adding behavior; the constructor only calls the base.
 */
namespace Fax.XamlTools
{
	public class Expander : System.Windows.Controls.Expander
	{
		public Expander()
			: base()
		{
		}
	}
}

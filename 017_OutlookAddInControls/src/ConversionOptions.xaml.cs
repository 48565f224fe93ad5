using System.Windows;
using System.Windows.Controls;

namespace OutlookAddInControls
{
	/// <summary>
	/// Interaction logic for ConversionOptions.xaml
	/// </summary>
	public partial class ConversionOptions : UserControl
	{
		/// <summary>
		/// This is a UserControl, so the window that hosts it closes itself and holds any result.
		/// </summary>
		public ConversionOptions()
		{
			this.InitializeComponent();
		}
	}
}

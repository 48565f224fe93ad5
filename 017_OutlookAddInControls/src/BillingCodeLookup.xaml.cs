/*
 * Lets the user pick a billing code in a modal window. OK, or a double-click on the grid while it
 * has a current item, closes the window with DialogResult true, and Cancel closes it with false. A
 * BillingCodeLookupModel set as DataContext supplies the headers of the first two grid columns.
 */
using System.Windows;
using System.Windows.Input;
using OutlookAddInControls.Models;

namespace OutlookAddInControls
{
	/// <summary>
	/// Interaction logic for BillingCodeLookup.xaml
	/// </summary>
	public partial class BillingCodeLookup : Window
	{
		public BillingCodeLookup()
		{
			this.InitializeComponent();
		}

		void DoubleClick_AddBillingCode(object sender, MouseButtonEventArgs e)
		{
			var src = (System.Windows.Controls.DataGrid)sender;

			// A double-click while no row is current leaves the window open.
			if (src.CurrentItem != null)
				OKButton_Click(sender, e);
		}

		private void OKButton_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = true;
			this.Close();
		}

		private void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = false;
			this.Close();
		}

		private void Window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (this.DataContext != null)
			{
				var src = (BillingCodeLookupModel)this.DataContext;
				this.BillingCodeGrid.Columns[0].Header = src.BillingCodesLabel1;
				this.BillingCodeGrid.Columns[1].Header = src.BillingCodesLabel2;
			}
		}
	}
}

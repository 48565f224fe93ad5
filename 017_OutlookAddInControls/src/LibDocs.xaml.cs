using System;
using System.Windows;
using Fax.Localization;

namespace OutlookAddInControls
{
	/// <summary>
	/// Interaction logic for LibDocs.xaml
	/// </summary>
	public partial class LibDocs : Window
	{
		/// <summary>
		/// Holds the item last scrolled to, so LayoutUpdated, which fires on every layout pass,
		/// scrolls only once for each new selection.
		/// </summary>
		object dataItemScrolledTo;

		public LibDocs()
		{
            this.InitializeComponent();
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

		private void SelectedLibDocGrid_LayoutUpdated(object sender, EventArgs e)
		{
			// if the selected item changed (and was not null), then call ScrollIntoView
			// otherwise, the item selected would move to the bottom of the selected list as the User moves items
			// up.
			var selectedItem = this.SelectedLibDocGrid.SelectedItem;
			if (selectedItem != null && dataItemScrolledTo != selectedItem)
			{
				// Recorded before scrolling, because ScrollIntoView starts another layout pass
				// that re-enters this handler.
				dataItemScrolledTo = selectedItem;
				this.SelectedLibDocGrid.ScrollIntoView(selectedItem);
			}
		}
	}
}

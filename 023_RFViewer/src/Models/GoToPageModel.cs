/*
 * Checks on accept that PageNumber lies between 1 and MaxPageNumber, showing a formatted
 * out-of-range message and returning false otherwise.
 */
using System.Threading.Tasks;
using System.Windows;
using Fax.XamlTools;
using RFViewer.Properties;


namespace RFViewer.Models
{
	class GoToPageModel : ModelBase
	{
		public int PageNumber { get; set; }
		public int MaxPageNumber { get; set; }
		

		protected override Task<bool> OnAccept()
		{
			// Both bounds are inclusive: with a maximum of 5, pages 1 and 5 pass and 0 fails.
			if (PageNumber >= 1 && PageNumber <= MaxPageNumber)
				return Task.FromResult(true);
            
            App.Current.ShowMessage(string.Format(Resources.GoToPage_OutOfRange_Format, MaxPageNumber), MessageBoxButton.OK, TryGetWindow());
			return Task.FromResult(false);

		}
	}

}

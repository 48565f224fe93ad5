/*
 * Holds the pages of a thumbnail strip and tracks which page is selected, selecting the first page
 * at construction when there is one.
 */
using System.Collections.ObjectModel;
using System.Linq.Expressions;

using Fax.XamlTools;


namespace OutlookAddInControls.Models
{
    public class ThumbsViewModel : ModelBase
    {
        private PageViewModel selectedItem;

        public ThumbsViewModel(ObservableCollection<PageViewModel> pages)
        {
            this.PageViews = pages;

            // A null or empty list leaves SelectedItem null.
            if (pages != null && pages.Count > 0)
                this.SelectedItem = pages[0];
        }

        public ObservableCollection<PageViewModel> PageViews { get; private set; }

        public PageViewModel SelectedItem
        {
            get { return selectedItem; }
            set
            {
                // A change is raised on every set, even when the same page is assigned again.
                selectedItem = value;
                DoPropertyChanged(() => this.SelectedItem);
            }
        }
    }
}

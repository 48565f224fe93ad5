/*
 * A user control that turns a selection change in its inner list into its own bubbling
 * SelectionChanged routed event, so ancestors can handle it without knowing the list, and that can
 * also raise PropertyChanged notifications.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace OutlookAddInControls.Controls
{
    public partial class ThumbView : INotifyPropertyChanged
    {
        // Declare the SelectionChanged event
        public static readonly RoutedEvent SelectionChangedEvent = EventManager.RegisterRoutedEvent("SelectionChangedEvent",
                                                                RoutingStrategy.Bubble,
                                                                typeof(RoutedEventHandler),
                                                                typeof(ThumbView));

        public ThumbView()
        {
            // Builds the XAML-defined element tree; named elements are null until this has run.
            InitializeComponent();
        }

        private void UserControlLoaded(object sender, RoutedEventArgs e)
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnNotifyPropertyChanged(string info)
        {
            // With no subscribers the delegate is null, so calling it unchecked would throw.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(info));
        }

        #region MyEvent

        // Provide CLR accessors for the event
        public event RoutedEventHandler SelectionChanged
        {
            // Handlers live in the element's routed-handler store, so they fire as the event
            // bubbles through this control.
            add { AddHandler(SelectionChangedEvent, value); }
            remove { RemoveHandler(SelectionChangedEvent, value); }
        }

        private void ThumbListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Create the routed event args
            RoutedEventArgs args = new RoutedEventArgs(SelectionChangedEvent, e);
            // Raise the event
            RaiseEvent(args);
        }
        #endregion
    }
}

/*
 * Time-of-day picker that pairs a free-text box with a drop-down list of half-hour times. Picking
 * a list entry or leaving the text box writes the Text dependency property, and its change
 * callback copies the value back into the text box. The list is built in the constructor with the
 * default format and rebuilt whenever TimeFormat changes.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Fax.Localization;

namespace Fax.XamlTools
{
  /// <summary>
  /// Interaction logic for TimePicker.xaml
  /// </summary>
  public partial class TimePicker : UserControl
  {
    public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TimePicker), new PropertyMetadata("", TextPropertyChanged));
    public static readonly DependencyProperty TimeFormatProperty = DependencyProperty.Register("TimeFormat", typeof(string), typeof(TimePicker), new PropertyMetadata("", TimeFormatPropertyChanged));
    /// <summary>
    /// Format that InitTimes actually uses; it follows TimeFormat but falls back to "t" when
    /// TimeFormat is null or empty.
    /// </summary>
    private string timeFormat;

    public TimePicker()
    {
      InitializeComponent();
      InitTimes();
      ValidationErrorText.Text = new LocalizedString(GetType(), "TimeNotValid", "Time is not valid");
      ValidationTooltip.HorizontalOffset = 5;
      ToolTipRoot.Margin = new Thickness(-5, -1, -5, -5);
    }

    private void InitTimes()
    {
      if (string.IsNullOrEmpty(this.timeFormat))
      {
        // "t" is the standard short-time pattern, so in en-US the 13:30 entry reads "1:30 PM".
        this.timeFormat = "t";
      }

      DateTime date = DateTime.Now;
      ObservableCollection<string> items = new ObservableCollection<string>();
      // Two entries per hour give 48 items, from 00:00 through 23:30; today's date only serves as
      // the base for each DateTime.
      for (int i = 0; i < 24; i++)
      {
        DateTime d1 = new DateTime(date.Year, date.Month, date.Day, i, 0, 0);
        DateTime d2 = new DateTime(date.Year, date.Month, date.Day, i, 30, 0);
        items.Add(d1.ToString(this.timeFormat, System.Globalization.DateTimeFormatInfo.CurrentInfo));
        items.Add(d2.ToString(this.timeFormat, System.Globalization.DateTimeFormatInfo.CurrentInfo));
      }

      TimeCombo.ItemsSource = items;
    }

    private void ClockButtonClick(object sender, RoutedEventArgs e)
    {
      if (!TimeCombo.IsDropDownOpen)
      {
        // The combo is a tab stop only while it takes focus and opens, so it stays out of the tab
        // order otherwise.
        TimeCombo.IsTabStop = true;
        TimeCombo.Focus();
        TimeCombo.IsDropDownOpen = true;
        TimeCombo.IsTabStop = false;
      }
    }

    private static void TextPropertyChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
    {
      TimePicker uc = (TimePicker)target;
      uc.TextChanged();
    }

    public string Text
    {
      get { return (string)GetValue(TextProperty); }
      set { SetValue(TextProperty, value); }
    }

    private void TextChanged()
    {
      this.TimeText.Text = this.Text ?? "";
    }

    private static void TimeFormatPropertyChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
    {
      TimePicker uc = (TimePicker)target;
      uc.TimeFormatChanged();
    }

    public string TimeFormat
    {
      get { return (string)GetValue(TimeFormatProperty); }
      set { SetValue(TimeFormatProperty, value); }
    }

    private void TimeFormatChanged()
    {
      this.timeFormat = this.TimeFormat;
      // Only the list entries are rebuilt; the current Text is not reformatted.
      this.InitTimes();
    }

    private void TimeComboSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (e.AddedItems.Count > 0)
      {
        // Only the first added item is used; a change with no added items leaves Text as it was.
        this.Text = (string)e.AddedItems[0];
      }
    }

    private void TimeTextLostFocus(object sender, RoutedEventArgs e)
    {
      // Typed text is stored as it is, without being parsed as a time.
      this.Text = this.TimeText.Text;
    }
  }
}

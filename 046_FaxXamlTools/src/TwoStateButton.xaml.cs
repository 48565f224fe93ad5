/*
 * User control that wraps an inner checkable button and forwards its state to a command. Each
 * check or uncheck of the inner Button, and each change of Command, copies Command onto the button
 * and passes the button's current checked state as the command parameter. Four further object
 * properties, one for each checked and hovered combination, are registered here with null
 * defaults.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Fax.XamlTools
{
  /// <summary>
  /// Interaction logic for TwoStateButton.xaml
  /// </summary>
  public partial class TwoStateButton : UserControl
  {
    public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(TwoStateButton), new PropertyMetadata(null, CommandPropertyChanged));
    public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool), typeof(TwoStateButton), new PropertyMetadata(false, IsCheckedChanged));

    /// <summary>
    /// These four properties have no change callback, so setting one runs no code in this class.
    /// </summary>
    public static readonly DependencyProperty CheckedContentProperty = DependencyProperty.Register("CheckedContent", typeof(object), typeof(TwoStateButton), new PropertyMetadata(null));
    public static readonly DependencyProperty CheckedHoveredContentProperty = DependencyProperty.Register("CheckedHoveredContent", typeof(object), typeof(TwoStateButton), new PropertyMetadata(null));
    public static readonly DependencyProperty UncheckedContentProperty = DependencyProperty.Register("UncheckedContent", typeof(object), typeof(TwoStateButton), new PropertyMetadata(null));
    public static readonly DependencyProperty UncheckedHoveredContentProperty = DependencyProperty.Register("UncheckedHoveredContent", typeof(object), typeof(TwoStateButton), new PropertyMetadata(null));

    public TwoStateButton()
    {
      this.InitializeComponent();

      // Both events share one handler, so the parameter is refreshed on every state change, not
      // only on checking.
      this.Button.Checked += this.CheckedChanged;
      this.Button.Unchecked += this.CheckedChanged;
    }

    private void CheckedChanged(object sender, RoutedEventArgs e)
    {
      this.Update();
    }

    private void Update()
    {
      this.Button.Command = this.Command;
      // The parameter is the inner button's nullable bool IsChecked, boxed, so each execution sees
      // the state the button has just switched to.
      this.Button.CommandParameter = this.Button.IsChecked;
    }

    /// <summary>
    /// Runs when Command is set or bound, so the inner button has the command even before it is
    /// first toggled.
    /// </summary>
    private static void CommandPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      ((TwoStateButton)d).Update();
    }

    public ICommand Command
    {
      get { return (ICommand)this.GetValue(CommandProperty); }
      set { this.SetValue(CommandProperty, value); }
    }

    private static void IsCheckedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
    }

    public bool IsChecked
    {
      get { return (bool)this.GetValue(IsCheckedProperty); }
      set { this.SetValue(IsCheckedProperty, value); }
    }

    public object CheckedContent
    {
      get { return this.GetValue(CheckedContentProperty); }
      set { this.SetValue(CheckedContentProperty, value); }
    }

    public object CheckedHoveredContent
    {
      get { return this.GetValue(CheckedHoveredContentProperty); }
      set { this.SetValue(CheckedHoveredContentProperty, value); }
    }

    public object UncheckedContent
    {
      get { return this.GetValue(UncheckedContentProperty); }
      set { this.SetValue(UncheckedContentProperty, value); }
    }

    public object UncheckedHoveredContent
    {
      get { return this.GetValue(UncheckedHoveredContentProperty); }
      set { this.SetValue(UncheckedHoveredContentProperty, value); }
    }
  }
}

/*
 * Code-behind for a split button: clicks left of the Divider element run Command, and clicks on or
 * past it toggle the ContextMenu shown below. A dimming overlay follows Command.CanExecute.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Fax.XamlTools
{
  public partial class SplitButton
  {
    public static readonly DependencyProperty CommandProperty = 
      DependencyProperty.Register("Command", typeof(ICommand), typeof(SplitButton), new PropertyMetadata(null, CommandChanged));
    
    public static readonly DependencyProperty ContentProperty = 
      DependencyProperty.Register("Content", typeof(object), typeof(SplitButton));

    public SplitButton()
    {
      InitializeComponent();
      Loaded += OnLoaded;
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
      if(ContextMenu != null)
      {
        ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
        ContextMenu.PlacementTarget = this;
        // Unchecks the toggle however the menu closes, keeping the two in step.
        ContextMenu.Closed += (s,a) => Button.IsChecked = false;
      }
    }

    private static void CommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      // Moves the CanExecuteChanged handler from the old command to the new one.
      ICommand cold = (ICommand)e.OldValue;
      if(cold != null)
        cold.CanExecuteChanged -= ((SplitButton)d).CanExecuteCommandChanged;
      
      ICommand cnew = (ICommand)e.NewValue;
      if(cnew != null)
        cnew.CanExecuteChanged += ((SplitButton)d).CanExecuteCommandChanged;
    }

    private void CanExecuteCommandChanged(object sender, System.EventArgs e)
    {
      // Opacity 0.4 shows the overlay when the command cannot run with a null parameter, and 0.0
      // hides it.
      if(Command != null)
        DisabledIndicator.Opacity = Command.CanExecute(null) ? 0.0 : 0.4;
    }

    public ICommand Command
    {
      get { return (ICommand)GetValue(CommandProperty); }
      set { SetValue(CommandProperty, value); }
    }

    public object Content
    {
      get { return GetValue(ContentProperty); }
      set { SetValue(ContentProperty, value); }
    }

    private void ButtonClick(object sender, RoutedEventArgs e)
    {
      // X is measured from Divider's left edge, so X = -3 runs the command, while X = 2 sets the
      // menu open to the toggle's checked state.
      if(Mouse.GetPosition(Divider).X >= 0)
        ContextMenu.IsOpen = Button.IsChecked.GetValueOrDefault();
      else
      {
        Button.IsChecked = false;
        Command.Execute(null);
      }
      e.Handled = true;
    }
  }
}

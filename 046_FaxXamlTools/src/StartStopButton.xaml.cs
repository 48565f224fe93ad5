/*
 * Code-behind for a control that shows one of two inner buttons, ButtonStart while IsStarted is
 * false and ButtonStop while it is true. Each Start and Stop property forwards its value to the
 * matching inner button's Command, CommandParameter or Content from its change callback. An inner
 * button therefore receives a value only when that property changes from its default.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Fax.XamlTools
{
  public partial class StartStopButton
  {
    /// <summary>
    /// Swaps the visible button on every change of IsStarted.
    /// </summary>
    public static readonly DependencyProperty IsStartedProperty = 
      DependencyProperty.Register("IsStarted", typeof(bool), typeof(StartStopButton), new PropertyMetadata(false, (d,e) =>
      {
        ((StartStopButton)d).UpdateVisibility((bool)e.NewValue);
      }));

    /// <summary>
    /// Forwarding happens only on change, so leaving StartCommand null never clears a command the
    /// inner button already has.
    /// </summary>
    public static readonly DependencyProperty StartCommandProperty =
      DependencyProperty.Register("StartCommand", typeof(ICommand), typeof(StartStopButton), new PropertyMetadata(null, (d,e) =>
      {
        ((StartStopButton)d).ButtonStart.Command = (ICommand)e.NewValue;
      }));

    public static readonly DependencyProperty StartCommandParameterProperty = 
      DependencyProperty.Register("StartCommandParameter", typeof(object), typeof(StartStopButton), new PropertyMetadata(null, (d,e) =>
      {
        ((StartStopButton)d).ButtonStart.CommandParameter = e.NewValue;
      }));

    /// <summary>
    /// Content is typed as Image, so only an image can be forwarded.
    /// </summary>
    public static readonly DependencyProperty StartContentProperty = 
      DependencyProperty.Register("StartContent", typeof(Image), typeof(StartStopButton), new PropertyMetadata(null, (d,e) =>
      {
        ((StartStopButton)d).ButtonStart.Content = (Image)e.NewValue;
      }));

    /// <summary>
    /// Mirrors the Start properties for ButtonStop.
    /// </summary>
    public static readonly DependencyProperty StopCommandProperty =
      DependencyProperty.Register("StopCommand", typeof(ICommand), typeof(StartStopButton), new PropertyMetadata(null, (d,e) =>
      {
        ((StartStopButton)d).ButtonStop.Command = (ICommand)e.NewValue;
      }));

    public static readonly DependencyProperty StopCommandParameterProperty = 
      DependencyProperty.Register("StopCommandParameter", typeof(object), typeof(StartStopButton), new PropertyMetadata(null, (d,e) =>
      {
        ((StartStopButton)d).ButtonStop.CommandParameter = e.NewValue;
      }));

    public static readonly DependencyProperty StopContentProperty = 
      DependencyProperty.Register("StopContent", typeof(Image), typeof(StartStopButton), new PropertyMetadata(null, (d, e) =>
      {
        ((StartStopButton)d).ButtonStop.Content = (Image)e.NewValue;
      }));

    public StartStopButton()
    {
      InitializeComponent();
      // The IsStarted callback does not run for the default false, so the initial stopped layout
      // is set here.
      UpdateVisibility(false);
    }

    private void UpdateVisibility(bool value)
    {
      // Collapsed takes no layout space, and exactly one of the two buttons is visible for either
      // value.
      ButtonStart.Visibility = value ? Visibility.Collapsed : Visibility.Visible;
      ButtonStop.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
    }

    /// <summary>
    /// Bindings and styles set the dependency property directly and bypass these wrappers, so all
    /// reactions live in the registered callbacks.
    /// </summary>
    public bool IsStarted
    {
      get { return (bool)GetValue(IsStartedProperty); }
      set { SetValue(IsStartedProperty, value); }
    }

    public ICommand StartCommand
    {
      get { return (ICommand)GetValue(StartCommandProperty); }
      set { SetValue(StartCommandProperty, value); }
    }


    public object StartCommandParameter 
    {
      get { return GetValue(StartCommandParameterProperty); }
      set { SetValue(StartCommandParameterProperty, value); }
    }

    public Image StartContent
    {
      get { return (Image)GetValue(StartContentProperty); }
      set { SetValue(StartContentProperty, value); }
    }


    public ICommand StopCommand
    {
      get { return (ICommand)GetValue(StopCommandProperty); }
      set { SetValue(StopCommandProperty, value); }
    }

    public object StopCommandParameter 
    {
      get { return GetValue(StopCommandParameterProperty); }
      set { SetValue(StopCommandParameterProperty, value); }
    }

    /// <summary>
    /// As with the other wrappers, the cast relies on the registered type allowing only an Image or
    /// null.
    /// </summary>
    public Image StopContent
    {
      get { return (Image)GetValue(StopContentProperty); }
      set { SetValue(StopContentProperty, value); }
    }
  }
}

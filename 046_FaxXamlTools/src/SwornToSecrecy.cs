/*
 * Attached behaviour that hides marked elements and lets a secret key toggle them. Setting Enabled
 * hides the element and hooks Loaded and Unloaded. On load the element is added to a list kept on
 * its top parent, and that parent holds a single KeyDown handler while the list is non-empty. When
 * KeyHelper.SecretKeyHandler returns true, every listed element flips between visible and
 * collapsed.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace Fax.XamlTools
{
  public class SwornToSecrecy : DependencyObject
  {
    /// <summary>
    /// Identifies the Enabled dependency property.
    /// </summary>
    public static readonly DependencyProperty EnabledProperty =
      DependencyProperty.RegisterAttached("Enabled", typeof(bool), typeof(SwornToSecrecy), new PropertyMetadata(false, EnabledPropertyChanged));

    public static bool GetEnabled(FrameworkElement element)
    {
      return (bool)element.GetValue(EnabledProperty);
    }

    public static void SetEnabled(FrameworkElement element, bool value)
    {
      element.SetValue(EnabledProperty, value);
    }

    /// <summary>
    /// Per-parent list of loaded attachees, created on first access by GetAttachee.
    /// </summary>
    private static readonly DependencyProperty AttacheeProperty =
      DependencyProperty.RegisterAttached("Attachee", typeof(List<FrameworkElement>), typeof(SwornToSecrecy), new PropertyMetadata(null));

    private static List<FrameworkElement> GetAttachee(UIElement element)
    {
      List<FrameworkElement> list = (List<FrameworkElement>)element.GetValue(AttacheeProperty);
      if(list == null)
        element.SetValue(AttacheeProperty, list = new List<FrameworkElement>());
      return list;
    }

    private static void EnabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      FrameworkElement element = (FrameworkElement)d;
      // Unhooks the handlers when Enabled goes from true to false, so the element stops
      // registering.
      if((bool)e.OldValue)
      {
        element.Loaded -= ElementLoaded;
        element.Unloaded -= ElementUnloaded;
      }
      if((bool)e.NewValue)
      {
        // On enabling, hooks both events and sets Hidden, so the first matched key press makes the
        // element Visible, the next Collapsed, then Visible again.
        element.Loaded += ElementLoaded;
        element.Unloaded += ElementUnloaded;
        ((UIElement)d).Visibility = Visibility.Hidden;
      }
    }

    private static void ElementLoaded(object sender, RoutedEventArgs e)
    {
      FrameworkElement element = (FrameworkElement)sender;
      LoadedOrUnloaded(element, e, true);
    }

    private static void ElementUnloaded(object sender, RoutedEventArgs e)
    {
      FrameworkElement element = (FrameworkElement)sender;
      LoadedOrUnloaded(element, e, false);
    }

    private static void LoadedOrUnloaded(FrameworkElement attachee, RoutedEventArgs e, bool loaded)
    {
      // Nothing is registered in the designer.
      if(DesignerHelper.IsDesignMode)
        return;

      // Ignores events whose original source is another element.
      if(e.OriginalSource != null && e.OriginalSource != attachee)
        return;

      FrameworkElement parent = VisualHelper.GetTopParent(attachee);
      if(loaded)
      {
        List<FrameworkElement> list = GetAttachee(parent);
        // Subscribing only for the first attachee and unsubscribing after the last keeps one
        // KeyDown handler per parent.
        if(list.Count == 0)
          parent.KeyDown += KeyDownHandler;
        list.Add(attachee);
        return;
      }
      List<FrameworkElement> original = GetAttachee(parent);
      original.Remove(attachee);
      if(original.Count == 0)
        parent.KeyDown -= KeyDownHandler;
    }

    private static void KeyDownHandler(object sender, KeyEventArgs e)
    {
      bool handled = e.Handled;
      // The helper is called with Handled false, and the saved value is restored afterward, so
      // whatever the helper set is discarded.
      e.Handled = false;
      if(KeyHelper.SecretKeyHandler(sender, e))
      {
        foreach(FrameworkElement element in GetAttachee((UIElement)sender))
        {
          Visibility visibility = element.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
          element.Visibility = visibility;
        }
      }
      e.Handled = handled;
    }
  }
}

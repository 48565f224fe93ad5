/*
 * Provides attached behaviors that remember which control last held focus inside a control, put
 * focus back there when the control is re-enabled, and forward focus from one element to another
 * control. Remember hooks GotFocus, LostFocus, IsEnabledChanged and Unloaded on its attachee and
 * keeps the remembered control in the private PreviouslyFocusedElement attached property. PassTo
 * reads that same stored value from its target control, so PassTo pointing at a control with
 * Remember set sends focus to that control's remembered element, or to the control itself. Alt
 * holds comma-separated names of fallback controls that SetFocus tries when the requested control
 * refuses focus. Both change handlers do nothing in design mode.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Fax.Diagnostics;
using Fax.Diagnostics.Extensions;

namespace Fax.XamlTools
{
    public class Focus : DependencyObject
    {
        /// <summary>
        /// Starts with IsEnabled set to false; every Info call in this class goes through this
        /// instance.
        /// </summary>
        public static readonly Log Log = new Log("Focus", "Focus attached behavior diagnostics") { IsEnabled = false };

        #region Remember

        /// <summary>
        /// Defaults to false. WPF calls the change callback only when the value really changes, so
        /// handlers are not subscribed twice for repeated true assignments.
        /// </summary>
        public static readonly DependencyProperty RememberProperty = DependencyProperty.RegisterAttached("Remember", typeof(bool), typeof(Focus), new PropertyMetadata(false, RememberPropertyChanged));

        public static bool GetRemember(DependencyObject obj)
        {
            return (bool)obj.GetValue(RememberProperty);
        }

        public static void SetRemember(DependencyObject obj, bool value)
        {
            obj.SetValue(RememberProperty, value);
        }

        /// <summary>
        /// Per-attachee memory of the control that last held focus inside it. It is written only by
        /// the Remember handlers and is also read by PassToGotFocus on the PassTo target.
        /// </summary>
        private static readonly DependencyProperty PreviouslyFocusedElementProperty = DependencyProperty.RegisterAttached("PreviouslyFocusedElement", typeof(Control), typeof(Focus), new PropertyMetadata(null));

        private static Control GetPreviouslyFocusedElement(Control element)
        {
            return (Control)element.GetValue(PreviouslyFocusedElementProperty);
        }

        private static void SetPreviouslyFocusedElement(Control element, Control previouslyFocusedElement)
        {
            element.SetValue(PreviouslyFocusedElementProperty, previouslyFocusedElement);
        }

        /// <summary>
        /// The cast to Control means attaching Remember to anything that is not a Control throws.
        /// Old and new values cannot both be true, so detaching and attaching never happen in the
        /// same call.
        /// </summary>
        private static void RememberPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // http://blogs.msdn.com/b/visualstudio/archive/2013/09/24/visual-studio-2013-designing-extensions-how-to-avoid-slowing-the-designer-down.aspx
            // http://stackoverflow.com/questions/9596472/how-do-i-detect-if-my-ui-is-running-inside-the-visual-studio-designer
            // https://connect.microsoft.com/VisualStudio/Feedback/Details/416044
            if (DesignerHelper.IsDesignMode)
            {
                return;
            }

            var attachee = (Control)d;
            if ((bool)e.OldValue)
            {
                attachee.GotFocus -= RememberGotFocus;
                attachee.IsEnabledChanged -= RememberIsEnabledChanged;
                attachee.LostFocus -= RememberLostFocus;
                attachee.Unloaded -= RememberUnloaded;
                Log.Info("{0}: Remember: Behavior detached", attachee);
            }

            if ((bool)e.NewValue)
            {
                attachee.GotFocus += RememberGotFocus;
                attachee.IsEnabledChanged += RememberIsEnabledChanged;
                attachee.LostFocus += RememberLostFocus;
                attachee.Unloaded += RememberUnloaded;
                // Seeds the memory at attach time. If focus currently sits outside the attachee,
                // nothing is remembered. Otherwise the current control is stored, which is null
                // when FocusManager reports nothing or reports a non-Control.
                var focusedElement = GetFocusedElement(attachee);
                if (focusedElement != null && !VisualHelper.IsChild(attachee, focusedElement))
                {
                    SetPreviouslyFocusedElement(attachee, null);
                }
                else
                {
                    SetPreviouslyFocusedElement(attachee, focusedElement);
                }

                Log.Info("{0}: Remember: behavior attached, set previouslyFocusedElement to {1}", attachee, focusedElement);
            }
        }

        /// <summary>
        /// Reacts only when the attachee becomes enabled; becoming disabled changes nothing. First
        /// it tries the remembered control, then the attachee itself. SetFocus also tries each
        /// control's Alt names.
        /// </summary>
        private static async void RememberIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var attachee = (Control)sender;
            if (attachee.IsEnabled)
            {
                var previouslyFocusedElement = GetPreviouslyFocusedElement(attachee);
                Log.Info("{0}: Remember: IsEnabled became True, previouslyFocusedElement is {1}", attachee, previouslyFocusedElement);
                if (previouslyFocusedElement != null)
                {
                    if (await SetFocus(attachee, previouslyFocusedElement))
                    {
                        return;
                    }
                }
                // Reached when nothing was remembered or the remembered control and its Alt
                // fallbacks all refused focus.
                if (await SetFocus(attachee, attachee))
                {
                    var focusedElement = GetFocusedElement(attachee);
                    Log.Info("{0}: Remember: Gave focus to {1} and it ended up at {2}", attachee, attachee, focusedElement);
                }
                else
                {
                    Log.Info("{0}: Remember: Unable to give focus to anything", attachee);
                }
            }
        }

        /// <summary>
        /// GotFocus bubbles, so this also runs when a descendant gets focus. It records that
        /// descendant, or null when no Control is reported, and ignores focus reported outside the
        /// attachee.
        /// </summary>
        private static void RememberGotFocus(object sender, RoutedEventArgs e)
        {
            var attachee = (Control)sender;
            var focusedElement = GetFocusedElement(attachee);
            if (focusedElement != null && !VisualHelper.IsChild(attachee, focusedElement))
            {
                return;
            }

            SetPreviouslyFocusedElement(attachee, focusedElement);
            Log.Info("{0}: Remember: Got focus: set previouslyFocusedElement to {1}", attachee, focusedElement);
        }

        /// <summary>
        /// Clears the memory unless focus is still inside the attachee, or the element that raised
        /// LostFocus (e.OriginalSource) has a non-empty Alt or is a Button. In those cases the
        /// remembered control survives for the next IsEnabledChanged or PassTo.
        /// </summary>
        private static void RememberLostFocus(object sender, RoutedEventArgs e)
        {
            var attachee = (Control)sender;
            var focusedElement = GetFocusedElement(attachee);
            if (focusedElement != null && VisualHelper.IsChild(attachee, focusedElement))
            {
                return;
            }

            var focusedControl = e.OriginalSource as Control;
            if (focusedControl != null && !String.IsNullOrEmpty(GetAlt(focusedControl)))
            {
                return;
            }

            var focusedButton = e.OriginalSource as Button;
            if (focusedButton != null)
            {
                return;
            }


            SetPreviouslyFocusedElement(attachee, null);
            Log.Info("{0}: Remember: Lost focus: set previouslyFocusedElement to null", attachee);
        }

        /// <summary>
        /// Clears the memory so that a reloaded control restores focus to itself rather than to an
        /// element from its earlier visual tree.
        /// </summary>
        private static void RememberUnloaded(object sender, RoutedEventArgs e)
        {
            var attachee = (Control)sender;
            SetPreviouslyFocusedElement(attachee, null);
            Log.Info("{0}: Remember: Unloaded: set previouslyFocusedElement to null", attachee);
        }

        #endregion
        #region Alt

        /// <summary>
        /// Comma-separated element names. SetFocus resolves them with FindName on the attachee, not
        /// on the control that refused focus.
        /// </summary>
        public static readonly DependencyProperty AltProperty = DependencyProperty.RegisterAttached("Alt", typeof(string), typeof(Focus), new PropertyMetadata(null));

        public static string GetAlt(Control element)
        {
            return (string)element.GetValue(AltProperty);
        }

        public static void SetAlt(Control element, string value)
        {
            element.SetValue(AltProperty, value);
        }

        #endregion
        #region PassTo

        /// <summary>
        /// The control that should receive focus when the attachee itself is focused. Handlers are
        /// attached only while the value is non-null.
        /// </summary>
        public static readonly DependencyProperty PassToProperty = DependencyProperty.RegisterAttached("PassTo", typeof(Control), typeof(Focus), new PropertyMetadata(null, PassToPropertyChanged));

        public static Control GetPassTo(UIElement element)
        {
            return (Control)element.GetValue(PassToProperty);
        }

        public static void SetPassTo(UIElement element, Control value)
        {
            element.SetValue(PassToProperty, value);
        }

        private static void PassToPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (DesignerHelper.IsDesignMode)
            {
                return;
            }

            var attachee = (UIElement)d;
            if (e.OldValue != null)
            {
                attachee.GotFocus -= PassToGotFocus;
                Log.Info("{0}: PassTo behavior has been detached", attachee);
            }
            if (e.NewValue != null)
            {
                attachee.GotFocus += PassToGotFocus;
                Log.Info("{0}: PassTo behavior has been attached", attachee);
            }
        }

        /// <summary>
        /// The cast to Control means the attachee must be a Control when this runs, even though
        /// PassTo can be set on any UIElement.
        /// </summary>
        private static async void PassToGotFocus(object sender, RoutedEventArgs e)
        {
            // Only react if we were focused, nothing to do with bubbling.
            if (!ReferenceEquals(e.OriginalSource, sender))
            {
                Log.Info("GotFocus: OriginalSource={0}", e.OriginalSource);
                return;
            }

            // Take the target of this behavior.
            var attachee = (Control)sender;
            // Take the target of that target - assume this is an interactive element.
            var passTo = GetPassTo(attachee);
            // Retrieve the previously-focused element of this interactive element.
            var previouslyFocusedElement = GetPreviouslyFocusedElement(passTo);
            // Uses the target's remembered control when Remember has recorded one, otherwise the
            // target itself; Alt fallbacks come from SetFocus.
            await SetFocus(attachee, previouslyFocusedElement ?? passTo);
        }

        #endregion
        #region Helpers

        /// <summary>
        /// Returns true as soon as any control accepts focus. Order: the element itself, then each
        /// Alt name in written order. For example, Alt " okButton,,cancelButton " is trimmed and
        /// split with empty entries dropped, giving okButton then cancelButton. It returns false
        /// when the element refuses focus and either has no Alt or no named Control accepts focus.
        /// </summary>
        private static async Task<bool> SetFocus(Control attachee, Control element)
        {
            // For reasons barely comprehensible, if one tries to set focus before a new visual tree is connected to the root, nothing happens.
            // So we are obliged to defer the focus-setting until that happens.
            // Using Task.Yield() doesn't work either, so we're left with this.
            await Task.Delay(10);

            if (element.Focus())
            {
                var focusedElement = GetFocusedElement(attachee);
                Log.Info("{0}: Focus has been set to {1} and ended up at {2}", attachee, element, focusedElement);
                return true;
            }
            var alt = GetAlt(element);
            if (alt != null)
            {
                var altElementNames = alt.Trim().Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var altElementName in altElementNames)
                {
                    // Names that do not resolve, or that resolve to something other than a
                    // Control, are skipped.
                    var altElement = attachee.FindName(altElementName) as Control;
                    if (altElement != null && altElement.Focus())
                    {
                        Log.Info("{0}: Focus has been set to alt element {1} with name {2} because {3} was disabled", attachee, altElement, altElementName, element);
                        return true;
                    }
                }
                Log.Info("{0}: Can't set focus to {1} or any alt elements {2}", attachee, element, alt);
            }
            else
            {
                Log.Info("{0}: Can't set focus to {1} and no alts are specified", attachee, element);
            }
            return false;
        }

        /// <summary>
        /// The as-cast turns a focused element that is not a Control into null, which callers treat
        /// as "nothing focused".
        /// </summary>
        private static Control GetFocusedElement(DependencyObject attachee)
        {
            return FocusManager.GetFocusedElement(attachee) as Control;
        }

        #endregion
    }
}

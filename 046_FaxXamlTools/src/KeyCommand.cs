/*
 * Attached properties that bind ICommand objects to keyboard keys on WPF elements: Accept runs on
 * Return, Cancel on Escape, and two custom slots run on a key chosen per element. Setting a
 * command property subscribes one shared static KeyDown handler to the element, and clearing it
 * unsubscribes. Each handler first asks the command whether it can execute, then lets KeyHelper
 * decide whether the key matches and mark the event handled, and only then executes. Accept can
 * move focus to a target control first and defers execution through the dispatcher when that focus
 * move succeeds.
 */
using Fax.Diagnostics;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Fax.XamlTools
{
    public class KeyCommand : DependencyObject
    {
        /// <summary>
        /// Diagnostics logger shared by all behaviors; it starts disabled, so the Info calls below
        /// produce nothing unless IsEnabled is switched on elsewhere.
        /// </summary>
        static readonly Log log = new Log("KeyCommand", "KeyCommand attached behavior diagnostics")
        {
            IsEnabled = false
        };

        public static readonly DependencyProperty AcceptProperty =
            DependencyProperty.RegisterAttached("Accept",
            typeof(ICommand),
            typeof(KeyCommand),
            new PropertyMetadata(null, AcceptPropertyChanged));

        public static ICommand GetAccept(UIElement element)
        {
            return (ICommand)element.GetValue(AcceptProperty);
        }

        public static void SetAccept(UIElement element, ICommand value)
        {
            element.SetValue(AcceptProperty, value);
        }

        /// <summary>
        /// Optional control to focus before the Accept command runs; it has no change callback
        /// because it is only read when Return is pressed.
        /// </summary>
        public static readonly DependencyProperty AcceptFocusTargetProperty =
            DependencyProperty.RegisterAttached("AcceptFocusTarget",
            typeof(Control),
            typeof(KeyCommand),
            new PropertyMetadata((PropertyChangedCallback)null));

        public static Control GetAcceptFocusTarget(UIElement element)
        {
            return (Control)element.GetValue(AcceptFocusTargetProperty);
        }

        public static void SetAcceptFocusTarget(UIElement element, Control value)
        {
            element.SetValue(AcceptFocusTargetProperty, value);
        }

        private static void AcceptPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UIElement element = (UIElement)d;

            // Unsubscribing before subscribing means replacing one command with another leaves
            // exactly one KeyDown handler attached instead of two, so the command runs once per
            // key press.
            if (e.OldValue != null)
            {
                element.KeyDown -= ElementAcceptKeyDown;
                log.Info(LogLevel.Diagnostic, "{0}: Accept behavior dettached", element);
            }
            if (e.NewValue != null)
            {
                element.KeyDown += ElementAcceptKeyDown;
                log.Info(LogLevel.Diagnostic, "{0}: Accept behavior attached", element);
            }
        }

        private static void ElementAcceptKeyDown(object sender, KeyEventArgs e)
        {
            // CanExecute is checked before KeyHelper sees the key, so when the command is disabled
            // the event is not marked handled and Return keeps bubbling to ancestors.
            if (!CanExecute(sender, GetAccept))
            {
                log.Info(LogLevel.Diagnostic, "{0}: Accept behavior key down ({1}) but Accept command can't execute", sender, e.Key);
                return;
            }

            // KeyHelper returns false for a non-Return key, an event already handled by a child,
            // or Return typed into a TextBox with AcceptsReturn; on true it has already set
            // e.Handled.
            if (!KeyHelper.AcceptKeyHandler(sender, e))
            {
                log.Info(LogLevel.Diagnostic, "{0}: Accept behavior key down ({1}) ignored (not correct key or can't use it)", sender, e.Key);
                return;
            }

            Control focusTarget = GetAcceptFocusTarget((UIElement)sender);
            // Focus() returns false when the target cannot take focus, in which case the command
            // runs immediately in the else branch.
            if (focusTarget != null && focusTarget.Focus())
            {
                // Execute command ASAP after setting focus
                focusTarget.Dispatcher.InvokeAsync(() => Execute(sender, GetAccept));
            }
            else
            {
                // Synchronous path used when there is no focus target or focusing it failed.
                Execute(sender, GetAccept);
            }
        }

        public static readonly DependencyProperty CancelProperty =
            DependencyProperty.RegisterAttached("Cancel",
            typeof(ICommand),
            typeof(KeyCommand),
            new PropertyMetadata(null, CancelPropertyChanged));

        public static ICommand GetCancel(UIElement element)
        {
            return (ICommand)element.GetValue(CancelProperty);
        }

        public static void SetCancel(UIElement element, ICommand value)
        {
            element.SetValue(CancelProperty, value);
        }

        private static void CancelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement element = (FrameworkElement)d;
            if (e.OldValue != null)
            {
                element.KeyDown -= CancelKeyDown;
                log.Info(LogLevel.Diagnostic, "{0}: Cancel behavior dettached", element);
            }
            if (e.NewValue != null)
            {
                element.KeyDown += CancelKeyDown;
                log.Info(LogLevel.Diagnostic, "{0}: Cancel behavior attached", element);
            }
        }

        private static void CancelKeyDown(object sender, KeyEventArgs e)
        {
            if (!CanExecute(sender, GetCancel))
            {
                log.Info(LogLevel.Diagnostic, "{0}: Cancel behavior key down ({1}) but Cancel command can't execute", sender, e.Key);
                return;
            }

            // Escape matches regardless of modifier keys, because CancelKeyHandler passes
            // ModifierKeys.None and any modifier state ANDed with None equals None.
            if (!KeyHelper.CancelKeyHandler(sender, e))
            {
                log.Info(LogLevel.Diagnostic, "{0}: Cancel behavior key down ({1}) ignored (not correct key or can't use it)", sender, e.Key);
                return;
            }

            // Execute command ASAP
            Execute(sender, GetCancel);
        }

        /// <summary>
        /// Key.None is the default, so a custom command without a configured key never fires for
        /// ordinary key presses.
        /// </summary>
        public static readonly DependencyProperty CustomKey1Property =
            DependencyProperty.RegisterAttached("CustomKey1",
            typeof(Key),
            typeof(KeyCommand),
            new PropertyMetadata(Key.None));

        /// <summary>
        /// The key is read from the element on every key press, so changing it takes effect at once
        /// without re-subscribing.
        /// </summary>
        public static Key GetCustomKey1(UIElement element)
        {
            return (Key)element.GetValue(CustomKey1Property);
        }

        public static void SetCustomKey1(UIElement element, Key value)
        {
            element.SetValue(CustomKey1Property, value);
        }

        public static readonly DependencyProperty CustomCommand1Property =
            DependencyProperty.RegisterAttached("CustomCommand1",
            typeof(ICommand),
            typeof(KeyCommand),
            new PropertyMetadata(null, CustomCommand1PropertyChanged));

        public static ICommand GetCustomCommand1(UIElement element)
        {
            return (ICommand)element.GetValue(CustomCommand1Property);
        }

        public static void SetCustomCommand1(UIElement element, ICommand value)
        {
            element.SetValue(CustomCommand1Property, value);
        }

        /// <summary>
        /// Same detach-then-attach pattern as Accept; the handler reads both the key and the
        /// command property of the sender when a key is pressed.
        /// </summary>
        private static void CustomCommand1PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement element = (FrameworkElement)d;
            if (e.OldValue != null)
            {
                element.KeyDown -= Custom1KeyDown;
            }
            if (e.NewValue != null)
            {
                element.KeyDown += Custom1KeyDown;
            }
        }

        private static void Custom1KeyDown(object sender, KeyEventArgs e)
        {
            CustomHandler(sender, e, GetCustomKey1, GetCustomCommand1);
        }

        public static readonly DependencyProperty CustomKey2Property =
            DependencyProperty.RegisterAttached("CustomKey2",
            typeof(Key),
            typeof(KeyCommand),
            new PropertyMetadata(Key.None));

        public static Key GetCustomKey2(UIElement element)
        {
            return (Key)element.GetValue(CustomKey2Property);
        }

        public static void SetCustomKey2(UIElement element, Key value)
        {
            element.SetValue(CustomKey2Property, value);
        }

        public static readonly DependencyProperty CustomCommand2Property =
            DependencyProperty.RegisterAttached("CustomCommand2",
            typeof(ICommand),
            typeof(KeyCommand),
            new PropertyMetadata(null, CustomCommand2PropertyChanged));

        public static ICommand GetCustomCommand2(UIElement element)
        {
            return (ICommand)element.GetValue(CustomCommand2Property);
        }

        public static void SetCustomCommand2(UIElement element, ICommand value)
        {
            element.SetValue(CustomCommand2Property, value);
        }

        private static void CustomCommand2PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement element = (FrameworkElement)d;
            if (e.OldValue != null)
            {
                element.KeyDown -= Custom2KeyDown;
            }
            if (e.NewValue != null)
            {
                element.KeyDown += Custom2KeyDown;
            }
        }

        private static void Custom2KeyDown(object sender, KeyEventArgs e)
        {
            CustomHandler(sender, e, GetCustomKey2, GetCustomCommand2);
        }

        /// <summary>
        /// Shared body for both custom slots, which differ only in the getter pair they pass in.
        /// </summary>
        private static void CustomHandler(object sender, KeyEventArgs e, Func<UIElement, Key> keyGetter, Func<UIElement, ICommand> commandGetter)
        {
            if (!CanExecute(sender, commandGetter))
                return;

            // No modifiers are required, so with CustomKey1 set to F5, both F5 and Ctrl+F5 run
            // CustomCommand1; a match also marks the event handled.
            if (KeyHelper.KeyHandler(sender, e, keyGetter((UIElement)sender)))
            {
                Execute(sender, commandGetter);
            }
        }

        /// <summary>
        /// The element itself is the command parameter both here and in Execute. The getter is only
        /// called from handlers attached while the command was non-null.
        /// </summary>
        private static bool CanExecute(object sender, Func<UIElement, ICommand> commandGetter)
        {
            FrameworkElement element = (FrameworkElement)sender;
            ICommand command = commandGetter(element);
            return command.CanExecute(element);
        }

        private static void Execute(object sender, Func<UIElement, ICommand> commandGetter)
        {
            FrameworkElement element = (FrameworkElement)sender;
            ICommand command = commandGetter(element);
            // Checked again because the Accept path may reach here later through the dispatcher,
            // after the command state could have changed since the first check.
            if (command.CanExecute(element))
            {
                command.Execute(element);
                log.Info(LogLevel.Diagnostic, "{0}: Executed Accept command");
            }
        }
    }
}

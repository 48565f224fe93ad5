using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Fax.XamlTools
{
    /// <summary>
    /// Central key matching for the behaviors, so every screen uses the same Enter and Escape keys.
    /// </summary>
    public static class KeyHelper
    {
        #region Key definitions

        public static readonly Key AcceptKey;
        public static readonly Key CancelKey;

        /// <summary>
        /// Settable at run time, unlike the Accept and Cancel keys, which are fixed once the type
        /// is initialized.
        /// </summary>
        public static Key SecretKey { get; set; }
        public static ModifierKeys SecretKeyModifiers { get; set; }

        static KeyHelper()
        {
            AcceptKey = Key.Return;
            CancelKey = Key.Escape;

            SecretKey = Key.F12;
            SecretKeyModifiers = ModifierKeys.Control | ModifierKeys.Shift;
        }

        #endregion

        /// <summary>
        /// Handles the "accept" key ('Return') distribution. Never returns "true" when parameters represent a situation where "Return" is allowed to input new line into a TextBox.
        /// Returns true when it's ok to execute the accept command (e.g. close a dialog as if OK button was pressed).
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Key event information</param>
        public static bool AcceptKeyHandler(object sender, KeyEventArgs e)
        {
            if (!e.Handled && e.Key == AcceptKey)
            {
                // Catch the case in which the "Return" key was is used only to input new line into a textbox
                TextBox textBox = e.OriginalSource as TextBox;
                // A TextBox that accepts Return keeps the key for a new line and the event is left
                // unhandled.
                if (textBox == null || !textBox.AcceptsReturn)
                {
                    e.Handled = true;
                    return true;
                }
            }
            return false;
        }

        public static bool CancelKeyHandler(object sender, KeyEventArgs e)
        {
            return KeyHandler(sender, e, CancelKey);
        }

        public static bool CopyKeyHandler(object sender, KeyEventArgs e)
        {
            return KeyHandler(sender, e, Key.C, ModifierKeys.Control | ModifierKeys.Shift);
        }

        public static bool SecretKeyHandler(object sender, KeyEventArgs e)
        {
            // Leaves the event unhandled so the key still reaches other handlers after a match.
            return KeyHandler(sender, e, SecretKey, SecretKeyModifiers, markAsHandled: false);
        }

        public static bool KeyHandler(object sender, KeyEventArgs e, Key key, ModifierKeys modifiers = ModifierKeys.None, bool markAsHandled = true)
        {
            // Modifiers are a subset test: Ctrl+Shift+Alt still matches a Ctrl+Shift requirement,
            // and ModifierKeys.None matches any modifiers.
            if (!e.Handled && e.Key == key && (Keyboard.Modifiers & modifiers) == modifiers)
            {
                if (markAsHandled)
                    e.Handled = true;
                return true;
            }
            return false;
        }
    }
}

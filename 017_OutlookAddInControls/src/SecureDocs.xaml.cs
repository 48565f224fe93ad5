/*
 * Dialog that collects a PDF password and its confirmation, and closes with DialogResult true only
 * when the SecureDocsOptionsModel in DataContext reports IsValid. The password boxes are bound
 * through the PasswordHelper.Password attached property, so OK pushes both values into the model
 * by hand before checking. If the check fails, it pushes them again, shows a localized OK/Cancel
 * error box and moves focus back to the password box, leaving the dialog open.
 */
using System.Windows;
using OutlookAddInControls.Models;
using Fax.Localization;

namespace OutlookAddInControls
{
	/// <summary>
	/// Interaction logic for SecureDocs.xaml
	/// </summary>
	public partial class SecureDocs : Window
	{
		public SecureDocs()
		{
			this.InitializeComponent();
		}

		void OK_Click(object sender, RoutedEventArgs e)
		{
            // DataContext must already be a SecureDocsOptionsModel when OK is pressed.
            var viewModel = (SecureDocsOptionsModel)this.DataContext;

            // manually update the bindings expression because of the custom binding use of the PasswordHelper.Password dependency property
            var BindingExpression1 = this.PDFPassword.GetBindingExpression (PasswordHelper.PasswordProperty);
            // A null expression means the box has no binding on that property, so there is nothing
            // to push.
            if (BindingExpression1 != null)
                BindingExpression1.UpdateSource();

            var BindingExpression2 = this.ConfirmPassword.GetBindingExpression (PasswordHelper.PasswordProperty);
            if (BindingExpression2 != null)
                BindingExpression2.UpdateSource();

            if (viewModel.IsValid)
            {
                this.DialogResult = true;
                this.Close();
            }
            else
            {
                // manually update the bindings expression because of the custom binding use of the PasswordHelper.Password dependency property
                BindingExpression1 = this.PDFPassword.GetBindingExpression(PasswordHelper.PasswordProperty);
                if (BindingExpression1 != null)
                    BindingExpression1.UpdateSource();

                BindingExpression2 = this.ConfirmPassword.GetBindingExpression(PasswordHelper.PasswordProperty);
                if (BindingExpression2 != null)
                    BindingExpression2.UpdateSource();

                var result = MessageBox.Show((string)new LocalizedString(this.GetType(), "PasswordErrorMessage", "Password must be one or more characters, and Confirm Password must match."),
                    (string)new LocalizedString(this.GetType(),"Password Error Title", "SecureDocs Error"), 
                    MessageBoxButton.OKCancel, 
                    MessageBoxImage.Error);
                this.PDFPassword.Focus();
            }
		}
	}
}

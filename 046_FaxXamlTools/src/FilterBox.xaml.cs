/*
 * Keeps the Text dependency property mirrored into the FilterText box, and copies the typed text
 * back into Text and raises Apply on Return or ButtonClick. Return also executes FilterButton's
 * command when it can run. Whenever Command changes, the new value is passed on to FilterButton.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Input;
using System.Windows.Controls;


namespace Fax.XamlTools
{
	public partial class FilterBox : UserControl
	{
		public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(FilterBox), new PropertyMetadata("", TextPropertyChanged));

		private static void TextPropertyChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
		{
			FilterBox f = (FilterBox)target;
			f.TextChanged();
		}

		public FilterBox()
		{
			this.InitializeComponent();
		}

		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}

		private void TextChanged()
		{
			// A null Text falls back to an empty string, so the text box never receives null.
			this.FilterText.Text = this.Text ?? "";
		}

		private void FilterTextKeyDown(object sender, KeyEventArgs e)
		{
			if (!e.Handled && e.Key == Key.Return)
			{
				e.Handled = true;

				OnApply();

				if (this.FilterButton.Command is ICommand && this.FilterButton.Command.CanExecute(null))
					this.FilterButton.Command.Execute(null);
			}
		}

		private void ButtonClick(object sender, RoutedEventArgs e)
		{
			OnApply();
		}

		public event EventHandler Apply;

		private void OnApply()
		{
			// When the value differs, this raises TextPropertyChanged, which writes it back into
			// FilterText before any Apply handler runs.
			this.Text = this.FilterText.Text;

            // The handler is copied to a local so an unsubscribe between the null check and the
            // call cannot cause a null invocation.
            EventHandler handler = this.Apply;
            if (handler != null)
                handler(this, EventArgs.Empty);
		}

		public Command Command
		{
			get { return (Command)GetValue(ApplyCommandProperty); }
			set { SetValue(ApplyCommandProperty, value); }
		}

		public static readonly DependencyProperty ApplyCommandProperty = DependencyProperty.Register("Command", typeof(Command), typeof(FilterBox), new PropertyMetadata(null, OnCommandChanged));

		private static void OnCommandChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			FilterBox fb = (FilterBox)o;
            fb.FilterButton.Command = (Command)e.NewValue;
		}
	}
}

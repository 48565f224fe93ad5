/*
 * Hosts an IDialogClientArea in a content-sized window centred on its owner, and lets the client
 * area react before the window closes. The accept and cancel actions set a flag plus Result.
 * OnClosing lets a close through when the flag is set; otherwise it cancels the close and
 * asynchronously awaits ClientArea.Closing before reassigning Result.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace Fax.XamlTools
{
	/// <summary>
	/// Interaction logic for DialogFrame.xaml
	/// </summary>
	[System.Windows.Markup.ContentProperty("ClientArea")]
	public partial class DialogFrame : CommonWindow
	{

		#region READY
		/// <summary>
		/// The callback copies each new value into Presenter.Content, so setting ClientArea,
		/// including as XAML content through ContentProperty, displays it.
		/// </summary>
		public static readonly DependencyProperty ClientAreaProperty = DependencyProperty.Register("ClientArea", typeof(IDialogClientArea), typeof(DialogFrame), new PropertyMetadata(null, ((d, e) => { var f = (DialogFrame)d; f.Presenter.Content = e.NewValue; })));
		#endregion END: READY

		public DialogFrame()
			: base(asToolWindow: false)
		{
			InitializeComponent();
			this.ShowInTaskbar = false;
			SizeToContent = System.Windows.SizeToContent.WidthAndHeight;
			WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
		}

		#region READY
		public IDialogClientArea ClientArea { get { return (IDialogClientArea)GetValue(ClientAreaProperty); } set { SetValue(ClientAreaProperty, value); } }
		#endregion END: READY

		public Action GetAcceptAction()
		{
			return () => { isActionExecuting = true; Result = true; };
		}

		public Action GetCancelAction()
		{
			return () => { isActionExecuting = true; Result = false; };
		}

		public void Show(Action<bool?> closeAction = null)
		{
			if(closeAction != null)
			{
				this.Closed += (sender, e) => { closeAction(this.Result); };
			}
			base.Show();
		}

		/// <summary>
		/// Set by the accept and cancel actions; OnClosing consumes and resets it.
		/// </summary>
		bool isActionExecuting = false;
		protected override void OnClosing(CancelEventArgs e)
		{
			if(isActionExecuting == false)
			{
				e.Cancel = true;
				var savedResult = Result;
				// Queued to run after this handler returns, using the Result captured before the
				// close was cancelled.
				System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(new Action(async () => 
				{
					await this.ClientArea.Closing(savedResult);
					base.Result = savedResult;
				}));
			}
			else isActionExecuting = false;

			base.OnClosing(e);
		}
	}
}

using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;

namespace Fax.XamlTools
{
	/// <summary>
	/// Interaction logic for GenericToastMessage.xaml
	/// </summary>
	public partial class GenericToastMessage : UserControl
	{
		public GenericToastMessage()
		{
			// Required to initialize variables
			InitializeComponent();
		}

		public string TextMessage
		{
			get
			{
				// The cast assumes Content holds a string or null, as this setter stores.
				return (string)this.TextMessageLabel.Content;
			}
			set
			{
				this.TextMessageLabel.Content = value;
			}
		}
	}
}

/*
 * Exposes the page's horizontal and vertical scale as bindable dependency properties and copies
 * each new value into the ScaleTransform element, so a binding can zoom the page.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace OutlookAddInControls.Controls
{
	/// <summary>
	/// Interaction logic for PageView.xaml
	/// </summary>
	public partial class PageView : UserControl
	{
		/// <summary>
		/// The default is 0.0. The callback runs only when the value changes, so the transform
		/// keeps its own value until a different one is set.
		/// </summary>
		public static DependencyProperty PageScaleXProperty = DependencyProperty.Register("PageScaleX", typeof(double), typeof(PageView), new PropertyMetadata(0.0, new PropertyChangedCallback(PageScaleXChanged)));
		private static void PageScaleXChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((PageView)d).ScaleTransform.ScaleX = (double)e.NewValue;
		}

		public double PageScaleX
		{
			get { return (double)GetValue(PageScaleXProperty); }
			set { SetValue(PageScaleXProperty, value); }
		}

		/// <summary>
		/// Same forwarding as PageScaleX, for the vertical axis.
		/// </summary>
		public static DependencyProperty PageScaleYProperty = DependencyProperty.Register("PageScaleY", typeof(double), typeof(PageView), new PropertyMetadata(0.0, new PropertyChangedCallback(PageScaleYChanged)));
		private static void PageScaleYChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((PageView)d).ScaleTransform.ScaleY = (double)e.NewValue;
		}

		public double PageScaleY
		{
			get { return (double)GetValue(PageScaleYProperty); }
			set { SetValue(PageScaleYProperty, value); }
		}

		public PageView()
		{
			this.InitializeComponent();
		}
	}
}

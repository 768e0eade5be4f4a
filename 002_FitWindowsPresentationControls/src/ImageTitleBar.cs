/*
 * A WPF user control that shows an icon beside a title, with Icon, IconSize and Title as
 * dependency properties. Each property's change callback copies the new value onto the inner
 * imageTextContent element, which does the drawing. Source and Content read back from that element
 * instead of keeping their own state.
 */
namespace Fit.Windows.Presentation.Controls
{
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media;
	using System.Drawing;

	public partial class ImageTitleBar : UserControl
	{
		/// <summary>
		/// Change callbacks fire only when a value changes, so the defaults here (null, 16, empty)
		/// never reach imageTextContent until a property is set.
		/// </summary>
		public static readonly DependencyProperty IconProperty = DependencyProperty.Register
			(
				"Icon",
				typeof(Icon),
				typeof(ImageTitleBar),
				new PropertyMetadata(default(Icon), new PropertyChangedCallback(IconProperyChanged))
			);
		public static readonly DependencyProperty IconSizeProperty = DependencyProperty.Register
			(
				"IconSize",
				typeof(int),
				typeof(ImageTitleBar),
				new PropertyMetadata(16, new PropertyChangedCallback(IconSizeProperyChanged))
			);
		public static readonly DependencyProperty TitleProperty = DependencyProperty.Register
			(
				"Title",
				typeof(string),
				typeof(ImageTitleBar),
				new PropertyMetadata(string.Empty, new PropertyChangedCallback(TitlePropertyChanged))
			);

		/// <summary>
		/// Read-only; returns whatever image the inner element currently holds for the assigned
		/// icon.
		/// </summary>
		public ImageSource Source
		{
			get { return this.imageTextContent.Source; }
		}
		public Icon Icon
		{
			get { return (Icon)GetValue(IconProperty); }
			set { SetValue(IconProperty, value); }
		}
		public int IconSize
		{
			get { return (int)GetValue(IconSizeProperty); }
			set { SetValue(IconSizeProperty, value); }
		}
		public string Title
		{
			get { return (string)GetValue(TitleProperty); }
			set { SetValue(TitleProperty, value); }
		}
		private static void TitlePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var titleBar = (ImageTitleBar)d;
			titleBar.imageTextContent.Text = (string)e.NewValue;
		}
		public object Content
		{
			get { return this.imageTextContent; }
		}
		/// <summary>
		/// The size is forwarded as is, with no range check, so 0 or negative values reach the
		/// inner element.
		/// </summary>
		private static void IconSizeProperyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var titleBar = (ImageTitleBar)d;
			titleBar.imageTextContent.IconSize = (int)e.NewValue;
		}

		private static void IconProperyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var titleBar = (ImageTitleBar)d;
			// A null value clears the inner element's icon, so no image is shown.
			if (null == e.NewValue)
			{
				titleBar.imageTextContent.Icon = null;
			}
			else
			{
				titleBar.imageTextContent.Icon = (Icon)e.NewValue;
			}
		}
		public ImageTitleBar()
		{
			this.InitializeComponent();
		}
	}
}

/*
 * Shows an image as a WPF menu item's icon, built either from an ImageSource set directly or from
 * a System.Drawing Icon and pixel size converted through IconConverter. Setting Source caches a
 * grey copy and refreshes one Image element that the item owns and puts into the base Icon.
 * Enabling or disabling the item swaps that element between the normal and grey pictures. The
 * public Icon property hides the base one and is read-only.
 */
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Fit.Windows.Markup;

namespace Fit.Windows.Presentation.Controls {
	/// <summary>
	/// Interaction logic for ImageMenuItem.xaml
	/// </summary>
	public partial class ImageMenuItem : MenuItem {
		/// <summary>
		/// Set this only through Source, so the grey copy stays in step with it.
		/// </summary>
		ImageSource imageSource;

		public ImageSource Source { 
			get {
				return imageSource;
			}
			set {
				imageSource = value;
				// The grey copy must exist before RefreshSource runs, because a disabled item
				// reads it.
				disabledSource = GetDisabledSource();
				RefreshSource();
			}
		}

		public new object Icon {
			get {
				return base.Icon;
			}			
		}

		/// <summary>
		/// Runs for changes to both IconSource and IconSize, so a new size converts the current
		/// icon again.
		/// </summary>
		private static void IconProperyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			((ImageMenuItem)d).Source = Fit.Windows.Markup.IconConverter.GetImageFromIcon(((ImageMenuItem)d).IconSource, ((ImageMenuItem)d).IconSize);
		}

		readonly System.Windows.Controls.Image image = new System.Windows.Controls.Image();

		public ImageMenuItem() {
			InitializeComponent();
			this.IsEnabledChanged += new DependencyPropertyChangedEventHandler(imageMenuItem_IsEnabledChanged);
			
			image.Stretch = Stretch.Uniform;
			
			// The item shows no icon until Source is set.
			base.Icon = null;
		}

		void imageMenuItem_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e) {
			RefreshSource();
		}

		ImageSource GetDisabledSource() {
			// Only a bitmap gets a grey copy; null or any other ImageSource is used as it is.
			if(!(Source is BitmapSource)) {
				return Source;
			}
			// Gray32Float has no alpha channel, so the grey copy loses transparency.
			return new FormatConvertedBitmap((BitmapSource)Source, PixelFormats.Gray32Float, null, 0);
		}

		ImageSource disabledSource;

		private void RefreshSource() {
			if(Source != null) {
				// The image takes the source's own size.
				image.Height = Source.Height;
				image.Width = Source.Width;
				image.Visibility = System.Windows.Visibility.Visible;
				if(IsEnabled) {
					image.Source = Source;
					image.OpacityMask = null;
					image.Opacity = 1;
				} else {
					image.Source = disabledSource;
					// The colour image's alpha, used as a mask, keeps the shape of the grey copy.
					image.OpacityMask = new ImageBrush(Source);
					image.Opacity = 0.5;
				}
				base.Icon = image;
			} else {
				image.Visibility = System.Windows.Visibility.Collapsed;
				base.Icon = null;
			}
		}

		public static readonly DependencyProperty IconSourceProperty = DependencyProperty.Register("IconSource", typeof(Icon), typeof(ImageMenuItem), new PropertyMetadata(null, new PropertyChangedCallback(IconProperyChanged)));

		public Icon IconSource {
			get { return (Icon)GetValue(IconSourceProperty); }
			set { SetValue(IconSourceProperty, value); }
		}

		/// <summary>
		/// Defaults to 16, for a 16-pixel icon.
		/// </summary>
		public static readonly DependencyProperty IconSizeProperty = DependencyProperty.Register("IconSize", typeof(int), typeof(ImageMenuItem), new PropertyMetadata(16, new PropertyChangedCallback(IconProperyChanged)));

		public int IconSize {
			get { return (int)GetValue(IconSizeProperty); }
			set { SetValue(IconSizeProperty, value); }
		}

	}
}

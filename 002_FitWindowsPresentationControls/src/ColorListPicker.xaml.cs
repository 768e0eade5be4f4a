/*
 * Builds a palette of color swatches and exposes the one the user picks as the SelectedColor
 * dependency property. The constructor fills uniformGrid once with six rows. Each row is a
 * spectrum from ColorUtilities.GenerateSpectrum followed by one gray swatch, and each swatch is a
 * ContentControl showing a ColorPlus through the ColorSelectBorderStyle template. A mouse press,
 * or Return, on a swatch's Border writes its color to SelectedColor, and the property callback
 * then raises SelectionChanged.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
namespace Fit.Windows.Presentation.Controls
{    
    public partial class ColorListPicker : UserControl
    {
        public event EventHandler<ColorSelectedChangeEventArgs> SelectionChanged;

        /// <summary>
        /// The default is Transparent, so SelectedColor reads Transparent until a swatch is picked.
        /// </summary>
        public static readonly DependencyProperty SelectedColorProperty =
            DependencyProperty.Register("SelectedColor", typeof(Color), typeof(ColorListPicker), new PropertyMetadata(Colors.Transparent, new PropertyChangedCallback(OnSelectedColorChanged)));

        /// <summary>
        /// WPF calls this only when the new value differs from the old one, so picking the swatch
        /// that is already selected raises no SelectionChanged.
        /// </summary>
        static void OnSelectedColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ColorListPicker control = (ColorListPicker)d;
            if (control.SelectionChanged != null)
                control.SelectionChanged(control, new ColorSelectedChangeEventArgs((Color)e.OldValue, (Color)e.NewValue));
        }

        public Color SelectedColor
        {
            get { return (Color)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        public ColorListPicker()
        {
            InitializeComponent();
            CreateColorList();
        }

        private void CreateColorList()
        {
            List<Color> colorGroup = new List<Color>();

            // Steps down from white by 48: 255, 207, 159, 111, 63, 15, which gives six opaque
            // grays, one for each row built below.
            for (int i = 255; i >= 0; i -= 48)
            {
                Color c = new Color();

                c.A = 255;
                c.R = (byte)i;

                c.G = (byte)i;
                c.B = (byte)i;

                colorGroup.Add(c);
            }
            // Row i uses colorGroup[i], so the row count must not exceed the six grays made above.
            for (int i = 0; i < 6; i++)
           {
               // Only one of W and L drops below 1 in each row: rows 0 to 2 use W of 0.25, 0.5 and
               // 0.75 with L at 1, and rows 3 to 5 use L of 0.75, 0.5 and 0.25 with W at 1.
               double W = 1.0f, L = 1.0f;
               if (i == 0)
                   W = 0.25;
               else if (i == 1)
                   W = 0.5;
               else if (i == 2)
                   W = 0.75;
               else if (i == 3)
                   L = 0.75;
               else if (i == 4)
                   L = 0.5;
               else
                   L = 0.25;

               List<Color> colors = ColorUtilities.GenerateSpectrum(W, L);
               ContentControl control;

               foreach (Color c in colors)
               {
                    control = new ContentControl();
                    control.ContentTemplate = this.Resources["ColorSelectBorderStyle"] as DataTemplate;
                    control.Focusable = false;
                    control.Content = new ColorPlus(c.ToString(), new SolidColorBrush(c));
                    this.uniformGrid.Children.Add(control);
               }

               // The gray swatch closes the row after that row's spectrum swatches.
               control = new ContentControl();
               control.ContentTemplate = this.Resources["ColorSelectBorderStyle"] as DataTemplate;
               control.Focusable = false;
               control.Content = new ColorPlus(colorGroup[i].ToString(), new SolidColorBrush(colorGroup[i]));
               this.uniformGrid.Children.Add(control);
            }
        }

        private void ColorBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The Border comes from the swatch template, so its DataContext is the ColorPlus set
            // as the ContentControl's Content.
            this.SelectedColor = ((ColorPlus)((Border)sender).DataContext).Brush.Color;
        }

        private void ColorBorder_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Return selects a color and is marked handled; other keys pass on.
            if (e.Key.Equals(Key.Return))
            {
                this.SelectedColor = ((ColorPlus)((Border)sender).DataContext).Brush.Color;
                e.Handled = true;
            }
        }
    }
}

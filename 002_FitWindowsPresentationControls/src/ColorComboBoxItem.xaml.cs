using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Fit.Windows.Presentation.Controls
{
    /// <summary>
    /// The palette of ColorComboBox's drop-down: the standard colours, the spectrum and a button
    /// for the colour dialog.
    /// </summary>
    public partial class ColorComboBoxItem : UserControl
    {
        /// <summary>
        /// Set while a list is put back to no selection, so that change is not passed on.
        /// </summary>
        private bool isResetting;

        public Visibility ShowOtherColorsButtonVisibility
        {
            set { buttonOtherColors.Visibility = value; }
        }

        /// <summary>
        /// Raised for every colour picked in either list.
        /// </summary>
        public event EventHandler<ColorSelectedChangeEventArgs> SelectionChanged;

        public event EventHandler ShowOtherColors;

        public ColorComboBoxItem()
        {
            InitializeComponent();
            textblockDefaultColors.Text = Properties.Resources.Text_DefaultColors;
            buttonOtherColors.Content = Properties.Resources.Text_OtherColors;
            primaryColorListPicker.SelectionChanged += colorList_SelectionChanged;
            colorListPicker.SelectionChanged += colorList_SelectionChanged;
        }

        /// <summary>
        /// The lists report only real changes of their own SelectedColor. Each list is put back to
        /// Transparent (which neither holds) after a pick, so picking the same cell again, or a
        /// colour picked before in the other list, is still reported.
        /// </summary>
        private void colorList_SelectionChanged(object sender, ColorSelectedChangeEventArgs e)
        {
            if (isResetting)
            {
                return;
            }
            if (SelectionChanged != null)
            {
                SelectionChanged(this, e);
            }
            isResetting = true;
            primaryColorListPicker.SelectedColor = Colors.Transparent;
            colorListPicker.SelectedColor = Colors.Transparent;
            isResetting = false;
        }

        private void buttonOtherColors_Click(object sender, RoutedEventArgs e)
        {
            if (ShowOtherColors != null)
            {
                ShowOtherColors(this, new EventArgs());
            }
        }
    }
}

/*
 * Shows a color swatch with a drop-down palette and keeps one SelectedColor for both.
 * IsDropDownOpen is the single switch for the popup: its change callback opens or closes the
 * popup, and every handler here changes the property, never the popup directly. The constructor
 * builds the popup in code as popup → grid → frame → palette and sets it to open below this
 * control. Picking a palette color sets SelectedColor and closes the drop-down. Asking for other
 * colors closes it and opens a modal dialog instead. Each SelectedColor change repaints the swatch
 * and raises SelectionChanged with the old and new color.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Automation.Peers;
using System.Windows.Controls.Primitives;
using System.Windows.Shapes;


namespace Fit.Windows.Presentation.Controls
{
    public partial class ColorComboBox : UserControl
    {
        #region Dependency Properties

        /// <summary>
        /// Defaults to true; its value is passed to the dialog's picker as CanOpacity each time the
        /// other-colors dialog opens.
        /// </summary>
        private static readonly DependencyProperty CanTransparencyProperty =
            DependencyProperty.Register("CanTransparency", typeof(bool), typeof(ColorComboBox),
            new PropertyMetadata(true));

        public bool CanTransparency
        {
            get { return (bool)GetValue(CanTransparencyProperty); }
            set { SetValue(CanTransparencyProperty, value); }
        }
        private static readonly DependencyProperty IsDropDownOpenProperty =
            DependencyProperty.Register("IsDropDownOpen", typeof(bool), typeof(ColorComboBox),
            new PropertyMetadata(false, IsDropDownOpenChanged));

        /// <summary>
        /// Changes to the property reach the popup only through this callback, whether they come
        /// from Alt+Down, the bound drop-down button or the handlers below.
        /// </summary>
        private static void IsDropDownOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ColorComboBox colorComboBox = (ColorComboBox)d;
            colorComboBox.popup.IsOpen = (bool)e.NewValue;
        }

        /// <summary>
        /// The drop-down button's IsChecked is bound to this.
        /// </summary>
        public bool IsDropDownOpen
        {
            get { return (bool)GetValue(IsDropDownOpenProperty); }
            set { SetValue(IsDropDownOpenProperty, value); }
        }

        /// <summary>
        /// Defaults to Transparent; the callback runs only when the stored color really changes, so
        /// assigning the same color again neither repaints nor raises SelectionChanged.
        /// </summary>
        public static readonly DependencyProperty SelectedColorProperty =
            DependencyProperty.Register("SelectedColor", typeof(Color), typeof(ColorComboBox),
            new PropertyMetadata(Colors.Transparent, new PropertyChangedCallback(OnSelectedColorChanged)));


        private static void OnSelectedColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ColorComboBox colorComboBox = (ColorComboBox)d;

            colorComboBox.borderColor.Background = new SolidColorBrush((Color)e.NewValue);
            if (colorComboBox.SelectionChanged != null)
            {
                colorComboBox.SelectionChanged(colorComboBox, new ColorSelectedChangeEventArgs((Color)e.OldValue, (Color)e.NewValue));
            }

        }
        public Color SelectedColor
        {
            get { return (Color)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }
        #endregion
        #region Events Handler
        public event EventHandler<ColorSelectedChangeEventArgs> SelectionChanged;
        #endregion
        #region Constructor
        public ColorComboBox()
        {
            InitializeComponent();

            // Alt+Down opens the drop-down only while the drop-down button is visible.
            CommandBindings.Add(new CommandBinding(dropDownCommand, delegate
            {
                if (dropDownButton.Visibility.Equals(Visibility.Visible))
                {
                    SetValue(IsDropDownOpenProperty, true);
                }
            }));

            // Escape is bound on the palette rather than on this control, so it closes the
            // drop-down while focus is inside the popup, which popup_Opened arranges.
            colorComboBoxItem.CommandBindings.Add(new CommandBinding(dropDownCloseCommand,
                delegate { SetValue(IsDropDownOpenProperty, false); }));


            colorComboBoxItem.ShowOtherColorsButtonVisibility = Visibility.Visible;
            colorComboBoxItem.SelectionChanged += new EventHandler<ColorSelectedChangeEventArgs>(colorListPicker_SelectedChanged);
            colorComboBoxItem.ShowOtherColors += new EventHandler(colorComboBoxItem_ShowOtherColors);

            #region Set Popup Control
            frame.BorderBrush = Brushes.Silver;
            frame.Background = Brushes.White;
            frame.BorderThickness = new Thickness(1);
            frame.Content = colorComboBoxItem;

            // The shadow comes from the DropDownOpenShadow resource, or is null if that resource
            // is absent or of another type. The 6-unit right and bottom margin keeps room beside
            // the frame inside the grid.
            this.grid.BitmapEffect = this.Resources["DropDownOpenShadow"] as System.Windows.Media.Effects.DropShadowBitmapEffect;
            this.grid.Margin = new Thickness(0, 0, 6, 6);
            this.grid.Children.Add(this.frame);

            popup.PopupAnimation = PopupAnimation.Slide;

            #region Default
            popup.AllowsTransparency = true;
            popup.FocusVisualStyle = null;
            popup.Focusable = false;

            popup.Placement = PlacementMode.Bottom;
            popup.PlacementTarget = this;
            popup.VerticalOffset = 1;
            // The popup opens 1 unit below this control. With StaysOpen false, a click outside
            // closes it and raises Closed.
            popup.StaysOpen = false;

            popup.Opened += new EventHandler(popup_Opened);
            popup.Closed += new EventHandler(popup_Closed);
            popup.Child = grid;
            #endregion
            #endregion
        }



        #region Commands
        /// <summary>
        /// Field initializers run before the constructor body, so both commands already exist when
        /// the constructor binds them.
        /// </summary>
        private readonly RoutedCommand dropDownCommand = new RoutedCommand("DropDownCommand", typeof(ColorComboBox),
            new InputGestureCollection(new[] { new KeyGesture(Key.Down, ModifierKeys.Alt) }));

        private readonly RoutedCommand dropDownCloseCommand = new RoutedCommand("DropDownCloseCommand", typeof(ColorComboBox),
            new InputGestureCollection(new[] { new KeyGesture(Key.Escape, ModifierKeys.None) }));
        #endregion

        #region Objects
        private readonly Grid grid = new Grid();
        private readonly Frame frame = new Frame();
        private readonly Popup popup = new Popup();

        private readonly ColorComboBoxItem colorComboBoxItem = new ColorComboBoxItem();
        #endregion

        #region Color Editor Event Handler

        /// <summary>
        /// The drop-down is closed before the modal dialog opens. SelectedColor changes only when
        /// the dialog returns true; cancelling leaves it as it was.
        /// </summary>
        void colorComboBoxItem_ShowOtherColors(object sender, EventArgs e)
        {
            SetValue(IsDropDownOpenProperty, false);
            ColorSettingDialog dialog = new ColorSettingDialog();
            dialog.colorPicker.CanOpacity = CanTransparency;
            dialog.SelectedColor = SelectedColor;


            dialog.Owner = WindowHelper.GetOwnerWindow(this);
            if (dialog.ShowDialog() == true)
            {
                SelectedColor = dialog.SelectedColor;
            }
        }

        #endregion
        #region Event Handler
        private void colorListPicker_SelectedChanged(object sender, ColorSelectedChangeEventArgs e)
        {
            // Setting SelectedColor raises this control's own SelectionChanged through
            // OnSelectedColorChanged, and only then does the drop-down close.
            SelectedColor = e.NewColor;
            SetValue(IsDropDownOpenProperty, false);
        }

        private void popup_Opened(object sender, EventArgs e)
        {
            // Moving focus into the palette lets its Escape binding act as soon as the popup
            // shows.
            colorComboBoxItem.Focus();
        }

        private void popup_Closed(object sender, EventArgs e)
        {
            // After an outside click, the property is reset unless the pointer is over the
            // drop-down button. In that case the property is left for that button, whose IsChecked
            // is bound to it, to change.
            if (!isDropDownButtonMouseOver)
            {
                SetValue(IsDropDownOpenProperty, false);
            }
            border.Focus();
        }

        private bool isDropDownButtonMouseOver = false;
        private void dropDownButton_MouseEnter(object sender, MouseEventArgs e)
        {
            isDropDownButtonMouseOver = true;
        }

        private void dropDownButton_MouseLeave(object sender, MouseEventArgs e)
        {
            isDropDownButtonMouseOver = false;
        }

        private void UserControl_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            // The inner content is 6 units smaller each way than the control, so a 100×24 control
            // gives 94×18.
            gridContent.Width = e.NewSize.Width - 6;
            gridContent.Height = e.NewSize.Height - 6;
        }

        public void Focus()
        {
            borderColor.Focus();
        }
        #endregion

        /// <summary>
        /// Swaps the arrow's fill between the enabled and disabled brush resources whenever its
        /// IsEnabled changes. Senders that are not a Path are ignored.
        /// </summary>
        private void Path_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Path path = sender as Path;
            if (path == null)
                return;



            if (path.IsEnabled)
            {
                path.Fill = Resources["togglebuttonArrowBrush"] as Brush;
            }
            else
            {
                path.Fill = Resources["togglebuttonArrowDisaledBrush"] as Brush;
            }
        }

        #endregion
    }
}

/*
 * Wraps a PasswordBox named textbox with a textblock placeholder that shows the Information text
 * while the password is empty. The look and input settings are dependency properties whose change
 * callbacks copy each new value onto textbox or textblock. Each password change first updates the
 * placeholder, then removes every match of the Escape regex. If anything was removed, the cleaned
 * text is written back later through the dispatcher. PasswordChanged is raised only for a value
 * that needed no cleaning.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Markup;
using System.Windows.Threading;


using System.Text.RegularExpressions;

namespace Fit.Windows.Presentation.Controls
{
    public partial class InfoPasswordBox : UserControl
    {
        /// <summary>
        /// Changing Information also rechecks the placeholder's visibility, so setting an empty
        /// string hides the placeholder.
        /// </summary>
        public static readonly DependencyProperty InformationProperty =
            DependencyProperty.Register("Information",
            typeof(string),
            typeof(InfoPasswordBox),
            new PropertyMetadata(string.Empty, new PropertyChangedCallback(OnInformationChanged)));

        public static readonly DependencyProperty InformationForegroundProperty =
            DependencyProperty.Register("InformationForeground",
            typeof(Brush),
            typeof(InfoPasswordBox),
            new PropertyMetadata(Brushes.Gray, new PropertyChangedCallback(OnInformationForegroundPropertyChanged)));

        /// <summary>
        /// Change callbacks do not run for a registered default, so textbox keeps its own
        /// PasswordChar, MaxLength and look until one of these is set to a different value.
        /// </summary>
        public static readonly DependencyProperty PasswordCharProperty =
            DependencyProperty.Register("PasswordChar",
            typeof(char),
            typeof(InfoPasswordBox),
            new PropertyMetadata('●', new PropertyChangedCallback(OnPasswordCharChanged)));

        /// <summary>
        /// 0 is the PasswordBox value for no length limit.
        /// </summary>
        public static readonly DependencyProperty MaxLengthProperty =
            DependencyProperty.Register("MaxLength",
            typeof(int),
            typeof(InfoPasswordBox),
            new PropertyMetadata(0, new PropertyChangedCallback(OnMaxLengthChanged)));

        /// <summary>
        /// Registered on this type under the same name as the inherited Control property, so it is
        /// a separate property. Its callback puts the brush on textbox instead of on this control,
        /// and the same holds for Foreground, BorderThickness, BorderBrush and Focusable below.
        /// </summary>
        public static readonly DependencyProperty BackgroundProperty =
            DependencyProperty.Register("Background",
            typeof(Brush),
            typeof(InfoPasswordBox),
            new PropertyMetadata(null, new PropertyChangedCallback(BackgroundChanged)));

        public static readonly DependencyProperty ForegroundProperty =
            DependencyProperty.Register("Foreground",
            typeof(Brush),
            typeof(InfoPasswordBox),
            new PropertyMetadata(null, new PropertyChangedCallback(ForegroundChanged)));

        public static readonly DependencyProperty BorderThicknessProperty =
            DependencyProperty.Register("BorderThickness",
            typeof(Thickness),
            typeof(InfoPasswordBox),
            new PropertyMetadata(default(Thickness), new PropertyChangedCallback(BorderThicknessChanged)));

        public static readonly DependencyProperty BorderBrushProperty =
            DependencyProperty.Register("BorderBrush",
            typeof(Brush),
            typeof(InfoPasswordBox),
            new PropertyMetadata(null, new PropertyChangedCallback(BorderBrushChanged)));

        public static readonly DependencyProperty FocusableProperty =
            DependencyProperty.Register("Focusable",
            typeof(bool),
            typeof(InfoPasswordBox),
            new PropertyMetadata(true, new PropertyChangedCallback(FocusablePropertyChanged)));

        public event RoutedEventHandler PasswordChanged;

        public string Information
        {
            get { return (string)GetValue(InformationProperty); }
            set { SetValue(InformationProperty, value); }
        }

        public Brush InformationForeground
        {
            get { return (Brush)GetValue(InformationForegroundProperty); }
            set { SetValue(InformationForegroundProperty, value); }
        }

        /// <summary>
        /// Not a dependency property, so it cannot be a binding target. It reads and writes textbox
        /// directly, and setting it runs textbox_PasswordChanged just as typed input does.
        /// </summary>
        public string Password
        {
            get { return textbox.Password; }
            set { textbox.Password = value; }
        }

        public char PasswordChar
        {
            get { return (char)GetValue(PasswordCharProperty); }
            set { SetValue(PasswordCharProperty, value); }
        }

        public int MaxLength
        {
            get { return (int)GetValue(MaxLengthProperty); }
            set { SetValue(MaxLengthProperty, value); }
        }

        public Brush Background
        {
            get { return (Brush)GetValue(BackgroundProperty); }
            set { SetValue(BackgroundProperty, value); }
        }

        private static void BackgroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
                ((InfoPasswordBox)d).textbox.Background = null;
            else
                ((InfoPasswordBox)d).textbox.Background = (Brush)e.NewValue;
        }

        public Brush Foreground
        {
            get { return (Brush)GetValue(ForegroundProperty); }
            set { SetValue(ForegroundProperty, value); }
        }

        private static void ForegroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
                ((InfoPasswordBox)d).textbox.Foreground = null;
            else
                ((InfoPasswordBox)d).textbox.Foreground = (Brush)e.NewValue;
        }

        private static void BorderThicknessChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((InfoPasswordBox)d).textbox.BorderThickness = (Thickness)e.NewValue;
        }

        public Thickness BorderThickness
        {
            get { return (Thickness)GetValue(BorderThicknessProperty); }
            set { SetValue(BorderThicknessProperty, value); }
        }

        private static void BorderBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
                ((InfoPasswordBox)d).textbox.BorderBrush = null;
            else
                ((InfoPasswordBox)d).textbox.BorderBrush = (Brush)e.NewValue;

        }

        public Brush BorderBrush
        {
            get { return (Brush)GetValue(BorderBrushProperty); }
            set { SetValue(BorderBrushProperty, value); }
        }

        private static void FocusablePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((InfoPasswordBox)d).textbox.Focusable = (bool)e.NewValue;
        }

        /// <summary>
        /// Only textbox's Focusable changes; the UserControl's inherited value stays as it is.
        /// </summary>
        public bool Focusable
        {
            get { return (bool)GetValue(FocusableProperty); }
            set { SetValue(FocusableProperty, value); }
        }

        /// <summary>
        /// Signature for the deferred write-back queued in textbox_PasswordChanged.
        /// </summary>
        private delegate void EscapeStringReplaceDelegate(string text);

        /// <summary>
        /// Regex pattern whose every match is deleted from the password.
        /// </summary>
        private string Escape = string.Empty;

        /// <summary>
        /// Setting this replaces the whole pattern built by the constructor rather than being
        /// wrapped into it; setting the same value returns early.
        /// </summary>
        public string CustomPattern
        {
            get { return Escape; }
            set
            {
                if (this.Escape.Equals(value)) return;
                this.Escape = value;
            }
        }

        public InfoPasswordBox()
        {
            InitializeComponent();

            // Wraps any prior pattern in a character class, then adds ideographic spaces and every
            // character outside printable ASCII and half-width katakana; an empty prior value adds
            // no group.
            this.Escape = string.Format("{0}[　]*[^ -~｡-ﾟ]*[　]*", string.IsNullOrEmpty(this.Escape) ? string.Empty : "[" + this.Escape + "]*");
            

        }
        

        /// <summary>
        /// Chains to the parameterless constructor, so the named parts and the pattern exist before
        /// the property callbacks touch textblock.
        /// </summary>
        public InfoPasswordBox(string information,Brush informationTextForeground) : this()
        {
            this.Information = information;
            this.InformationForeground = informationTextForeground;
        }

        /// <summary>
        /// Hides UIElement.Focus and returns nothing. A call through a base-type reference still
        /// runs the inherited method on the UserControl, not on textbox.
        /// </summary>
        public void Focus()
        {
            textbox.Focus();
        }

        public void SelectAll()
        {
            textbox.SelectAll();
        }

        private static void OnInformationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((InfoPasswordBox)d).textblock.Text = (string)e.NewValue;
            ((InfoPasswordBox)d).ChangeVisibilityInformation();
        }

        private static void OnInformationForegroundPropertyChanged(DependencyObject d,DependencyPropertyChangedEventArgs e)
        {
            ((InfoPasswordBox)d).textblock.Foreground = (Brush)e.NewValue;
        }

        private static void OnPasswordCharChanged(DependencyObject d,DependencyPropertyChangedEventArgs e)
        {
            ((InfoPasswordBox)d).textbox.PasswordChar = (char)e.NewValue;
        }

        private static void OnMaxLengthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((InfoPasswordBox)d).textbox.MaxLength = (int)e.NewValue;
        }

        

        /// <summary>
        /// Shows the placeholder only when it has text and the password is empty. Hidden alone
        /// keeps the placeholder's width, so Width is set to 0 and later back to NaN, which means
        /// automatic sizing.
        /// </summary>
        private void ChangeVisibilityInformation()
        {
            if (!this.textblock.Text.Equals(string.Empty)
                && this.textbox.Password.Equals(string.Empty))
            {
                this.textblock.Visibility = System.Windows.Visibility.Visible;
                this.textblock.Width = double.NaN;
            }
            else
            {
                this.textblock.Visibility = System.Windows.Visibility.Hidden;
                this.textblock.Width = 0;
            }
        }

        private void textbox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // Runs on the raw password before cleaning; the rerun caused by the write-back updates
            // the placeholder again for the cleaned value.
            ChangeVisibilityInformation();


            // For example, "a", an ideographic space and "b" come back as "ab". A password with no
            // match is returned unchanged, so the two strings compare equal.
            string withOutSpeces = Regex.Replace(textbox.Password, Escape, "");

            if (!withOutSpeces.Equals(textbox.Password))
            {
                // The cleaned value is written at Input priority after this handler returns. That
                // write runs this handler again, which then finds nothing to remove and raises
                // PasswordChanged once for the cleaned value.
                this.textbox.Dispatcher.BeginInvoke(DispatcherPriority.Input, new EscapeStringReplaceDelegate(this.OnRepaceText), withOutSpeces);
            }
            else
            {
                // Raised with textbox as the sender and with the original args.
                if (this.PasswordChanged != null)
                    this.PasswordChanged(sender, e);
            }
            // Marked handled in both branches, so the inner event goes no further up the tree.
            e.Handled = true;
        }

        private void OnRepaceText(string text)
        {
            this.textbox.Password = text;
        }

        /// <summary>
        /// Clicking the placeholder moves focus into textbox, and marking the press handled stops
        /// it from going on.
        /// </summary>
        private void textblock_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            this.textbox.Focus();
            e.Handled = true;
        }
    }
}

/*
 * Implements a WPF numeric entry control: a text box whose decimal Value is kept between MinValue
 * and MaxValue, with optional spin buttons and a drop-down list of preset decimals. Whenever the
 * range, decimal places or display options change, CreateRegexPattern rebuilds four things: the
 * keystroke filter, the integer and fraction regexes, a display format used while unfocused
 * (optionally with thousands separators), and a plainer editing format used while focused. Typed
 * text goes first through textBox_TextInput, which rejects disallowed characters, and then through
 * textbox_TextChanged, which trims the text to the regex matches and parses it into Value.
 * OnValueChanged then rewrites the text in whichever format fits the current focus state. Arrow
 * keys, the mouse wheel and the spin buttons all step Value through ValueChange, and the popup
 * list commits a chosen item through SetSelectedItem. When focus leaves, an out-of-range Value is
 * replaced by DefaultValue or by the bound it crossed.
 */
using Fit.Windows.Presentation.Controls.Properties;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using System.Text.RegularExpressions;
namespace Fit.Windows.Presentation.Controls {
    ///
    /// 수치 입력에 사용되는 컨트롤입니다.
    ///
    public partial class NumericBox : UserControl {
        ///
        /// 딜레이
        ///
        private int delay = 750;
        ///
        /// 간격
        ///
        private int interval = 25;
        ///
        /// 텍스트 박스 값 변경시 발생하는 이벤트
        ///
        public event EventHandler ValueChanged;
        ///
        /// 컨트롤에 입력되는 포맷스트링.
        ///
        private static readonly DependencyProperty FormatStringProperty = DependencyProperty.Register("FormatString", typeof(string), typeof(NumericBox), new PropertyMetadata(string.Empty, OnFormatStringPropertyChanged));
        ///
        /// 값.
        ///
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(decimal), typeof(NumericBox), new PropertyMetadata(new decimal(), OnValueChanged));
        ///
        /// 증감 단위.
        ///
        public static readonly DependencyProperty IncrementProperty = DependencyProperty.Register("Increment", typeof(decimal), typeof(NumericBox), new PropertyMetadata(new decimal(1)));
        ///
        /// 천단위 구분자 여부.
        ///
        public static readonly DependencyProperty ThousandsSeparatorProperty = DependencyProperty.Register("ThousandsSeparator", typeof(bool), typeof(NumericBox), new PropertyMetadata(false, OnFormatOptionChanged));
        ///
        /// 0 제거 여부.
        ///
        public static readonly DependencyProperty IsViewZeroValueProperty = DependencyProperty.Register("IsViewZeroValue", typeof(bool), typeof(NumericBox), new PropertyMetadata(true, OnFormatOptionChanged));
        ///
        /// 100자리 0 제거 여부.
        ///
        public static readonly DependencyProperty IsViewDecimalPlacesZeroValueProperty = DependencyProperty.Register("IsViewDecimalPlacesZeroValue", typeof(bool), typeof(NumericBox), new PropertyMetadata(true, OnFormatOptionChanged));
        ///
        /// 소수점 단위.
        ///
        public static readonly DependencyProperty DecimalPlacesProperty = DependencyProperty.Register("DecimalPlaces", typeof(int), typeof(NumericBox), new PropertyMetadata(0, OnDecimalLengthChanged));
        ///
        /// 최소값.
        ///
        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register("MinValue", typeof(decimal), typeof(NumericBox), new PropertyMetadata(decimal.MinValue, OnMinValueChanged));
        ///
        /// 최대값.
        ///
        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register("MaxValue", typeof(decimal), typeof(NumericBox), new PropertyMetadata(decimal.MaxValue, OnMaxValueChanged));
        ///
        /// 잘못된 값 입력시 변환되는 값.
        ///
        public static readonly DependencyProperty DefautValueProperty = DependencyProperty.Register("DefaultValue", typeof(decimal), typeof(NumericBox), new PropertyMetadata(new decimal(), OnDefaultValueChanged));
        ///
        /// 키보드 위, 아래 방향키 처리 여부.
        ///
        public static readonly DependencyProperty InterceptArrowKeysProperty = DependencyProperty.Register("InterceptArrowKeys", typeof(bool), typeof(NumericBox), new PropertyMetadata(true));
        ///
        /// 텍스트 정렬.
        ///
        public static readonly DependencyProperty TextAlignmentProperty = DependencyProperty.Register("TextAlignment", typeof(TextAlignment), typeof(NumericBox), new PropertyMetadata(TextAlignment.Left));
        ///
        /// 스핀버튼 보여줌 여부
        ///
        public static readonly DependencyProperty SpinButtonVisibilityProperty = DependencyProperty.Register("SpinButtonVisibility", typeof(SpinButtonVisibilityType), typeof(NumericBox), new PropertyMetadata(SpinButtonVisibilityType.Hidden, OnVisibilitySpinButtonChanged));
        ///
        /// 아이템 리스트 보여줌 여부
        ///
        public static readonly DependencyProperty DropDownButtonVisibilityProperty = DependencyProperty.Register("DropDownButtonVisibility", typeof(Visibility), typeof(NumericBox), new PropertyMetadata(Visibility.Collapsed, OnDropDownButtonVisibilityChanged));
        ///
        /// 콤보 박스 리스트 오픈 여부
        ///
        public static readonly DependencyProperty IsDropDownOpenProperty = DependencyProperty.Register("IsDropDownOpen", typeof(bool), typeof(NumericBox), new PropertyMetadata(false, IsDropDownOpenChanged));
        /// <summary>
        /// Alt+Down gesture for opening the list; the binding added in the constructor acts only
        /// while the drop-down button is visible.
        /// </summary>
        private readonly RoutedCommand dropDownCommand = new RoutedCommand("DropDownCommand", typeof(NumericBox), new InputGestureCollection(new[] { new KeyGesture(Key.Down, ModifierKeys.Alt) }));
        /// <summary>
        /// Escape gesture for closing the list; its binding is added to the list box, so it takes
        /// effect only while focus is inside the list.
        /// </summary>
        private readonly RoutedCommand dropDownCloseCommand = new RoutedCommand("DropDownCloseCommand", typeof(NumericBox), new InputGestureCollection(new[] { new KeyGesture(Key.Escape, ModifierKeys.None) }));
        ///
        /// 콤보 박스 리스트 보여주는 목적으로 사용되는 Frame
        ///
        private readonly Grid grid = new Grid();
        /// <summary>
        /// The list box sits in this bordered frame, the frame sits in the shadowed grid, and the
        /// grid becomes the popup's child, all wired in the constructor.
        /// </summary>
        private readonly Frame frame = new Frame();
        /// <summary>
        /// Opened and closed through IsDropDownOpen; StaysOpen is false, so a click outside also
        /// closes it and runs popup_Closed.
        /// </summary>
        private readonly Popup popup = new Popup();
        /// <summary>
        /// Assigned once in the constructor, before ItemsSource is first set, because
        /// ItemSourcePropertyChanged writes straight into it.
        /// </summary>
        private readonly ListBox listbox;
        ///
        /// 입력 가능 문자열.
        ///
        private string inputPart = @"^[-.0-9]*$";
        ///
        /// 정수부
        ///
        private string integerPart = @"[-]?[0-9]*";
        ///
        /// 실수부
        ///
        private string decimalPart = @"[.]{1}[0-9]*";
        ///
        /// 입력 포맷스트링.
        ///
        private string formatinputString = string.Empty;
        ///
        /// 스핀버튼 증감.
        ///
        private readonly RepeatButton buttonSpinUp = new RepeatButton();
        /// <summary>
        /// Both spin buttons and their arrows are built in code by InitializeSpinButtonControls,
        /// then put into gridSpinButton by the constructor, replacing whatever that grid held.
        /// </summary>
        private readonly RepeatButton buttonSpinDown = new RepeatButton();
        private readonly Polygon arrowUp = new Polygon();
        private readonly Polygon arrowDown = new Polygon();
        /// <summary>
        /// Set and cleared by the drop-down button's MouseEnter and MouseLeave handlers;
        /// popup_Closed reads it to decide whether to reset IsDropDownOpen.
        /// </summary>
        private bool isDropDownButtonMouseOver = false;
        /// <summary>
        /// Item template built in code: a TextBlock whose text comes through sourceBinding, whose
        /// converter parameter follows FormatString through SetBindingConverter.
        /// </summary>
        private readonly DataTemplate sourceTemplate = new DataTemplate();
        private readonly Binding sourceBinding = new Binding();
        ///
        /// 유효성 검사 툴팁
        ///
        private ToolTip toolTipValueCheck;
        ///
        /// 값 변경시 발생되는 이벤트
        ///
        public event SelectionChangedEventHandler SelectionChanged;
        ///
        /// 리스트 마우스 위치 값
        ///
        private Point mousePosition = new Point();
        /// <summary>
        /// Raised at the end of every textbox_TextChanged pass, after Value has been updated and
        /// the text rewritten.
        /// </summary>
        public event EventHandler ValueTextChanged;
        ///
        /// 포맷 스트링
        ///
        private string FormatString {
            get { return ( string )GetValue( FormatStringProperty ); }
            set { SetValue( FormatStringProperty, value ); }
        }
        ///
        /// 텍스트 값.
        ///
        public string Text => TryParseInputFormat();

        ///
        /// 값.
        ///
        public decimal Value {
            // Setting a different Value runs OnValueChanged, which rewrites the text box and
            // raises ValueChanged; no range check happens here, so a value outside MinValue and
            // MaxValue stays until TryParseFormat replaces it.
            get { return ( decimal )GetValue( ValueProperty ); }
            set { SetValue( ValueProperty, value ); }
        }
        ///
        /// 증감 단위.
        ///
        public decimal Increment {
            // Step used by arrow keys, wheel and spin buttons; ValueChange drops a step that would
            // leave the range rather than shortening it.
            get { return ( decimal )GetValue( IncrementProperty ); }
            set { SetValue( IncrementProperty, value ); }
        }
        ///
        /// 천단위 구분자 여부.
        ///
        public bool ThousandsSeparator {
            get { return ( bool )GetValue( ThousandsSeparatorProperty ); }
            set { SetValue( ThousandsSeparatorProperty, value ); }
        }
        ///
        /// 0 제거 여부.
        ///
        public bool IsViewZeroValue {
            get { return ( bool )GetValue( IsViewZeroValueProperty ); }
            set { SetValue( IsViewZeroValueProperty, value ); }
        }
        ///
        /// 100 자리 0 제거 여부.
        ///
        public bool IsViewDecimalPlacesZeroValue {
            get { return ( bool )GetValue( IsViewDecimalPlacesZeroValueProperty ); }
            set { SetValue( IsViewDecimalPlacesZeroValueProperty, value ); }
        }
        ///
        /// 소수점 단위.
        ///
        public int DecimalPlaces {
            // Values above 10 are cut back to 10 by OnDecimalLengthChanged.
            get { return ( int )GetValue( DecimalPlacesProperty ); }
            set { SetValue( DecimalPlacesProperty, value ); }
        }
        ///
        /// 최소값.
        ///
        public decimal MinValue {
            // A negative MinValue or MaxValue makes CreateRegexPattern admit a minus sign in
            // input.
            get { return ( decimal )GetValue( MinValueProperty ); }
            set { SetValue( MinValueProperty, value ); }
        }
        ///
        /// 최대값.
        ///
        public decimal MaxValue {
            get { return ( decimal )GetValue( MaxValueProperty ); }
            set { SetValue( MaxValueProperty, value ); }
        }
        ///
        /// 잘못된 값 입력시 변환되는 값.
        ///
        public decimal DefaultValue {
            // Kept between MinValue and MaxValue by DefaultValueCheck; substituted for emptied
            // input and for out-of-range values when focus leaves.
            get { return ( decimal )GetValue( DefautValueProperty ); }
            set { SetValue( DefautValueProperty, value ); }
        }
        ///
        /// 키보드 위, 아래 방향키 처리 여부.
        ///
        public bool InterceptArrowKeys {
            // When false, textBox_PreviewKeyDown leaves Up and Down to the text box.
            get { return ( bool )GetValue( InterceptArrowKeysProperty ); }
            set { SetValue( InterceptArrowKeysProperty, value ); }
        }
        ///
        /// 텍스트 정렬.
        ///
        public TextAlignment TextAlignment {
            get { return ( TextAlignment )GetValue( TextAlignmentProperty ); }
            set { SetValue( TextAlignmentProperty, value ); }
        }
        ///
        /// 스핀버튼 보여줌 여부
        ///
        public SpinButtonVisibilityType SpinButtonVisibility {
            // Visible shows the spin buttons at all times; GotFocus shows them only while the text
            // box has focus, through the focus handlers; any other value hides them.
            get { return ( SpinButtonVisibilityType )GetValue( SpinButtonVisibilityProperty ); }
            set { SetValue( SpinButtonVisibilityProperty, value ); }
        }
        ///
        /// 드롭다운버튼 보여줌 여부
        ///
        public Visibility DropDownButtonVisibility {
            get { return ( Visibility )GetValue( DropDownButtonVisibilityProperty ); }
            set { SetValue( DropDownButtonVisibilityProperty, value ); }
        }
        ///
        /// 콤보 박스 리스트 오픈 여부
        ///
        public bool IsDropDownOpen {
            // Mirrors popup.IsOpen through IsDropDownOpenChanged; popup_Closed resets it when the
            // popup closes by itself.
            get { return ( bool )GetValue( IsDropDownOpenProperty ); }
            set { SetValue( IsDropDownOpenProperty, value ); }
        }
        ///
        /// 아이템
        ///
        public IEnumerable<decimal> ItemsSource {
            get { return ( IEnumerable<decimal> )GetValue( ItemsSourceProperty ); }
            set { SetValue( ItemsSourceProperty, value ); }
        }
        ///
        /// 아이템
        ///
        public IList<decimal> Items {
            // Returns null when the assigned source does not implement IList<decimal>; the
            // constructor assigns an empty List<decimal>, so it starts non-null.
            get { return GetValue( ItemsSourceProperty ) as IList<decimal>; }
        }
        ///
        /// 아이템
        ///
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable<decimal>), typeof(NumericBox), new PropertyMetadata(null, ItemSourcePropertyChanged));

        private static void ItemSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            NumericBox numericBox = ( NumericBox )d;
            // Each change of the property replaces the list box's item source directly.
            numericBox.listbox.ItemsSource = ( System.Collections.IEnumerable )e.NewValue;
        }
        /// <summary>
        /// Background, Foreground, BorderThickness, BorderBrush and Focusable are redeclared here
        /// and only forward their values to the inner text box. They hide the inherited members
        /// rather than override them, so code that sets them through a Control or UIElement
        /// reference reaches the base property and bypasses this forwarding.
        /// </summary>
        public Brush Background {
            get { return ( Brush )GetValue( BackgroundProperty ); }
            set { SetValue( BackgroundProperty, value ); }
        }
        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register("Background", typeof(Brush), typeof(NumericBox), new PropertyMetadata(null, BackgroundChanged));

        private static void BackgroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            if( e.NewValue == null )
                ( ( NumericBox )d ).textBox.Background = null;
            else
                ( ( NumericBox )d ).textBox.Background = ( Brush )e.NewValue;
        }
        public Brush Foreground {
            get { return ( Brush )GetValue( ForegroundProperty ); }
            set { SetValue( ForegroundProperty, value ); }
        }
        public static readonly DependencyProperty ForegroundProperty = DependencyProperty.Register("Foreground", typeof(Brush), typeof(NumericBox), new PropertyMetadata(null, ForegroundChanged));

        private static void ForegroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            if( e.NewValue == null )
                ( ( NumericBox )d ).textBox.Foreground = null;
            else
                ( ( NumericBox )d ).textBox.Foreground = ( Brush )e.NewValue;
        }
        public Thickness BorderThickness {
            get { return ( Thickness )GetValue( BorderThicknessProperty ); }
            set { SetValue( BorderThicknessProperty, value ); }
        }
        public static readonly DependencyProperty BorderThicknessProperty = DependencyProperty.Register("BorderThickness", typeof(Thickness), typeof(NumericBox), new PropertyMetadata(new Thickness(), BorderThicknessChanged));

        private static void BorderThicknessChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            ( ( NumericBox )d ).textBox.BorderThickness = ( Thickness )e.NewValue;
        }
        public Brush BorderBrush {
            get { return ( Brush )GetValue( BorderBrushProperty ); }
            set { SetValue( BorderBrushProperty, value ); }
        }
        public static readonly DependencyProperty BorderBrushProperty = DependencyProperty.Register("BorderBrush", typeof(Brush), typeof(NumericBox), new PropertyMetadata(null, BorderBrushChanged));

        private static void BorderBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            if( e.NewValue == null )
                ( ( NumericBox )d ).textBox.BorderBrush = null;
            else
                ( ( NumericBox )d ).textBox.BorderBrush = ( Brush )e.NewValue;
        }
        public bool Focusable {
            get { return ( bool )GetValue( FocusableProperty ); }
            set { SetValue( FocusableProperty, value ); }
        }
        public static readonly DependencyProperty FocusableProperty = DependencyProperty.Register("Focusable", typeof(bool), typeof(NumericBox), new PropertyMetadata(true, FocusablePropertyChanged));

        private static void FocusablePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            ( ( NumericBox )d ).textBox.Focusable = ( bool )e.NewValue;
        }
        /// <summary>
        /// Exposes the inner text box; text written there still passes through textbox_TextChanged.
        /// </summary>
        public TextBox TextBox {
            get { return textBox; }
        }
        ///
        /// 포맷스트링이 변경되면 호출되는 메서드
        ///
        private static void OnFormatStringPropertyChanged( DependencyObject d, DependencyPropertyChangedEventArgs e ) {
            ( ( NumericBox )d ).SetBindingConverter();
        }

        private static void IsDropDownOpenChanged( DependencyObject d, DependencyPropertyChangedEventArgs e ) {
            NumericBox numericBox = ( NumericBox )d;
            numericBox.popup.IsOpen = ( bool )e.NewValue;
        }

        ///
        /// 값이 변경되면 호출되는 메서드
        ///
        private static void OnValueChanged( DependencyObject d, DependencyPropertyChangedEventArgs e ) {
            // While the text box has focus the editing format without thousands separators is
            // written, otherwise the display format; TryParseFormat may also replace an
            // out-of-range Value. Writing Text here triggers textbox_TextChanged again.
            if( !( ( NumericBox )d ).textBox.IsFocused )
                ( ( NumericBox )d ).textBox.Text = ( ( NumericBox )d ).TryParseFormat();
            else
                ( ( NumericBox )d ).textBox.Text = ( ( NumericBox )d ).TryParseInputFormat();
            if( ( ( NumericBox )d ).ValueChanged != null )
                ( ( NumericBox )d ).ValueChanged( d, new EventArgs() );
            // Asks WPF to re-evaluate command CanExecute states, so commands whose availability
            // depends on Value refresh.
            CommandManager.InvalidateRequerySuggested();
        }

        ///
        /// 최소값이 바뀌면 호출되는 메서드
        ///
        private static void OnMinValueChanged( DependencyObject d, DependencyPropertyChangedEventArgs e ) {
            // DefaultValue is pulled into the new range before CreateRegexPattern runs, because
            // its closing TryParseFormat may substitute DefaultValue for an out-of-range Value.
            if( e.NewValue == null )
                ( ( NumericBox )d ).MinValue = decimal.MinValue;
            ( ( NumericBox )d ).DefaultValueCheck();
            ( ( NumericBox )d ).CreateRegexPattern();
        }
        ///
        /// 최대값이 바뀌면 호출되는 메서드
        ///
        private static void OnMaxValueChanged( DependencyObject d, DependencyPropertyChangedEventArgs e ) {
            // Same order as for MinValue: clamp DefaultValue first, then rebuild the patterns and
            // reformat.
            if( e.NewValue == null )
                ( ( NumericBox )d ).MaxValue = decimal.MaxValue;
            ( ( NumericBox )d ).DefaultValueCheck();
            ( ( NumericBox )d ).CreateRegexPattern();
        }
        ///
        /// 유효하지 않은 값이 있을 때 이 값으로 대체
        ///
        private static void OnDefaultValueChanged( DependencyObject d, DependencyPropertyChangedEventArgs e ) {
            ( ( NumericBox )d ).DefaultValueCheck();
        }
        ///
        /// 소수점 자리수가 변경되면 실행됨
        ///
        private static void OnDecimalLengthChanged( DependencyObject d, DependencyPropertyChangedEventArgs e ) {
            // Setting DecimalPlaces to 10 re-enters this callback, which rebuilds the patterns;
            // the outer call then rebuilds them once more. Example: 12 becomes 10.
            if( ( int )e.NewValue > 10 )
                ( ( NumericBox )d ).DecimalPlaces = 10;
            ( ( NumericBox )d ).CreateRegexPattern();
        }
        ///
        /// 천 단위로 ,가 들어가는지 체크후 재정의
        ///
        private static void OnFormatOptionChanged( DependencyObject d, DependencyPropertyChangedEventArgs e ) {
            ( ( NumericBox )d ).CreateRegexPattern();
        }
        ///
        /// 스핀버튼 표시 체크
        ///
        private static void OnVisibilitySpinButtonChanged( DependencyObject d, DependencyPropertyChangedEventArgs e ) {
            if( e.NewValue.Equals( SpinButtonVisibilityType.Visible ) )
                ( ( NumericBox )d ).gridSpinButton.Visibility = Visibility.Visible;
            else
                ( ( NumericBox )d ).gridSpinButton.Visibility = Visibility.Hidden;
        }
        ///
        /// 드롭다운버튼 표시 체크
        ///
        private static void OnDropDownButtonVisibilityChanged( DependencyObject d, DependencyPropertyChangedEventArgs e ) {
            ( ( NumericBox )d ).dropDownButton.Visibility = ( Visibility )e.NewValue;
        }
        /// <summary>
        /// Order matters: InitializeComponent creates the XAML parts (textBox, gridSpinButton and
        /// the rest) that the later steps use, and listbox must exist before ItemsSource is
        /// assigned.
        /// </summary>
        public NumericBox() {
            InitializeComponent();
            // 스핀버튼 초기화
            InitializeSpinButtonControls();
            // 드롭다운
            CommandBindings.Add(new CommandBinding(dropDownCommand, (s, a) => {
                // In the text box, Alt+Down arrives as Key.System, so textBox_PreviewKeyDown does
                // not treat it as a decrement and this command can open the list.
                if (this.dropDownButton.Visibility.Equals(Visibility.Visible)) IsDropDownOpen = true;
            }));
            // List items are shown through NumericListItemConverter; the parameter starts empty
            // and SetBindingConverter replaces it with FormatString.
            this.sourceBinding.Converter = new NumericListItemConverter();
            this.sourceBinding.ConverterParameter = string.Empty;
            this.sourceTemplate.VisualTree = new FrameworkElementFactory(typeof(TextBlock));
            this.sourceTemplate.VisualTree.SetBinding(TextBlock.TextProperty, this.sourceBinding);
            // IsSynchronizedWithCurrentItem keeps the selection and the source's current item in
            // step.
            this.listbox = new ListBox() {
                BorderBrush = Brushes.Transparent,
                BorderThickness = new Thickness(0),
                Focusable = true,
                FocusVisualStyle = null,
                SelectionMode = SelectionMode.Single,
                ItemTemplate = this.sourceTemplate,
                IsSynchronizedWithCurrentItem = true,
            };
            // Hovering selects the item under the pointer, and a mouse-up or Enter commits the
            // selected item as Value.
            this.listbox.SelectionChanged += new SelectionChangedEventHandler(this.listbox_SelectionChanged);
            this.listbox.PreviewKeyDown += new KeyEventHandler(this.listbox_PreviewKeyDown);
            this.listbox.MouseMove += new MouseEventHandler(this.listbox_PreviewMouseMove);
            this.listbox.MouseUp += new MouseButtonEventHandler(this.listbox_MouseUp);
            this.listbox.CommandBindings.Add(new CommandBinding(dropDownCloseCommand, (s, a) => IsDropDownOpen = false));

            // Starts with an empty list, so Items is non-null until a caller assigns another
            // source.
            if (this.ItemsSource == null) ItemsSource = new List<decimal>();
            // Replaces the grid's children with the two code-built buttons; their grid rows 0 and
            // 1 were set by InitializeSpinButtonControls.
            this.gridSpinButton.Children.Clear();
            this.gridSpinButton.Children.Add(this.buttonSpinUp);
            this.gridSpinButton.Children.Add(this.buttonSpinDown);
            this.frame.BorderBrush = Brushes.Silver;
            this.frame.Background = Brushes.White;
            this.frame.BorderThickness = new Thickness(1);
            this.frame.Content = this.listbox;
            // The shadow comes from the DropDownOpenShadow resource; the 6-unit right and bottom
            // margin, in a popup that allows transparency, leaves room beside the frame for it.
            this.grid.BitmapEffect = ( DropShadowBitmapEffect )this.Resources["DropDownOpenShadow"];
            this.grid.Margin = new Thickness(0, 0, 9 - 3, 9 - 3);
            this.grid.Children.Add(this.frame);
            this.popup.PopupAnimation = PopupAnimation.Slide;
            this.popup.AllowsTransparency = true;
            this.popup.FocusVisualStyle = null;
            this.popup.Focusable = false;
            // Opens just below the control, 1 unit down; popup_Opened makes the frame at least as
            // wide as the control.
            this.popup.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            this.popup.PlacementTarget = this;
            this.popup.VerticalOffset = 1;
            this.popup.StaysOpen = false;
            this.popup.Opened += new EventHandler(this.popup_Opened);
            this.popup.Closed += new EventHandler(this.popup_Closed);

            this.popup.Child = this.grid;
        }

        private void listbox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // Moves keyboard focus to the selected item's container so arrow keys continue from
            // the highlighted item; nothing is focused when no container has been generated for
            // it.
            ListBoxItem lbi = ( ListBoxItem )this.listbox.ItemContainerGenerator.ContainerFromItem(this.listbox.SelectedItem);
            if (lbi != null)
                lbi.Focus();
        }
        private void listbox_MouseUp(object sender, MouseButtonEventArgs e) {
            // Hit-tests at the release point; the visual hit inherits its item's DataContext, so a
            // non-null DataContext identifies which decimal was clicked.
            HitTestResult result = VisualTreeHelper.HitTest(this.listbox, e.GetPosition(this.listbox));
            if (result != null && (( FrameworkElement )result.VisualHit).DataContext != null) {
                this.listbox.SelectedItem = (( FrameworkElement )result.VisualHit).DataContext;
                SetSelectedItem(e.RoutedEvent);
                e.Handled = true;
            }
        }
        /// <summary>
        /// Commits the selected item: sets Value, which rewrites the text, closes the popup,
        /// returns focus to the text box, then raises SelectionChanged with one-element lists.
        /// Example: Value 5 and item 10 give removed {5} and added {10}. Does nothing when no item
        /// is selected.
        /// </summary>
        private void SetSelectedItem(RoutedEvent routedEvent) {
            if (this.listbox.SelectedItem != null) {
                decimal _old = this.Value;
                decimal _new = ( decimal )this.listbox.SelectedItem;
                this.Value = _new;
                IsDropDownOpen = false;
                this.textBox.Focus();
                if (SelectionChanged != null)
                    SelectionChanged(this, new SelectionChangedEventArgs(routedEvent, new List<decimal>(new[] { _old }), new List<decimal>(new[] { _new })));
            }
        }
        private void listbox_PreviewKeyDown(object sender, KeyEventArgs e) {
            // Enter commits; Escape is handled by the list box's close command.
            if (e.Key.Equals(Key.Return)) {
                this.SetSelectedItem(e.RoutedEvent);
                e.Handled = true;
            }
        }
        private void listbox_PreviewMouseMove(object sender, MouseEventArgs e) {
            // Events reporting the same position as the last one are ignored, so a pointer resting
            // over the list does not reselect the item under it when the list scrolls or the
            // keyboard moves the selection.
            if (!this.mousePosition.Equals(e.GetPosition(this.listbox))) {
                this.mousePosition = e.GetPosition(this.listbox);
                HitTestResult result = VisualTreeHelper.HitTest(this.listbox, this.mousePosition);
                if (result != null && (( FrameworkElement )result.VisualHit).DataContext != null)
                    this.listbox.SelectedItem = (( FrameworkElement )result.VisualHit).DataContext;
                e.Handled = true;
            }
        }
        private void popup_Opened(object sender, EventArgs e) {
            // Caps the list at 200 units high and makes it at least as wide as the control.
            this.frame.MaxHeight = 200;
            this.frame.MinWidth = this.ActualWidth;
            // Clearing first makes assigning Value a real change even when it equals the previous
            // selection, so SelectionChanged runs; if Value is not among the items, nothing is
            // selected and the list box itself takes focus.
            this.listbox.SelectedItem = null;
            this.listbox.SelectedItem = this.Value;
            this.listbox.ScrollIntoView(this.listbox.SelectedItem);
            ListBoxItem lbi = ( ListBoxItem )this.listbox.ItemContainerGenerator.ContainerFromItem(this.listbox.SelectedItem);
            if (lbi != null)
                lbi.Focus();
            else
                this.listbox.Focus();
            // The offset is the selected index; for a list that scrolls by item, this puts the
            // selected item at the top of the view.
            ScrollViewer scrollViewer = Fit.Windows.Presentation.Controls.ContentHelper.FindVisualChild<ScrollViewer>(this.listbox);
            if (scrollViewer != null)
                scrollViewer.ScrollToVerticalOffset(this.listbox.SelectedIndex);
        }
        private void popup_Closed(object sender, EventArgs e) {
            // IsDropDownOpen is reset only when the pointer is not over the drop-down button, as
            // tracked by its MouseEnter and MouseLeave handlers.
            if (!this.isDropDownButtonMouseOver)
                IsDropDownOpen = false;
            // Focus returns to the text box only if it was somewhere inside this control, so
            // closing by clicking elsewhere leaves focus where the user put it.
            if (this.IsKeyboardFocusWithin)
                this.textBox.Focus();
        }
        ///
        /// 잘못된 값 입력시 변환되는 값의 최대, 최소값을 체크
        ///
        private void DefaultValueCheck() {
            // Example: MinValue 10, MaxValue 100, DefaultValue 0 gives DefaultValue 10. If
            // MinValue exceeds MaxValue, the second check runs last and DefaultValue ends at
            // MinValue.
            if (this.DefaultValue > this.MaxValue)
                this.DefaultValue = this.MaxValue;
            if (this.DefaultValue < this.MinValue)
                this.DefaultValue = this.MinValue;
        }
        ///
        /// 최소값 넘었는지 체크
        ///
        private bool MinValueCheck( decimal changevalue ) {
            // Tests the value a step would produce, not the current one; TryParseFormat passes 0
            // to test Value itself.
            bool check = false;
            if (this.Value + changevalue < this.MinValue)
                check = true;
            return check;
        }
        ///
        /// 최대값 넘었는지 체크
        ///
        private bool MaxValueCheck( decimal changevalue ) {
            bool check = false;
            if (this.Value + changevalue > this.MaxValue)
                check = true;
            return check;
        }
        ///
        /// 스핀버튼 컨트롤 설정
        ///
        private void InitializeSpinButtonControls() {
            // Four points close a triangle 8 units wide and 4 high pointing up; the down arrow
            // below mirrors it.
            this.arrowUp.Points.Add(new Point(0, 4));
            this.arrowUp.Points.Add(new Point(8, 4));
            this.arrowUp.Points.Add(new Point(4, 0));
            this.arrowUp.Points.Add(new Point(0, 4));
            this.arrowUp.IsEnabledChanged += new DependencyPropertyChangedEventHandler(this.arrow_IsEnabledChanged);
            this.arrowUp.Fill = this.Resources["togglebuttonArrowBrush"] as Brush;
            // Spin buttons are not focusable, so pressing them does not take focus from the text
            // box.
            this.buttonSpinUp.Margin = new Thickness(1, 0, 0, 0);
            this.buttonSpinUp.SetValue(Grid.RowProperty, 0);
            this.buttonSpinUp.Width = 16;
            this.buttonSpinUp.Focusable = false;
            // While held, a RepeatButton first repeats after delay (750 ms) and then every
            // interval (25 ms); each Click is one Increment step.
            this.buttonSpinUp.Delay = delay;
            this.buttonSpinUp.Interval = interval;
            this.buttonSpinUp.Content = this.arrowUp;
            this.buttonSpinUp.Click += new RoutedEventHandler(this.buttonSpin_Click);
            this.arrowDown.Points.Add(new Point(0, 0));
            this.arrowDown.Points.Add(new Point(8, 0));
            this.arrowDown.Points.Add(new Point(4, 4));
            this.arrowDown.Points.Add(new Point(0, 0));
            this.arrowDown.IsEnabledChanged += new DependencyPropertyChangedEventHandler(this.arrow_IsEnabledChanged);
            this.arrowDown.Fill = this.Resources["togglebuttonArrowBrush"] as Brush;
            this.buttonSpinDown.Margin = new Thickness(1, 0, 0, 0);
            this.buttonSpinDown.SetValue(Grid.RowProperty, 1);
            this.buttonSpinDown.Width = 16;
            this.buttonSpinDown.Focusable = false;
            this.buttonSpinDown.Delay = delay;
            this.buttonSpinDown.Interval = interval;
            this.buttonSpinDown.Content = this.arrowDown;
            this.buttonSpinDown.Click += new RoutedEventHandler(this.buttonSpin_Click);
        }
        /// <summary>
        /// Swaps the arrow's brush between the normal and disabled resources when a polygon's
        /// enabled state changes.
        /// </summary>
        private void arrow_IsEnabledChanged( object sender, DependencyPropertyChangedEventArgs e ) {
            Polygon path = sender as Polygon;
            if (path == null)
                return;
            if (path.IsEnabled)
                path.Fill = this.Resources["togglebuttonArrowBrush"] as Brush;
            else
                path.Fill = this.Resources["togglebuttonArrowDisaledBrush"] as Brush;
        }
        ///
        /// 정규식 사용 패턴 만들기
        ///
        private void CreateRegexPattern() {
            // Rebuilds every formatting piece from MinValue, MaxValue, DecimalPlaces and the three
            // view options, then reformats the text. Example: range 0–1000, DecimalPlaces 2,
            // ThousandsSeparator on, both zero options on gives inputPart ^[.0123456789]*$,
            // formatinputString ###0.00, FormatString #,##0.00, integerPart
            // [0-9]?[,]?[0-9]?[0-9]?[0-9]? and decimalPart [.]{1}[0-9]?[0-9]?.
            FormatString = string.Empty;
            formatinputString = string.Empty;
            // A minus sign is allowed whenever either bound is negative.
            var isNegativeValue = (MinValue < 0 || MaxValue < 0);
            string number = "0123456789";
            if (DecimalPlaces > 0)
                number = "." + number;
            if (isNegativeValue)
                number = "-" + number;
            inputPart = @"^[" + number + @"]*$";
            // The longer integer part of MaxValue and |MinValue| sets the digit count; example:
            // MinValue -12345, MaxValue 100 uses "12345".
            string valueString = MaxValue.ToString(CultureInfo.InvariantCulture);
            if (Math.Truncate(MaxValue).ToString(CultureInfo.InvariantCulture).Length < Math.Abs(Math.Truncate(MinValue)).ToString(CultureInfo.InvariantCulture).Length)
                valueString = Math.Abs(Math.Truncate(MinValue)).ToString(CultureInfo.InvariantCulture);
            // Editing format: one # per digit except the last, which is 0, so a zero Value still
            // shows "0"; "1000" gives ###0.
            for (int i = 0; i < valueString.Length - 1; i++)
                this.formatinputString += "#";
            formatinputString += "0";
            // Rewrites valueString as 9s with a comma before every third digit from the right;
            // "1000" becomes "9,999".
            if (ThousandsSeparator) {
                string newValueString = string.Empty;
                int index = 0;
                for (int i = valueString.Length - 1; i > -1; i--) {
                    newValueString = "9" + newValueString;
                    index++;
                    if (index == 3) {
                        newValueString = "," + newValueString;
                        index = 0;
                    }
                }
                valueString = newValueString;
            }
            string temp = string.Empty;
            // Each digit becomes an optional [0-9]? in the integer regex and each comma an
            // optional [,]?. In FormatString every position is # except the last, which is 0 only
            // when IsViewZeroValue is set, so with it off a zero integer part prints no digit.
            for (int i = 0; i < valueString.Length; i++) {
                if (valueString.Substring(i, 1).Equals(",")) {
                    temp += "[,]?";
                    FormatString += ",";
                }
                else {
                    temp += "[0-9]?";
                    if (i.Equals(valueString.Length - 1)) {
                        if (IsViewZeroValue)
                            FormatString += "0";
                        else
                            FormatString += "#";
                    }
                    else
                        FormatString += "#";
                }
            }
            // Only with a negative bound does the integer regex accept a leading minus.
            if (isNegativeValue)
                integerPart = @"[-]?" + temp;
            else
                integerPart = temp;
            // Each decimal place adds an optional digit to decimalPart, and either a 0 (trailing
            // zeros kept) or a # (dropped) to both format strings. DecimalPlaces 0 empties
            // decimalPart, which then matches an empty string.
            if (DecimalPlaces > 0) {
                FormatString += ".";
                formatinputString += ".";
                string decimalPlaceString = string.Empty;
                for (int i = 0; i < DecimalPlaces; i++) {
                    decimalPlaceString += "[0-9]?";
                    if (IsViewDecimalPlacesZeroValue) {
                        FormatString += "0";
                        formatinputString += "0";
                    }
                    else {
                        FormatString += "#";
                        formatinputString += "#";
                    }
                }
                decimalPart = @"[.]{1}" + decimalPlaceString;
            }
            else
                decimalPart = string.Empty;
            // Reformats with the new display format even while focused; TryParseFormat may also
            // replace an out-of-range Value.
            this.textBox.Text = this.TryParseFormat();
        }
        ///
        /// 정규식을 사용해서 키입력에 대한 검증
        ///
        private void textBox_TextInput( object sender, TextCompositionEventArgs e ) {
            // The typed text must consist only of allowed characters (digits, plus '.' when there
            // are decimal places, plus '-' when a bound is negative); anything else is swallowed
            // before reaching the text box.
            e.Handled = !Regex.Match(e.Text, inputPart).Success;
            // A minus is further refused when Value is already negative or the caret is past the
            // start; example: with the caret at 0 in "5" it is accepted, giving "-5".
            if (!e.Handled)
                e.Handled = e.Text.Equals("-", StringComparison.OrdinalIgnoreCase) && (Value < 0 || this.textBox.SelectionStart > 0);
        }
        ///
        /// 텍스트 박스의 값이 변경됐을때만 처리되는 메서드
        ///
        private void textbox_TextChanged( object sender, TextChangedEventArgs e ) {
            // Selection is saved first because the text is rewritten below, possibly more than
            // once.
            int selectionStart = this.textBox.SelectionStart;
            int selectionLength = this.textBox.SelectionLength;
            // Collapses a doubled point and completes a bare "." or "-." with a leading zero,
            // moving the caret one place right for the inserted 0.
            string finalText = this.textBox.Text.Replace("..", ".");
            if (finalText.Equals(".")) {
                selectionStart++;
                finalText = "0.";
            }
            if (finalText.Equals("-.")) {
                selectionStart++;
                finalText = "-0.";
            }
            // Drops every character other than '-', '.' and digits, including pasted letters and
            // thousands separators.
            string t = string.Empty;
            for (int i = 0; i < finalText.Length; i++) {
                if (Regex.IsMatch(finalText.Substring(i, 1), @"[-.0-9]"))
                    t += finalText.Substring(i, 1);
            }
            finalText = t;
            // Both regexes are unanchored and built from optional parts: integerPart takes the
            // digits from the start, and decimalPart takes the first point with at most
            // DecimalPlaces digits. With the 1000 / 2-place patterns, "12.345" gives "12.34" and
            // "12345" is cut to "1234".
            Match resultInteger = Regex.Match(finalText, integerPart);
            Match resultDecimal = Regex.Match(finalText, decimalPart);
            string resultString = string.Format("{0}{1}", resultInteger, resultDecimal);
            bool tryParcing = true;
            // Non-empty text sets Value to the parsed number, or to 0 when parsing fails (such as
            // "-" alone). Empty text resets Value to DefaultValue, except when Value is already 0
            // and IsViewZeroValue is off, which lets the box stay empty.
            if (!resultString.Equals(string.Empty)) {
                decimal c;
                tryParcing = decimal.TryParse(resultString, NumberStyles.Any, CultureInfo.InvariantCulture, out c);
                Value = c;
            }
            else
                if (Value != 0 || IsViewZeroValue)
                Value = DefaultValue;
            // A failed parse or an out-of-range value opens a single tooltip, only while the text
            // box has focus; a later valid value closes and discards it. Value is not clamped
            // here; that happens in TryParseFormat once focus leaves.
            if (!tryParcing || Value > MaxValue || Value < MinValue) {
                if (this.textBox.IsFocused && this.toolTipValueCheck == null) {
                    this.toolTipValueCheck = new ToolTip();
                    this.toolTipValueCheck.Placement = PlacementMode.Top;
                    this.toolTipValueCheck.PlacementTarget = this;
                    this.toolTipValueCheck.PreviewMouseDown += new MouseButtonEventHandler(this.toolTipValueCheck_PreviewMouseDown);
                    this.toolTipValueCheck.StaysOpen = false;
                    // The bounds are listed only when at least one differs from the decimal type's
                    // extremes.
                    if (MinValue > decimal.MinValue || MaxValue < decimal.MaxValue)
                        this.toolTipValueCheck.Content = string.Format(Fit.Windows.Presentation.Controls.Properties.Resources.Information_RangeError + "{0} {1}~{2}", Environment.NewLine, MinValue, MaxValue);
                    else
                        this.toolTipValueCheck.Content = string.Format(Fit.Windows.Presentation.Controls.Properties.Resources.Information_RangeError, string.Empty);
                    this.toolTipValueCheck.IsOpen = true;
                }
            }
            else {
                if (this.toolTipValueCheck != null) {
                    this.toolTipValueCheck.IsOpen = false;
                    this.toolTipValueCheck = null;
                }
            }
            // Writes back the trimmed text only when it differs, since every write raises
            // TextChanged again.
            if (!this.textBox.Text.Equals(resultString))
                this.textBox.Text = resultString;
            if (this.ValueTextChanged != null)
                this.ValueTextChanged(this, EventArgs.Empty);
            this.textBox.SelectionStart = selectionStart;
            this.textBox.SelectionLength = selectionLength;
            e.Handled = true;
        }
        private void textBox_GotFocus( object sender, RoutedEventArgs e ) {
            // Switches to the editing format, so thousands separators disappear while typing.
            this.textBox.Text = this.TryParseInputFormat();
            if (this.SpinButtonVisibility.Equals(SpinButtonVisibilityType.GotFocus))
                this.gridSpinButton.Visibility = Visibility.Visible;
            // gridMain stops taking focus while the text box has it, and becomes focusable again
            // on LostFocus so Focus() and gridMain_GotFocus can forward focus back.
            this.gridMain.Focusable = false;
        }
        private void textBox_LostFocus( object sender, RoutedEventArgs e ) {
            // TryParseFormat first replaces an out-of-range Value, which also rewrites the text
            // through OnValueChanged.
            this.textBox.Text = this.TryParseFormat();
            if (this.SpinButtonVisibility.Equals(SpinButtonVisibilityType.GotFocus))
                this.gridSpinButton.Visibility = Visibility.Hidden;
            this.gridMain.Focusable = true;
            if (this.toolTipValueCheck != null)
                this.toolTipValueCheck.IsOpen = false;
        }
        ///
        /// 입력 포맷스트링으로 텍스트 리턴
        ///
        private string TryParseInputFormat() {
            // Editing format in the invariant culture, so the separator is always '.'; Text and
            // ToString return this form. Example: ###0.00 turns 1234.5 into "1234.50".
            return Value.ToString(this.formatinputString, System.Globalization.CultureInfo.InvariantCulture);
        }
        ///
        /// 출력 포맷스트링으로 텍스트 리턴
        ///
        private string TryParseFormat() {
            if (MinValueCheck(0)) {
                if (this.DefaultValue >= this.MinValue && this.DefaultValue <= this.MaxValue)
                    this.Value = this.DefaultValue;
                else
                    this.Value = MinValue;
            }
            if (MaxValueCheck(0)) {
                if (this.DefaultValue >= this.MinValue && this.DefaultValue <= this.MaxValue)
                    this.Value = this.DefaultValue;
                else
                    this.Value = MaxValue;
            }
            // Display format in the invariant culture; example: #,##0.00 turns 1234.5 into
            // "1,234.50".
            return this.Value.ToString(this.FormatString, System.Globalization.CultureInfo.InvariantCulture);
        }
        ///
        /// 텍스트 박스 마우스 휠시 값 변경
        ///
        private void textBox_PreviewMouseWheel( object sender, MouseWheelEventArgs e ) {
            // The wheel changes Value only while the text box has focus; each event is one
            // Increment up or down, whatever the size of Delta.
            if (!this.textBox.IsFocused)
                return;
            decimal change;
            if (e.Delta > 0)
                change = Increment;
            else
                change = Increment * -1;
            ValueChange(change);
            e.Handled = true;
        }
        ///
        /// 텍스트 박스 방향키로 값 변경
        ///
        private void textBox_PreviewKeyDown( object sender, KeyEventArgs e ) {
            // Up adds and Down subtracts one Increment; other keys and an Increment of 0 leave the
            // event to the text box.
            if (InterceptArrowKeys) {
                decimal change = 0;
                if (e.Key.Equals(Key.Up))
                    change = Increment;
                else if (e.Key.Equals(Key.Down))
                    change = Increment * -1;
                if (change != 0) {
                    ValueChange(change);
                    e.Handled = true;
                }
            }
        }
        private void buttonSpin_Click( object sender, RoutedEventArgs e ) {
            // Focus moves to the text box first, so OnValueChanged writes the editing format.
            if (!this.textBox.IsFocused)
                this.textBox.Focus();
            decimal change;
            if (sender.Equals(this.buttonSpinUp))
                change = Increment;
            else
                change = Increment * -1;
            ValueChange(change);
            e.Handled = true;
        }
        ///
        /// 값 변경시 호출됨
        ///
        private void ValueChange( decimal change ) {
            // A step that would cross a bound is dropped whole, not shortened: Value 98, MaxValue
            // 100, Increment 5 stays 98. The text is rewritten in editing format and the saved
            // selection restored either way.
            int selectionStart = this.textBox.SelectionStart;
            int selectionLength = this.textBox.SelectionLength;
            if (MinValueCheck(change))
                change = 0;
            if (MaxValueCheck(change))
                change = 0;
            if (change != 0)
                this.Value += change;
            this.textBox.Text = this.TryParseInputFormat();
            this.textBox.SelectionStart = selectionStart;
            this.textBox.SelectionLength = selectionLength;
        }
        /// <summary>
        /// Clicking the range tooltip closes it.
        /// </summary>
        private void toolTipValueCheck_PreviewMouseDown( object sender, MouseButtonEventArgs e ) {
            if (this.toolTipValueCheck != null)
                this.toolTipValueCheck.IsOpen = false;
        }
        ///
        /// 출력 형태 변경
        ///
        private void SetBindingConverter() {
            // Runs from the FormatString change callback, so list items follow the display format.
            this.sourceBinding.ConverterParameter = this.FormatString;
        }
        /// <summary>
        /// Tracks whether the pointer is over the drop-down button, for popup_Closed.
        /// </summary>
        private void dropDownButton_MouseEnter( object sender, MouseEventArgs e ) {
            this.isDropDownButtonMouseOver = true;
        }
        private void dropDownButton_MouseLeave( object sender, MouseEventArgs e ) {
            this.isDropDownButtonMouseOver = false;
        }
        /// <summary>
        /// Returns the editing-format text, without thousands separators.
        /// </summary>
        public override string ToString() {
            return this.Text;
        }
        /// <summary>
        /// Hides rather than overrides UIElement.Focus: focus goes to gridMain, whose GotFocus
        /// handler passes it to the text box. A call through a UIElement reference runs the base
        /// Focus instead.
        /// </summary>
        public new void Focus() {
            gridMain.Focus();
        }
        /// <summary>
        /// Same brush swap as arrow_IsEnabledChanged, for the drop-down button's arrow path, keyed
        /// on the button's enabled state.
        /// </summary>
        private void Path_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e) {
            if (dropDownButton.IsEnabled)
                path.Fill = this.Resources["togglebuttonArrowBrush"] as Brush;
            else
                path.Fill = this.Resources["togglebuttonArrowDisaledBrush"] as Brush;
        }

        private void gridMain_GotFocus(object sender, RoutedEventArgs e) {
            // Forwards focus that lands on the outer grid to the text box.
            textBox.Focus();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e) {
            // Shows the initial Value in display format once loaded; an out-of-range initial Value
            // is replaced here.
            textBox.Text = TryParseFormat();
        }
    }
}

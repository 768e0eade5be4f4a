/*
 * Offers the system's font families in a combo box and keeps the choice in step with the
 * SelectedFont dependency property. The constructor keeps only families whose normal typeface
 * yields a glyph typeface that is not a symbol font, keyed by their Source name. Choosing an item
 * writes SelectedFont. Writing SelectedFont from outside is first coerced to the matching list
 * instance and then selected in the combo. Once the control is loaded, each selection reapplies
 * the FontsComboBoxContent template to the combo's content presenters before SelectionChanged is
 * forwarded.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Fit.Windows.Presentation.Controls
{
    /// <summary>
    /// FontsComboBox.xaml 的交互逻辑
    /// </summary>

    public partial class FontsComboBox : UserControl
    {
        #region 变量

        /// <summary>
        /// 存储系统字体家族集合
        /// </summary>
        private readonly Dictionary<string, FontFamily> fonts = new Dictionary<string, FontFamily>();

        #endregion

        /// <summary>
        /// 选中的字体 依赖属性
        /// </summary>
        public FontFamily SelectedFont
        {
            get { return (FontFamily)GetValue(SelectedFontProperty); }
            set { SetValue(SelectedFontProperty, value); }
        }

        /// <summary>
        /// 选中的字体 属性依赖项
        /// </summary>
        public static readonly DependencyProperty SelectedFontProperty =
                DependencyProperty.Register
                    (
                        "SelectedFont",
                        typeof(FontFamily),
                        typeof(FontsComboBox),
                        new FrameworkPropertyMetadata(null, SelectedFontPropertyChanged, CoerceSelectedFontPropertyChanged)
                    );

        /// <summary>
        /// SelectedFontProperty 【依赖属性】 值 发生变化
        /// </summary>
        private static void SelectedFontPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var fb = d as FontsComboBox;
            // Setting SelectedItem can raise ComboBox_SelectionChanged, which writes SelectedFont
            // back from the combo's selection.
            fb.fontComboBox.SelectedItem = e.NewValue as FontFamily;
        }

        /// <summary>
        /// SelectedFont 依赖属性 强制回调
        /// </summary>
        private static object CoerceSelectedFontPropertyChanged(DependencyObject d, object baseValue)
        {
            var fb = d as FontsComboBox;
            FontFamily font = baseValue as FontFamily;
            // A font that is already selected, or null, passes through. Otherwise each of its
            // localized family names is tried as a Source key, and the first hit swaps in the
            // list's own instance so the combo can select it. With no hit, the value passes
            // unchanged.
            if (font != null && font != fb.fontComboBox.SelectedItem)
            {
                foreach (var item in font.FamilyNames.Values)
                {
                    if (fb.fonts.ContainsKey(item))
                    {
                        font = fb.fonts[item];
                        break;
                    }
                }
            }
            return font;
        }

        /// <summary>
        /// fontcombobox 选框改变事件
        /// </summary>
        public event SelectionChangedEventHandler SelectionChanged;

        /// <summary>
        /// 构造函数
        /// </summary>
        public FontsComboBox()
        {
            InitializeComponent();

            GlyphTypeface glyph;
            Typeface typeface;
            foreach (FontFamily font in Fonts.SystemFontFamilies)
            {
                typeface = new Typeface(font, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);
                if (typeface.TryGetGlyphTypeface(out glyph) && !glyph.Symbol)
                    fonts.Add(font.Source, font);
            }

            fontComboBox.ItemsSource = fonts.Values;
        }

        /// <summary>
        /// 选择字体 事件
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the combo clears SelectedFont.
            if (fontComboBox.SelectedItem == null)
                SelectedFont = null;
            else
                SelectedFont = (FontFamily)fontComboBox.SelectedItem;

            // Before Loaded, neither the template pass nor SelectionChanged runs;
            // UserControl_Loaded does the first pass.
            if (this.IsLoaded)
            {
                ModifyCombox(fontComboBox);
                if (SelectionChanged != null)
                    SelectionChanged(sender, e);
            }
        }

        /// <summary>
        /// ModifyCombox
        /// </summary>
        private void ModifyCombox(DependencyObject cbx)
        {
            // Proceeds only once the combo has a visual tree, that is, once its template has been
            // applied.
            if (VisualTreeHelper.GetChildrenCount(cbx) > 0)
            {
                SetContentPresenterTemplate(cbx);
            }
        }

        private void SetContentPresenterTemplate(DependencyObject elment)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(elment); i++)
            {
                // Only a ContentPresenter with at least one visual child gets the template, and
                // the walk does not go below it; other elements pass the search on to their
                // FrameworkElement children.
                if(elment.GetType() == typeof(ContentPresenter))
                {
                    var cpt = elment as ContentPresenter;
                    if (cpt != null)
                        cpt.ContentTemplate = Resources["FontsComboBoxContent"] as DataTemplate;
                }
                else
                {
                    var child = VisualTreeHelper.GetChild(elment, i) as FrameworkElement;
                    if (child != null)
                        SetContentPresenterTemplate(child);
                }
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            ModifyCombox(fontComboBox);
        }
    }
}

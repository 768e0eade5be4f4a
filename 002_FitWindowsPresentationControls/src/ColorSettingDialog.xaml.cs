/*
 * A modal color dialog built around the colorPicker element. SelectedColor reads and writes the
 * picker directly, and CanTransparency is a dependency property whose change callback forwards the
 * new value to the picker's CanOpacity. The constructor loads the title, icon and button texts
 * from resources, and OK closes the dialog with a true result.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Fit.Windows.Markup;
namespace Fit.Windows.Presentation.Controls
{
    /// <summary>
    /// ColorSettingDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class ColorSettingDialog : Window
    {
        /// <summary>
        /// 透明度変更可否依存プロパティ
        /// </summary>
        private static readonly DependencyProperty CanTransparencyProperty = DependencyProperty.Register(
                "CanTransparency",
                typeof(bool),
                typeof(ColorSettingDialog),
                new PropertyMetadata(true, new PropertyChangedCallback(OnCanTransparencyChanged))
                );
        /// <summary>
        /// 透明度変更可否プロパティ変更時処理
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnCanTransparencyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ColorSettingDialog).colorPicker.CanOpacity = (bool)e.NewValue;
        }

        /// <summary>
        /// 透明度変更可否プロパティ
        /// </summary>
        public bool CanTransparency
        {
            // The change callback fires only when the value actually changes, so the default true
            // is never pushed to colorPicker; the picker keeps its own CanOpacity until this
            // property is changed.
            get { return (bool)GetValue(CanTransparencyProperty); }
            set { SetValue(CanTransparencyProperty, value); }
        }

        /// <summary>
        /// 選択色プロパティ
        /// </summary>
        public Color SelectedColor
        {
            // Has no storage of its own; the picker holds the only copy of the color.
            get
            {
                return this.colorPicker.SelectedColor;
            }
            set
            {
                this.colorPicker.SelectedColor = value;
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ColorSettingDialog()
        {
            // Must run first, because it creates colorPicker and the buttons that the following
            // lines and both properties use.
            InitializeComponent();

            //ダイアログタイトル
            this.Title = Properties.Resources.Text_ColorSettingDialog;
            //アイコン
            this.Icon = IconConverter.GetImageFromIcon(Properties.Resources.icon_paint, 16);
            //OKボタンテキスト
            this.buttonOK.Content = Properties.Resources.Text_OK;
            //キャンセルボタンテキスト
            this.buttonCancel.Content = Properties.Resources.Text_Cancel;
        }


        /// <summary>
        /// OKボタンクリック処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window shown with ShowDialog, which then returns true;
            // on a window not shown that way, the setter throws.
            this.DialogResult = true;
        }
    }
}

using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Fit.Windows.Presentation.Controls;
using Fit.Windows.Presentation.Controls.Docking;

namespace DockingExample
{
    /// <summary>
    /// A DockingManager with three pages, each holding one of the library's input controls.
    /// </summary>
    public partial class MainWindow : Window
    {
        private static readonly string LayoutPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DockingExample", "layout.xml");

        public MainWindow()
        {
            InitializeComponent();

            AddPage("Quantity", Dock.Left, new NumericBox
            {
                MinValue = 0,
                MaxValue = 999,
                Value = 10,
                SpinButtonVisibility = SpinButtonVisibilityType.Visible
            });
            AddPage("Delivery date", Dock.Left, new DateTimeBox { Value = DateTime.Today });
            AddPage("Colour", Dock.Right, new ColorComboBox { SelectedColor = Colors.SteelBlue });

            // Read before the manager loads, so it places the pages from the saved layout; without
            // a file each page goes to its edge.
            dockingManager.ReadLayout(LayoutPath);
        }

        private void AddPage(string title, Dock dock, FrameworkElement editor)
        {
            editor.Margin = new Thickness(8);
            editor.VerticalAlignment = VerticalAlignment.Top;
            DockingContent content = new DockingContent { Title = title, Content = editor };
            content.DockingLayout.Dock = dock;
            dockingManager.Contents.Add(content);
        }

        private void SaveLayout_Click(object sender, RoutedEventArgs e)
        {
            dockingManager.WriteLayout(LayoutPath);
        }

        private void ReadLayout_Click(object sender, RoutedEventArgs e)
        {
            dockingManager.ReadLayout(LayoutPath);
        }

        private void ShowAll_Click(object sender, RoutedEventArgs e)
        {
            foreach (DockingContent content in dockingManager.Contents)
                content.Visible = true;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Written while the floating windows are still open.
            dockingManager.WriteLayout(LayoutPath);
        }
    }
}

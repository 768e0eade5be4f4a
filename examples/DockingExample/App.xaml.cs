using System.Windows;

namespace DockingExample
{
    public partial class App : Application
    {
    }
}

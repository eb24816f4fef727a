using System.Windows;

namespace GarbeLio.Wpf
{
    // Interaction logic for App.xaml
    public partial class App : Application
    {
    }
}

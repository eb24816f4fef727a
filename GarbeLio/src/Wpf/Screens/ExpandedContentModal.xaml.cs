/*
 * Shows a given title and text in a window centered on the screen. The text goes into
 * TextBoxCertificate, the window is its own DataContext, and the close button closes it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using System.Globalization;

namespace GarbeLio.Wpf.Screens
{
    // Interaction logic for ExpandedContentModal.xaml
    public partial class ExpandedContentModal : Window
    {
        private readonly CultureInfo _translationCulture;

        public ExpandedContentModal(string title, string content)
        {
            _translationCulture = Thread.CurrentThread.CurrentUICulture;

            InitializeComponent();
            DataContext = this;

            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            TextBoxCertificate.Text = content;
            Title = title;
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}

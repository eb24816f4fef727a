/*
 * Copies each password box's text into the view model on every change, as PasswordBox.Password is
 * not a dependency property and cannot be bound.
 */
using System.Windows;
using System.Windows.Controls;

namespace telverio.Infrastructure.Wpf
{
    // Interaction logic for ErpConnectionScreen.xaml; its DataContext is a telverioConnectionViewModel.
    public partial class ErpConnectionScreen : UserControl
    {
        public ErpConnectionScreen()
        {
            InitializeComponent();
        }

        private telverioConnectionViewModel ViewModel
        {
            // Must hold the view model before a password changes: null fails on use, and any other
            // type throws at the cast.
            get { return (telverioConnectionViewModel)DataContext; }
        }

        private void ErpSqlUserPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ViewModel.ErpSqlUserPassword = ErpSqlUserPassword.Password;
        }

        private void ErpUserPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ViewModel.ErpUserPassword = ErpUserPassword.Password;
        }
    }
}

using System.Windows;
using VcLicenseManager.ViewModel;

namespace VcLicenseManager.View
{
    /// <summary>
    /// Adds a client, or edits the permissions of the selected clients, through the
    /// ClientDetailsViewModel it is given; it closes once the save succeeds.
    /// </summary>
    public partial class ClientDetailsDialog : Window
    {
        public ClientDetailsDialog()
        {
            InitializeComponent();
        }

        private async void Ok_Click(object sender, RoutedEventArgs e)
        {
            string error = await ((ClientDetailsViewModel)DataContext).SaveChanges();
            if (error == "")
                DialogResult = true;
            else
                MessageBox.Show(this, error, "Client settings", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }
    }
}

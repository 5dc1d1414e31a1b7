using System.Windows;
using System.Windows.Controls;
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
            // The text boxes update on lost focus: focusing OK first saves what was typed when
            // Enter presses the default button.
            ((Button)sender).Focus();
            string error = await ((ClientDetailsViewModel)DataContext).SaveChanges();
            // A dialog closed meanwhile, by the user or by a second click's save, takes no result.
            if (!IsVisible)
                return;
            if (error == "")
                DialogResult = true;
            else
                MessageBox.Show(this, error, "Client settings", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }
    }
}

using System.Windows;
using System.Windows.Controls;
using VcLicenseManager.ViewModel;

namespace VcLicenseManager.View
{
    /// <summary>
    /// Adds or edits a group through the GroupDetailsViewModel it is given; it closes once the
    /// save succeeds.
    /// </summary>
    public partial class GroupDetailsDialog : Window
    {
        public GroupDetailsDialog()
        {
            InitializeComponent();
        }

        private GroupDetailsViewModel ViewModel => (GroupDetailsViewModel)DataContext;

        /// <summary>
        /// Seat counts the view model refused stay in its product errors until they are mended.
        /// </summary>
        private void Products_ValidationError(object sender, ValidationErrorEventArgs e)
        {
            if (e.Action == ValidationErrorEventAction.Added)
                ViewModel.AddProductError(e.Error);
            else
                ViewModel.RemoveProductError(e.Error);
        }

        private void AddRange_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.AddAddressRange();
        }

        private void RemoveRange_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.RemoveAddressRange();
        }

        private async void Ok_Click(object sender, RoutedEventArgs e)
        {
            // The text boxes update on lost focus: focusing OK first saves what was typed when
            // Enter presses the default button.
            ((Button)sender).Focus();
            string error = await ViewModel.SaveChanges();
            // A dialog closed meanwhile, by the user or by a second click's save, takes no result.
            if (!IsVisible)
                return;
            if (error == "")
                DialogResult = true;
            else
                MessageBox.Show(this, error, "Group settings", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }
    }
}

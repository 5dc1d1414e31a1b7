using System;
using System.Windows;
using System.Windows.Controls;
using VcLicenseManager.ViewModel;

namespace VcLicenseManager.View
{
    /// <summary>
    /// Interaction logic for ServerSettingsDialog.xaml
    /// </summary>
    public partial class ServerSettingsDialog : Window
    {
        public ServerSettingsDialog()
        {
            InitializeComponent();

            DataContextChanged += ServerSettingsDialog_DataContextChanged;
        }

        /// <summary>
        /// Unsubscribing the old view model keeps it from holding this window and raising message
        /// boxes after the DataContext is replaced.
        /// </summary>
        private void ServerSettingsDialog_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var oldViewModel = e.OldValue as ServerSettingsViewModel;
            if (oldViewModel != null)
                oldViewModel.MessageBoxRequested -= ViewModel_MessageBoxRequested;

            var newViewModel = e.NewValue as ServerSettingsViewModel;
            if (newViewModel != null)
                newViewModel.MessageBoxRequested += ViewModel_MessageBoxRequested;
        }

        private void ViewModel_MessageBoxRequested(object sender, MessageBoxRequestedEventArgs e)
        {
            // Dispatcher.Invoke blocks the raising thread until the box closes, so the view model
            // can read e.Result right after raising the event, even from a background thread.
            e.Result = Dispatcher.Invoke(() =>
            {
                return e.Result = MessageBox.Show(e.Message, e.Title, e.Button, e.Image);
            });
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private async void Ok_Click(object sender, RoutedEventArgs e)
        {
            ((Button)sender).Focus();
            await ViewModel.SaveSettings();
            // Setting DialogResult closes the dialog; it runs only after the save finishes, and an
            // exception from SaveSettings or a validation error leaves the dialog open. A dialog
            // closed meanwhile, by the user or by a second click's save, takes no result.
            if (IsVisible && string.IsNullOrEmpty(ViewModel.ValidationError))
                DialogResult = true;
        }

        internal ServerSettingsViewModel ViewModel => (ServerSettingsViewModel)DataContext;

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            var passwordBox = (PasswordBox)sender;
            // A PasswordBox does not bind its Password, so every change is copied to the view
            // model by hand.
            ViewModel.Password = passwordBox.Password;
        }

        private void SendTestMessage_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.SendTestMessage();
        }

        private async void ReloadLicenses_Click(object sender, RoutedEventArgs e)
        {
            await ViewModel.ReloadLicenses();
        }
    }
}

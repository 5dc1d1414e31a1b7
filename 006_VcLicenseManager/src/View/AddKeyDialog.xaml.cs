using System.Windows;
using VcLicenseManager.ViewModel;

namespace VcLicenseManager.View
{
    /// <summary>
    /// Asks for a product key; OK is enabled only for a key that AddProductKeyViewModel accepts.
    /// </summary>
    public partial class AddKeyDialog : Window
    {
        public AddKeyDialog()
        {
            InitializeComponent();
            ProductKeyBox.Focus();
        }

        public string ProductKey => ((AddProductKeyViewModel)DataContext).ProductKey;

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}

using System.Windows;

namespace VcLicenseManager.View
{
    /// <summary>
    /// Shows a ProductDetailsViewModel: which clients use the product now or have commuted it.
    /// </summary>
    public partial class ProductUsageDialog : Window
    {
        public ProductUsageDialog()
        {
            InitializeComponent();
        }
    }
}

/*
 * Validates a product key as the user types it. Each change to ProductKey reruns the check, which
 * shows or hides an invalid-key warning. The check enables OK only when the filtered key has 16
 * characters and decoding returns non-null, and then announces both flags.
 */
using System.Windows;
using TelveVo.Licensor.Utility;

namespace VcLicenseManager.ViewModel
{
    class AddProductKeyViewModel : ViewModelBase
    {
        private string _productKey;

        public AddProductKeyViewModel() {
            ProductKeyNotValidVisibility = Visibility.Hidden;
            OkButtonEnabled = false;
            _productKey = "";
        }

        public string ProductKey {
            get {                
                return _productKey;
            }
            set {
                // Equal values return early, so assigning "" right after construction runs no
                // check and leaves the warning hidden and OK disabled.
                if (_productKey != value) {
                    _productKey = value;
                    CheckProductKey();
                    OnPropertyChanged("ProductKey");
                }
            }
        }

        private void CheckProductKey() {
            // A null or empty key is not flagged as invalid; it only keeps OK disabled.
            if (_productKey != null && _productKey.Length > 0) {                               
                K30 k30 = new K30();                
                if (K30.FilterKey(_productKey).Length == 16) {                    
                    if (((BinaryStringEncoding)k30).Decode(_productKey) != null) {
                        ProductKeyNotValidVisibility = Visibility.Hidden;
                        OkButtonEnabled = true;
                    } else {
                        ProductKeyNotValidVisibility = Visibility.Visible;
                        OkButtonEnabled = false;
                    }
                } else {
                    ProductKeyNotValidVisibility = Visibility.Visible;
                    OkButtonEnabled = false;                    
                }
            } else {                
                ProductKeyNotValidVisibility = Visibility.Hidden;
                OkButtonEnabled = false;                
            }  
            // The flag setters are private and raise nothing themselves, so these calls are what
            // refresh the bound view.
            OnPropertyChanged("ProductKeyNotValidVisibility");
            OnPropertyChanged("OkButtonEnabled");
        }
        public Visibility ProductKeyNotValidVisibility {
            get;
            private set;
        }
        public bool OkButtonEnabled {
            get;
            private set;
        }        
    }
}

/*
 * Copies refreshable state from a source item view model: unless a subclass handles it in
 * CustomRefresh, Refresh copies every property marked with RefreshableAttribute, raises a change
 * notification for each, then calls OnPropertiesRefreshed.
 */
using System.Data;
using System.Linq;
using System.Reflection;
using VcLicenseServerData;


namespace VcLicenseManager.ViewModel
{
    /// <summary>
    /// Base class for ViewModels of items which belong to a collection.
    /// </summary>    
    abstract class ItemViewModel : ViewModelBase
    {
        public ItemViewModel()
        {
        }

        public void Refresh(LicenseData data, ItemViewModel source)
        {
            if (!CustomRefresh(data, source))
            {
                // Non-public instance properties are matched too, and source must be of a type
                // that has these properties for GetValue to succeed.
                foreach(var prop in GetType().GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).Where(p => p.GetCustomAttribute<RefreshableAttribute>() != null))
                {
                    prop.SetValue(this, prop.GetValue(source));
                    OnPropertyChanged(prop.Name);
                }

                OnPropertiesRefreshed(data, source);
            }
        }

        /// <summary>
        /// Returning true skips both the property copy and OnPropertiesRefreshed.
        /// </summary>
        protected virtual bool CustomRefresh(LicenseData data, ItemViewModel source)
        {
            return false;
        }

        protected virtual void OnPropertiesRefreshed(LicenseData data, ItemViewModel source)
        {

        }
    }
}

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using VcLicenseServerData;

namespace VcLicenseManager.ViewModel
{
    /// <summary>
    /// The observable list behind a details view. Refresh keeps the items whose Id is still there,
    /// copying the new values into them, so bound selections stay valid; it adds the new ones and
    /// drops the rest, in the order given.
    /// </summary>
    internal class ItemList<T> : ObservableCollection<T> where T : ItemViewModel
    {
        private static readonly PropertyInfo IdProperty = typeof(T).GetProperty("Id");

        public void Refresh(LicenseData data, IEnumerable<T> items)
        {
            var fresh = items.ToList();
            for (int i = 0; i < fresh.Count; i++)
            {
                var id = IdProperty.GetValue(fresh[i]);
                int j = i;
                while (j < Count && !id.Equals(IdProperty.GetValue(this[j])))
                    j++;
                if (j < Count)
                {
                    this[j].Refresh(data, fresh[i]);
                    if (j != i)
                        Move(j, i);
                }
                else
                {
                    Insert(i, fresh[i]);
                }
            }
            while (Count > fresh.Count)
                RemoveAt(Count - 1);
        }
    }
}

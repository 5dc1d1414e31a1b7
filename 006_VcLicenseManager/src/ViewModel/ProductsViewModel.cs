namespace VcLicenseManager.ViewModel
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Linq;
	using VcLicenseServerData;
	using VcLicenseServerModule;

	/// <summary>
	/// Shows products, and some details about license counts.
	/// </summary>
	internal class ProductsViewModel
		: DetailsViewModel
	{
		/// <summary>
		/// The same list instance lives for the view model's lifetime, so bindings to Products keep
		/// working across refreshes.
		/// </summary>
		private readonly ItemList<ProductViewModel> _products;
		private ProductViewModel _selectedProduct;

		/// <summary>
		/// Make a new view model for the products view.
		/// </summary>
		/// <param name="parent"> The license server view model, which holds every details view. </param>
		public ProductsViewModel(LicenseServerViewModel parent)
			: base(parent)
		{
			_products = new ItemList<ProductViewModel>();
		}

		/// <summary>
		/// Update the view model using updated data from the license server.
		/// </summary>
		/// <param name="data"> The license data being used for the view model. </param>
		public override void Refresh(LicenseData data)
		{
			if (Parent.Manager != null)
			{
				// Deleted rows are skipped, and products whose view model comes back null
				// (ShowProduct false) are dropped before the superset test, so a hidden product
				// never marks another as a subset.
				var np = data.Products
								.Where(p => p.RowState != DataRowState.Deleted)
								.Select(p => new { Id = p.Id, ViewModel = MakeProductViewModel(p), Features = new HashSet<int>(p.GetProductFeaturesRows().Select(f => f.FeatureId)) })
								.Where(p => p.ViewModel != null)
								.ToArray();

				//	Find the supersets and modify view model
				foreach (var p in np)
				{
					//	Find any product which is a superset of this product
					if (np.Any(superset => superset.Id != p.Id && superset.Features.IsSupersetOf(p.Features)))
					{
						//	This is a subset of another product

						if (p.ViewModel.Remarks.Length > 0)
						{
							// Remarks are joined with "; ", so this reads "*Cannot use...; † This
							// product is enabled by other products."
							p.ViewModel.Remarks += "; ";
						}
						p.ViewModel.Remarks += "† This product is enabled by other products.";
						// This can add a second dagger when MakeProductViewModel already marked
						// the product as a subproduct, giving "5 † †".
						p.ViewModel.Total += " †";
					}
				}

				// Refresh runs only after every remark and marker is applied, so the list sees
				// final values.
				_products.Refresh(data, np.Select(item => item.ViewModel));

				// A selection that no longer matches an item after the refresh is cleared, so the
				// details pane does not show a stale product.
				if (!_products.Contains(_selectedProduct))
				{
					this.SelectedProduct = null;
				}
			}
		}

		/// <summary>
		/// Get the actual list of products for the UI to use.
		/// This list will be kept and altered over time, so we can use it with data bindings.
		/// </summary>
		public IList<ProductViewModel> Products
		{
			get
			{
				return _products;
			}
		}

		/// <summary>
		/// True if there is a product selected.
		/// </summary>
		public bool IsProductSelected
		{
			get
			{
				return _selectedProduct != null;
			}
		}

		/// <summary>
		/// Get or set the selected product.
		/// </summary>
		public ProductViewModel SelectedProduct
		{
			get
			{
				return _selectedProduct;
			}
			set
			{
				if (_selectedProduct != value)
				{
					_selectedProduct = value;
					OnPropertyChanged("SelectedProduct");
					// IsProductSelected is derived from the selection, so it must be raised with
					// every change of SelectedProduct.
					OnPropertyChanged("IsProductSelected");
				}
			}
		}

		/// <summary>
		/// Create a view model from a product row.
		/// </summary>
		/// <param name="product"> The data source. </param>
		/// <returns> The matching view model. </returns>
		private ProductViewModel MakeProductViewModel(LicenseData.ProductsRow product)
		{
			// Returns null when the product should not be shown; the caller filters those out.
			AvailabilityCalculator.Availability availability = AvailabilityCalculator.CalculateAvailability(Parent.Manager, product);
			string total = availability.TotalActiveLicenses.ToString();
			string available = availability.AvailableLicenses.ToString();
			// Used excludes commuted licenses and is clamped at zero. For example, 10 total, 4
			// available and 3 commuted gives 3 used.
			string used = Math.Max(0, availability.TotalActiveLicenses - availability.AvailableLicenses - availability.CommutedLicenses).ToString();
			// Commutable is the remaining commuter allowance, capped by what is available and
			// floored at zero. For example, 5 commuter licenses, 2 commuted and 1 available gives
			// min(3, 1) = 1.
			string commutable = Math.Max(0, Math.Min(availability.TotalCommuterLicenses - availability.CommutedLicenses, availability.AvailableLicenses)).ToString();
			string commuted = availability.CommutedLicenses.ToString();
			string remarks;

			if (availability.ActivationTypes == FeatureActivationTypes.Both)
			{
				// The asterisk ties the Available column to the matching remark.
				available += "*";
				remarks = "*Cannot use evaluation and full licenses together";
			}
			else
			{
				remarks = "";
			}

			// A triple asterisk means the commuted count is known but there are no commuter client
			// rows to show per-client usage.
			if (availability.CommutedLicenses > 0 && product.GetCommuterClientsRows().Length == 0)
			{
				commuted += " ***";
				if (remarks.Length > 0)
				{
					remarks += "; ";
				}
				remarks += "*** Specific commuter usage not available for this product.";
			}

			if (availability.IsSubproduct)
			{
				if (remarks.Length > 0)
				{
					remarks += "; ";
				}
				remarks += "† This product is also enabled by other products.";
				total += " †";
			}

			// Only products with ShowProduct set get a view model; the rest yield null.
			return availability.ShowProduct ? new ProductViewModel(product.Id, product.Name, total, available, used, commutable, commuted, remarks) : null;
		}
	}
}

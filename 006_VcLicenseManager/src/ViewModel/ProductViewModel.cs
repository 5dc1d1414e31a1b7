namespace VcLicenseManager.ViewModel
{
	using VcLicenseServerData;

	/// <summary>
	/// Used on the first page for a list of products and some details about license counts.
	/// </summary>
	internal class ProductViewModel
		: ItemViewModel
	{
		/// <summary>
		/// Make a new product view model with the product's license counts.
		/// </summary>
		public ProductViewModel(int id, string name, string total, string available, string used, string commutable, string commuted, string remarks)
		{
			// Counts arrive as display strings because markers such as "*" and "†" are appended to
			// them.
			Id = id;
			Name = name;
			Total = total;
			Available = available;
			Used = used;
			Commutable = commutable;
			Commuted = commuted;
			Remarks = remarks;
		}

		/// <summary>
		/// Local primary key for this product.
		/// </summary>
		[Refreshable]
		public int Id { get; set; }

		/// <summary>
		/// Name of the product.
		/// </summary>
		[Refreshable]
		public string Name { get; set; }

		/// <summary>
		/// Total number of licenses for the product.
		/// </summary>
		[Refreshable]
		public string Total { get; set; }

		/// <summary>
		/// Total available licenses for the product.
		/// </summary>
		[Refreshable]
		public string Available { get; set; }

		/// <summary>
		/// Total used licenses for the product.
		/// </summary>
		[Refreshable]
		public string Used { get; set; }

		/// <summary>
		/// Number of licenses for the product that can be commuted.
		/// </summary>
		[Refreshable]
		public string Commutable { get; set; }

		/// <summary>
		/// Number of licenses in use for the product that are commuted.
		/// </summary>
		[Refreshable]
		public string Commuted { get; set; }

		/// <summary>
		///	Text describing the special cases of remarks in license header.
		/// </summary>
		[Refreshable]
		public string Remarks { get; set; }
	}
}

namespace VcLicenseManager.ViewModel
{
	using System;
	using VcLicenseServerData;

	/// <summary>
	///	Used in the product key list.
	/// </summary>
#pragma warning disable 0659
	internal class ProductKeyViewModel
		: ItemViewModel
	{
		/// <summary>
		/// Make a new product key view model.
		/// </summary>
		/// <param name="id"> The local server's primary key ID number. </param>
		/// <param name="keyString"> The productId + distributorId number string value. </param>
		/// <param name="isActivated"> Activated state of this product key. </param>
		/// <param name="product"> The product's name. </param>
		/// <param name="type"> The key's role in licensing product availability. </param>
		/// <param name="status"> The status of the key. </param>
		public ProductKeyViewModel(int id, string keyString, bool isActivated, string product, string type, string status, int licenses, string renewal, string expiration, string remarks)
		{
			// Every argument is stored as given; none is validated or normalized here.
			this.Id = id;
			this.KeyString = keyString;
			this.IsActivated = isActivated;
			this.Product = product;
			this.Type = type;
			this.Status = status;
			this.Licenses = licenses;
			this.Renewal = renewal;
			this.Expiration = expiration;
			this.Remarks = remarks;
		}

		/// <summary>
		/// Local primary key for this product key.
		/// May be a new unsaved value between zero and negative one.
		/// </summary>
		[Refreshable]
		public int Id { get; set; }

		/// <summary>
		///	Gets a value indicating if this is an activated key.
		/// </summary>
		[Refreshable]
		public bool IsActivated { get; set; }

		/// <summary>
		///	Gets the key as a string.
		/// </summary>
		[Refreshable]
		public string KeyString { get; set; }

		/// <summary>
		///	Gets the product name.
		/// </summary>
		[Refreshable]
		public string Product { get; set; }

		/// <summary>
		///	Text describing the type of key.
		/// </summary>
		[Refreshable]
		public string Type { get; set; }

		/// <summary>
		///	Key status.
		/// </summary>
		[Refreshable]
		public string Status { get; set; }

		/// <summary>
		/// Licenses, Renewal, Expiration and Remarks are marked Refreshable like the documented
		/// properties, so they take part in the same refresh.
		/// </summary>
		[Refreshable]
		public int Licenses { get; set; }
		[Refreshable]
		public string Renewal { get; set; }
		[Refreshable]
		public string Expiration { get; set; }
		/// <summary>
		/// Remarks is a plain string; a null passed to the constructor stays null.
		/// </summary>
		[Refreshable]
		public string Remarks{ get; set; }
	}
#pragma warning restore 0659
}

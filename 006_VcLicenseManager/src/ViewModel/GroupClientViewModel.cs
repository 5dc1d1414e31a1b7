/*
 * Represents one client in a group's membership editor. IsMember holds explicit membership;
 * IsIncludedByIpAddress tells whether the client's parsed IP address falls inside any of the
 * group's ranges and appends " *" to CaptionText.
 */
using System;
using System.Linq;
using VcLicenseServerData;

namespace VcLicenseManager.ViewModel
{
	class GroupClientViewModel : ViewModelBase
	{
		private string _hostName;
		private bool _isMember;
		private bool _isIncludedByIpAddress;
		private string _ipAddress;
		private ulong[] _parsedAddress;

		public int Id { get; set; }

		public string HostName
		{
			get { return _hostName; }
			set
			{
				if (_hostName != value)
				{
					_hostName = value;
					OnPropertyChanged(nameof(HostName));
					OnPropertyChanged(nameof(CaptionText));
				}
			}
		}

		public string CaptionText
		{
			get
			{
				if (_isIncludedByIpAddress)
				{
					return _hostName + " *";
				}

				return _hostName;
			}
		}

		public bool? IsMember
		{
			get { return _isMember; }
			set
			{
				// A null value, such as a third check box state, is stored as false.
				var isMember = value ?? false;
				if (isMember != _isMember)
				{
					_isMember = isMember;
					OnPropertyChanged(nameof(IsMember));
				}
			}
		}

		public bool IsIncludedByIpAddress
		{
			get { return _isIncludedByIpAddress; }
			set
			{
				if (_isIncludedByIpAddress != value)
				{
					_isIncludedByIpAddress = value;
					OnPropertyChanged(nameof(IsIncludedByIpAddress));
					OnPropertyChanged(nameof(CaptionText));
				}
			}
		}

		public string IpAddress
		{
			get { return _ipAddress; }
			set
			{
				if (_ipAddress != value)
				{
					_ipAddress = value;
					// Parsed for UpdateRangeMembership; no notice is raised, so
					// UpdateRangeMembership must be called afterwards to refresh
					// IsIncludedByIpAddress.
					AddressHelper.ParseAddress(_ipAddress, out _parsedAddress);
				}
			}
		}

		/// <summary>
		/// Each tuple holds a range's parsed low and high address; one containing range is enough
		/// to mark the client as included.
		/// </summary>
		public void UpdateRangeMembership(System.Collections.Generic.IEnumerable<Tuple<ulong[], ulong[]>> ranges)
		{
			var hit = ranges.Any(r => AddressHelper.IsInsideAddressRange(_parsedAddress, r.Item1, r.Item2));
			IsIncludedByIpAddress = hit;
		}
	}
}

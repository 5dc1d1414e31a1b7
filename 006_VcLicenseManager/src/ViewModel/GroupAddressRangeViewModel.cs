/*
 * Edits and validates one IP address range given as low and high address strings. Setting either
 * address clears the error and reparses both ends through AddressHelper.ParseAddress. When both
 * ends are valid, of the same type and ordered, it fills AddressCountEstimate with a short count
 * such as "15k". The invalid flags and ErrorMessage mark which end is wrong, and the parsed
 * numbers are exposed for range tests.
 */
using System;
using VcLicenseServerData;

namespace VcLicenseManager.ViewModel
{
	class GroupAddressRangeViewModel : ViewModelBase
	{
		private string _lowAddress;
		private string _highAddress;
		private bool _isLowAddressInvalid;
		private bool _isHighAddressInvalid;
		private string _errorMessage;
		private string _addressCountEstimate;

		/// <summary>
		/// Types from the last parse; Validate compares them to reject mixing address kinds in one
		/// range.
		/// </summary>
		private AddressType _lowAddressType;
		private AddressType _highAddressType;
		private ulong[] _lowAddressNumber;
		private ulong[] _highAddressNumber;

		/// <summary>
		/// Validate runs so the parsed numbers and estimate exist; the error state is then reset so
		/// a new row shows no error at first.
		/// </summary>
		public GroupAddressRangeViewModel(string lowAddress, string highAddress)
		{
			_lowAddress = lowAddress;
			_highAddress = highAddress;
			_addressCountEstimate = "";
			Validate();

			_errorMessage = "";
			_isHighAddressInvalid = false;
			_isLowAddressInvalid = false;
		}

		public string LowAddress
		{
			get { return _lowAddress; }
			set
			{
				if (_lowAddress != value)
				{
					_lowAddress = value;
					ClearValidationError();
					Validate();
					OnPropertyChanged(nameof(LowAddress));
				}
			}
		}

		public string HighAddress
		{
			get { return _highAddress; }
			set
			{
				if (_highAddress != value)
				{
					_highAddress = value;
					ClearValidationError();
					Validate();
					OnPropertyChanged(nameof(HighAddress));
				}
			}
		}

		public ulong[] LowAddressNumber
		{
			get { return _lowAddressNumber; }
		}

		public ulong[] HighAddressNumber
		{
			get { return _highAddressNumber; }
		}

		public bool IsLowAddressInvalid
		{
			get { return _isLowAddressInvalid; }
			set
			{
				if (_isLowAddressInvalid != value)
				{
					_isLowAddressInvalid = value;
					OnPropertyChanged(nameof(IsLowAddressInvalid));
				}
			}
		}

		public bool IsHighAddressInvalid
		{
			get { return _isHighAddressInvalid; }
			set
			{
				if (_isHighAddressInvalid != value)
				{
					_isHighAddressInvalid = value;
					OnPropertyChanged(nameof(IsHighAddressInvalid));
				}
			}
		}

		public string ErrorMessage
		{
			get { return _errorMessage; }
			set
			{
				if (_errorMessage != value)
				{
					_errorMessage = value;
					OnPropertyChanged(nameof(ErrorMessage));
				}
			}
		}

		public string AddressCountEstimate
		{
			get { return _addressCountEstimate; }
			set
			{
				if (_addressCountEstimate != value)
				{
					_addressCountEstimate = value;
					OnPropertyChanged(nameof(AddressCountEstimate));
				}
			}
		}


		private void ClearValidationError()
		{
			ErrorMessage = "";
		}

		/// <summary>
		/// This method only sets ErrorMessage on failure; clearing it is left to the address
		/// setters.
		/// </summary>
		private bool ValidateLowAddress()
		{
			using (SuspendChangeEvents())
			{
				_lowAddressType = AddressHelper.ParseAddress(_lowAddress, out _lowAddressNumber);

				var result = true;
				if (_lowAddressType == AddressType.Unrecognized)
				{
					result = false;
					ErrorMessage = "Low address is not a valid IP address.";
				}

				IsLowAddressInvalid = !result;
				return result;
			}
		}

		private bool ValidateHighAddress()
		{
			using (SuspendChangeEvents())
			{
				_highAddressType = AddressHelper.ParseAddress(_highAddress, out _highAddressNumber);

				var result = true;
				if (_highAddressType == AddressType.Unrecognized)
				{
					result = false;
					ErrorMessage = "High address is not a valid IP address.";
				}

				IsHighAddressInvalid = !result;
				return result;
			}
		}

		public bool Validate()
		{
			using (SuspendChangeEvents())
			{
				AddressCountEstimate = "";
				// High is checked first, then low, and both always run so both invalid flags are
				// updated. If both fail, the low message is shown because it is written last.
				var result = ValidateHighAddress();

				if (!ValidateLowAddress())
					result = false;

				if (!result)
					return false;

				// An empty entry is not Unrecognized, so it passes the checks above and is caught
				// here instead.
				if (_lowAddressType == AddressType.Empty)
				{
					IsLowAddressInvalid = true;
					ErrorMessage = "First address is missing.";
					return false;
				}

				if (_highAddressType == AddressType.Empty)
				{
					IsHighAddressInvalid = true;
					ErrorMessage = "Last address is missing.";
					return false;
				}

				if (_lowAddressType != _highAddressType)
				{
					IsLowAddressInvalid = true;
					IsHighAddressInvalid = true;
					ErrorMessage = "First and last addresses are incompatible.";
					return false;
				}

				var estimate = AddressHelper.EstimateAddressCount(_lowAddressNumber, _highAddressNumber);

				// A negative estimate means the low address is above the high one.
				if (estimate < 0)
				{
					IsLowAddressInvalid = true;
					IsHighAddressInvalid = true;
					ErrorMessage = "First address must be lower than last address.";
					return false;
				}

				// Picks a thousand-based unit from log10. For example, 1500 gives log 3.18,
				// sizeClass 1 and residue 0.18; because the residue is below 1 the class drops to
				// 0, giving "1500". 15000 gives residue 1.18, so it stays in class 1 and prints
				// "15k".
				var logEstimate = Math.Log10(estimate);
				var sizeClass = (int)(logEstimate / 3);
				var residue = logEstimate - 3 * sizeClass;
				var decimals = 0;

				if (sizeClass == 1)
				{
					if (residue < 1)
						sizeClass--;
				}
				else if (sizeClass > 1)
				{
					// For example, 2,000,000 has residue 0.30 and gets one decimal, "2.0M".
					// 1,200,000 has residue 0.08, drops a class and prints "1200k". 50,000,000
					// prints "50.0M", and 500,000,000 (residue 2.70) prints "500M".
					if (residue < .25)
						sizeClass--;
					else if (residue < 2)
						decimals = 1;
				}

				var scaledEstimate = estimate / Math.Pow(10, sizeClass * 3);
				var newEstimate = scaledEstimate.ToString($"F{decimals}");
				AddressCountEstimate = newEstimate + GetSizeClassLabel(sizeClass);
				return true;
			}
		}

		/// <summary>
		/// The index is the power of 1000. Beyond "Y", for example class 9, the label becomes " *
		/// 10^27".
		/// </summary>
		static readonly string[] SizeClasses = new[] { "", "k", "M", "G", "T", "P", "E", "Z", "Y" };
		private static string GetSizeClassLabel(int sizeClass)
		{
			if (sizeClass < SizeClasses.Length)
			{
				return SizeClasses[sizeClass];
			}

			return $" * 10^{sizeClass * 3}";
		}
	}
}

/*
 * Marks view model properties as refreshable. It holds no data and can be applied only to
 * properties.
 */
namespace VcLicenseManager.ViewModel
{
	using System;

	[AttributeUsage(AttributeTargets.Property)]
	internal class RefreshableAttribute
		: Attribute
	{
	}
}

/*
 * Builds one row of the clients list from the license data set. The constructor stores the client
 * id and calls Refresh. Refresh looks the client up by that id, recomputes the host name, computer
 * id and three summary strings, then raises a change notice for each. OnPropertiesRefreshed reruns
 * the same Refresh, so the summaries are rebuilt from the passed data rather than patched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VcLicenseServerData;

namespace VcLicenseManager.ViewModel
{
	class ClientViewModel : ItemViewModel
	{
		ClientsViewModel _owner;

		/// <summary>
		/// Id must be set before Refresh, because Refresh finds the client row by Id.
		/// </summary>
		public ClientViewModel(ClientsViewModel owner, LicenseData data, int id)
		{
			_owner = owner;
			Id = id;
			Refresh(data);
		}

		[Refreshable]
		public int Id { get; private set; }
		public string HostName { get; private set; }
		public string ComputerId { get; private set; }
		public string UsageSummary { get; private set; }
		public string CommutedSummary { get; private set; }
		public string GroupSummary { get; private set; }

		public void Refresh(LicenseData data)
		{
			// Precondition: Id must name a row in data.Clients, since the returned row is
			// dereferenced directly.
			var client = data.Clients.FindById(Id);
			HostName = client.HostName;
			// MachineId is preferred; OldMachineId is the fallback; if both are null the computer
			// id is an empty string.
			if (client.IsMachineIdNull())
			{
				if (client.IsOldMachineIdNull())
					ComputerId = "";
				else
					ComputerId = client.OldMachineId;
			}
			else
			{
				ComputerId = client.MachineId;
			}

			// All summaries are computed before any notice is raised, so handlers reading several
			// properties see a consistent set.
			SetGroupSummary(data, client);
			SetCommutedSummary(client);
			SetUsageSummary(data, client);

			OnPropertyChanged(nameof(HostName));
			OnPropertyChanged(nameof(ComputerId));
			OnPropertyChanged(nameof(GroupSummary));
			OnPropertyChanged(nameof(CommutedSummary));
			OnPropertyChanged(nameof(UsageSummary));
		}

		protected override void OnPropertiesRefreshed(LicenseData data, ItemViewModel source)
		{
			Refresh(data);
		}

		private void SetCommutedSummary(LicenseData.ClientsRow client)
		{
			// No commuted products gives "", one or two give their names such as "A, B", and three
			// or more give a count such as "3 products".
			var productNames = client.GetCommuterClientsRows().Select(c => c.ProductsRow.Name).ToArray();
			if (productNames.Length == 0)
			{
				CommutedSummary = "";
				return;
			}
			else if (productNames.Length < 3)
			{
				CommutedSummary = string.Join(", ", productNames);
				return;
			}

			CommutedSummary = $"{productNames.Length} products";
		}

		private void SetUsageSummary(LicenseData data, LicenseData.ClientsRow client)
		{
			// Pairs each non-deleted product's name with its feature ids; products with no
			// features are dropped on the next line before usage is calculated.
			var productFeatures =
				(from p in data.Products
				 where p.RowState != System.Data.DataRowState.Deleted
				 select new { Name = p.Name, Features = p.GetProductFeaturesRows().Select(pf => pf.FeatureId).ToArray() }).ToArray();

			productFeatures = productFeatures.Where(p => p.Features.Length > 0).ToArray();

			// A feature counts as in use when it has no release date, has a grant date and hold
			// time, and GrantDate plus HoldTime seconds is still after the current UTC time. For
			// example, a grant at 10:00 with HoldTime 600 counts until 10:10. ClientsViewModel
			// uses the same test to block removal.
			var usageItems =
				(from cf in client.GetClientFeaturesRows()
				 where cf.IsReleaseDateNull() && !cf.IsGrantDateNull() && !cf.IsHoldTimeNull() && cf.GrantDate.AddSeconds(cf.HoldTime) > DateTime.UtcNow
				 select cf.FeatureId).ToArray();

			var usages = UsageCalculator.CalcUsage(usageItems, productFeatures.Select(p => p.Name), productFeatures.Select(p => p.Features));

			// Up to two usage entries are listed by name; more are shown as a count.
			if (usages.Length < 3)
			{
				UsageSummary = string.Join(", ", usages);
				return;
			}

			UsageSummary = $"{usages.Length} products";
		}

		private void SetGroupSummary(LicenseData data, LicenseData.ClientsRow client)
		{
			// A null GrantLicense falls into the else branch and is reported as disabled, just
			// like false.
			if (!client.IsGrantLicenseNull() && client.GrantLicense)
			{
				// Explicit memberships start the set; allGroups holds every non-deleted group id
				// so it can be compared for the "All" and "All except" labels.
				var groups = new HashSet<int>(client.GetGroupClientsRows().Select(gc => gc.GroupId));
				var allGroups = new HashSet<int>(from g in data.Groups
												 where g.RowState != System.Data.DataRowState.Deleted
												 select g.Id);

				// find groups that include this client by IP address
				if (!client.IsHostAddressNull())
				{
					// The client address is parsed once; each range's endpoints are parsed again
					// for every test.
					var clientIp = AddressHelper.ParseAddress(client.HostAddress);
					groups.UnionWith(from g in data.Groups
									 where g.RowState != System.Data.DataRowState.Deleted && g.GetGroupAddressRangesRows().Any(ar => AddressHelper.IsInsideAddressRange(clientIp,
										 AddressHelper.ParseAddress(ar.FirstAddress),
										 AddressHelper.ParseAddress(ar.LastAddress)))
									 select g.Id);
				}

				// For example, with 10 groups: 0 gives "None"; 1 to 3 list their names; 10 gives
				// "All"; 7 (more than half) gives "All except" plus the three missing names; 4
				// lists all four names.
				if (groups.Count == 0)
				{
					GroupSummary = "None";
					return;
				}
				else if (groups.Count < 4)
				{
					GroupSummary = GetGroupList(data, groups);
					return;
				}

				if (allGroups.Count == groups.Count)
				{
					GroupSummary = "All";
					return;
				}

				if (groups.Count > allGroups.Count / 2)
				{
					var excludedGroups = allGroups.Except(groups).ToHashSet();
					var excludedGroupLabel = GetGroupList(data, excludedGroups);
					GroupSummary = "All except " + excludedGroupLabel;
					return;
				}

				GroupSummary = GetGroupList(data, groups);
			}
			else
			{
				GroupSummary = "Client explicitly disabled";
				return;
			}
		}

		/// <summary>
		/// Names come out in data.Groups order, skipping deleted groups and ids not in the set.
		/// </summary>
		private string GetGroupList(LicenseData data, HashSet<int> groupIds)
		{
			return string.Join(", ", from g in data.Groups
									 where g.RowState != System.Data.DataRowState.Deleted && groupIds.Contains(g.Id)
									 select g.Name);
		}
	}
}

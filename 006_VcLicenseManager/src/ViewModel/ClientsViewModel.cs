/*
 * Holds the clients list of the details pane and removes selected clients from the license data.
 * Refresh rebuilds one ClientViewModel per non-deleted client row and trims the selection to
 * clients still listed. RemoveSelectedClients runs inside Parent.TryAsync and edits the data
 * through Parent.Manager.WriteLicenseData. When the result string is empty, it accepts the changes
 * and refreshes Parent.ViewDetails with the modified data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VcLicenseServerData;

namespace VcLicenseManager.ViewModel
{
	class ClientsViewModel : DetailsViewModel
	{
		private readonly ItemList<ClientViewModel> _clients = new ItemList<ClientViewModel>();

		private ClientViewModel[] _selectedClients;

		public ClientsViewModel(LicenseServerViewModel parent)
			: base (parent) 
		{
			// Starts as an empty array so that Refresh can call Any and Intersect without a null
			// check.
			_selectedClients = new ClientViewModel[0];
		}

		public IList<ClientViewModel> Clients
		{
			get { return _clients; }
		}

		public ClientViewModel[] SelectedClients
		{
			get { return _selectedClients; }
			set
			{
				// This is a reference comparison, so assigning a new array with the same clients
				// still raises the notice.
				if (_selectedClients != value)
				{
					_selectedClients = value;
					OnPropertyChanged(nameof(SelectedClients));
				}
			}
		}


		public async Task<string> RemoveSelectedClients()
		{
			var result = "";

			await Parent.TryAsync(
				async () =>
				{
					// Ids are captured before the write, so the loop and the final count don't
					// depend on later selection changes.
					var clientIds = SelectedClients.Select(c => c.Id).ToArray();

					Parent.OperationStatus = "Removing clients...";

					LicenseData ndata = null;
					result = await Parent.Manager.WriteLicenseData(
						data =>
						{
							var modResult = "";
							// The loop stops at the first client whose operation returns a
							// non-empty message, and that message becomes the method's result.
							foreach (var clientId in clientIds)
							{
								var client = data.Clients.FindById(clientId);
								modResult = LogHelper.LogOperation(5457, $"Client '{client.HostName}' removed.", $"Could not remove client '{client.HostName}'.",
										() =>
										{
											var opResult = "";

											// This active-license test matches the one in
											// ClientViewModel.SetUsageSummary.
											if (client.GetClientFeaturesRows().Any(cf => cf.IsReleaseDateNull() && !cf.IsGrantDateNull() && !cf.IsHoldTimeNull() && cf.GrantDate.AddSeconds(cf.HoldTime) > DateTime.UtcNow))
											{
												opResult = "5400: Client is using a license and cannot be removed. Disable the client first, then wait for it to disconnect before removing.";
											}
											else if (client.GetCommuterClientsRows().Any())
											{
												opResult = "5401: Client has commuted a license and cannot be removed.";
											}
											else
											{
												// Group membership rows are deleted before the client row
												// they belong to.
												foreach (var gcRow in client.GetGroupClientsRows())
												{
													gcRow.Delete();
												}

												client.Delete();
											}

											return opResult;
										});

								if (modResult != "")
									break;
							}

							// Keeps the edited data set so AcceptChanges and the details refresh
							// can run after WriteLicenseData returns.
							ndata = data;
							return modResult;
						});

					// An empty result string is the success signal; any text is the failure
					// message returned to the caller.
					if (result == "")
					{
						if (ndata != null)
						{
							ndata.AcceptChanges();
							Parent.ViewDetails.Refresh(ndata);
						}
						Parent.IdleStatus = $"{clientIds.Length} client(s) removed.";
					}
					else
					{
						Parent.IdleStatus = "Client removal failed.";
					}
				});

			return result;
		}


		public override void Refresh(LicenseData data)
		{
			_clients.Refresh(data, from c in data.Clients where c.RowState != System.Data.DataRowState.Deleted select new ClientViewModel(this, data, c.Id));

			// The notice is raised only when some selected client is no longer in the rebuilt
			// list.
			if (_selectedClients.Any(c => !_clients.Contains(c)))
			{
				_selectedClients = _selectedClients.Intersect(_clients).ToArray();
				OnPropertyChanged(nameof(SelectedClients));
			}
		}
	}
}

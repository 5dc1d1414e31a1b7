/*
 * Code-behind for the main console window that routes clicks, double-clicks and list selections to
 * the LicenseServerViewModel stored as the "viewModel" resource, or to whichever view model it
 * currently holds in ViewDetails. Each handler looks that resource up again rather than keeping a
 * field. The constructor gives the view model this window's Dispatcher and answers its message-box
 * requests. Server-bound actions first await CheckIfLicenseServerStarted or TryGetData and stop on
 * a false or null result; most dialogs are shown through Dispatcher.InvokeAsync and report back
 * through IdleStatus. Window_Loaded initializes the view model and closes the window when that
 * yields no Manager.
 */
using Microsoft.Win32;
using System.Reflection;
using System.Windows;
using System.Linq;
using System.Windows.Media;
using System.Windows.Controls;
using System.Threading.Tasks;
using VcLicenseManager.ViewModel;
using VcLicenseServerData;

namespace VcLicenseManager.View
{
    /// <summary>
    /// The main window of the application.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();

            Assembly assembly = Assembly.GetExecutingAssembly();
            Title = $"License Server Management Console {assembly.GetName().Version.ToString()}";

            // connect to view model
            LicenseServerViewModel vm = (LicenseServerViewModel)FindResource("viewModel");
            // The view model gets this window's Dispatcher so it can reach the UI thread, and the
            // subscription below routes its message-box requests to this window.
            vm.Dispatcher = Dispatcher;
            vm.MessageBoxRequested += Vm_MessageBoxRequested;
        }

        /// <summary>
        /// Shows the box synchronously on the UI thread via Dispatcher.Invoke, so the event can be
        /// raised from any thread, and stores the pressed button in e.Result, where the raiser can
        /// read it once the event returns.
        /// </summary>
        private void Vm_MessageBoxRequested(object sender, MessageBoxRequestedEventArgs e)
        {
            e.Result = Dispatcher.Invoke(() => e.Result = MessageBox.Show(e.Message, e.Title, e.Button, e.Image));
        }


        private async void StartButton_Click(object sender, RoutedEventArgs e)
        {
            LicenseServerViewModel vm = (LicenseServerViewModel)FindResource("viewModel");

            await vm.StartServer();
        }

        private async void StopButton_Click(object sender, RoutedEventArgs e)
        {
            LicenseServerViewModel vm = (LicenseServerViewModel)FindResource("viewModel");

            await vm.StopServer();
        }

        private async void AddButton_Click(object sender, RoutedEventArgs e)
        {
            LicenseServerViewModel vm = (LicenseServerViewModel)FindResource("viewModel");
            // Precondition: ViewDetails must hold a ProductKeysViewModel here, because a direct
            // cast is used rather than as.
            ProductKeysViewModel productKeys = (ProductKeysViewModel)vm.ViewDetails;

            // The dialog runs on the UI thread; closing or cancelling it yields null, and no key
            // is added.
            string key = await Dispatcher.InvokeAsync(() =>
                {
                    AddKeyDialog dlg = new AddKeyDialog
                    {
                        Owner = this
                    };

                    return dlg.ShowDialog() != true ? null : dlg.ProductKey;
                }
            );

            if (key != null)
            {
                await productKeys.AddProductKey(key);
            }
        }

        private async void ActivateButton_Click(object sender, RoutedEventArgs e)
        {
            LicenseServerViewModel vm = (LicenseServerViewModel)FindResource("viewModel");
            ProductKeysViewModel productKeys = (ProductKeysViewModel)vm.ViewDetails;

            // Activation goes ahead only when CheckIfLicenseServerStarted reports true; otherwise
            // the click ends here.
            if (await vm.CheckIfLicenseServerStarted())
            {
                await productKeys.ActivateSelectedProductKeys();
            }
        }

        private void ViewDeactivationFolderButton_Click(object sender, RoutedEventArgs e)
        {
            LicenseServerViewModel vm = (LicenseServerViewModel)FindResource("viewModel");

            vm.ShowDeactivationFileFolder();
        }

        private void ProductKeysView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListView view = (ListView)sender;

            // Uses as, so when ViewDetails holds a different view model the selection is ignored
            // instead of throwing.
            ProductKeysViewModel productKeys = ((LicenseServerViewModel)FindResource("viewModel")).ViewDetails as ProductKeysViewModel;
            if (productKeys != null)
            {
                // Stores a snapshot array of the selected rows; later selection changes reach the
                // view model only through this handler.
                productKeys.SelectedKeys = view.SelectedItems.Cast<ProductKeyViewModel>().ToArray();
            }
        }

        private async void RenewButton_Click(object sender, RoutedEventArgs e)
        {
            LicenseServerViewModel vm = (LicenseServerViewModel)FindResource("viewModel");
            ProductKeysViewModel productKeys = (ProductKeysViewModel)vm.ViewDetails;

            if (await vm.CheckIfLicenseServerStarted())
            {
                await productKeys.RenewSelectedProductKeys();
            }
        }

        private async void DeactivateButton_Click(object sender, RoutedEventArgs e)
        {
            LicenseServerViewModel vm = (LicenseServerViewModel)FindResource("viewModel");
            ProductKeysViewModel productKeys = (ProductKeysViewModel)vm.ViewDetails;

            if (await vm.CheckIfLicenseServerStarted())
            {
                await productKeys.DeactivateSelectedProductKeys(DeactivateScenario.Deactivate);
            }
        }

        private async void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            LicenseServerViewModel vm = (LicenseServerViewModel)FindResource("viewModel");
            ProductKeysViewModel productKeys = (ProductKeysViewModel)vm.ViewDetails;

            // Unlike activate, renew and deactivate, removal does not wait for the server-started
            // check.
            await productKeys.RemoveSelectedProductKeys();
        }

        private async void OpenLicenseFile_Click(object sender, RoutedEventArgs e)
        {
            LicenseServerViewModel vm = (LicenseServerViewModel)FindResource("viewModel");

            // The file is only asked for once the server is started; a cancelled dialog gives null
            // and nothing is loaded.
            if (await vm.CheckIfLicenseServerStarted())
            {
                // show open dialog
                string fileName = await Dispatcher.InvokeAsync(() =>
                {
                    OpenFileDialog dlg = new OpenFileDialog
                    {
                        DefaultExt = ".dat",
                        Filter = "License files (*.dat)|*.dat|All files (*.*)|*.*",
                        FilterIndex = 1,
                        Title = "Open license file"
                    };

                    // return file name or null
                    return dlg.ShowDialog() != true ? null : dlg.FileName;
                });

                if (fileName != null)
                {
                    // LoadLicenseFile is called without await, so this handler does not wait on
                    // its result.
                    vm.LoadLicenseFile(fileName);
                }
            }
        }

        private void SettingsButton_Click(object sender, RoutedEventArgs e)
        {
            LicenseServerViewModel vm = (LicenseServerViewModel)FindResource("viewModel");

            // The settings dialog is shown modally on the current thread, with a
            // ServerSettingsViewModel that wraps the main view model.
            ServerSettingsDialog dlg = new ServerSettingsDialog
            {
                Owner = this,
                DataContext = new ServerSettingsViewModel(vm)
            };

            dlg.ShowDialog();
        }

        private async void SynchronizeButton_Click(object sender, RoutedEventArgs e)
        {
            LicenseServerViewModel vm = (LicenseServerViewModel)FindResource("viewModel");

            if (await vm.CheckIfLicenseServerStarted())
            {
                // Synchronize is started without await once the server check passes.
                vm.Synchronize();
            }
        }

        private async void AddClientButton_Click(object sender, RoutedEventArgs e)
        {
            LicenseServerViewModel vm = (LicenseServerViewModel)FindResource("viewModel");
            ClientsViewModel clients = (ClientsViewModel)vm.ViewDetails;

            // A null result from TryGetData skips the dialog and leaves IdleStatus unchanged.
            LicenseData data = await vm.TryGetData();
            if (data != null)
            {
                string message = await Dispatcher.InvokeAsync(() =>
                {
                    ClientDetailsDialog dlg = new ClientDetailsDialog
                    {
                        Owner = this,
                        DataContext = new ClientDetailsViewModel(vm, data, new int[0])
                    };

                    // give focus to computer name
                    dlg.ComputerNameBox.Focus();

                    // Accepting the dialog sets IdleStatus to "Client added."; cancelling sets the
                    // empty string, clearing any earlier status.
                    return dlg.ShowDialog() == true ? "Client added." : "";
                });

                clients.Parent.IdleStatus = message;
            }
        }

        private async void PermissionsButton_Click(object sender, RoutedEventArgs e)
        {
            await ShowClientPermissions();
        }

        private async void RemoveClientsButton_Click(object sender, RoutedEventArgs e)
        {
            LicenseServerViewModel vm = (LicenseServerViewModel)FindResource("viewModel");
            ClientsViewModel clients = (ClientsViewModel)vm.ViewDetails;

            // An empty string means no error; any other returned text is shown to the user in a
            // message box.
            string message = await clients.RemoveSelectedClients();
            if (message != "")
            {
                MessageBox.Show(message, "Error removing client", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        private void ClientsView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListView view = (ListView)sender;

            ClientsViewModel clients = ((LicenseServerViewModel)FindResource("viewModel")).ViewDetails as ClientsViewModel;
            if (clients != null)
            {
                clients.SelectedClients = view.SelectedItems.Cast<ClientViewModel>().ToArray();
            }
        }

        private async void ClientsView_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Only a left double-click opens the permissions dialog; other buttons are ignored.
            if (e.ChangedButton == System.Windows.Input.MouseButton.Left)
            {
                await ShowClientPermissions();
            }
        }


        private async void ProductUsageInfoButton_Click(object sender, RoutedEventArgs e)
        {
            await ShowProductUsageInfo();
        }


        private async void ProductsView_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.ChangedButton == System.Windows.Input.MouseButton.Left)
            {
                await ShowProductUsageInfo();
            }
        }

        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            LicenseServerViewModel vm = (LicenseServerViewModel)FindResource("viewModel");

            await vm.Initialize();
            // A null Manager after Initialize is treated as fatal: Fail reports the error and the
            // window closes.
            if (vm.Manager == null)
            {
                vm.Fail($"5470: Failed to initialize licensor management console, check product installation.", "Internal error", "Console initialization failed.");
                Close();
            }
        }

        private async Task ShowProductUsageInfo()
        {
            LicenseServerViewModel vm = (LicenseServerViewModel)FindResource("viewModel");

            ProductsViewModel prVm = vm.ViewDetails as ProductsViewModel;
            // With no product selected nothing is fetched or shown.
            if (prVm.SelectedProduct != null)
            {
                LicenseData data = await vm.TryGetData();
                if (data != null)
                {
                    await Dispatcher.InvokeAsync(() =>
                    {
                        ProductUsageDialog dlg = new ProductUsageDialog
                        {
                            Owner = this,
                            Title = prVm.SelectedProduct.Name + " - Current usage",
                            DataContext = new ProductDetailsViewModel(vm, data, prVm.SelectedProduct.Id)
                        };

                        dlg.ShowDialog();
                    });
                }
            }
        }

        private async Task ShowClientPermissions()
        {
            LicenseServerViewModel vm = (LicenseServerViewModel)FindResource("viewModel");
            ClientsViewModel clients = (ClientsViewModel)vm.ViewDetails;

            // With no client selected the method returns without fetching license data.
            if (clients.SelectedClients.Length != 0)
            {
                LicenseData data = await vm.TryGetData();
                if (data != null)
                {
                    await Dispatcher.InvokeAsync(() =>
                    {
                        ClientDetailsDialog dlg = new ClientDetailsDialog
                        {
                            Owner = this
                        };

                        // One client gives a title such as "HOST1 - Permissions"; three selected
                        // clients give "3 clients - Permissions".
                        if (clients.SelectedClients.Length == 1)
                        {
                            dlg.Title = clients.SelectedClients[0].HostName + " - Permissions";
                        }
                        else
                        {
                            dlg.Title = string.Format("{0} clients - Permissions", clients.SelectedClients.Length);
                        }

                        // Every selected client's id goes into one details view model, so a single
                        // dialog covers them all.
                        dlg.DataContext = new ClientDetailsViewModel(vm, data, clients.SelectedClients.Select(c => { return c.Id; }).ToArray());

                        dlg.ShowDialog();
                        // IdleStatus is cleared inside the UI-thread callback, after the modal
                        // dialog has closed.
                        clients.Parent.IdleStatus = "";
                    });
                }
            }
        }

        private void GroupsView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListView view = (ListView)sender;

            GroupsViewModel groups = ((LicenseServerViewModel)FindResource("viewModel")).ViewDetails as GroupsViewModel;
            if (groups != null)
            {
                groups.SelectedGroups = view.SelectedItems.Cast<GroupViewModel>().ToArray();
            }
        }

        private async void GroupsView_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.ChangedButton == System.Windows.Input.MouseButton.Left)
            {
                await ShowGroupDetails();
            }
        }

        private async void AddGroupButton_Click(object sender, RoutedEventArgs e)
        {
            LicenseServerViewModel vm = (LicenseServerViewModel)FindResource("viewModel");
            GroupsViewModel groups = (GroupsViewModel)vm.ViewDetails;

            LicenseData data = await vm.TryGetData();
            if (data != null)
            {
                // create new group
                string message = await Dispatcher.InvokeAsync(() =>
                {
                    GroupDetailsDialog dlg = new GroupDetailsDialog
                    {
                        Owner = this,
                        DataContext = new GroupDetailsViewModel(vm, data, -1)
                    };

                    dlg.GroupNameBox.Focus();

                    return dlg.ShowDialog() == true ? "Group added." : "";
                });

                groups.Parent.IdleStatus = message;
            }
        }

        private async void RemoveGroupButton_Click(object sender, RoutedEventArgs e)
        {
            LicenseServerViewModel vm = (LicenseServerViewModel)FindResource("viewModel");
            GroupsViewModel groups = (GroupsViewModel)vm.ViewDetails;

            string message = await groups.RemoveSelectedGroups();
            if (message != "")
            {
                MessageBox.Show(message, "Error removing group", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        private async void EditGroupButton_Click(object sender, RoutedEventArgs e)
        {
            await ShowGroupDetails();
        }

        private async Task ShowGroupDetails()
        {
            LicenseServerViewModel vm = (LicenseServerViewModel)FindResource("viewModel");
            GroupsViewModel groups = (GroupsViewModel)vm.ViewDetails;

            // The null-conditional check makes a null selection behave like an empty one, and both
            // skip the dialog.
            if (groups.SelectedGroups?.Length > 0)
            {
                LicenseData data = await vm.TryGetData();
                if (data != null)
                {
                    await Dispatcher.InvokeAsync(() =>
                    {
                        GroupDetailsDialog dlg = new GroupDetailsDialog
                        {
                            Owner = this
                        };

                        int groupId;
                        // One group gives its own title and id; several groups give, e.g., "4
                        // groups - Settings" and id -1.
                        if (groups.SelectedGroups.Length == 1)
                        {
                            dlg.Title = groups.SelectedGroups[0].Name + " - Settings";
                            groupId = groups.SelectedGroups[0].Id;
                        }
                        else
                        {
                            dlg.Title = string.Format("{0} groups - Settings", groups.SelectedGroups.Length);
                            groupId = -1;
                        }

                        dlg.DataContext = new GroupDetailsViewModel(vm, data, groupId);
                        dlg.ShowDialog();
                    });
                    // Runs after the awaited dialog has closed, clearing any status text.
                    groups.Parent.IdleStatus = "";
                }
            }
        }

        /// <summary>
        /// Text box pressed inside a list item, held from MouseLeftButtonDown until
        /// MouseLeftButtonUp gives it focus and resets this field to null.
        /// </summary>
        private TextBox _clickSite;
        private void TextBox_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            var item = FindParentOfType<ListViewItem>(textBox);
            _clickSite = textBox;
            // Capturing the mouse on the containing ListViewItem sends the following mouse input
            // to the item instead of the text box.
            item.CaptureMouse();
        }

        /// <summary>
        /// Walks up the visual tree starting at the child's parent, so the child itself is never
        /// tested, and returns the nearest ancestor of type T, or null once the root is passed
        /// without a match.
        /// </summary>
        private static T FindParentOfType<T>(DependencyObject child) where T : DependencyObject
        {
            DependencyObject parent;
            for (DependencyObject current = child; current != null; current = parent)
            {
                parent = VisualTreeHelper.GetParent(current);
                T typed = parent as T;
                if (typed != null)
                {
                    return typed;
                }
            }

            return null;
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            // Selecting all text here, on load and on each visibility change keeps the whole value
            // selected, so typing replaces it.
            textBox.SelectAll();
        }

        private void TextBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            textBox.SelectAll();
        }

        private void TextBox_Loaded(object sender, RoutedEventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            textBox.SelectAll();
        }

        private void TextBox_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Focus moves only after a press recorded by TextBox_MouseLeftButtonDown, and clearing
            // the field makes a later release without a press do nothing.
            if (_clickSite != null)
            {
                _clickSite.Focus();
                _clickSite = null;
            }
        }
    }
}

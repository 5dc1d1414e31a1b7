/*
 * Installer class that installutil-style hosts find through RunInstaller(true). Install reads
 * ServerPath and BootstrapServerPath from the install context and runs the network setup in
 * lsinit32.dll. It then registers two auto-start, own-process services, the bootstrapper depending
 * on the server, and starts each one. Uninstall removes the key-renewal scheduled task, then stops
 * and deletes the bootstrapper before the server. Both methods close the service manager handle in
 * a finally block.
 */
using System;
using Microsoft.Win32.TaskScheduler;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using VcLicenseServerData;

namespace VcLicenseServerAccess
{
    [RunInstaller(true)]
    public class LicenseServerInstaller : Installer
    {
        private IContainer components;

        /// <summary>
        /// Computed once when the type loads; Uninstall deletes the task at this path from the
        /// scheduler's root folder.
        /// </summary>
        private static readonly string RenewalTaskPath = StoragePaths.GetScheduledTaskPath("RenewKeys");

        public LicenseServerInstaller()
        {
            InitializeComponent();
        }

        public override void Install(IDictionary stateSaver)
        {
            base.Install(stateSaver);

            // These come from installer command-line parameters; a key that was not passed reads
            // as null.
            string appPath = Context.Parameters["ServerPath"];
            string bootstrapPath = Context.Parameters["BootstrapServerPath"];

            // This runs before any service is created, so a missing lsinit32.dll throws and stops
            // the install with nothing registered.
            Lsinit32.InitNetworkSystem(appPath);

            // Null machine and database names select the active service database on the local
            // computer; a zero handle throws before anything is created.
            IntPtr scmHandle = Advapi32.OpenSCManagerW(null, null, 983103 /* SC_MANAGER_ALL_ACCESS */);
            if (scmHandle == IntPtr.Zero)
            {
                throw new UnauthorizedAccessException("Access denied to Windows service manager.");
            }

            try
            {
                // install the license server service
                IntPtr svcHandle = Advapi32.CreateServiceW(scmHandle, "VcLicenseServer", "Fabrikam License Server",
                    983551 /* SERVICE_ALL_ACCESS */, 16 /* SERVICE_WIN32_OWN_PROCESS */, 2 /* SERVICE_AUTO_START */, 1 /* SERVICE_ERROR_NORMAL */,
                    @"""" + appPath + @"""", null, IntPtr.Zero,
                    null, null, null);

                // The binary path was wrapped in quotes so the service manager treats a path
                // containing spaces as one executable. A zero handle, for example when a service
                // with this name already exists, aborts the install.
                if (svcHandle == IntPtr.Zero)
                {
                    throw new Exception("Cannot create license server service.");
                }

                // The start result is not checked, so a service that fails to start still leaves
                // the install in place.
                Advapi32.StartServiceW(svcHandle, 0, null);
                Advapi32.CloseServiceHandle(svcHandle);

                // install the license server bootstrapper service
                svcHandle = Advapi32.CreateServiceW(scmHandle, "VcLicenseServerBootstrapper",
                    "Fabrikam License Server Bootstrapper", 983551 /* SERVICE_ALL_ACCESS */,
                    16 /* SERVICE_WIN32_OWN_PROCESS */, 2 /* SERVICE_AUTO_START */, 1 /* SERVICE_ERROR_NORMAL */,
                    @"""" + bootstrapPath + @"""", null, IntPtr.Zero,
                    "VcLicenseServer\0\0", null, null);

                // The dependency list "VcLicenseServer" plus its terminating NULs makes the
                // service manager start the server before the bootstrapper. If this creation
                // fails, the server service created above stays installed and started.
                if (svcHandle == IntPtr.Zero)
                {
                    throw new Exception("Cannot create license server bootstrapper service.");
                }

                Advapi32.StartServiceW(svcHandle, 0, null);
                Advapi32.CloseServiceHandle(svcHandle);
            }
            finally
            {
                // Runs whether creation succeeded or threw; each service handle was already closed
                // right after its start call.
                Advapi32.CloseServiceHandle(scmHandle);
            }
        }

        public override void Uninstall(IDictionary savedState)
        {
            base.Uninstall(savedState);

            // Delete service account key renewal scheduled task
            using (var tService = new TaskService())
            {
                // Passing false keeps DeleteTask from throwing when the task does not exist.
                tService.RootFolder.DeleteTask(RenewalTaskPath, false);
            }

            IntPtr scmHandle = Advapi32.OpenSCManagerW(null, null, 983103 /* SC_MANAGER_ALL_ACCESS */);
            if (scmHandle == IntPtr.Zero)
            {
                throw new UnauthorizedAccessException("Access denied to Windows service manager.");
            }

            try
            {
                // The bootstrapper is stopped first because it depends on the server, and the
                // service manager refuses to stop a service that still has running dependents.
                IntPtr svcHandle = Advapi32.OpenServiceW(scmHandle, "VcLicenseServerBootstrapper", 983551 /* SERVICE_ALL_ACCESS */);

                // A zero handle means the service could not be opened, for example because it is
                // not installed, and it is skipped without error.
                if (svcHandle != IntPtr.Zero)
                {
                    Advapi32.ServiceStatus status = new Advapi32.ServiceStatus();
                    Advapi32.ControlService(svcHandle, 1 /* SERVICE_CONTROL_STOP */, ref status);
                    // DeleteService only marks the service for deletion; it is removed once it has
                    // stopped and all handles to it are closed.
                    Advapi32.DeleteService(svcHandle);
                    Advapi32.CloseServiceHandle(svcHandle);
                }

                svcHandle = Advapi32.OpenServiceW(scmHandle, "VcLicenseServer", 983551 /* SERVICE_ALL_ACCESS */);

                if (svcHandle != IntPtr.Zero)
                {
                    Advapi32.ServiceStatus status = new Advapi32.ServiceStatus();
                    Advapi32.ControlService(svcHandle, 1 /* SERVICE_CONTROL_STOP */, ref status);
                    Advapi32.DeleteService(svcHandle);
                    Advapi32.CloseServiceHandle(svcHandle);
                }
            }
            finally
            {
                Advapi32.CloseServiceHandle(scmHandle);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion
    }
}

/*
 * Stores e-mail notification settings for event log entries as JSON in the user data folder and
 * turns them into Windows Task Scheduler tasks that run PowerShell. Load asks PowerShell for its
 * version and then reads the JSON. Save encrypts any new password and writes the JSON, then either
 * builds a launcher plus an event-triggered SYSTEM task or removes them. Every direct PowerShell
 * call goes through RunPowerShellCommand as an encoded command, while scheduled work starts
 * PowerShell hidden through a JScript launcher file. When a user name is set, Save first runs a
 * short-lived SYSTEM task to set up a random key, and the password is re-encrypted under that key
 * for the scheduled script.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Threading;
using System.Security.AccessControl;
using Microsoft.Win32.TaskScheduler;

namespace VcLicenseManager
{
    /// <summary>
    /// The public properties are the editable settings shared by Load, Validate, Save and
    /// SendTestMessage. UserPassword holds only a newly typed password, and _encryptedPassword
    /// holds the stored one between calls.
    /// </summary>
    class ScheduleHelper
    {
        #region Public members
        /// <summary>
        /// The order matters: each level includes the entry types of the ones above it when the
        /// scheduled script's entry-type list is built.
        /// </summary>
        public enum NotificationLevel
        {
            Errors,
            Warnings,
            Information
        }

        public ScheduleHelper()
        {
            // Stays false until Load has run, even when the settings file is absent.
            IsLoaded = false;
        }

        public bool IsLoaded { get; private set; }

        /// <summary>
        /// Set by Load from the PowerShell major version. It stays false until Load runs, so a test
        /// message sent before Load omits -Port.
        /// </summary>
        public bool IsCustomSmtpPortSupported { get; private set; }

        public bool AreNotificationsEnabled { get; set; }

        public NotificationLevel Level { get; set; }

        public string SenderAddress { get; set; }

        public string RecipientAddress { get; set; }

        public string SmtpHostName { get; set; }

        public int SmtpPortNumber { get; set; }

        public bool IsSslUsed { get; set; }

        public string UserName { get; set; }

        public string UserPassword { get; set; }

        /// <summary>
        /// ReadPowerShellVersion runs outside the try, so a failure to start or query PowerShell is
        /// thrown from Load. Failures while reading the JSON are only logged.
        /// </summary>
        public void Load()
        {
            ReadPowerShellVersion();

            // With no settings file, only the port gets a default. Everything else keeps its
            // current value: false, null or the first enum member.
            if (File.Exists(NotificationSettingsFilePath))
            {
                try
                {
                    var serializer = new DataContractJsonSerializer(typeof(Settings));
                    using (var fileStream = new FileStream(NotificationSettingsFilePath, FileMode.Open))
                    {
                        // The Settings member names are the JSON keys, so renaming them would stop
                        // older files from loading. UserPassword is never stored; only the
                        // encrypted form is kept.
                        var loadedSettings = (Settings)serializer.ReadObject(fileStream);
                        AreNotificationsEnabled = loadedSettings.AreNotificationsEnabled;
                        Level = loadedSettings.Level;
                        SenderAddress = loadedSettings.SenderAddress;
                        RecipientAddress = loadedSettings.RecipientAddress;
                        SmtpHostName = loadedSettings.SmtpHostName;
                        SmtpPortNumber = loadedSettings.SmtpPortNumber;
                        IsSslUsed = loadedSettings.IsSslUsed;
                        UserName = loadedSettings.UserName;
                        _encryptedPassword = loadedSettings.EncryptedPassword;
                    }
                } catch (Exception ex)
                {
                    // A corrupt or unreadable file leaves the properties with whatever had been
                    // copied before the failure, and IsLoaded still becomes true.
                    LogHelper.LogWarning(ex);
                }
            } else
            {
                SmtpPortNumber = 25;
            }

            IsLoaded = true;
        }

        /// <summary>
        /// Checks only take effect when notifications are enabled; disabled settings pass with any
        /// values. A user name needs either a stored encrypted password or a new plain one, and
        /// both blank throws 5425.
        /// </summary>
        public void Validate()
        {
            if (AreNotificationsEnabled)
            {
                if (string.IsNullOrWhiteSpace(SenderAddress))
                {
                    throw new ArgumentException("5422: Sender address is missing.");
                }

                if (string.IsNullOrWhiteSpace(RecipientAddress))
                {
                    throw new ArgumentException("5423: Recipient address is missing.");
                }

                if (string.IsNullOrWhiteSpace(SmtpHostName))
                {
                    throw new ArgumentException("5424: SMTP server is missing.");
                }

                // The user name is tested with IsNullOrWhiteSpace but the passwords with
                // IsNullOrEmpty, so a password of spaces counts as present.
                if (!string.IsNullOrWhiteSpace(UserName) && string.IsNullOrEmpty(_encryptedPassword) && string.IsNullOrEmpty(UserPassword))
                {
                    throw new ArgumentException("5425: Password is missing.");
                }
            }
        }

        /// <summary>
        /// Save does not call Validate itself. Everything after the password encryption is inside a
        /// try that logs and swallows errors, so a caller cannot tell whether files or tasks were
        /// written.
        /// </summary>
        public void Save()
        {
            // The new password is encrypted first so the JSON below holds it. With no key,
            // ConvertFrom-SecureString uses Windows DPAPI for the account running this process.
            // UserPassword is not cleared, so later calls still prefer it.
            if (!string.IsNullOrEmpty(UserPassword))
            {
                _encryptedPassword = MakePowerShellSecureString(UserPassword, (byte[])null);
            }

            try
            {
                var serializer = new DataContractJsonSerializer(typeof(Settings));
                using (var fileStream = new FileStream(NotificationSettingsFilePath, FileMode.Create))
                {
                    var settings = new Settings()
                    {
                        AreNotificationsEnabled = AreNotificationsEnabled,
                        Level = Level,
                        SenderAddress = SenderAddress,
                        RecipientAddress = RecipientAddress,
                        SmtpHostName = SmtpHostName,
                        SmtpPortNumber = SmtpPortNumber,
                        IsSslUsed = IsSslUsed,
                        UserName = UserName,
                        EncryptedPassword = _encryptedPassword,
                    };

                    serializer.WriteObject(fileStream, settings);
                }

                if (AreNotificationsEnabled)
                {
                    // Overwrites the file with the current local time as the Int64 from
                    // DateTime.ToBinary, written as decimal text.
                    using (var storage = new StreamWriter(LastEventInfoFilePath, false, Encoding.UTF8))
                    {
                        var eventTime = DateTime.Now;
                        storage.Write(eventTime.ToBinary());
                    }
                } else
                {
                    // Disabling removes the time file and both launchers here, and both scheduled
                    // tasks below.
                    if (File.Exists(LastEventInfoFilePath))
                    {
                        File.Delete(LastEventInfoFilePath);
                    }
                    DeletePowerShellLauncher("EmailNewEvents");
                    DeletePowerShellLauncher("SyncKey");
                }

                using (var taskService = new TaskService())
                {
                    if (AreNotificationsEnabled)
                    {
                        string encryptedKey;

                        // The key must be synced before the send script is built, because that
                        // script embeds the password re-encrypted under this key. Without a user
                        // name no password is written, so an empty key is never used.
                        if (!string.IsNullOrWhiteSpace(UserName))
                        {
                            encryptedKey = SyncKeyWithSystem(taskService);
                        } else
                        {
                            encryptedKey = "";
                        }
                        // The launcher is written before the task is registered, and the task's
                        // action points at that launcher path.
                        var script = new StringBuilder();
                        MakePowerShellSendMessagesScript(script, encryptedKey);
                        CreatePowerShellLauncher("EmailNewEvents", script.ToString());
                        CreateScheduledTask(taskService);
                    }
                    else
                    {
                        if (taskService.GetTask(ScheduledTaskPath) != null)
                        {
                            taskService.RootFolder.DeleteTask(ScheduledTaskPath, false);
                        }

                        if (taskService.GetTask(SyncKeyTaskPath) != null)
                        {
                            taskService.RootFolder.DeleteTask(SyncKeyTaskPath, false);
                        }
                    }
                }
            } catch (Exception ex)
            {
                LogHelper.LogError(ex);
            }
        }

        /// <summary>
        /// Produces the key for the SYSTEM-run script. It makes 12 random bytes, Base64 encodes
        /// them into a 16-character secret, and returns that secret protected with DPAPI for the
        /// current account. The plain secret and the data folder go into a SYSTEM task script taken
        /// from a resource. Any old key.dat is deleted first, so the wait loop below only accepts a
        /// file written by this run.
        /// </summary>
        private string SyncKeyWithSystem(TaskService taskService)
        {
            string secretKey, secureKey;
            var keyFile = GetFilePath("key.dat");

            if (File.Exists(keyFile))
            {
                File.Delete(keyFile);
            }

            using (var randomNumberGenerator = RandomNumberGenerator.Create())
            {
                var randomNumbers = new byte[12];
                randomNumberGenerator.GetBytes(randomNumbers);
                secretKey = Convert.ToBase64String(randomNumbers);
                secureKey = MakePowerShellSecureString(secretKey, (byte[])null);
            }

            var script = new StringBuilder();
            script.AppendFormat("$secretKey = {0};", QuotePowerShellString(secretKey));
            script.AppendLine();
            script.AppendFormat("$folder = {0};", QuotePowerShellString(LocalAppDataPath));
            script.AppendLine();
            script.Append(Properties.Resources.SyncKey);

            CreatePowerShellLauncher("SyncKey", script.ToString());
            var taskInfo = CreateSyncTask(taskService);
            // Runs the task on demand. The loop polls once per second until the task has left
            // Queued and Running and key.dat exists.
            taskInfo.Run();

            for (var i = 0; i < SyncRetryCount; i++)
            {
                if (taskInfo.State != TaskState.Queued && taskInfo.State != TaskState.Running && File.Exists(keyFile))
                {
                    break;
                }

                // The last pass throws instead of sleeping. With 30 tries and 1000 ms, the wait
                // gives up after 29 sleeps, about 29 seconds. When that happens, the sync task and
                // launcher are not removed.
                if (i == SyncRetryCount - 1)
                {
                    throw new InvalidOperationException("Sync retry count exceeded.");
                }

                Thread.Sleep(SyncRetryInterval);
            }

            // The sync task and its launcher are deleted once they have run, so neither stays in
            // the scheduler or the data folder.
            if (taskService.GetTask(SyncKeyTaskPath) != null)
            {
                taskService.RootFolder.DeleteTask(SyncKeyTaskPath, false);
            }

            DeletePowerShellLauncher("SyncKey");

            return secureKey;
        }

        /// <summary>
        /// Registers the event-log task as SYSTEM with a service-account logon. CreateOrUpdate
        /// replaces an existing task at the same path, so a Save that changes the level swaps the
        /// trigger in place.
        /// </summary>
        private void CreateScheduledTask(TaskService taskService)
        {
            var task = taskService.NewTask();
            task.Settings.Compatibility = TaskCompatibility.V2;
            task.Settings.AllowDemandStart = true;
            task.Settings.AllowHardTerminate = true;
            task.Settings.DisallowStartIfOnBatteries = false;
            task.Settings.DisallowStartOnRemoteAppSession = false;
            task.Settings.IdleSettings.IdleDuration = TimeSpan.Zero;
            task.Settings.IdleSettings.RestartOnIdle = false;
            task.Settings.IdleSettings.StopOnIdleEnd = false;
            // IgnoreNew means events that arrive while the script is still running do not start a
            // second instance.
            task.Settings.MultipleInstances = TaskInstancesPolicy.IgnoreNew;
            task.Settings.RunOnlyIfIdle = false;
            task.Settings.RunOnlyIfNetworkAvailable = false;
            task.Settings.StopIfGoingOnBatteries = false;
            task.Settings.StartWhenAvailable = true;
            // The trigger's event query XML comes from a resource picked by Level, with #VAR#
            // replaced by the major storage version. A Level outside the three cases leaves the
            // subscription unset.
            var eventTrigger = task.Triggers.Add(new EventTrigger());
            switch (Level)
            {
                case NotificationLevel.Errors:
                    eventTrigger.Subscription = SetVersion(Properties.Resources.EventSubscriptionErrors);
                    break;
                case NotificationLevel.Information:
                    eventTrigger.Subscription = SetVersion(Properties.Resources.EventSubscriptionAll);
                    break;
                case NotificationLevel.Warnings:
                    eventTrigger.Subscription = SetVersion(Properties.Resources.EventSubscriptionWarnings);
                    break;
            }

            var execAction = task.Actions.Add(new ExecAction());
            // The action runs the .js launcher directly, which then starts PowerShell with the
            // encoded script.
            execAction.Path = GetLauncherPath("EmailNewEvents");
            execAction.Arguments = "";

            taskService.RootFolder.RegisterTaskDefinition(ScheduledTaskPath, task, TaskCreation.CreateOrUpdate, "SYSTEM", null, TaskLogonType.ServiceAccount);
        }

        /// <summary>
        /// Uses the same settings as the event task, but has no trigger; it runs only when started
        /// on demand. The returned Task is used to start the task and poll its state.
        /// </summary>
        private Microsoft.Win32.TaskScheduler.Task CreateSyncTask(TaskService taskService)
        {
            var task = taskService.NewTask();
            task.Settings.Compatibility = TaskCompatibility.V2;
            task.Settings.AllowDemandStart = true;
            task.Settings.AllowHardTerminate = true;
            task.Settings.DisallowStartIfOnBatteries = false;
            task.Settings.DisallowStartOnRemoteAppSession = false;
            task.Settings.IdleSettings.IdleDuration = TimeSpan.Zero;
            task.Settings.IdleSettings.RestartOnIdle = false;
            task.Settings.IdleSettings.StopOnIdleEnd = false;
            task.Settings.MultipleInstances = TaskInstancesPolicy.IgnoreNew;
            task.Settings.RunOnlyIfIdle = false;
            task.Settings.RunOnlyIfNetworkAvailable = false;
            task.Settings.StopIfGoingOnBatteries = false;
            task.Settings.StartWhenAvailable = true;

            var execAction = task.Actions.Add(new ExecAction());
            execAction.Path = GetLauncherPath("SyncKey");
            execAction.Arguments = "";

            return taskService.RootFolder.RegisterTaskDefinition(SyncKeyTaskPath, task, TaskCreation.CreateOrUpdate, "SYSTEM", null, TaskLogonType.ServiceAccount);
        }

        /// <summary>
        /// Validate throws before any PowerShell runs. The script defines the subject and body
        /// variables first, and then a Send-MailMessage line that uses them. A failed send comes
        /// back as the 5473 error carrying PowerShell's error text.
        /// </summary>
        public void SendTestMessage()
        {
            Validate();
            var script = new StringBuilder();
            MakePowerShellSendTestMailScript(script);

            RunPowerShellCommand(script.ToString());
        }
        #endregion

        #region Private members
        /// <summary>
        /// Together these set the key-sync wait: 30 polls at 1000 ms apart.
        /// </summary>
        const int SyncRetryCount = 30;
        const int SyncRetryInterval = 1000; /* milliseconds */

        static readonly string ScheduledTaskPath = VcLicenseServerData.StoragePaths.GetScheduledTaskPath("CheckEventLog");
        static readonly string SyncKeyTaskPath = VcLicenseServerData.StoragePaths.GetScheduledTaskPath("SyncKeys");

        /// <summary>
        /// Used both in the event subscription XML and in the resource scripts, through
        /// SetVersion's #VAR# token.
        /// </summary>
        static readonly string MajorVersion = VcLicenseServerData.StoragePaths.StorageVersion.Major.ToString();
        static readonly string[] Sources = new[]
        {
            "Sentinel RMS License Manager_TelveVoOy" + MajorVersion,
            "VcLicenseRenewalService" + MajorVersion,
            "VcLicenseServer" + MajorVersion,
            "VcLicenseServerBootstrapper" + MajorVersion,
            "VcLicenseServerManager" + MajorVersion,
        };

        /// <summary>
        /// DPAPI-protected text produced by ConvertFrom-SecureString without a key. It can be
        /// decrypted only under the same Windows account. It is set by Load from the JSON or by
        /// Save from UserPassword.
        /// </summary>
        private string _encryptedPassword;

        /// <summary>
        /// Windows PowerShell under the system folder. This one path is used both for direct runs
        /// and for the launcher command lines.
        /// </summary>
        private string PowerShellExePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), @"WindowsPowerShell\v1.0\powershell.exe");

        /// <summary>
        /// -encodedCommand expects Base64 of UTF-16LE text, hence Encoding.Unicode. For example,
        /// the script "a" becomes bytes 61 00, which encode to "YQA=". Passing the script this way
        /// avoids any quoting of its content on the command line.
        /// </summary>
        private string MakeEncodedCommandArg(string script)
        {
            var encodedScript = Convert.ToBase64String(Encoding.Unicode.GetBytes(script));
            return $"-encodedCommand {encodedScript} -nonInteractive -inputFormat none";
        }

        /// <summary>
        /// Writes a Windows Script Host JScript file that runs PowerShell with window style 0 and
        /// waits for it. It then exits with PowerShell's status, so the scheduler sees the script's
        /// exit code.
        /// </summary>
        private void CreatePowerShellLauncher(string name, string script, IList<string> args = null)
        {
            var launcherPath = GetLauncherPath(name);
            // The launcher is written as UTF-8 without a byte order mark.
            var noBomUtfEncoding = new UTF8Encoding(false);
            var commandArg = MakeEncodedCommandArg(script);

            using (var launcher = new StreamWriter(launcherPath, false, noBomUtfEncoding))
            {
                launcher.WriteLine("var wshShell = new ActiveXObject(\"WScript.Shell\");");
                // The executable path is wrapped in double quotes because the system folder path
                // may contain spaces. The whole command line is then turned into a JScript string
                // literal by QuoteJScriptString.
                var commandLine = $"\"{PowerShellExePath}\" {commandArg} -windowStyle hidden";
                if (args == null)
                {
                    launcher.WriteLine($"var status = wshShell.Run({QuoteJScriptString(commandLine)}, 0, true);");
                } else
                {
                    var argString = string.Join(" + ", args.Select((string a, int i) => $"{QuoteJScriptString($" -{a} \"")} + WScript.Arguments[{i}] + \"\\\"\""));
                    launcher.WriteLine($"var status = wshShell.Run({QuoteJScriptString(commandLine)} + {argString}, 0, true);");
                }

                launcher.WriteLine("WScript.Quit(status);");
            }
        }

        private static void EnableFileAccess(string launcherPath, FileSystemRights rightsToAllow)
        {
            var launcherFile = new FileInfo(launcherPath);
            if (!launcherFile.Exists)
            {
                launcherFile.Create().Close();
            }
            var launcherAcl = launcherFile.GetAccessControl();
            var serviceAccessRule = new FileSystemAccessRule("NT AUTHORITY\\LocalService", rightsToAllow, AccessControlType.Allow);
            launcherAcl.AddAccessRule(serviceAccessRule);
            launcherFile.SetAccessControl(launcherAcl);
        }

        /// <summary>
        /// Removes both the .ps1 and .js files for a name if present; either may be missing without
        /// error.
        /// </summary>
        private void DeletePowerShellLauncher(string name)
        {
            var scriptPath = GetScriptPath(name);
            var launcherPath = GetLauncherPath(name);

            if (File.Exists(scriptPath))
            {
                File.Delete(scriptPath);
            }

            if (File.Exists(launcherPath))
            {
                File.Delete(launcherPath);
            }
        }

        /// <summary>
        /// Runs one script synchronously in a hidden PowerShell and returns its standard output,
        /// which includes the trailing newline. Start and wait failures are wrapped as 5471. A
        /// nonzero exit is checked after the try, so it surfaces as 5473 with the stderr text
        /// rather than being wrapped.
        /// </summary>
        private string RunPowerShellCommand(string command)
        {
            var psStartInfo = new ProcessStartInfo
            {
                FileName = PowerShellExePath,
                Arguments = MakeEncodedCommandArg(command),
                WindowStyle = ProcessWindowStyle.Hidden,
                CreateNoWindow = true,
                UseShellExecute = false,
                RedirectStandardError = true,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };

            string output = "", error = "";
            int exitValue = 0;
            Process proc = null;

            try
            {
                proc = Process.Start(psStartInfo);
                // Both streams are drained at the same time as the process is awaited. Reading
                // them one after the other could stall if the unread pipe's buffer filled and
                // blocked PowerShell.
                var outReader = proc.StandardOutput.ReadToEndAsync();
                var errReader = proc.StandardError.ReadToEndAsync();
                var waiter = new Task<int>(() =>
                {
                    proc.WaitForExit();
                    return proc.ExitCode;
                });

                waiter.Start();

                System.Threading.Tasks.Task.WaitAll(new System.Threading.Tasks.Task[] { outReader, errReader, waiter });

                output = outReader.Result;
                error = errReader.Result;
                exitValue = waiter.Result;
            } catch (Exception ex)
            {
                throw new InvalidOperationException("5471: Exception occurred while running PowerShell command.", ex);
            }
            finally
            {
                proc?.Dispose();
            }

            if (exitValue != 0)
            {
                throw new InvalidOperationException($"5473: PowerShell command returned error status {exitValue}: {error}");
            }

            return output;
        }

        /// <summary>
        /// Example: output "5.1.19041.1" plus a newline is trimmed and split into 5, 1, 19041, 1.
        /// Major 5 is at least 3, so -Port is used. Any part that is not an integer raises 5472.
        /// </summary>
        private void ReadPowerShellVersion()
        {
            var versionString = RunPowerShellCommand("$PSVersionTable.PSVersion.ToString()");
            try
            {
                var versionParts = versionString.Trim().Split(new[] { '.' }).Select(p => int.Parse(p)).ToArray();
                IsCustomSmtpPortSupported = versionParts[0] >= 3;
            } catch (Exception ex)
            {
                throw new InvalidOperationException("5472: Error reading PowerShell version.", ex);
            }
        }

        /// <summary>
        /// Removes every whitespace character, including the newline PowerShell appends. Encrypted
        /// strings are stored and embedded as a single token.
        /// </summary>
        private static string FilterSpaces(string input)
        {
            var output = new StringBuilder();
            foreach (var c in input)
            {
                if (!Char.IsWhiteSpace(c))
                {
                    output.Append(c);
                }
            }

            return output.ToString();
        }

        /// <summary>
        /// A null key produces a plain ConvertFrom-SecureString, which is DPAPI-protected for the
        /// current account.
        /// </summary>
        private string MakePowerShellSecureString(string plainString, byte[] key)
        {
            var command = MakePowerShellConvertToSecureStringCommand(plainString, key);
            return FilterSpaces(RunPowerShellCommand(command));
        }

        /// <summary>
        /// secureKey is the DPAPI-protected key returned by SyncKeyWithSystem. It is decrypted back
        /// into a SecureString inside the same command and passed as -SecureKey.
        /// </summary>
        private string MakePowerShellSecureString(string plainString, string secureKey)
        {
            var command = MakePowerShellConvertToSecureStringCommand(plainString, secureKey);
            return FilterSpaces(RunPowerShellCommand(command));
        }

        private string MakePowerShellKeySpec(string secureKey)
        {
            return $"-SecureKey (ConvertTo-SecureString {QuotePowerShellString(secureKey)})";
        }

        private string MakePowerShellKeySpec(byte[] key)
        {
            return $"-Key {String.Join(", ", key.Select(b => b.ToString()))}";
        }

        private string MakePowerShellConvertToSecureStringCommand(string plainString, byte[] key)
        {
            var command = new StringBuilder();
            // -AsPlainText -Force is what lets ConvertTo-SecureString accept a literal string.
            command.AppendFormat("ConvertTo-SecureString {0} -AsPlainText -Force", QuotePowerShellString(plainString));
            command.Append(" | ConvertFrom-SecureString");
            if (key != null)
            {
                command.Append(" ");
                command.Append(MakePowerShellKeySpec(key));
            }

            return command.ToString();
        }

        private string MakePowerShellConvertToSecureStringCommand(string plainString, string secureKey)
        {
            var command = new StringBuilder();

            command.AppendFormat("ConvertTo-SecureString {0} -AsPlainText -Force", QuotePowerShellString(plainString));
            // The trailing space here separates the cmdlet from the key spec that follows.
            command.Append(" | ConvertFrom-SecureString ");
            command.Append(MakePowerShellKeySpec(secureKey));

            return command.ToString();
        }

        private string ConvertPowerShellSecureString(string encryptedString, byte[] newKey)
        {
            if (newKey == null)
            {
                return encryptedString;
            }

            var command = MakePowerShellReencodeSecureStringCommand(encryptedString, newKey);
            return RunPowerShellCommand(command).Trim();
        }

        /// <summary>
        /// Decrypts the stored DPAPI string under the current account and encrypts it again under
        /// the synced key. The stored password can then be used by the script without the plain
        /// text being known here.
        /// </summary>
        private string ConvertPowerShellSecureString(string encryptedString, string secureKey)
        {
            var command = MakePowerShellReencodeSecureStringCommand(encryptedString, secureKey);
            return RunPowerShellCommand(command).Trim();
        }

        private string ReadPowerShellSecureString(string encryptedString, byte[] key)
        {
            if (key == null)
            {
                return encryptedString;
            }

            var command = MakePowerShellReadSecureStringCommand(encryptedString, key);
            return RunPowerShellCommand(command).Trim();
        }

        private string MakePowerShellReadSecureStringCommand(string encryptedString, byte[] key)
        {
            var command = new StringBuilder();
            command.AppendFormat("ConvertTo-SecureString {0} {1}", QuotePowerShellString(encryptedString), MakePowerShellKeySpec(key));
            command.Append(" | ConvertFrom-SecureString");

            return command.ToString();
        }

        private string MakePowerShellReencodeSecureStringCommand(string encryptedString, byte[] newKey)
        {
            var command = new StringBuilder();
            command.AppendFormat("ConvertTo-SecureString {0}", QuotePowerShellString(encryptedString));
            command.AppendFormat(" | ConvertFrom-SecureString {0}", MakePowerShellKeySpec(newKey));

            return command.ToString();
        }

        private string MakePowerShellReencodeSecureStringCommand(string encryptedString, string secureKey)
        {
            var command = new StringBuilder();
            command.AppendFormat("ConvertTo-SecureString {0}", QuotePowerShellString(encryptedString));
            command.AppendFormat(" | ConvertFrom-SecureString {0}", MakePowerShellKeySpec(secureKey));

            return command.ToString();
        }

        /// <summary>
        /// Defines $mailSubject and $mailBody using the machine name. This must come before the
        /// Send-MailMessage line, which refers to them.
        /// </summary>
        private string MakePowerShellSetupTestMessageCommand()
        {
            var command = new StringBuilder();
            var subjectString = "TelveVo License Server on " + Environment.MachineName + ": Test message";
            var bodyString = "This is a test message sent from TelveVo License Server on " + Environment.MachineName;

            command.AppendFormat("$mailSubject = {0}", QuotePowerShellString(subjectString));
            command.AppendFormat("; $mailBody = {0}", QuotePowerShellString(bodyString));

            return command.ToString();
        }

        /// <summary>
        /// Creates the folder on each access, if missing, so that callers writing files under it
        /// need no separate check.
        /// </summary>
        private string LocalAppDataPath
        {
            get
            {
                var localAppData = VcLicenseServerData.StoragePaths.UserDataFileFolder;
                Directory.CreateDirectory(localAppData);

                return localAppData;
            }
        }

        private string LastEventInfoFilePath => Path.Combine(LocalAppDataPath, "LastEventTime.dat");

        private string NotificationSettingsFilePath => Path.Combine(LocalAppDataPath, "NotificationSettings.json");

        /// <summary>
        /// Launchers and scripts share a base name in the data folder; for example, "SyncKey" gives
        /// SyncKey.js and SyncKey.ps1.
        /// </summary>
        private string GetLauncherPath(string name)
        {
            return Path.ChangeExtension(GetFilePath(name), "js");
        }

        private string GetScriptPath(string name)
        {
            return Path.ChangeExtension(GetFilePath(name), "ps1");
        }

        private string GetFilePath(string fileName)
        {
            return Path.Combine(LocalAppDataPath, fileName);
        }

        /// <summary>
        /// Replaces every #VAR# token with the major storage version number.
        /// </summary>
        private string SetVersion(string input)
        {
            return input.Replace("#VAR#", MajorVersion);
        }

        /// <summary>
        /// Prepends the settings as PowerShell variable assignments, followed by the EmailNewEvents
        /// resource script, which can read them. Unlike the test mail, the port is always written
        /// here, whatever IsCustomSmtpPortSupported says.
        /// </summary>
        private void MakePowerShellSendMessagesScript(StringBuilder script, string secureKey)
        {
            // Any level other than Errors or Warnings, including Information, selects all three
            // entry types.
            string entryTypes;
            switch (Level)
            {
                case NotificationLevel.Errors:
                    entryTypes = "'Error'";
                    break;
                case NotificationLevel.Warnings:
                    entryTypes = "'Error', 'Warning'";
                    break;
                default:
                    entryTypes = "'Error', 'Warning', 'Information'";
                    break;
            }

            script.AppendFormat("$folder = {0};", QuotePowerShellString(LocalAppDataPath));
            script.AppendLine();
            script.AppendFormat("$entryType = {0}", entryTypes);
            script.AppendLine();
            // Recipients are split on semicolons, trimmed, and empties dropped. For example, "a;
            // ;b" becomes 'a', 'b', which PowerShell reads as an array.
            var recipients = RecipientAddress.Split(';');
            var recipientStrings = string.Join(", ", recipients.Select(p => p.Trim()).Where(p => p.Length > 0).Select(p => QuotePowerShellString(p)));
            script.AppendFormat("$recipient = {0}", recipientStrings);
            script.AppendLine();
            script.AppendFormat("$sender = {0}", QuotePowerShellString(SenderAddress));
            script.AppendLine();
            script.AppendFormat("$smtpServer = {0}", QuotePowerShellString(SmtpHostName));
            script.AppendLine();
            script.AppendFormat("$smtpPort = {0}", SmtpPortNumber);
            script.AppendLine();
            script.AppendFormat("$useSsl = {0}", IsSslUsed ? "$true" : "$false");
            script.AppendLine();
            script.AppendFormat("$login = {0}", QuotePowerShellString(UserName));
            script.AppendLine();
            string encryptedPassword;
            // A new plain password takes precedence over the stored one. Both end up encrypted
            // under the synced key, not under DPAPI.
            if (!string.IsNullOrWhiteSpace(UserName))
            {
                if (!string.IsNullOrEmpty(UserPassword))
                {
                    encryptedPassword = MakePowerShellSecureString(UserPassword, secureKey);
                } else
                {
                    encryptedPassword = ConvertPowerShellSecureString(_encryptedPassword, secureKey);
                }
            } else
            {
                encryptedPassword = "";
            }
            script.AppendFormat("$encryptedPassword = {0}", QuotePowerShellString(encryptedPassword));
            script.AppendLine();
            script.AppendLine();
            script.Append(SetVersion(Properties.Resources.EmailNewEvents));
        }

        /// <summary>
        /// The test mail runs in this process's account, so the DPAPI-protected password can be
        /// decrypted by ConvertTo-SecureString without a key. A user name with no password of
        /// either kind sends without -Credential.
        /// </summary>
        private string MakePowerShellSendMailCommand()
        {
            var command = new StringBuilder();
            command.Append("Send-MailMessage");
            var recipients = RecipientAddress.Split(';');
            var recipientStrings = string.Join(", ", recipients.Select(p => p.Trim()).Where(p => p.Length > 0).Select(p => QuotePowerShellString(p)));
            command.AppendFormat(" -To {0}", recipientStrings);
            if (!string.IsNullOrWhiteSpace(SenderAddress))
            {
                command.AppendFormat(" -From {0}", QuotePowerShellString(SenderAddress));
            }
            command.AppendFormat(" -SmtpServer {0}", QuotePowerShellString(SmtpHostName));
            // -Port is only added when the PowerShell major version is at least 3; older hosts get
            // no port argument.
            if (IsCustomSmtpPortSupported)
            {
                command.AppendFormat(" -Port {0}", SmtpPortNumber);
            }
            if (IsSslUsed)
            {
                command.Append(" -UseSsl");
            }
            // The Encoding argument is a PowerShell subexpression, so UTF-8 is passed as an
            // Encoding object.
            command.Append(" -Subject $mailSubject -Body $mailBody -Encoding $([System.Text.Encoding]::UTF8)");
            if (!string.IsNullOrWhiteSpace(UserName))
            {
                if (!string.IsNullOrEmpty(UserPassword) || !string.IsNullOrEmpty(_encryptedPassword))
                {
                    var credentialClass = QuotePowerShellString("System.Management.Automation.PSCredential");
                    var userNameString = QuotePowerShellString(UserName);
                    string encryptedPassword;
                    if (!string.IsNullOrEmpty(UserPassword))
                    {
                        encryptedPassword = MakePowerShellSecureString(UserPassword, (byte[])null);
                    } else
                    {
                        encryptedPassword = _encryptedPassword;
                    }
                    var passwordString = $"(ConvertTo-SecureString {QuotePowerShellString(encryptedPassword)})";
                    command.AppendFormat(" -Credential (New-Object {0} -ArgumentList {1}, {2})", credentialClass, userNameString, passwordString);
                }
            }

            return command.ToString();
        }

        private void MakePowerShellSendTestMailScript(StringBuilder script)
        {
            var setupCommand = MakePowerShellSetupTestMessageCommand();
            var sendCommand = MakePowerShellSendMailCommand();
            script.AppendLine(setupCommand);
            script.AppendLine(sendCommand);
        }

        /// <summary>
        /// Builds a single-quoted PowerShell literal, in which nothing is expanded and a quote is
        /// written as two. For example, O'Neil becomes 'O''Neil'. Null or empty becomes ''.
        /// </summary>
        private string QuotePowerShellString(string rawString)
        {
            if (String.IsNullOrEmpty(rawString))
            {
                return "''";
            }

            var quotedString = rawString.Replace("'", "''");
            return "'" + quotedString + "'";
        }

        /// <summary>
        /// BinarySearch needs _rawChars in ascending order, which it is: 0x08 to 0x0D, then '"' and
        /// '\'. _escapedChars must stay aligned with it index for index.
        /// </summary>
        static readonly char[] _rawChars = new[] { '\x08', '\x09', '\x0A', '\x0B', '\x0C', '\x0D', '"', '\\' };
        static readonly char[] _escapedChars = new[] { 'b', 't', 'n', 'v', 'f', 'r', '"', '\\' };
        private string QuoteJScriptString(string rawString)
        {
            var quotedString = new StringBuilder();
            quotedString.Append('"');
            foreach (var c in rawString)
            {
                var index = Array.BinarySearch(_rawChars, c);
                if (index >= 0)
                {
                    quotedString.Append('\\');
                    quotedString.Append(_escapedChars[index]);
                } else if (c >= ' ' && c < 127)
                {
                    quotedString.Append(c);
                } else if (c < 0x10000)
                {
                    quotedString.AppendFormat(@"\u{0:X4}", (uint)c);
                } else
                {
                    quotedString.AppendFormat(@"\u{{{0:X}}}", (uint)c);
                }
            }
            quotedString.Append('"');

            return quotedString.ToString();
        }

        /// <summary>
        /// The JSON shape of the settings file. Every DataMember name is a key in the file, and the
        /// password appears only in its encrypted form.
        /// </summary>
        [DataContract]
        private class Settings
        {
            [DataMember]
            public bool AreNotificationsEnabled { get; set; }
            [DataMember]
            public NotificationLevel Level { get; set; }
            [DataMember]
            public string SenderAddress { get; set; }
            [DataMember]
            public string RecipientAddress { get; set; }
            [DataMember]
            public string SmtpHostName { get; set; }
            [DataMember]
            public int SmtpPortNumber { get; set; }
            [DataMember]
            public bool IsSslUsed { get; set; }
            [DataMember]
            public string UserName { get; set; }
            [DataMember]
            public string EncryptedPassword { get; set; }
        }
        #endregion

    }
}

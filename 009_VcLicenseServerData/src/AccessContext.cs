using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using TelveVo.Licensor;

namespace VcLicenseServerData
{
    /// <summary>
    /// The license server's data store: the LicenseData DataSet, kept as DataSet XML in
    /// LicenseData.xml in the common data folder (StoragePaths), with the server settings as rows of
    /// its Settings table. Each read, and each write with its read-modify-write, holds the lock
    /// file LicenseData.xml.lock, so a write is atomic against every other process's writes. A
    /// WriteAccess context also holds LicenseData.xml.writer while it is open; a second WriteAccess
    /// context, in this process or another, fails while the first is open.
    /// </summary>
    public sealed class AccessContext : IDisposable
    {
        private static readonly TimeSpan LockTimeout = TimeSpan.FromSeconds(30);

        private readonly string _dataFilePath = StoragePaths.GetCommonDataFilePath("LicenseData.xml");
        private FileLock _writerLock;

        public AccessContext(AccessType accessType)
        {
            if (accessType == AccessType.WriteAccess)
            {
                _writerLock = FileLock.TryAcquire(_dataFilePath + ".writer")
                    ?? throw new InvalidOperationException("The license data is already open for write access.");
            }
        }

        /// <summary>Unset, the licensor's own default port, 5093.</summary>
        public int ServerPort { get => GetSetting(nameof(ServerPort), 5093); set => SetSetting(nameof(ServerPort), value); }

        /// <summary>-1: no limit.</summary>
        public int MaximumCommuterLicensePercentage
        {
            get => GetSetting(nameof(MaximumCommuterLicensePercentage), -1);
            set => SetSetting(nameof(MaximumCommuterLicensePercentage), value);
        }

        public bool IsGroupAccessControlEnabled
        {
            get => GetSetting(nameof(IsGroupAccessControlEnabled), false);
            set => SetSetting(nameof(IsGroupAccessControlEnabled), value);
        }

        public bool AreLicensesGrantedToUngroupedClients
        {
            get => GetSetting(nameof(AreLicensesGrantedToUngroupedClients), true);
            set => SetSetting(nameof(AreLicensesGrantedToUngroupedClients), value);
        }

        public bool AutoRenewLicensesOnline { get => GetSetting(nameof(AutoRenewLicensesOnline), false); set => SetSetting(nameof(AutoRenewLicensesOnline), value); }

        /// <summary>Days ahead of an activation's end at which renewal starts.</summary>
        public int AutoRenewLicensePeriod => GetSetting(nameof(AutoRenewLicensePeriod), 0);

        public TraceLevels Tracing { get => GetSetting(nameof(Tracing), TraceLevels.None); set => SetSetting(nameof(Tracing), value); }

        public string TraceFilePath { get => GetSetting(nameof(TraceFilePath), ""); set => SetSetting(nameof(TraceFilePath), value); }

        public bool IsUsageLogged { get => GetSetting(nameof(IsUsageLogged), false); set => SetSetting(nameof(IsUsageLogged), value); }

        public string UsageLogPath { get => GetSetting(nameof(UsageLogPath), ""); set => SetSetting(nameof(UsageLogPath), value); }

        /// <summary>Seconds between the access plug-in's periodic writes; a minute when unset.</summary>
        public int FileUpdateInterval => GetSetting(nameof(FileUpdateInterval), 60);

        /// <summary>The network license server's own license file; empty when unset.</summary>
        public string LicenseFilePath => GetSetting(nameof(LicenseFilePath), "");

        /// <summary>Stored as the settings ServerExePath and ServerComputerId.</summary>
        public LicenseServerInfo ServerInfo
        {
            set => WriteDataOrThrow(data =>
            {
                SetSetting(data, "ServerExePath", value.ExePath);
                SetSetting(data, "ServerComputerId", value.ComputerId);
            });
        }

        /// <summary>Stored as the setting IsComputerIdMismatchDetected.</summary>
        public BootstrapperInfo BootstrapperInfo
        {
            set => SetSetting(nameof(value.IsComputerIdMismatchDetected), value.IsComputerIdMismatchDetected);
        }

        /// <summary>The data, the SHA-256 hash of its file, and an error text that is empty on success.</summary>
        public (LicenseData, byte[], string) ReadData()
        {
            try
            {
                using (FileLock.Acquire(LockFilePath, LockTimeout))
                {
                    var (data, hash) = Load(false);
                    return (data, hash, "");
                }
            }
            catch (Exception ex)
            {
                return (null, null, ex.Message);
            }
        }

        /// <summary>
        /// No data file reads as empty data, unless throwIfMissing asks for a FileNotFoundException.
        /// </summary>
        public LicenseData ReadDataOrThrow(bool throwIfMissing = false)
        {
            using (FileLock.Acquire(LockFilePath, LockTimeout))
            {
                return Load(throwIfMissing).Data;
            }
        }

        /// <summary>
        /// Reads the data, lets the action change it and saves the changes, all under the lock file.
        /// Gives the saved data, its hash, and an error text that is empty on success.
        /// </summary>
        public (LicenseData, byte[], string) WriteData(Action<LicenseData> action)
        {
            try
            {
                var (data, hash) = Write(action);
                return (data, hash, "");
            }
            catch (Exception ex)
            {
                return (null, null, ex.Message);
            }
        }

        public void WriteDataOrThrow(Action<LicenseData> action)
        {
            Write(action);
        }

        /// <summary>Appends the entry as a tab-separated line to UsageLogPath when IsUsageLogged is set.</summary>
        public void AddUsageLogEntry(UsageLogEntry entry)
        {
            var data = ReadDataOrThrow();
            if (GetSetting(data, nameof(IsUsageLogged), false))
            {
                string path = GetSetting(data, nameof(UsageLogPath), "");
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
                File.AppendAllText(path, entry + Environment.NewLine);
            }
        }

        public void Dispose()
        {
            _writerLock?.Dispose();
            _writerLock = null;
        }

        private string LockFilePath => _dataFilePath + ".lock";

        private (LicenseData Data, byte[] Hash) Write(Action<LicenseData> action)
        {
            using (FileLock.Acquire(LockFilePath, LockTimeout))
            {
                var (data, hash) = Load(false);
                action(data);
                if (data.HasChanges())
                {
                    data.AcceptChanges();
                    using (var buffer = new MemoryStream())
                    {
                        data.WriteXml(buffer, XmlWriteMode.IgnoreSchema);
                        byte[] bytes = buffer.ToArray();
                        File.WriteAllBytes(_dataFilePath, bytes);
                        hash = Hash(bytes);
                    }
                }
                return (data, hash);
            }
        }

        private (LicenseData Data, byte[] Hash) Load(bool throwIfMissing)
        {
            var data = new LicenseData();
            if (!throwIfMissing && !File.Exists(_dataFilePath))
            {
                return (data, Hash(new byte[0]));
            }
            byte[] bytes = File.ReadAllBytes(_dataFilePath);
            using (var buffer = new MemoryStream(bytes))
            {
                data.ReadXml(buffer, XmlReadMode.IgnoreSchema);
            }
            data.AcceptChanges();
            return (data, Hash(bytes));
        }

        private static byte[] Hash(byte[] bytes)
        {
            using (var sha = SHA256.Create())
            {
                return sha.ComputeHash(bytes);
            }
        }

        private T GetSetting<T>(string name, T defaultValue)
        {
            return GetSetting(ReadDataOrThrow(), name, defaultValue);
        }

        private static T GetSetting<T>(LicenseData data, string name, T defaultValue)
        {
            var row = data.Settings.FirstOrDefault(s => s.Name == name);
            if (row == null || row.IsNull(nameof(row.Value)))
            {
                return defaultValue;
            }
            return typeof(T).IsEnum
                ? (T)Enum.Parse(typeof(T), row.Value)
                : (T)Convert.ChangeType(row.Value, typeof(T), CultureInfo.InvariantCulture);
        }

        private void SetSetting<T>(string name, T value)
        {
            WriteDataOrThrow(data => SetSetting(data, name, value));
        }

        private static void SetSetting<T>(LicenseData data, string name, T value)
        {
            var row = data.Settings.FirstOrDefault(s => s.Name == name) ?? data.Settings.AddSettingsRow(name, null);
            row.Value = Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}

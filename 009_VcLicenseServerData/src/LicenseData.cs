using System;
using System.Data;
using System.Linq;

namespace VcLicenseServerData
{
    /// <summary>
    /// The license server's data: a typed DataSet in the generated style. Tables with an Id number
    /// their rows from 1; every relation carries a foreign-key constraint, so deleting a parent row
    /// deletes its child rows.
    /// </summary>
    public partial class LicenseData : DataSet
    {
        /// <summary>
        /// Auto-property initializers run before this body, so every table below already exists
        /// when the constructor adds it.
        /// </summary>
        public LicenseData()
        {
            // This is also the root element name when the set is written or read as XML.
            DataSetName = nameof(LicenseData);
            // The tables must belong to this DataSet before Relate runs, because adding a relation
            // between tables outside the set throws.
            Tables.AddRange(new DataTable[]
            {
                Features, Products, ProductKeys, ProductFeatures, LicenseCodes, Settings, Clients, ClientFeatures,
                CommuterClients, ClientAssignedProductKeys, Groups, GroupFeatures, GroupClients, GroupAddressRanges,
                Deactivations
            });
            // Each call adds a unique constraint on the parent Id and a cascading foreign key on
            // the child column. Deleting a Products row therefore removes its ProductKeys rows,
            // and through them their LicenseCodes, ClientAssignedProductKeys and Deactivations
            // rows.
            Relate(Products, ProductKeys, "ProductId");
            Relate(Products, ProductFeatures, "ProductId");
            Relate(Features, ProductFeatures, "FeatureId");
            Relate(Features, LicenseCodes, "FeatureId");
            Relate(ProductKeys, LicenseCodes, "ProductKeyId");
            Relate(Clients, ClientFeatures, "ClientId");
            Relate(Features, ClientFeatures, "FeatureId");
            Relate(Products, CommuterClients, "ProductId");
            Relate(Clients, CommuterClients, "ClientId");
            Relate(Clients, ClientAssignedProductKeys, "ClientId");
            Relate(ProductKeys, ClientAssignedProductKeys, "ProductKeyId");
            Relate(Groups, GroupFeatures, "GroupId");
            Relate(Features, GroupFeatures, "FeatureId");
            Relate(Groups, GroupClients, "GroupId");
            Relate(Clients, GroupClients, "ClientId");
            Relate(Groups, GroupAddressRanges, "GroupId");
            Relate(ProductKeys, Deactivations, "ProductKeyId");
        }

        public FeaturesDataTable Features { get; } = new FeaturesDataTable();
        public ProductsDataTable Products { get; } = new ProductsDataTable();
        public ProductKeysDataTable ProductKeys { get; } = new ProductKeysDataTable();
        public ProductFeaturesDataTable ProductFeatures { get; } = new ProductFeaturesDataTable();
        public LicenseCodesDataTable LicenseCodes { get; } = new LicenseCodesDataTable();
        public SettingsDataTable Settings { get; } = new SettingsDataTable();
        public ClientsDataTable Clients { get; } = new ClientsDataTable();
        public ClientFeaturesDataTable ClientFeatures { get; } = new ClientFeaturesDataTable();
        public CommuterClientsDataTable CommuterClients { get; } = new CommuterClientsDataTable();
        public ClientAssignedProductKeysDataTable ClientAssignedProductKeys { get; } = new ClientAssignedProductKeysDataTable();
        public GroupsDataTable Groups { get; } = new GroupsDataTable();
        public GroupFeaturesDataTable GroupFeatures { get; } = new GroupFeaturesDataTable();
        public GroupClientsDataTable GroupClients { get; } = new GroupClientsDataTable();
        public GroupAddressRangesDataTable GroupAddressRanges { get; } = new GroupAddressRangesDataTable();
        public DeactivationsDataTable Deactivations { get; } = new DeactivationsDataTable();

        /// <summary>The relation is named Parent_Child, the name the rows' accessors use.</summary>
        private void Relate(DataTable parent, DataTable child, string column)
        {
            // The parent needs an Id column, so only tables built with hasId can be parents, and a
            // misspelled child column makes Relations.Add throw. For example, Products and
            // ProductKeys give the name "Products_ProductKeys". Relating the same pair twice
            // throws, because relation names must be unique.
            Relations.Add(parent.TableName + "_" + child.TableName, parent.Columns["Id"], child.Columns[column]);
        }

        /// <summary>
        /// Base of the typed tables: the columns in the order the AddXxxRow methods pass them,
        /// after an auto-numbered Id key when the table has one.
        /// </summary>
        public abstract class LicenseDataTable<TRow> : TypedTableBase<TRow> where TRow : DataRow
        {
            /// <summary>
            /// Columns follow Id in the given order, and AddRow fills them by position. Reordering
            /// a tuple here means reordering the matching AddXxxRow call as well.
            /// </summary>
            protected LicenseDataTable(string name, bool hasId, params (string Name, Type Type)[] columns)
            {
                TableName = name;
                if (hasId)
                {
                    // Id is added first, so it is column 0, and the AddXxxRow methods pass null in
                    // that slot.
                    var id = Columns.Add("Id", typeof(int));
                    id.AutoIncrement = true;
                    // With the default step of 1, new rows get Ids 1, 2, 3 and so on. The Id of a
                    // deleted row is not handed out again.
                    id.AutoIncrementSeed = 1;
                    id.AllowDBNull = false;
                    // The primary key is what lets Rows.Find look rows up by Id, and it rejects a
                    // duplicate Id.
                    PrimaryKey = new[] { id };
                }
                foreach (var (columnName, type) in columns)
                {
                    var column = Columns.Add(columnName, type);
                    if (type == typeof(DateTime))
                    {
                        // Values are kept as given, without a time-zone shift on save and load.
                        column.DateTimeMode = DataSetDateTime.Unspecified;
                    }
                }
            }

            /// <summary>A null value leaves the column at its default: DBNull, or the next Id.</summary>
            protected TRow AddRow(params object[] values)
            {
                // NewRow builds the row through the table's NewRowFromBuilder override, which is
                // why this cast holds.
                var row = (TRow)NewRow();
                // Values map to columns by position, and passing more values than there are
                // columns throws.
                row.ItemArray = values;
                // Constraints are checked here. A foreign key value with no matching parent Id
                // throws, while a null foreign key is accepted.
                Rows.Add(row);
                return row;
            }

            protected TRow FindRow(int id)
            {
                // Returns null when no row has this Id. On a table built without an Id there is no
                // primary key, so Find throws.
                return (TRow)Rows.Find(id);
            }

            protected override Type GetRowType()
            {
                // Reports the same typed row class that NewRowFromBuilder creates.
                return typeof(TRow);
            }
        }

        public abstract class LicenseDataRow : DataRow
        {
            protected LicenseDataRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// Column types are fixed when the table is built, so T must be exactly that type; an
            /// int column unboxes only as int.
            /// </summary>
            protected T Get<T>(string column)
            {
                // A typed property on a DBNull column throws, so check the matching IsXxxNull
                // method first.
                if (IsNull(column))
                {
                    throw new StrongTypingException($"The value for column '{column}' in table '{Table.TableName}' is DBNull.", null);
                }
                return (T)this[column];
            }

            protected T[] Children<T>(string relation) where T : DataRow
            {
                // Throws if no relation has this name, and returns an empty array when the row has
                // no children.
                return GetChildRows(relation).Cast<T>().ToArray();
            }

            protected void SetParent(DataRow parent, string relation)
            {
                // A null parent sets the child's foreign key columns to DBNull.
                SetParentRow(parent, Table.ParentRelations[relation]);
            }
        }

        /// <summary>
        /// Aliases for the four column types. Number columns hold int, so their typed properties
        /// read them with Get&lt;int&gt;.
        /// </summary>
        private static readonly Type Text = typeof(string);
        private static readonly Type Number = typeof(int);
        private static readonly Type Flag = typeof(bool);
        private static readonly Type Date = typeof(DateTime);

        public class FeaturesDataTable : LicenseDataTable<FeaturesRow>
        {
            /// <summary>
            /// Column order is Id, Name, Version, CommutedCount, IsLicensed, TotalCount, UsedCount,
            /// and AddFeaturesRow passes its values in the same order.
            /// </summary>
            internal FeaturesDataTable() : base("Features", true, ("Name", Text), ("Version", Text), ("CommutedCount", Number),
                ("IsLicensed", Flag), ("TotalCount", Number), ("UsedCount", Number))
            {
            }

            public FeaturesRow AddFeaturesRow(string name, string version, int commutedCount, bool isLicensed, int totalCount, int usedCount)
            {
                return AddRow(null, name, version, commutedCount, isLicensed, totalCount, usedCount);
            }

            public FeaturesRow FindById(int id)
            {
                return FindRow(id);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new FeaturesRow(builder);
            }
        }

        public class FeaturesRow : LicenseDataRow
        {
            internal FeaturesRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// The Id is assigned when the row is created, so it is set on any row added through
            /// AddFeaturesRow.
            /// </summary>
            public int Id { get => Get<int>(nameof(Id)); set => this[nameof(Id)] = value; }
            public string Name { get => Get<string>(nameof(Name)); set => this[nameof(Name)] = value; }
            public string Version { get => Get<string>(nameof(Version)); set => this[nameof(Version)] = value; }
            public int CommutedCount { get => Get<int>(nameof(CommutedCount)); set => this[nameof(CommutedCount)] = value; }
            public int TotalCount { get => Get<int>(nameof(TotalCount)); set => this[nameof(TotalCount)] = value; }
            public int UsedCount { get => Get<int>(nameof(UsedCount)); set => this[nameof(UsedCount)] = value; }

            /// <summary>
            /// The relation name must match the one Relate builds from the table names. A mismatch
            /// throws only when this method is called.
            /// </summary>
            public ProductFeaturesRow[] GetProductFeaturesRows() => Children<ProductFeaturesRow>("Features_ProductFeatures");
            public ClientFeaturesRow[] GetClientFeaturesRows() => Children<ClientFeaturesRow>("Features_ClientFeatures");
        }

        public class ProductsDataTable : LicenseDataTable<ProductsRow>
        {
            internal ProductsDataTable() : base("Products", true, ("Name", Text))
            {
            }

            public ProductsRow AddProductsRow(string name)
            {
                return AddRow(null, name);
            }

            public ProductsRow FindById(int id)
            {
                return FindRow(id);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new ProductsRow(builder);
            }
        }

        public class ProductsRow : LicenseDataRow
        {
            internal ProductsRow(DataRowBuilder builder) : base(builder)
            {
            }

            public int Id { get => Get<int>(nameof(Id)); set => this[nameof(Id)] = value; }
            public string Name { get => Get<string>(nameof(Name)); set => this[nameof(Name)] = value; }

            public ProductFeaturesRow[] GetProductFeaturesRows() => Children<ProductFeaturesRow>("Products_ProductFeatures");
            public ProductKeysRow[] GetProductKeysRows() => Children<ProductKeysRow>("Products_ProductKeys");
            public CommuterClientsRow[] GetCommuterClientsRows() => Children<CommuterClientsRow>("Products_CommuterClients");
        }

        public class ProductKeysDataTable : LicenseDataTable<ProductKeysRow>
        {
            internal ProductKeysDataTable() : base("ProductKeys", true, ("Code", Text), ("ProductId", Number), ("IssuedCount", Number),
                ("ExpirationDate", Date), ("IsPerpetual", Flag), ("IsTrial", Flag), ("LicenseServer", Text), ("ServerInfoDate", Date),
                ("ServerInfoActivationStart", Date), ("ServerInfoActivationEnd", Date), ("ServerInfoRenewalStart", Date),
                ("ServerInfoRenewalEnd", Date), ("ActivationPeriod", Number), ("ServerInfoActivationInvalidated", Date),
                ("ServerInfoRenewalInvalidated", Date))
            {
            }

            /// <summary>
            /// A null parentProductsRow stores DBNull in ProductId, which makes ProductsRow null
            /// and ProductId unreadable. The date parameters are not nullable, so every date column
            /// gets a value here; clear one afterwards with its SetXxxNull method.
            /// </summary>
            public ProductKeysRow AddProductKeysRow(string code, ProductsRow parentProductsRow, int issuedCount, DateTime expirationDate,
                bool isPerpetual, bool isTrial, string licenseServer, DateTime serverInfoDate, DateTime serverInfoActivationStart,
                DateTime serverInfoActivationEnd, DateTime serverInfoRenewalStart, DateTime serverInfoRenewalEnd, int activationPeriod,
                DateTime serverInfoActivationInvalidated, DateTime serverInfoRenewalInvalidated)
            {
                return AddRow(null, code, parentProductsRow?.Id, issuedCount, expirationDate, isPerpetual, isTrial, licenseServer,
                    serverInfoDate, serverInfoActivationStart, serverInfoActivationEnd, serverInfoRenewalStart, serverInfoRenewalEnd,
                    activationPeriod, serverInfoActivationInvalidated, serverInfoRenewalInvalidated);
            }

            public ProductKeysRow FindById(int id)
            {
                return FindRow(id);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new ProductKeysRow(builder);
            }
        }

        public class ProductKeysRow : LicenseDataRow
        {
            internal ProductKeysRow(DataRowBuilder builder) : base(builder)
            {
            }

            public int Id { get => Get<int>(nameof(Id)); set => this[nameof(Id)] = value; }
            public string Code { get => Get<string>(nameof(Code)); set => this[nameof(Code)] = value; }
            public int ProductId { get => Get<int>(nameof(ProductId)); set => this[nameof(ProductId)] = value; }
            public int IssuedCount { get => Get<int>(nameof(IssuedCount)); set => this[nameof(IssuedCount)] = value; }
            public DateTime ExpirationDate { get => Get<DateTime>(nameof(ExpirationDate)); set => this[nameof(ExpirationDate)] = value; }
            public bool IsPerpetual { get => Get<bool>(nameof(IsPerpetual)); set => this[nameof(IsPerpetual)] = value; }
            public bool IsTrial { get => Get<bool>(nameof(IsTrial)); set => this[nameof(IsTrial)] = value; }
            public string LicenseServer { get => Get<string>(nameof(LicenseServer)); set => this[nameof(LicenseServer)] = value; }
            public DateTime ServerInfoDate { get => Get<DateTime>(nameof(ServerInfoDate)); set => this[nameof(ServerInfoDate)] = value; }
            public DateTime ServerInfoActivationStart { get => Get<DateTime>(nameof(ServerInfoActivationStart)); set => this[nameof(ServerInfoActivationStart)] = value; }
            public DateTime ServerInfoActivationEnd { get => Get<DateTime>(nameof(ServerInfoActivationEnd)); set => this[nameof(ServerInfoActivationEnd)] = value; }
            public DateTime ServerInfoRenewalStart { get => Get<DateTime>(nameof(ServerInfoRenewalStart)); set => this[nameof(ServerInfoRenewalStart)] = value; }
            public DateTime ServerInfoRenewalEnd { get => Get<DateTime>(nameof(ServerInfoRenewalEnd)); set => this[nameof(ServerInfoRenewalEnd)] = value; }
            public int ActivationPeriod { get => Get<int>(nameof(ActivationPeriod)); set => this[nameof(ActivationPeriod)] = value; }

            public bool IsProductIdNull() => IsNull(nameof(ProductId));
            public bool IsIssuedCountNull() => IsNull(nameof(IssuedCount));
            public bool IsExpirationDateNull() => IsNull(nameof(ExpirationDate));
            public void SetExpirationDateNull() => this[nameof(ExpirationDate)] = DBNull.Value;
            public bool IsLicenseServerNull() => IsNull(nameof(LicenseServer));
            public void SetLicenseServerNull() => this[nameof(LicenseServer)] = DBNull.Value;
            public bool IsServerInfoDateNull() => IsNull(nameof(ServerInfoDate));
            public void SetServerInfoDateNull() => this[nameof(ServerInfoDate)] = DBNull.Value;
            public bool IsServerInfoActivationStartNull() => IsNull(nameof(ServerInfoActivationStart));
            public void SetServerInfoActivationStartNull() => this[nameof(ServerInfoActivationStart)] = DBNull.Value;
            public bool IsServerInfoActivationEndNull() => IsNull(nameof(ServerInfoActivationEnd));
            public void SetServerInfoActivationEndNull() => this[nameof(ServerInfoActivationEnd)] = DBNull.Value;
            public bool IsServerInfoRenewalStartNull() => IsNull(nameof(ServerInfoRenewalStart));
            public void SetServerInfoRenewalStartNull() => this[nameof(ServerInfoRenewalStart)] = DBNull.Value;
            public bool IsServerInfoRenewalEndNull() => IsNull(nameof(ServerInfoRenewalEnd));
            public void SetServerInfoRenewalEndNull() => this[nameof(ServerInfoRenewalEnd)] = DBNull.Value;
            public bool IsActivationPeriodNull() => IsNull(nameof(ActivationPeriod));
            public void SetActivationPeriodNull() => this[nameof(ActivationPeriod)] = DBNull.Value;
            public bool IsServerInfoActivationInvalidatedNull() => IsNull("ServerInfoActivationInvalidated");
            public void SetServerInfoActivationInvalidatedNull() => this["ServerInfoActivationInvalidated"] = DBNull.Value;
            public bool IsServerInfoRenewalInvalidatedNull() => IsNull("ServerInfoRenewalInvalidated");
            public void SetServerInfoRenewalInvalidatedNull() => this["ServerInfoRenewalInvalidated"] = DBNull.Value;

            public ProductsRow ProductsRow => (ProductsRow)GetParentRow("Products_ProductKeys");

            /// <summary>
            /// These are the rows the cascade deletes when this product key is deleted.
            /// </summary>
            public LicenseCodesRow[] GetLicenseCodesRows() => Children<LicenseCodesRow>("ProductKeys_LicenseCodes");
            public ClientAssignedProductKeysRow[] GetClientAssignedProductKeysRows() => Children<ClientAssignedProductKeysRow>("ProductKeys_ClientAssignedProductKeys");
            public DeactivationsRow[] GetDeactivationsRows() => Children<DeactivationsRow>("ProductKeys_Deactivations");
        }

        public class ProductFeaturesDataTable : LicenseDataTable<ProductFeaturesRow>
        {
            /// <summary>
            /// This table has no Id, so its rows cannot be parents or be found by key. Nothing
            /// stops the same product and feature pair from being added twice.
            /// </summary>
            internal ProductFeaturesDataTable() : base("ProductFeatures", false, ("ProductId", Number), ("FeatureId", Number))
            {
            }

            public ProductFeaturesRow AddProductFeaturesRow(ProductsRow parentProductsRow, FeaturesRow parentFeaturesRow)
            {
                return AddRow(parentProductsRow?.Id, parentFeaturesRow?.Id);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new ProductFeaturesRow(builder);
            }
        }

        public class ProductFeaturesRow : LicenseDataRow
        {
            internal ProductFeaturesRow(DataRowBuilder builder) : base(builder)
            {
            }

            public int ProductId { get => Get<int>(nameof(ProductId)); set => this[nameof(ProductId)] = value; }
            public int FeatureId { get => Get<int>(nameof(FeatureId)); set => this[nameof(FeatureId)] = value; }

            public FeaturesRow FeaturesRow => (FeaturesRow)GetParentRow("Features_ProductFeatures");
        }

        public class LicenseCodesDataTable : LicenseDataTable<LicenseCodesRow>
        {
            /// <summary>
            /// This table has no Id and no key on Hash, so two rows may hold the same hash.
            /// </summary>
            internal LicenseCodesDataTable() : base("LicenseCodes", false, ("FeatureId", Number), ("ProductKeyId", Number),
                ("StartDate", Date), ("EndDate", Date), ("Hash", Text), ("IsLocallyInvalid", Flag), ("CodeString", Text), ("Timestamp", Date))
            {
            }

            public LicenseCodesRow AddLicenseCodesRow(FeaturesRow parentFeaturesRow, ProductKeysRow parentProductKeysRow, DateTime startDate,
                DateTime endDate, string hash, bool isLocallyInvalid, string codeString, DateTime timestamp)
            {
                // A null parentProductKeysRow leaves ProductKeyId as DBNull, which
                // IsProductKeyIdNull reports and the foreign key accepts.
                return AddRow(parentFeaturesRow?.Id, parentProductKeysRow?.Id, startDate, endDate, hash, isLocallyInvalid, codeString, timestamp);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new LicenseCodesRow(builder);
            }
        }

        public class LicenseCodesRow : LicenseDataRow
        {
            internal LicenseCodesRow(DataRowBuilder builder) : base(builder)
            {
            }

            public int FeatureId { get => Get<int>(nameof(FeatureId)); set => this[nameof(FeatureId)] = value; }
            public DateTime StartDate { get => Get<DateTime>(nameof(StartDate)); set => this[nameof(StartDate)] = value; }
            public DateTime EndDate { get => Get<DateTime>(nameof(EndDate)); set => this[nameof(EndDate)] = value; }
            public string Hash { get => Get<string>(nameof(Hash)); set => this[nameof(Hash)] = value; }
            public string CodeString { get => Get<string>(nameof(CodeString)); set => this[nameof(CodeString)] = value; }

            public bool IsProductKeyIdNull() => IsNull("ProductKeyId");
            public bool IsEndDateNull() => IsNull(nameof(EndDate));
            public void SetEndDateNull() => this[nameof(EndDate)] = DBNull.Value;
            public bool IsHashNull() => IsNull(nameof(Hash));
            public void SetIsLocallyInvalidNull() => this["IsLocallyInvalid"] = DBNull.Value;
            public bool IsCodeStringNull() => IsNull(nameof(CodeString));

            /// <summary>
            /// The setter goes through the relation, so the new parent must be a row of this set's
            /// ProductKeys table; setting null clears ProductKeyId.
            /// </summary>
            public ProductKeysRow ProductKeysRow { get => (ProductKeysRow)GetParentRow("ProductKeys_LicenseCodes"); set => SetParent(value, "ProductKeys_LicenseCodes"); }
        }

        public class SettingsDataTable : LicenseDataTable<SettingsRow>
        {
            /// <summary>
            /// Name has no key or unique constraint, so adding a name twice gives two rows. This
            /// table takes part in no relation.
            /// </summary>
            internal SettingsDataTable() : base("Settings", false, ("Name", Text), ("Value", Text))
            {
            }

            public SettingsRow AddSettingsRow(string name, string value)
            {
                // With no Id column, the values start at column 0: Name, then Value.
                return AddRow(name, value);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new SettingsRow(builder);
            }
        }

        public class SettingsRow : LicenseDataRow
        {
            internal SettingsRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string Name { get => Get<string>(nameof(Name)); set => this[nameof(Name)] = value; }
            public string Value { get => Get<string>(nameof(Value)); set => this[nameof(Value)] = value; }
        }

        public class ClientsDataTable : LicenseDataTable<ClientsRow>
        {
            /// <summary>
            /// Nothing here requires HostName or MachineId to be unique.
            /// </summary>
            internal ClientsDataTable() : base("Clients", true, ("HostName", Text), ("MachineId", Text), ("HostAddress", Text),
                ("GrantLicense", Flag), ("Remarks", Text), ("LastConnected", Date), ("OldMachineId", Text))
            {
            }

            public ClientsRow AddClientsRow(string hostName, string machineId, string hostAddress, bool grantLicense, string remarks,
                DateTime lastConnected, string oldMachineId)
            {
                return AddRow(null, hostName, machineId, hostAddress, grantLicense, remarks, lastConnected, oldMachineId);
            }

            public ClientsRow FindById(int id)
            {
                return FindRow(id);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new ClientsRow(builder);
            }
        }

        public class ClientsRow : LicenseDataRow
        {
            internal ClientsRow(DataRowBuilder builder) : base(builder)
            {
            }

            public int Id { get => Get<int>(nameof(Id)); set => this[nameof(Id)] = value; }
            public string HostName { get => Get<string>(nameof(HostName)); set => this[nameof(HostName)] = value; }
            public string MachineId { get => Get<string>(nameof(MachineId)); set => this[nameof(MachineId)] = value; }
            public string HostAddress { get => Get<string>(nameof(HostAddress)); set => this[nameof(HostAddress)] = value; }
            public bool GrantLicense { get => Get<bool>(nameof(GrantLicense)); set => this[nameof(GrantLicense)] = value; }
            public DateTime LastConnected { get => Get<DateTime>(nameof(LastConnected)); set => this[nameof(LastConnected)] = value; }
            public string OldMachineId { get => Get<string>(nameof(OldMachineId)); set => this[nameof(OldMachineId)] = value; }

            public bool IsMachineIdNull() => IsNull(nameof(MachineId));
            public void SetMachineIdNull() => this[nameof(MachineId)] = DBNull.Value;
            public bool IsHostAddressNull() => IsNull(nameof(HostAddress));
            public bool IsGrantLicenseNull() => IsNull(nameof(GrantLicense));
            public void SetRemarksNull() => this["Remarks"] = DBNull.Value;
            public bool IsLastConnectedNull() => IsNull(nameof(LastConnected));
            public void SetLastConnectedNull() => this[nameof(LastConnected)] = DBNull.Value;
            public bool IsOldMachineIdNull() => IsNull(nameof(OldMachineId));
            public void SetOldMachineIdNull() => this[nameof(OldMachineId)] = DBNull.Value;

            public ClientFeaturesRow[] GetClientFeaturesRows() => Children<ClientFeaturesRow>("Clients_ClientFeatures");
            public CommuterClientsRow[] GetCommuterClientsRows() => Children<CommuterClientsRow>("Clients_CommuterClients");
            public GroupClientsRow[] GetGroupClientsRows() => Children<GroupClientsRow>("Clients_GroupClients");
            public ClientAssignedProductKeysRow[] GetClientAssignedProductKeysRows() => Children<ClientAssignedProductKeysRow>("Clients_ClientAssignedProductKeys");
        }

        public class ClientFeaturesDataTable : LicenseDataTable<ClientFeaturesRow>
        {
            /// <summary>
            /// This table is a child of both Clients and Features, so deleting either parent
            /// deletes the row.
            /// </summary>
            internal ClientFeaturesDataTable() : base("ClientFeatures", false, ("ClientId", Number), ("FeatureId", Number),
                ("GrantDate", Date), ("HoldTime", Number), ("ReleaseDate", Date))
            {
            }

            public ClientFeaturesRow AddClientFeaturesRow(ClientsRow parentClientsRow, FeaturesRow parentFeaturesRow, DateTime grantDate,
                int holdTime, DateTime releaseDate)
            {
                return AddRow(parentClientsRow?.Id, parentFeaturesRow?.Id, grantDate, holdTime, releaseDate);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new ClientFeaturesRow(builder);
            }
        }

        public class ClientFeaturesRow : LicenseDataRow
        {
            internal ClientFeaturesRow(DataRowBuilder builder) : base(builder)
            {
            }

            public int ClientId { get => Get<int>(nameof(ClientId)); set => this[nameof(ClientId)] = value; }
            public int FeatureId { get => Get<int>(nameof(FeatureId)); set => this[nameof(FeatureId)] = value; }
            public DateTime GrantDate { get => Get<DateTime>(nameof(GrantDate)); set => this[nameof(GrantDate)] = value; }
            public int HoldTime { get => Get<int>(nameof(HoldTime)); set => this[nameof(HoldTime)] = value; }
            public DateTime ReleaseDate { get => Get<DateTime>(nameof(ReleaseDate)); set => this[nameof(ReleaseDate)] = value; }

            public bool IsGrantDateNull() => IsNull(nameof(GrantDate));
            public bool IsHoldTimeNull() => IsNull(nameof(HoldTime));
            public bool IsReleaseDateNull() => IsNull(nameof(ReleaseDate));
            public void SetReleaseDateNull() => this[nameof(ReleaseDate)] = DBNull.Value;

            public ClientsRow ClientsRow => (ClientsRow)GetParentRow("Clients_ClientFeatures");
            public FeaturesRow FeaturesRow => (FeaturesRow)GetParentRow("Features_ClientFeatures");
        }

        public class CommuterClientsDataTable : LicenseDataTable<CommuterClientsRow>
        {
            /// <summary>
            /// The foreign key columns are third and fourth here, not first, and
            /// AddCommuterClientsRow passes its values in this same order.
            /// </summary>
            internal CommuterClientsDataTable() : base("CommuterClients", false, ("StartDate", Date), ("EndDate", Date),
                ("ProductId", Number), ("ClientId", Number), ("UserName", Text))
            {
            }

            public CommuterClientsRow AddCommuterClientsRow(DateTime startDate, DateTime endDate, ProductsRow parentProductsRow,
                ClientsRow parentClientsRow, string userName)
            {
                // A null parentClientsRow leaves ClientId as DBNull, which IsClientIdNull tests.
                return AddRow(startDate, endDate, parentProductsRow?.Id, parentClientsRow?.Id, userName);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new CommuterClientsRow(builder);
            }
        }

        public class CommuterClientsRow : LicenseDataRow
        {
            internal CommuterClientsRow(DataRowBuilder builder) : base(builder)
            {
            }

            public DateTime StartDate { get => Get<DateTime>(nameof(StartDate)); set => this[nameof(StartDate)] = value; }
            public DateTime EndDate { get => Get<DateTime>(nameof(EndDate)); set => this[nameof(EndDate)] = value; }
            public int ProductId { get => Get<int>(nameof(ProductId)); set => this[nameof(ProductId)] = value; }
            public int ClientId { get => Get<int>(nameof(ClientId)); set => this[nameof(ClientId)] = value; }

            public bool IsClientIdNull() => IsNull(nameof(ClientId));

            public ProductsRow ProductsRow => (ProductsRow)GetParentRow("Products_CommuterClients");
        }

        public class ClientAssignedProductKeysDataTable : LicenseDataTable<ClientAssignedProductKeysRow>
        {
            /// <summary>
            /// This table is a child of Clients and ProductKeys, so deleting a client or a product
            /// key also deletes its assignments.
            /// </summary>
            internal ClientAssignedProductKeysDataTable() : base("ClientAssignedProductKeys", false, ("ClientId", Number),
                ("ProductKeyId", Number), ("AssignmentDate", Date))
            {
            }

            public ClientAssignedProductKeysRow AddClientAssignedProductKeysRow(ClientsRow parentClientsRow, ProductKeysRow parentProductKeysRow,
                DateTime assignmentDate)
            {
                return AddRow(parentClientsRow?.Id, parentProductKeysRow?.Id, assignmentDate);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new ClientAssignedProductKeysRow(builder);
            }
        }

        public class ClientAssignedProductKeysRow : LicenseDataRow
        {
            internal ClientAssignedProductKeysRow(DataRowBuilder builder) : base(builder)
            {
            }

            public int ClientId { get => Get<int>(nameof(ClientId)); set => this[nameof(ClientId)] = value; }
            public DateTime AssignmentDate { get => Get<DateTime>(nameof(AssignmentDate)); set => this[nameof(AssignmentDate)] = value; }

            public ProductKeysRow ProductKeysRow => (ProductKeysRow)GetParentRow("ProductKeys_ClientAssignedProductKeys");
        }

        public class GroupsDataTable : LicenseDataTable<GroupsRow>
        {
            /// <summary>
            /// Groups has an Id but no FindById method; look rows up with Rows.Find instead.
            /// </summary>
            internal GroupsDataTable() : base("Groups", true, ("Name", Text))
            {
            }

            public GroupsRow AddGroupsRow(string name)
            {
                return AddRow(null, name);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new GroupsRow(builder);
            }
        }

        public class GroupsRow : LicenseDataRow
        {
            internal GroupsRow(DataRowBuilder builder) : base(builder)
            {
            }

            public int Id { get => Get<int>(nameof(Id)); set => this[nameof(Id)] = value; }
            public string Name { get => Get<string>(nameof(Name)); set => this[nameof(Name)] = value; }

            public GroupFeaturesRow[] GetGroupFeaturesRows() => Children<GroupFeaturesRow>("Groups_GroupFeatures");
            public GroupClientsRow[] GetGroupClientsRows() => Children<GroupClientsRow>("Groups_GroupClients");
            public GroupAddressRangesRow[] GetGroupAddressRangesRows() => Children<GroupAddressRangesRow>("Groups_GroupAddressRanges");
        }

        public class GroupFeaturesDataTable : LicenseDataTable<GroupFeaturesRow>
        {
            internal GroupFeaturesDataTable() : base("GroupFeatures", false, ("GroupId", Number), ("FeatureId", Number),
                ("ReservedSeatCount", Number), ("MaxSeatCount", Number))
            {
            }

            /// <summary>
            /// Both seat counts must be given here, and MaxSeatCount can be cleared afterwards with
            /// SetMaxSeatCountNull. No relation between the two counts is checked.
            /// </summary>
            public GroupFeaturesRow AddGroupFeaturesRow(GroupsRow parentGroupsRow, FeaturesRow parentFeaturesRow, int reservedSeatCount,
                int maxSeatCount)
            {
                return AddRow(parentGroupsRow?.Id, parentFeaturesRow?.Id, reservedSeatCount, maxSeatCount);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new GroupFeaturesRow(builder);
            }
        }

        public class GroupFeaturesRow : LicenseDataRow
        {
            internal GroupFeaturesRow(DataRowBuilder builder) : base(builder)
            {
            }

            public int GroupId { get => Get<int>(nameof(GroupId)); set => this[nameof(GroupId)] = value; }
            public int FeatureId { get => Get<int>(nameof(FeatureId)); set => this[nameof(FeatureId)] = value; }
            public int ReservedSeatCount { get => Get<int>(nameof(ReservedSeatCount)); set => this[nameof(ReservedSeatCount)] = value; }
            public int MaxSeatCount { get => Get<int>(nameof(MaxSeatCount)); set => this[nameof(MaxSeatCount)] = value; }

            public bool IsMaxSeatCountNull() => IsNull(nameof(MaxSeatCount));
            public void SetMaxSeatCountNull() => this[nameof(MaxSeatCount)] = DBNull.Value;
        }

        public class GroupClientsDataTable : LicenseDataTable<GroupClientsRow>
        {
            /// <summary>
            /// Nothing stops the same group and client pair from being added twice.
            /// </summary>
            internal GroupClientsDataTable() : base("GroupClients", false, ("GroupId", Number), ("ClientId", Number))
            {
            }

            public GroupClientsRow AddGroupClientsRow(GroupsRow parentGroupsRow, ClientsRow parentClientsRow)
            {
                return AddRow(parentGroupsRow?.Id, parentClientsRow?.Id);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new GroupClientsRow(builder);
            }
        }

        public class GroupClientsRow : LicenseDataRow
        {
            internal GroupClientsRow(DataRowBuilder builder) : base(builder)
            {
            }

            public int GroupId { get => Get<int>(nameof(GroupId)); set => this[nameof(GroupId)] = value; }
            public int ClientId { get => Get<int>(nameof(ClientId)); set => this[nameof(ClientId)] = value; }
        }

        public class GroupAddressRangesDataTable : LicenseDataTable<GroupAddressRangesRow>
        {
            /// <summary>
            /// Addresses are stored as text, and neither their format nor their order within the
            /// range is checked here.
            /// </summary>
            internal GroupAddressRangesDataTable() : base("GroupAddressRanges", false, ("GroupId", Number), ("FirstAddress", Text),
                ("LastAddress", Text))
            {
            }

            public GroupAddressRangesRow AddGroupAddressRangesRow(GroupsRow parentGroupsRow, string firstAddress, string lastAddress)
            {
                return AddRow(parentGroupsRow?.Id, firstAddress, lastAddress);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new GroupAddressRangesRow(builder);
            }
        }

        public class GroupAddressRangesRow : LicenseDataRow
        {
            internal GroupAddressRangesRow(DataRowBuilder builder) : base(builder)
            {
            }

            public int GroupId { get => Get<int>(nameof(GroupId)); set => this[nameof(GroupId)] = value; }
            public string FirstAddress { get => Get<string>(nameof(FirstAddress)); set => this[nameof(FirstAddress)] = value; }
            public string LastAddress { get => Get<string>(nameof(LastAddress)); set => this[nameof(LastAddress)] = value; }
        }

        public class DeactivationsDataTable : LicenseDataTable<DeactivationsRow>
        {
            /// <summary>
            /// ProductKeyId must match an existing ProductKeys Id, or be DBNull, when the row is
            /// added. Deleting that product key deletes the row.
            /// </summary>
            internal DeactivationsDataTable() : base("Deactivations", false, ("ProductKeyId", Number), ("IssuedDate", Date),
                ("DeactivationDate", Date))
            {
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new DeactivationsRow(builder);
            }
        }

        public class DeactivationsRow : LicenseDataRow
        {
            internal DeactivationsRow(DataRowBuilder builder) : base(builder)
            {
            }

            public DateTime IssuedDate { get => Get<DateTime>(nameof(IssuedDate)); set => this[nameof(IssuedDate)] = value; }
            public DateTime DeactivationDate { get => Get<DateTime>(nameof(DeactivationDate)); set => this[nameof(DeactivationDate)] = value; }

            public bool IsDeactivationDateNull() => IsNull(nameof(DeactivationDate));
        }
    }
}

/*
 * Defines the Entity Framework 6 context for the MPPA database. A static constructor turns off
 * database initialization, and the instance constructor picks the connection string.
 * OnModelCreating builds the mapping once per application domain, the first time a context of this
 * type is used. The sets expose the entity types for querying and change tracking, while the
 * mapping names every table, its key and the relationships between types. Cascading delete is off
 * except for the one relationship that asks for it.
 */
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration.Conventions;

namespace com.selvenex.services.mppa.datamodel
{
    /// <summary>
    /// The MPPA database: one set per table or view, each mapped to the table or view of the set's name
    /// in schema "public" (sql/schema.sql). The schema is never created or changed from here.
    /// </summary>
    public partial class MPPAEntities : DbContext
    {
        /// <summary>
        /// Passing null removes EF's default initializer, which would otherwise try to create a
        /// missing database on first use. Being static, this runs once, before the first context of
        /// this type is created.
        /// </summary>
        static MPPAEntities()
        {
            Database.SetInitializer<MPPAEntities>(null);
        }

        /// <summary>
        /// The name= form makes EF look up the MPPAEntities connection string in the application
        /// configuration and throw if it is missing, rather than treating the text as a database
        /// name.
        /// </summary>
        public MPPAEntities()
            : base("name=MPPAEntities")
        {
        }

        /// <summary>
        /// Each set queries the table and key that OnModelCreating gives its type. A new type with
        /// a set but no mapping line falls back to conventions: a class Foo would map to public.Foo
        /// and need a property named Id or FooId as its key.
        /// </summary>
        public virtual DbSet<ArticleStationMapping> ArticleStationMappings { get; set; }
        public virtual DbSet<AspNetRole> AspNetRoles { get; set; }
        public virtual DbSet<AspNetUser> AspNetUsers { get; set; }
        public virtual DbSet<AspNetUsers_Cards> AspNetUsers_Cards { get; set; }
        public virtual DbSet<Card> Cards { get; set; }
        public virtual DbSet<CardAlia> CardAlias { get; set; }
        public virtual DbSet<CardImportHistory> CardImportHistories { get; set; }
        public virtual DbSet<CardLayout> CardLayouts { get; set; }
        public virtual DbSet<CardLayoutSetting> CardLayoutSettings { get; set; }
        public virtual DbSet<CardSystemType> CardSystemTypes { get; set; }
        public virtual DbSet<CardType> CardTypes { get; set; }
        public virtual DbSet<ChargePointConnector> ChargePointConnectors { get; set; }
        public virtual DbSet<ChargingFacility> ChargingFacilities { get; set; }
        public virtual DbSet<ChargingPoint> ChargingPoints { get; set; }
        public virtual DbSet<ChargingPointChargingFacility> ChargingPointChargingFacilities { get; set; }
        public virtual DbSet<ClientSecret> ClientSecrets { get; set; }
        public virtual DbSet<Connector> Connectors { get; set; }
        public virtual DbSet<ContactUsEmail> ContactUsEmails { get; set; }
        public virtual DbSet<Country> Countries { get; set; }
        public virtual DbSet<Currency> Currencies { get; set; }
        public virtual DbSet<Device> Devices { get; set; }
        /// <summary>
        /// This set, MixedTransactionsViews and TransactionViews read relations named in the
        /// singular (ElectricalTransactionsView, MixedTransactionsView, TransactionView), as set in
        /// OnModelCreating, and are keyed as configured there.
        /// </summary>
        public virtual DbSet<ElectricalTransactionsView> ElectricalTransactionsViews { get; set; }
        public virtual DbSet<FavoriteStation> FavoriteStations { get; set; }
        public virtual DbSet<Function> Functions { get; set; }
        public virtual DbSet<GroupCodeMapping> GroupCodeMappings { get; set; }
        public virtual DbSet<Host> Hosts { get; set; }
        public virtual DbSet<IMEI> IMEIs { get; set; }
        public virtual DbSet<Mandator> Mandators { get; set; }
        public virtual DbSet<MandatorFunction> MandatorFunctions { get; set; }
        public virtual DbSet<MandatorProductLink> MandatorProductLinks { get; set; }
        public virtual DbSet<MixedTransactionsView> MixedTransactionsViews { get; set; }
        public virtual DbSet<ModulePermission> ModulePermissions { get; set; }
        public virtual DbSet<Notification> Notifications { get; set; }
        public virtual DbSet<OCHPCdrInfo> OCHPCdrInfoes { get; set; }
        public virtual DbSet<OCHPCdrPeriod> OCHPCdrPeriods { get; set; }
        public virtual DbSet<OperatingTime> OperatingTimes { get; set; }
        public virtual DbSet<PaymentTransaction> PaymentTransactions { get; set; }
        public virtual DbSet<Product> Products { get; set; }
        public virtual DbSet<ProductPumpLink> ProductPumpLinks { get; set; }
        public virtual DbSet<ProductsHost> ProductsHosts { get; set; }
        public virtual DbSet<Pump> Pumps { get; set; }
        public virtual DbSet<Receipt> Receipts { get; set; }
        public virtual DbSet<RefreshAuthorization> RefreshAuthorizations { get; set; }
        public virtual DbSet<RegularHour> RegularHours { get; set; }
        public virtual DbSet<RolePermission> RolePermissions { get; set; }
        public virtual DbSet<ServiceStationMapping> ServiceStationMappings { get; set; }
        public virtual DbSet<Session> Sessions { get; set; }
        public virtual DbSet<SettingsForAdmin> SettingsForAdmins { get; set; }
        public virtual DbSet<Station> Stations { get; set; }
        public virtual DbSet<TWINTSession> TWINTSessions { get; set; }
        public virtual DbSet<Terminal> Terminals { get; set; }
        public virtual DbSet<ThirdParty> ThirdParties { get; set; }
        public virtual DbSet<Transaction> Transactions { get; set; }
        public virtual DbSet<TransactionActiveStatu> TransactionActiveStatus { get; set; }
        public virtual DbSet<TransactionCompletedStatu> TransactionCompletedStatus { get; set; }
        public virtual DbSet<TransactionNotFinalizedStatu> TransactionNotFinalizedStatus { get; set; }
        public virtual DbSet<TransactionView> TransactionViews { get; set; }
        public virtual DbSet<UniquePrice> UniquePrices { get; set; }
        public virtual DbSet<VIN> VINs { get; set; }
        public virtual DbSet<ValidityDatePrice> ValidityDatePrices { get; set; }
        public virtual DbSet<VehicleProductMapping> VehicleProductMappings { get; set; }
        public virtual DbSet<VeltatroPump> VeltatroPumps { get; set; }

        /// <summary>
        /// EF calls this once, when the model is first built for this context type, and caches the
        /// result, so a change here takes effect only in a new process or application domain.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Every mapped table lands in the public schema unless a ToTable call names another
            // schema. This includes the AspNetUserRoles join table configured last.
            modelBuilder.HasDefaultSchema("public");
            // Without this, a type with no explicit table name, such as a class Foo, would be
            // looked up as Foos; with it, the lookup is Foo. Every type below names its table
            // explicitly anyway.
            modelBuilder.Conventions.Remove<PluralizingTableNameConvention>();
            // Each line maps one type to its table and sets the key. The key must match the
            // table's primary key, because EF uses it to tell rows apart: two rows with the same
            // key value load as one object.
            modelBuilder.Entity<ArticleStationMapping>().ToTable("ArticleStationMappings").HasKey(x => x.Guid);
            modelBuilder.Entity<AspNetRole>().ToTable("AspNetRoles").HasKey(x => x.Id);
            modelBuilder.Entity<AspNetUser>().ToTable("AspNetUsers").HasKey(x => x.Id);
            modelBuilder.Entity<AspNetUsers_Cards>().ToTable("AspNetUsers_Cards").HasKey(x => x.Guid);
            modelBuilder.Entity<Card>().ToTable("Cards").HasKey(x => x.Guid);
            modelBuilder.Entity<CardAlia>().ToTable("CardAlias").HasKey(x => x.Guid);
            modelBuilder.Entity<CardImportHistory>().ToTable("CardImportHistories").HasKey(x => x.Guid);
            modelBuilder.Entity<CardLayout>().ToTable("CardLayouts").HasKey(x => x.Guid);
            modelBuilder.Entity<CardLayoutSetting>().ToTable("CardLayoutSettings").HasKey(x => x.Guid);
            modelBuilder.Entity<CardSystemType>().ToTable("CardSystemTypes").HasKey(x => x.Guid);
            modelBuilder.Entity<CardType>().ToTable("CardTypes").HasKey(x => x.Guid);
            // Composite key: the pair of charging point and connector Guids identifies a row.
            // ChargePointGuid alone also serves as the foreign key to the charging point,
            // configured below.
            modelBuilder.Entity<ChargePointConnector>().ToTable("ChargePointConnectors").HasKey(x => new { x.ChargePointGuid, x.ConnectorsGuid });
            modelBuilder.Entity<ChargingFacility>().ToTable("ChargingFacilities").HasKey(x => x.Guid);
            modelBuilder.Entity<ChargingPoint>().ToTable("ChargingPoints").HasKey(x => x.Guid);
            modelBuilder.Entity<ChargingPointChargingFacility>().ToTable("ChargingPointChargingFacilities").HasKey(x => new { x.ChargingPointGuid, x.ChargingFacilitiesGuid });
            modelBuilder.Entity<ClientSecret>().ToTable("ClientSecrets").HasKey(x => x.Guid);
            modelBuilder.Entity<Connector>().ToTable("Connectors").HasKey(x => x.Guid);
            modelBuilder.Entity<ContactUsEmail>().ToTable("ContactUsEmails").HasKey(x => x.Guid);
            modelBuilder.Entity<Country>().ToTable("Countries").HasKey(x => x.Guid);
            // Keyed by the string Code rather than a Guid, so Code must be unique and non-null in
            // every row.
            modelBuilder.Entity<Currency>().ToTable("Currencies").HasKey(x => x.Code);
            modelBuilder.Entity<Device>().ToTable("Devices").HasKey(x => x.Guid);
            // A view mapped as if it were a table; its Guid serves as the key, so each of its rows
            // needs a distinct Guid.
            modelBuilder.Entity<ElectricalTransactionsView>().ToTable("ElectricalTransactionsView").HasKey(x => x.Guid);
            // The key is UserId with StationGuid, so a user can favorite a given station only
            // once; UserId is also the foreign key to AspNetUser, configured below.
            modelBuilder.Entity<FavoriteStation>().ToTable("FavoriteStations").HasKey(x => new { x.UserId, x.StationGuid });
            modelBuilder.Entity<Function>().ToTable("Functions").HasKey(x => x.Id);
            modelBuilder.Entity<GroupCodeMapping>().ToTable("GroupCodeMappings").HasKey(x => x.Guid);
            modelBuilder.Entity<Host>().ToTable("Hosts").HasKey(x => x.Guid);
            modelBuilder.Entity<IMEI>().ToTable("IMEIs").HasKey(x => x.Guid);
            modelBuilder.Entity<Mandator>().ToTable("Mandators").HasKey(x => x.Guid);
            // A mandator can be linked to a given function only once, since the pair MandatorGuid
            // and FunctionId is the key.
            modelBuilder.Entity<MandatorFunction>().ToTable("MandatorFunctions").HasKey(x => new { x.MandatorGuid, x.FunctionId });
            modelBuilder.Entity<MandatorProductLink>().ToTable("MandatorProductLinks").HasKey(x => x.Guid);
            // An active transaction's row shares its Guid with the transaction's row.
            modelBuilder.Entity<MixedTransactionsView>().ToTable("MixedTransactionsView").HasKey(x => new { x.Guid, x.TransactionType });
            modelBuilder.Entity<ModulePermission>().ToTable("ModulePermissions").HasKey(x => x.Guid);
            modelBuilder.Entity<Notification>().ToTable("Notifications").HasKey(x => x.Guid);
            modelBuilder.Entity<OCHPCdrInfo>().ToTable("OCHPCdrInfoes").HasKey(x => x.Guid);
            modelBuilder.Entity<OCHPCdrPeriod>().ToTable("OCHPCdrPeriods").HasKey(x => x.Guid);
            modelBuilder.Entity<OperatingTime>().ToTable("OperatingTimes").HasKey(x => x.Guid);
            modelBuilder.Entity<PaymentTransaction>().ToTable("PaymentTransactions").HasKey(x => x.Guid);
            modelBuilder.Entity<Product>().ToTable("Products").HasKey(x => x.Guid);
            modelBuilder.Entity<ProductPumpLink>().ToTable("ProductPumpLinks").HasKey(x => x.Guid);
            modelBuilder.Entity<ProductsHost>().ToTable("ProductsHosts").HasKey(x => x.Guid);
            modelBuilder.Entity<Pump>().ToTable("Pumps").HasKey(x => x.Guid);
            modelBuilder.Entity<Receipt>().ToTable("Receipts").HasKey(x => x.Guid);
            modelBuilder.Entity<RefreshAuthorization>().ToTable("RefreshAuthorizations").HasKey(x => x.Guid);
            modelBuilder.Entity<RegularHour>().ToTable("RegularHours").HasKey(x => x.Guid);
            modelBuilder.Entity<RolePermission>().ToTable("RolePermissions").HasKey(x => x.Guid);
            modelBuilder.Entity<ServiceStationMapping>().ToTable("ServiceStationMappings").HasKey(x => x.Guid);
            modelBuilder.Entity<Session>().ToTable("Sessions").HasKey(x => x.Guid);
            modelBuilder.Entity<SettingsForAdmin>().ToTable("SettingsForAdmins").HasKey(x => x.Guid);
            modelBuilder.Entity<Station>().ToTable("Stations").HasKey(x => x.Guid);
            modelBuilder.Entity<TWINTSession>().ToTable("TWINTSessions").HasKey(x => x.Guid);
            modelBuilder.Entity<Terminal>().ToTable("Terminals").HasKey(x => x.Guid);
            modelBuilder.Entity<ThirdParty>().ToTable("ThirdParties").HasKey(x => x.Guid);
            modelBuilder.Entity<Transaction>().ToTable("Transactions").HasKey(x => x.Guid);
            modelBuilder.Entity<TransactionActiveStatu>().ToTable("TransactionActiveStatus").HasKey(x => x.Guid);
            modelBuilder.Entity<TransactionCompletedStatu>().ToTable("TransactionCompletedStatus").HasKey(x => x.Guid);
            modelBuilder.Entity<TransactionNotFinalizedStatu>().ToTable("TransactionNotFinalizedStatus").HasKey(x => x.Guid);
            // The TransactionView view is keyed by Guid alone, unlike MixedTransactionsView above.
            modelBuilder.Entity<TransactionView>().ToTable("TransactionView").HasKey(x => x.Guid);
            modelBuilder.Entity<UniquePrice>().ToTable("UniquePrices").HasKey(x => x.Guid);
            modelBuilder.Entity<VIN>().ToTable("VINs").HasKey(x => x.Guid);
            modelBuilder.Entity<ValidityDatePrice>().ToTable("ValidityDatePrices").HasKey(x => x.Guid);
            modelBuilder.Entity<VehicleProductMapping>().ToTable("VehicleProductMappings").HasKey(x => x.Guid);
            modelBuilder.Entity<VeltatroPump>().ToTable("VeltatroPumps").HasKey(x => x.Guid);
            // Module and Permission have no set of their own; these lines still add them to the
            // model, so they are reached through ModulePermission's navigations, or through
            // Set<Module>() and Set<Permission>().
            modelBuilder.Entity<Module>().ToTable("Modules").HasKey(x => x.Guid);
            modelBuilder.Entity<Permission>().ToTable("Permissions").HasKey(x => x.Guid);
            // The relationships below describe existing foreign key columns. These first eight
            // fill a user's collections with rows whose string UserId equals the user's Id.
            // WithOptional means a row with a null UserId belongs to no user.
            modelBuilder.Entity<AspNetUser>().HasMany(x => x.AspNetUsers_Cards).WithOptional().HasForeignKey(x => x.UserId);
            modelBuilder.Entity<AspNetUser>().HasMany(x => x.FavoriteStations).WithOptional().HasForeignKey(x => x.UserId);
            modelBuilder.Entity<AspNetUser>().HasMany(x => x.PaymentTransactions).WithOptional().HasForeignKey(x => x.UserId);
            // Sessions point to their user through UserGuid rather than UserId, so UserGuid must
            // hold the user's Id value.
            modelBuilder.Entity<AspNetUser>().HasMany(x => x.Sessions).WithOptional().HasForeignKey(x => x.UserGuid);
            modelBuilder.Entity<AspNetUser>().HasMany(x => x.TransactionActiveStatus).WithOptional().HasForeignKey(x => x.UserId);
            modelBuilder.Entity<AspNetUser>().HasMany(x => x.TransactionCompletedStatus).WithOptional().HasForeignKey(x => x.UserId);
            modelBuilder.Entity<AspNetUser>().HasMany(x => x.TransactionNotFinalizedStatus).WithOptional().HasForeignKey(x => x.UserId);
            modelBuilder.Entity<AspNetUser>().HasMany(x => x.Transactions).WithOptional().HasForeignKey(x => x.UserId);
            // Required: CardGuid is a non-nullable Guid, so every user-card link must name an
            // existing card, and the card's AspNetUsers_Cards collection lists these links.
            modelBuilder.Entity<AspNetUsers_Cards>().HasRequired(x => x.Card).WithMany(x => x.AspNetUsers_Cards).HasForeignKey(x => x.CardGuid);
            // Optional because CardLayoutGuid is nullable: a null means the card has no layout,
            // and the layout's Cards collection is the inverse.
            modelBuilder.Entity<Card>().HasOptional(x => x.CardLayout).WithMany(x => x.Cards).HasForeignKey(x => x.CardLayoutGuid);
            // The foreign key CardSystemTypesID holds a CardSystemType's Guid; WithMany() with no
            // argument leaves CardSystemType without a collection of cards.
            modelBuilder.Entity<Card>().HasOptional(x => x.CardSystemType).WithMany().HasForeignKey(x => x.CardSystemTypesID);
            // Required: every card belongs to one mandator. Mandator has no card collection, so a
            // mandator's cards are found by querying Cards on MandatorGuid.
            modelBuilder.Entity<Card>().HasRequired(x => x.Mandator).WithMany().HasForeignKey(x => x.MandatorGuid);
            modelBuilder.Entity<CardLayout>().HasRequired(x => x.CardType).WithMany().HasForeignKey(x => x.CardTypesGuid);
            // Settings reach their layout through CardLayoutsGuid, which may be null, and a layout
            // lists its settings in CardLayoutSettings.
            modelBuilder.Entity<CardLayoutSetting>().HasOptional(x => x.CardLayout).WithMany(x => x.CardLayoutSettings).HasForeignKey(x => x.CardLayoutsGuid);
            modelBuilder.Entity<ChargePointConnector>().HasRequired(x => x.Connector).WithMany().HasForeignKey(x => x.ConnectorsGuid);
            // Configured from the principal side: a charging point owns its connector links, and
            // each link's ChargePointGuid must name an existing point.
            modelBuilder.Entity<ChargingPoint>().HasMany(x => x.ChargePointConnectors).WithRequired().HasForeignKey(x => x.ChargePointGuid);
            modelBuilder.Entity<MandatorFunction>().HasRequired(x => x.Function).WithMany().HasForeignKey(x => x.FunctionId);
            modelBuilder.Entity<ModulePermission>().HasRequired(x => x.Module).WithMany().HasForeignKey(x => x.ModuleGuid);
            modelBuilder.Entity<ModulePermission>().HasRequired(x => x.Permission).WithMany().HasForeignKey(x => x.PermissionGuid);
            modelBuilder.Entity<Product>().HasMany(x => x.VehicleProductMappings).WithRequired().HasForeignKey(x => x.ProductGuid);
            modelBuilder.Entity<ProductPumpLink>().HasRequired(x => x.Product).WithMany().HasForeignKey(x => x.ProductGuid);
            // The only relationship with cascading delete. Deleting a Pump also deletes those of
            // its ProductPumpLinks that the context already tracks.
            modelBuilder.Entity<ProductPumpLink>().HasRequired(x => x.Pump).WithMany(x => x.ProductPumpLinks).HasForeignKey(x => x.PumpGuid).WillCascadeOnDelete();
            modelBuilder.Entity<Pump>().HasOptional(x => x.Terminal).WithMany(x => x.Pumps).HasForeignKey(x => x.TerminalGuid);
            // RoleGuid may be null, leaving a role permission without a role, while its module
            // permission is always required.
            modelBuilder.Entity<RolePermission>().HasOptional(x => x.AspNetRole).WithMany(x => x.RolePermissions).HasForeignKey(x => x.RoleGuid);
            modelBuilder.Entity<RolePermission>().HasRequired(x => x.ModulePermission).WithMany().HasForeignKey(x => x.ModulePermissionGuid);
            // A station owns four required collections, and each child row's StationGuid must name
            // an existing station. With cascade off, deleting a station while such children are
            // tracked makes SaveChanges fail unless the children are deleted too.
            modelBuilder.Entity<Station>().HasMany(x => x.ArticleStationMappings).WithRequired().HasForeignKey(x => x.StationGuid);
            modelBuilder.Entity<Station>().HasMany(x => x.ChargingPoints).WithRequired().HasForeignKey(x => x.StationGuid);
            modelBuilder.Entity<Station>().HasMany(x => x.FavoriteStations).WithRequired().HasForeignKey(x => x.StationGuid);
            modelBuilder.Entity<Station>().HasMany(x => x.ServiceStationMappings).WithRequired().HasForeignKey(x => x.StationGuid);
            // A terminal may belong to no station; Pump to Terminal above works the same way
            // through TerminalGuid.
            modelBuilder.Entity<Terminal>().HasOptional(x => x.Station).WithMany(x => x.Terminals).HasForeignKey(x => x.StationGuid);
            // A transaction may name no terminal, while every VeltatroPump must name one.
            modelBuilder.Entity<Terminal>().HasMany(x => x.Transactions).WithOptional().HasForeignKey(x => x.TerminalGuid);
            modelBuilder.Entity<Terminal>().HasMany(x => x.VeltatroPumps).WithRequired().HasForeignKey(x => x.TerminalGuid);
            // A transaction may have no card; Card.Transactions is the inverse collection, filled
            // from this CardGuid.
            modelBuilder.Entity<Transaction>().HasOptional(x => x.Card).WithMany(x => x.Transactions).HasForeignKey(x => x.CardGuid);
            // Receipts require a transaction through TransactionGuid, so a receipt cannot be saved
            // without one.
            modelBuilder.Entity<Transaction>().HasMany(x => x.Receipts).WithRequired().HasForeignKey(x => x.TransactionGuid);
            // An active status row may refer to a card and to a transaction, each optionally, with
            // no collection back on either side.
            modelBuilder.Entity<TransactionActiveStatu>().HasOptional(x => x.Card).WithMany().HasForeignKey(x => x.CardGuid);
            modelBuilder.Entity<TransactionActiveStatu>().HasOptional(x => x.Transaction).WithMany().HasForeignKey(x => x.TransactionGuid);
            // Conventions are applied when the model is built, after this method returns, so
            // removing the cascade convention here still affects every relationship above. Only
            // the explicit WillCascadeOnDelete on ProductPumpLink keeps cascading.
            modelBuilder.Conventions.Remove<OneToManyCascadeDeleteConvention>();
            // Many-to-many with no navigation back from AspNetRole. EF reads and writes the
            // AspNetUserRoles table in schema public, with UserId naming the user and RoleId the
            // role. Adding a role to a user's AspNetRoles inserts one row there on SaveChanges.
            modelBuilder.Entity<AspNetUser>().HasMany(x => x.AspNetRoles).WithMany().Map(m => m.ToTable("AspNetUserRoles").MapLeftKey("UserId").MapRightKey("RoleId"));
        }
    }
}

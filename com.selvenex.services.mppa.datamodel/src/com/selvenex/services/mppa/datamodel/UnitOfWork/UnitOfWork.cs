/*
 * Sets up one MPPAEntities context for data access and hands out a typed repository for each
 * entity or view type, all built over that context. The constructor stores the context after
 * changing two of its database settings. Each property getter then creates its repository the
 * first time it is read and caches it in a private field, and Save commits whatever the context is
 * tracking. A caller's sequence is to construct the object with a context, read whichever
 * repository properties it needs, make changes through them, and call Save to write those changes
 * in one SaveChanges call. The stored context is the state every repository shares. The repository
 * fields only cache instances for this object.
 */
using com.selvenex.services.mppa.datamodel.Interfaces;
using com.selvenex.services.mppa.datamodel.Repositories;
using System;
using System.Data.Entity.Validation;

namespace com.selvenex.services.mppa.datamodel.UnitOfWork
{
    /// <summary>
    /// Gives access to all entity repositories over one shared MPPAEntities context. Every
    /// repository handed out by one instance tracks its changes in that same context, so a single
    /// Save call writes them together. Each repository is created at most once per UnitOfWork, on
    /// first access, and reused after that.
    /// </summary>
    public class UnitOfWork
    {
        /// <summary>
        /// The context is passed in by the caller and is never disposed here, so the caller
        /// controls its lifetime. Every repository built below receives this same instance.
        /// </summary>
        private MPPAEntities _context = null;
        /// <summary>
        /// Each repository field stays null until its property is read for the first time.
        /// Repositories that are never used are never constructed.
        /// </summary>
        private IRepository<Terminal> terminalRepository = null;
        /// <summary>
        /// This and the fields below are cache slots, one for each repository property. They are
        /// declared in a different order from the properties, which has no effect. Each field is
        /// read and assigned only inside its own property getter, so nothing else in the class
        /// resets it.
        /// </summary>
        private IRepository<Station> stationRepository = null;
        private IRepository<Product> productRepository = null;
        private IRepository<Pump> pumpRepository = null;
        private IRepository<ProductPumpLink> productPumpRepository = null;
        private IRepository<Mandator> mandatorRepository = null;
        /// <summary>
        /// Backs the UserRepository property, which is the first property declared even though this
        /// field sits further down. The getter fills it with a UserRepository instance.
        /// </summary>
        private IRepository<AspNetUser> userRepository = null;
        private IRepository<AspNetRole> aspNetRoleRepository = null;
        private IRepository<RolePermission> rolePermissionRepository = null;
        private IRepository<ModulePermission> modulePermissionRepository = null;
        private IRepository<CardType> cardTypeRepository = null;
        private IRepository<CardLayout> cardLayoutRepository = null;
        private IRepository<CardLayoutSetting> cardLayoutSettingRepository = null;
        private IRepository<Card> cardRepository = null;
        private IRepository<CardSystemType> cardSystemTypeRepository = null;
        private IRepository<CardImportHistory> cardImportHistoryRepository = null;
        private IRepository<ContactUsEmail> contactUsEmailRepository = null;
        private IRepository<Country> countryRepository = null;
        private IRepository<Receipt> receiptRepository = null;
        /// <summary>
        /// Backs TransactionRepository. The transaction status and view types below have fields of
        /// their own, so reading TransactionRepository constructs none of those repositories.
        /// </summary>
        private IRepository<Transaction> transactionRepository = null;
        /// <summary>
        /// Another field, transactionActiveStatusRepository, holds the same entity type. Each is
        /// backed by a different repository class and is filled independently, but both work on the
        /// one shared context.
        /// </summary>
        private IRepository<TransactionActiveStatu> activeTransactionStatusRepository = null;
        /// <summary>
        /// Filled by the TransactionNotFinalizedStatusRepository property with an instance of the
        /// class of the same name.
        /// </summary>
        private IRepository<TransactionNotFinalizedStatu> transactionNotFinalizedStatusRepository = null;
        private IRepository<Session> sessionRepository = null;
        private IRepository<FavoriteStation> favoriteStationRepository = null;
        private IRepository<Function> functionRepository = null;
        private IRepository<MandatorFunction> mandatorFunctionRepository = null;
        private IRepository<SettingsForAdmin> settingsForAdminRepository = null;
        /// <summary>
        /// Backs TransactionViewRepository. It and two other fields,
        /// mixedTransactionsViewRepository and electricalTransactionViewRepository, hold types with
        /// a View suffix, exposed through the same IRepository interface as the other types.
        /// </summary>
        private IRepository<TransactionView> transactionViewRepository = null;
        /// <summary>
        /// Backs the property named TransactionCompletedStatus, whose name lacks the Repository
        /// suffix that most other properties carry.
        /// </summary>
        private IRepository<TransactionCompletedStatu> transactionCompletedStatusRepository = null;
        /// <summary>
        /// Backs the PaymentTransaction property. The field name carries the Repository suffix but
        /// the property name does not.
        /// </summary>
        private IRepository<PaymentTransaction> paymentTransactionRepository = null;
        /// <summary>
        /// Backs the GroupCodeMapping property, which is also named without the Repository suffix.
        /// </summary>
        private IRepository<GroupCodeMapping> groupCodeMappingRepository = null;
        private IRepository<VeltatroPump> veltatroPumpRepository = null;
        private IRepository<UniquePrice> uniquePriceRepository = null;
        private IRepository<CardAlia> cardAliasRepository = null;
        private IRepository<Host> hostRepository = null;
        private IRepository<ProductsHost> productsHostRepository = null;
        private IRepository<MandatorProductLink> mandatorProductRepository = null;
        private IRepository<Device> deviceRepository = null;
        private IRepository<Notification> notificationRepository = null;
        private IRepository<RefreshAuthorization> refreshAuthorizationRepository = null;
        private IRepository<ClientSecret> clientSecretRepository = null;
        private IRepository<Currency> currencyRepository = null;
        private IRepository<ValidityDatePrice> validityDatePriceRepository = null;
        private IRepository<ThirdParty> thirdPartyRepository = null;
        private IRepository<MixedTransactionsView> mixedTransactionsViewRepository = null;
        /// <summary>
        /// Filled by the TransactionActiveStatusRepository property with an instance of the class
        /// of the same name.
        /// </summary>
        private IRepository<TransactionActiveStatu> transactionActiveStatusRepository = null;
        private IRepository<IMEI> imeiRepository = null;
        private IRepository<ArticleStationMapping> articleStationMappingRepository = null;
        private IRepository<ServiceStationMapping> serviceStationMappingRepository = null;
        private IRepository<VIN> vinRepository = null;
        private IRepository<VehicleProductMapping> vehicleProductMappingRepository = null;
        private IRepository<AspNetUsers_Cards> aspNetUsers_CardsRepository = null;
        private IRepository<RegularHour> regularHoursRepository = null;
        /// <summary>
        /// Backs ChargingPointConnectorsRepository. The property and class names use ChargingPoint
        /// and a plural, while the entity type is ChargePointConnector.
        /// </summary>
        private IRepository<ChargePointConnector> chargingPointConnectorRepository = null;
        private IRepository<Connector> connectorsRepository = null;
        private IRepository<ChargingPointChargingFacility> chargingPointChargingFacility = null;
        /// <summary>
        /// Like the field above it, this one is named without the Repository suffix. It backs
        /// ChargingFacilityRepository and holds an instance of the class of that name.
        /// </summary>
        private IRepository<ChargingFacility> chargingFacility = null;
        private IRepository<TWINTSession> twintSessionRepository = null;
        /// <summary>
        /// This field and cdrPeriodRepository hold repositories for OCHPCdrInfo and OCHPCdrPeriod.
        /// Their property names drop the OCHP prefix.
        /// </summary>
        private IRepository<OCHPCdrInfo> cdrInfoRepository = null;
        private IRepository<OCHPCdrPeriod> cdrPeriodRepository = null;
        private IRepository<ChargingPoint> chargingPointRepository = null;
        /// <summary>
        /// Backs ElectricalTransactionsViewRepository. The field and the class it holds,
        /// ElectricalTransactionViewRepository, use the singular Transaction, while the property
        /// name uses the plural.
        /// </summary>
        private IRepository<ElectricalTransactionsView> electricalTransactionViewRepository = null;
        /// <summary>
        /// The last cache slot. It backs OperatingTimeRepository, the final property before Save.
        /// </summary>
        private IRepository<OperatingTime> operatingTimeRepository = null;

        /// <summary>
        /// Requires a non-null context. Constructing a UnitOfWork already sends one SQL statement
        /// to the database, so it fails if the database cannot be reached.
        /// </summary>
        public UnitOfWork(MPPAEntities context)
        {
            // This limit applies to every command issued through this context, including queries
            // run by all the repositories. The value is in seconds, so a command may run for up to
            // 3 minutes before Entity Framework abandons it. It is set before the statement below,
            // so that statement is also covered by it.
            context.Database.CommandTimeout = 180;
            // The statement runs immediately on the context's connection. Under READ UNCOMMITTED,
            // reads in that session do not wait for other transactions' locks and can return rows
            // those transactions have not yet committed. A row read this way may later be rolled
            // back or changed by the other transaction.
            context.Database.ExecuteSqlCommand("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED");
            // The context is stored only after both settings above succeed. If either throws, no
            // UnitOfWork is created.
            _context = context;
        }

        /// <summary>
        /// All repository properties follow this pattern: create on the first read, then return the
        /// cached instance. None of the getters take a lock. An Entity Framework context must not
        /// be used from several threads at once, so confine each UnitOfWork to one thread.
        /// </summary>
        public IRepository<AspNetUser> UserRepository
        {
            get
            {
                // On the first read the field is null, so this branch runs. On every later read it
                // is skipped. If the UserRepository constructor throws, nothing is assigned, and
                // the next read tries construction again.
                if (this.userRepository == null)
                {
                    // The repository receives the context stored by the constructor. That context
                    // is never null here, because the constructor dereferences its argument before
                    // storing it.
                    this.userRepository = new UserRepository(_context);
                }
                // Returns the cached field, so two reads of UserRepository on one UnitOfWork give
                // the same object. A second UnitOfWork gives a different object, even over the
                // same context.
                return userRepository;
            }
        }


        /// <summary>
        /// Creates a TerminalRepository on first read. Its pending changes reach the database when
        /// Save runs on this UnitOfWork, or when SaveChanges is called on the shared context by
        /// whoever owns it.
        /// </summary>
        public IRepository<Terminal> TerminalRepository
        {
            get
            {
                if (this.terminalRepository == null)
                {
                    this.terminalRepository = new TerminalRepository(_context);
                }
                return terminalRepository;
            }
        }

        /// <summary>
        /// The class built here is StationsRepository, in the plural, while the field and property
        /// use the singular Station.
        /// </summary>
        public IRepository<Station> StationRepository
        {
            get
            {
                if (this.stationRepository == null)
                {
                    this.stationRepository = new StationsRepository(_context);
                }
                return stationRepository;
            }
        }

        /// <summary>
        /// Product entities come through this property. ProductPumpLink, MandatorProductLink and
        /// ProductsHost entities are served by their own properties, each with a separate cached
        /// instance.
        /// </summary>
        public IRepository<Product> ProductRepository
        {
            get
            {
                if (this.productRepository == null)
                {
                    this.productRepository = new ProductRepository(_context);
                }
                return productRepository;
            }
        }

        public IRepository<Pump> PumpRepository
        {
            get
            {
                if (this.pumpRepository == null)
                {
                    this.pumpRepository = new PumpRepository(_context);
                }
                return pumpRepository;
            }
        }

        /// <summary>
        /// The property and class are named ProductPumpRepository, while the entity type is
        /// ProductPumpLink.
        /// </summary>
        public IRepository<ProductPumpLink> ProductPumpRepository
        {
            get
            {
                if (this.productPumpRepository == null)
                {
                    this.productPumpRepository = new ProductPumpRepository(_context);
                }
                return productPumpRepository;
            }
        }

        public IRepository<Mandator> MandatorRepository
        {
            get
            {
                if (this.mandatorRepository == null)
                {
                    // Built only when MandatorRepository is first read. A caller that never reads
                    // it never causes a MandatorRepository to be constructed.
                    this.mandatorRepository = new MandatorRepository(_context);
                }
                return mandatorRepository;
            }
        }

        /// <summary>
        /// AspNetRoleRepository, UserRepository, RolePermissionRepository and
        /// ModulePermissionRepository all work on one context. Changes made through several of them
        /// are therefore committed together by one Save.
        /// </summary>
        public IRepository<AspNetRole> AspNetRoleRepository
        {
            get
            {
                if (this.aspNetRoleRepository == null)
                {
                    this.aspNetRoleRepository = new AspNetRoleRepository(_context);
                }
                return aspNetRoleRepository;
            }
        }


        public IRepository<RolePermission> RolePermissionRepository
        {
            get
            {
                if (this.rolePermissionRepository == null)
                {
                    this.rolePermissionRepository = new RolePermissionRepository(_context);
                }
                return rolePermissionRepository;
            }
        }

        public IRepository<ModulePermission> ModulePermissionRepository
        {
            get
            {
                if (this.modulePermissionRepository == null)
                {
                    this.modulePermissionRepository = new ModulePermissionRepository(_context);
                }
                return modulePermissionRepository;
            }
        }

        /// <summary>
        /// Each card-related property from here through CardImportHistoryRepository builds its own
        /// repository class of matching name. Reading one of them does not create the others.
        /// </summary>
        public IRepository<CardType> CardTypeRepository
        {
            get
            {
                if (this.cardTypeRepository == null)
                {
                    this.cardTypeRepository = new CardTypeRepository(_context);
                }
                return cardTypeRepository;
            }
        }

        public IRepository<CardLayout> CardLayoutRepository
        {
            get
            {
                if (this.cardLayoutRepository == null)
                {
                    this.cardLayoutRepository = new CardLayoutRepository(_context);
                }
                return cardLayoutRepository;
            }
        }

        public IRepository<CardLayoutSetting> CardLayoutSettingRepository
        {
            get
            {
                if (this.cardLayoutSettingRepository == null)
                {
                    this.cardLayoutSettingRepository = new CardLayoutSettingRepository(_context);
                }
                return cardLayoutSettingRepository;
            }
        }

        public IRepository<Card> CardRepository
        {
            get
            {
                if (this.cardRepository == null)
                {
                    this.cardRepository = new CardRepository(_context);
                }
                return cardRepository;
            }
        }

        public IRepository<CardSystemType> CardSystemTypeRepository
        {
            get
            {
                if (this.cardSystemTypeRepository == null)
                {
                    this.cardSystemTypeRepository = new CardSystemTypeRepository(_context);
                }
                return cardSystemTypeRepository;
            }
        }

        public IRepository<CardImportHistory> CardImportHistoryRepository
        {
            get
            {
                if (this.cardImportHistoryRepository == null)
                {
                    this.cardImportHistoryRepository = new CardImportHistoryRepository(_context);
                }
                return cardImportHistoryRepository;
            }
        }


        /// <summary>
        /// Created the same way as the others. A Country repository read before Save and the same
        /// property read after it are still the same object, because Save never clears the cache
        /// fields.
        /// </summary>
        public IRepository<Country> CountryRepository
        {
            get
            {
                if (this.countryRepository == null)
                {
                    this.countryRepository = new CountryRepository(_context);
                }
                return countryRepository;
            }
        }

        public IRepository<Receipt> ReceiptRepository
        {
            get
            {
                if (this.receiptRepository == null)
                {
                    this.receiptRepository = new ReceiptRepository(_context);
                }
                return receiptRepository;
            }
        }

        /// <summary>
        /// Transaction entities go through this property. The transaction status and view types
        /// each use a different property and a separate cached instance.
        /// </summary>
        public IRepository<Transaction> TransactionRepository
        {
            get
            {
                if (this.transactionRepository == null)
                {
                    this.transactionRepository = new TransactionRepository(_context);
                }
                return transactionRepository;
            }
        }

        /// <summary>
        /// Returns a different repository instance from TransactionActiveStatusRepository, although
        /// both serve TransactionActiveStatu entities. Since both use the shared context, an entity
        /// added through either one is saved by the same Save call.
        /// </summary>
        public IRepository<TransactionActiveStatu> ActiveTransactionStatusRepository
        {
            get
            {
                if (this.activeTransactionStatusRepository == null)
                {
                    // Builds the ActiveTransactionStatusRepository class, not the
                    // TransactionActiveStatusRepository class used further down. The result is
                    // stored only in activeTransactionStatusRepository.
                    this.activeTransactionStatusRepository = new ActiveTransactionStatusRepository(_context);
                }
                return activeTransactionStatusRepository;
            }
        }

        public IRepository<TransactionNotFinalizedStatu> TransactionNotFinalizedStatusRepository
        {
            get
            {
                if (this.transactionNotFinalizedStatusRepository == null)
                {
                    this.transactionNotFinalizedStatusRepository = new TransactionNotFinalizedStatusRepository(_context);
                }
                return transactionNotFinalizedStatusRepository;
            }
        }

        /// <summary>
        /// SessionRepository here and TWINTSessionRepository further down serve different entity
        /// types, Session and TWINTSession, through separate fields.
        /// </summary>
        public IRepository<Session> SessionRepository
        {
            get
            {
                if (this.sessionRepository == null)
                {
                    this.sessionRepository = new SessionRepository(_context);
                }
                return sessionRepository;
            }
        }

        /// <summary>
        /// The contactUsEmailRepository field is declared next to the card fields, but its property
        /// sits here among the session and station properties. Declaration order has no effect on
        /// behavior.
        /// </summary>
        public IRepository<ContactUsEmail> ContactUsEmailRepository
        {
            get
            {
                if (this.contactUsEmailRepository == null)
                {
                    this.contactUsEmailRepository = new ContactUsEmailRepository(_context);
                }
                return contactUsEmailRepository;
            }
        }

        public IRepository<FavoriteStation> FavoriteStationRepository
        {
            get
            {
                if (this.favoriteStationRepository == null)
                {
                    this.favoriteStationRepository = new FavoriteStationRepository(_context);
                }
                return favoriteStationRepository;
            }
        }

        public IRepository<Function> FunctionRepository
        {
            get
            {
                if (this.functionRepository == null)
                {
                    this.functionRepository = new FunctionRepository(_context);
                }
                return functionRepository;
            }
        }

        public IRepository<MandatorFunction> MandatorFunctionRepository
        {
            get
            {
                if (this.mandatorFunctionRepository == null)
                {
                    this.mandatorFunctionRepository = new MandatorFunctionRepository(_context);
                }
                return mandatorFunctionRepository;
            }
        }

        public IRepository<SettingsForAdmin> SettingsForAdminRepository
        {
            get
            {
                if (this.settingsForAdminRepository == null)
                {
                    this.settingsForAdminRepository = new SettingsForAdminRepository(_context);
                }
                return settingsForAdminRepository;
            }
        }

        /// <summary>
        /// TransactionViewRepository, MixedTransactionsViewRepository and
        /// ElectricalTransactionsViewRepository are three separate properties. Each is created and
        /// cached the same way as the entity repositories.
        /// </summary>
        public IRepository<TransactionView> TransactionViewRepository
        {
            get
            {
                if (this.transactionViewRepository == null)
                {
                    this.transactionViewRepository = new TransactionViewRepository(_context);
                }
                return transactionViewRepository;
            }
        }

        /// <summary>
        /// Despite its name, this property returns the repository for TransactionCompletedStatu
        /// entities and is lazily created like the others.
        /// </summary>
        public IRepository<TransactionCompletedStatu> TransactionCompletedStatus
        {
            get
            {
                if (this.transactionCompletedStatusRepository == null)
                {
                    // Builds TransactionCompletedStatusRepository, which callers reach through the
                    // property name TransactionCompletedStatus.
                    this.transactionCompletedStatusRepository = new TransactionCompletedStatusRepository(_context);
                }
                return transactionCompletedStatusRepository;
            }
        }

        /// <summary>
        /// Returns the PaymentTransaction repository, not an entity. It is created on first read
        /// like the other properties.
        /// </summary>
        public IRepository<PaymentTransaction> PaymentTransaction
        {
            get
            {
                if (this.paymentTransactionRepository == null)
                {
                    this.paymentTransactionRepository = new PaymentTransactionRepository(_context);
                }
                return paymentTransactionRepository;
            }
        }

        /// <summary>
        /// Returns the GroupCodeMapping repository, not an entity. It is created on first read like
        /// the other properties.
        /// </summary>
        public IRepository<GroupCodeMapping> GroupCodeMapping
        {
            get
            {
                if (this.groupCodeMappingRepository == null)
                {
                    this.groupCodeMappingRepository = new GroupCodeMappingRepository(_context);
                }
                return groupCodeMappingRepository;
            }
        }

        public IRepository<VeltatroPump> VeltatroPumpRepository
        {
            get
            {
                if (this.veltatroPumpRepository == null)
                {
                    this.veltatroPumpRepository = new VeltatroPumpRepository(_context);
                }
                return veltatroPumpRepository;
            }
        }

        public IRepository<UniquePrice> UniquePriceRepository
        {
            get
            {
                if (this.uniquePriceRepository == null)
                {
                    this.uniquePriceRepository = new UniquePriceRepository(_context);
                }
                return uniquePriceRepository;
            }
        }

        /// <summary>
        /// The entity type is CardAlia, while the property and the repository class use CardAlias.
        /// </summary>
        public IRepository<CardAlia> CardAliasRepository
        {
            get
            {
                if (this.cardAliasRepository == null)
                {
                    this.cardAliasRepository = new CardAliasRepository(_context);
                }
                return cardAliasRepository;
            }
        }

        public IRepository<Host> HostRepository
        {
            get
            {
                if (this.hostRepository == null)
                {
                    this.hostRepository = new HostRepository(_context);
                }
                return hostRepository;
            }
        }

        /// <summary>
        /// ProductsHostRepository and HostRepository above it hold separate instances for
        /// ProductsHost and Host. Reading one does not create the other.
        /// </summary>
        public IRepository<ProductsHost> ProductsHostRepository
        {
            get
            {
                if (this.productsHostRepository == null)
                {
                    this.productsHostRepository = new ProductsHostRepository(_context);
                }
                return productsHostRepository;
            }
        }

        public IRepository<MandatorProductLink> MandatorProductRepository
        {
            get
            {
                if (this.mandatorProductRepository == null)
                {
                    this.mandatorProductRepository = new MandatorProductRepository(_context);
                }
                return mandatorProductRepository;
            }
        }

        public IRepository<Device> DeviceRepository
        {
            get
            {
                if (this.deviceRepository == null)
                {
                    this.deviceRepository = new DeviceRepository(_context);
                }
                return deviceRepository;
            }
        }

        public IRepository<Notification> NotificationRepository
        {
            get
            {
                // A repository first read after a Save still uses the same context. Changes made
                // through it after that need another Save call.
                if (this.notificationRepository == null)
                {
                    this.notificationRepository = new NotificationRepository(_context);
                }
                return notificationRepository;
            }
        }

        public IRepository<RefreshAuthorization> RefreshAuthorizationRepository
        {
            get
            {
                if (this.refreshAuthorizationRepository == null)
                {
                    this.refreshAuthorizationRepository = new RefreshAuthorizationRepository(_context);
                }
                return refreshAuthorizationRepository;
            }
        }

        /// <summary>
        /// Like every other repository here, this one is given the whole context, not a restricted
        /// view of it. What it reads or writes depends on the ClientSecretRepository class.
        /// </summary>
        public IRepository<ClientSecret> ClientSecretRepository
        {
            get
            {
                if (this.clientSecretRepository == null)
                {
                    this.clientSecretRepository = new ClientSecretRepository(_context);
                }
                return clientSecretRepository;
            }
        }

        public IRepository<Currency> CurrencyRepository
        {
            get
            {
                if (this.currencyRepository == null)
                {
                    this.currencyRepository = new CurrencyRepository(_context);
                }
                return currencyRepository;
            }
        }

        /// <summary>
        /// Save does not reset the fields, so the same ValidityDatePriceRepository instance keeps
        /// being returned after a commit.
        /// </summary>
        public IRepository<ValidityDatePrice> ValidityDatePriceRepository
        {
            get
            {
                if (this.validityDatePriceRepository == null)
                {
                    this.validityDatePriceRepository = new ValidityDatePriceRepository(_context);
                }
                return validityDatePriceRepository;
            }
        }

        public IRepository<ThirdParty> ThirdPartyRepository
        {
            get
            {
                if (this.thirdPartyRepository == null)
                {
                    this.thirdPartyRepository = new ThirdPartyRepository(_context);
                }
                return thirdPartyRepository;
            }
        }

        /// <summary>
        /// Another view-typed repository, cached in mixedTransactionsViewRepository and created on
        /// first read like the rest.
        /// </summary>
        public IRepository<MixedTransactionsView> MixedTransactionsViewRepository
        {
            get
            {
                if (this.mixedTransactionsViewRepository == null)
                {
                    this.mixedTransactionsViewRepository = new MixedTransactionsViewRepository(_context);
                }
                return mixedTransactionsViewRepository;
            }
        }

        /// <summary>
        /// Served by the TransactionActiveStatusRepository class. This is separate from the
        /// ActiveTransactionStatusRepository property, which holds its own cached instance for the
        /// same entity type.
        /// </summary>
        public IRepository<TransactionActiveStatu> TransactionActiveStatusRepository
        {
            get
            {
                if (this.transactionActiveStatusRepository == null)
                {
                    // Builds the TransactionActiveStatusRepository class. Because its field is
                    // separate, the first read here creates a new repository even if
                    // ActiveTransactionStatusRepository has already been read.
                    this.transactionActiveStatusRepository = new TransactionActiveStatusRepository(_context);
                }
                return transactionActiveStatusRepository;
            }
        }

        /// <summary>
        /// The entity type is IMEI, while the property and class write it as Imei.
        /// </summary>
        public IRepository<IMEI> ImeiRepository
        {
            get
            {
                if (this.imeiRepository == null)
                {
                    this.imeiRepository = new ImeiRepository(_context);
                }
                return imeiRepository;
            }
        }

        public IRepository<ArticleStationMapping> ArticleStationMappingRepository
        {
            get
            {
                if (this.articleStationMappingRepository == null)
                {
                    this.articleStationMappingRepository = new ArticleStationMappingRepository(_context);
                }
                return articleStationMappingRepository;
            }
        }

        public IRepository<ServiceStationMapping> ServiceStationMappingRepository
        {
            get
            {
                if (this.serviceStationMappingRepository == null)
                {
                    this.serviceStationMappingRepository = new ServiceStationMappingRepository(_context);
                }
                return serviceStationMappingRepository;
            }
        }

        public IRepository<VehicleProductMapping> VehicleProductMappingRepository
        {
            get
            {
                if (this.vehicleProductMappingRepository == null)
                {
                    this.vehicleProductMappingRepository = new VehicleProductMappingRepository(_context);
                }
                return vehicleProductMappingRepository;
            }
        }

        /// <summary>
        /// The VIN property comes after VehicleProductMappingRepository even though its field is
        /// declared before that one. The order has no effect.
        /// </summary>
        public IRepository<VIN> VINRepository
        {
            get
            {
                if (this.vinRepository == null)
                {
                    this.vinRepository = new VINRepository(_context);
                }
                return vinRepository;
            }
        }

        public IRepository<AspNetUsers_Cards> AspNetUsers_CardsRepository
        {
            get
            {
                if (this.aspNetUsers_CardsRepository == null)
                {
                    this.aspNetUsers_CardsRepository = new AspNetUsers_CardsRepository(_context);
                }
                return aspNetUsers_CardsRepository;
            }
        }

        /// <summary>
        /// The property and class use the plural RegularHours, while the entity type is
        /// RegularHour.
        /// </summary>
        public IRepository<RegularHour> RegularHoursRepository
        {
            get
            {
                if (this.regularHoursRepository == null)
                {
                    this.regularHoursRepository = new RegularHoursRepository(_context);
                }
                return regularHoursRepository;
            }
        }

        public IRepository<ChargePointConnector> ChargingPointConnectorsRepository
        {
            get
            {
                if (this.chargingPointConnectorRepository == null)
                {
                    // Builds ChargingPointConnectorsRepository for ChargePointConnector entities.
                    // ConnectorsRepository below serves Connector entities through a separate
                    // instance.
                    this.chargingPointConnectorRepository = new ChargingPointConnectorsRepository(_context);
                }
                return chargingPointConnectorRepository;
            }
        }

        public IRepository<Connector> ConnectorsRepository
        {
            get
            {
                if (this.connectorsRepository == null)
                {
                    this.connectorsRepository = new ConnectorsRepository(_context);
                }
                return connectorsRepository;
            }
        }


        /// <summary>
        /// Unlike most other properties, the backing field here has no Repository suffix. The
        /// caching works the same way.
        /// </summary>
        public IRepository<ChargingPointChargingFacility> ChargingPointChargingFacilityRepository
        {
            get
            {
                if (this.chargingPointChargingFacility == null)
                {
                    this.chargingPointChargingFacility = new ChargingPointChargingFacilityRepository(_context);
                }
                // The getter's closing brace shares this line with the return. The getter behaves
                // the same as the others.
                return chargingPointChargingFacility; } 
        }

        public IRepository<ChargingFacility> ChargingFacilityRepository
        {
            get
            {
                if (this.chargingFacility == null)
                {
                    this.chargingFacility = new ChargingFacilityRepository(_context);
                }
                return chargingFacility;
            }
        }

        public IRepository<TWINTSession> TWINTSessionRepository
        {
            get
            {
                if (this.twintSessionRepository == null)
                {
                    // Created only on the first read of TWINTSessionRepository, and cached in
                    // twintSessionRepository for later reads on this UnitOfWork.
                    this.twintSessionRepository = new TWINTSessionRepository(_context);
                }
                return twintSessionRepository;
            }
        }

        public IRepository<OCHPCdrInfo> CdrInfoRepository
        {
            get
            {
                if (this.cdrInfoRepository == null)
                {
                    // Builds CdrInfoRepository for OCHPCdrInfo entities. CdrPeriodRepository below
                    // is a separate instance for OCHPCdrPeriod entities.
                    this.cdrInfoRepository = new CdrInfoRepository(_context);
                }
                return cdrInfoRepository;
            }
        }


        public IRepository<OCHPCdrPeriod> CdrPeriodRepository
        {
            get
            {
                if (this.cdrPeriodRepository == null)
                {
                    this.cdrPeriodRepository = new CdrPeriodRepository(_context);
                }
                return cdrPeriodRepository;
            }
        }

        public IRepository<ChargingPoint> ChargingPointRepository
        {
            get
            {
                if (this.chargingPointRepository == null)
                {
                    // ChargingPoint entities use this property. ChargingPointChargingFacility and
                    // ChargePointConnector entities have their own properties above.
                    this.chargingPointRepository = new ChargingPointRepository(_context);
                }
                return chargingPointRepository;
            }
        }

        public IRepository<ElectricalTransactionsView> ElectricalTransactionsViewRepository
        {
            get
            {
                if (this.electricalTransactionViewRepository == null)
                {
                    // The class name ElectricalTransactionViewRepository is singular, while the
                    // property name ElectricalTransactionsViewRepository is plural.
                    this.electricalTransactionViewRepository = new ElectricalTransactionViewRepository(_context);
                }

                return electricalTransactionViewRepository;
            }
        }


        public IRepository<OperatingTime> OperatingTimeRepository
        {
            get
            {
                if (this.operatingTimeRepository == null)
                {
                    // Cached like every other repository. Changes made through it are written only
                    // when Save, or SaveChanges on the context, runs.
                    this.operatingTimeRepository = new OperatingTimeRepository(_context);
                }
                return operatingTimeRepository;
            }
        }



        /// <summary>
        /// Writes every pending add, change and delete tracked by the shared context, whichever
        /// repository made it. Nothing a repository adds or removes reaches the database before
        /// this call.
        /// </summary>
        public void Save()
        {
            // Entity Framework wraps the writes of one SaveChanges call in a database transaction
            // when none is already active, so a failed statement leaves none of that call's
            // changes committed. SaveChanges returns a count of written entries, but Save is void
            // and drops it.
            try
            {
                // On failure, Entity Framework throws, for example DbEntityValidationException or
                // DbUpdateException. The tracked changes stay pending in the context, so calling
                // Save again retries the same set of changes.
                _context.SaveChanges();
                
            }
            catch (Exception)
            {

                // A bare throw rethrows the original exception with its stack trace intact.
                // Callers therefore see exactly the error raised by SaveChanges.
                throw;
            }
           

        }


    }
}

-- MPPA database schema for PostgreSQL: tables named after the MPPAEntities sets, columns after the
-- entity properties (quoted, as Entity Framework queries them), keys, foreign keys and the three views.

create table "ArticleStationMappings" (
    "Guid" uuid not null,
    "ArticleName" text,
    "StationGuid" uuid not null,
    primary key ("Guid")
);

create table "AspNetRoles" (
    "Id" text not null,
    "AccessLevel" integer not null,
    "IsGlobalAdmin" boolean not null,
    "IsSendEmail" boolean not null,
    "Name" text,
    "isAssigned" boolean not null,
    primary key ("Id")
);

create table "RolePermissions" (
    "Guid" uuid not null,
    "ModulePermissionGuid" uuid not null,
    "RoleGuid" text,
    primary key ("Guid")
);

create table "ModulePermissions" (
    "Guid" uuid not null,
    "ModuleGuid" uuid not null,
    "PermissionGuid" uuid not null,
    primary key ("Guid")
);

create table "Modules" (
    "Guid" uuid not null,
    "Name" text,
    primary key ("Guid")
);

create table "Permissions" (
    "Guid" uuid not null,
    "Name" text,
    primary key ("Guid")
);

create table "AspNetUsers" (
    "Id" text not null,
    "AccessFailedCount" integer not null,
    "AdditionalInfo" text,
    "AllowNotifications" boolean not null,
    "AutomaticLinking" boolean not null,
    "CardNumber" text,
    "Email" text,
    "FirstName" text,
    "ForgotPasswordCode" text,
    "ForgotPasswordExpiration" timestamp,
    "HasMobileAccess" boolean not null,
    "IsActive" boolean not null,
    "IsPSP" boolean,
    "LastAccessFailedDateUtc" timestamp,
    "LastLogin" timestamp not null,
    "LastName" text,
    "LastNewsCheck" timestamp,
    "LockoutEndDateUtc" timestamp,
    "MandatorGuid" uuid not null,
    "NumberOfCards" integer not null,
    "NumberOfSecondsLockedOut" integer,
    "PasswordHash" text,
    "PendingRegistration" boolean not null,
    "PhoneNumber" text,
    "RegistrationTime" timestamp,
    "SecurityStamp" text,
    "UserName" text,
    primary key ("Id")
);

create table "AspNetUsers_Cards" (
    "Guid" uuid not null,
    "CardGuid" uuid not null,
    "IsDefault" boolean not null,
    "UserId" text,
    primary key ("Guid")
);

create table "Cards" (
    "Guid" uuid not null,
    "CardCustomerNumber" text,
    "CardLayoutGuid" uuid,
    "CardSystemTypesID" uuid,
    "ContractId" text,
    "EvcoId" text,
    "ExpiryDate" timestamp,
    "IMEIGuid" uuid,
    "IsActive" boolean not null,
    "MandatorGuid" uuid not null,
    "Mileage" integer not null,
    "Number" text,
    "PAN" text,
    "ReleaseDate" timestamp,
    "RequestMileage" boolean not null,
    "RequestPIN" boolean not null,
    "Track" text,
    "VINGuid" uuid,
    "VehicleLicensePlate" text,
    primary key ("Guid")
);

create table "CardLayouts" (
    "Guid" uuid not null,
    "CardCustomer" text,
    "CardIssuer" text,
    "CardNumber" text,
    "CardTypesGuid" uuid not null,
    "CurrencyCode" text,
    "CurrencyValue" text,
    "Description" text,
    "GroupCode" text,
    "HostGuid" uuid,
    "Number" integer not null,
    "PreAuthAmount" numeric(18,4),
    primary key ("Guid")
);

create table "CardLayoutSettings" (
    "Guid" uuid not null,
    "CardLayoutsGuid" uuid,
    "Description" text,
    "Length" smallint,
    "Position" smallint,
    primary key ("Guid")
);

create table "CardTypes" (
    "Guid" uuid not null,
    "Description" text,
    primary key ("Guid")
);

create table "CardSystemTypes" (
    "Guid" uuid not null,
    "Description" text,
    "LastChangedByUser" text,
    "LastChangedDateTime" timestamp not null,
    "Number" text,
    primary key ("Guid")
);

create table "Mandators" (
    "Guid" uuid not null,
    "IsImport" boolean,
    "APIpasswordBlik" text,
    "APIusernameBlik" text,
    "Amount" numeric(18,4),
    "AssignUsersTimer" text,
    "ContactEmail" text,
    "CurrencyCode" text,
    "IsActive" boolean not null,
    "IsStationsImport" boolean,
    "MandatorCurrency" text,
    "MandatorLogo" text,
    "MerchantLogo" text,
    "MobileApplicationId" text,
    "Name" text,
    "NumberOfDecimals" text,
    "RegisterUserEmailBody" text,
    "RegisterUserEmailSubject" text,
    "RegistrationInProcessEmailBody" text,
    "RegistrationInProcessEmailSubject" text,
    "ReserveStationDistance" integer,
    "ShortName" text,
    "SmtpHost" text,
    "SmtpPassword" text,
    "SmtpPort" integer not null,
    "SmtpSender" text,
    "SmtpUsername" text,
    "TaxPercentage" numeric(18,4),
    "ThirdPartyCurrency" text,
    "Currency" text,
    "Description" text,
    "Street" text,
    "City" text,
    "ZipCode" text,
    "Email" text,
    "HBInterval" integer,
    "CountryGuid" uuid not null,
    "ChangePasswordEmailBody" text,
    "ChangePasswordEmailSubject" text,
    "APIurl" text,
    "CustomerId" text,
    "APIusername" text,
    "APIpassword" text,
    "RegistrationUsername" text,
    "ApplicationName" text,
    "DecreasingAmount" numeric(18,4),
    "HubjectContractId" text,
    "SupportEmails" text,
    "ElectricalOperatorIds" text,
    "TwintServiceAgentID" text,
    "IsPaymentPage" boolean not null,
    "CardImportServerPath" text,
    primary key ("Guid")
);

create table "Transactions" (
    "Guid" uuid not null,
    "CardGuid" uuid,
    "CardId" text,
    "CeWTransactionID" text,
    "ChargingPointGuid" uuid,
    "ConsumedEnergy" numeric(18,4),
    "Correlation_ID" text,
    "EncryptedPIN" text,
    "EndDateTime" timestamp,
    "ExternalCustomer" text,
    "GroupCode" text,
    "HubjectSessionId" text,
    "Information" text,
    "Odometer" text,
    "PaymentToken" text,
    "ProductCode" text,
    "ProductName" text,
    "ProductUnitMeasure" text,
    "ProductUnitPrice" numeric(18,4),
    "ProductVATAmount" text,
    "PumpNumber" integer,
    "Receipt" text,
    "StartDateTime" timestamp,
    "Status" text,
    "TWINTPairingId" text,
    "TerminalGuid" uuid,
    "TotalAmount" numeric(18,4),
    "TransactionMatchCode" text,
    "UserId" text,
    "WEATSessionID" text,
    "Currency" text,
    primary key ("Guid")
);

create table "Receipts" (
    "Guid" uuid not null,
    "TransactionGuid" uuid not null,
    primary key ("Guid")
);

create table "FavoriteStations" (
    "UserId" text not null,
    "StationGuid" uuid not null,
    "UserGuid" text,
    primary key ("UserId", "StationGuid")
);

create table "PaymentTransactions" (
    "Guid" uuid not null,
    "UserId" text,
    "MaskedNumber" text,
    "PaymentMeans" text,
    "TransactionGuid" uuid not null,
    primary key ("Guid")
);

create table "Sessions" (
    "Guid" uuid not null,
    "AID" text,
    "ComesFromWebsite" boolean not null,
    "CreationTime" timestamp not null,
    "DeviceIMEI" text,
    "ExpirationTime" timestamp not null,
    "HostName" text,
    "IsPSP" boolean,
    "Token" text,
    "UserGuid" text,
    primary key ("Guid")
);

create table "TransactionActiveStatus" (
    "Guid" uuid not null,
    "ThirdParty" text,
    "ActionCode" text,
    "CardAcceptorID" text,
    "CardGuid" uuid,
    "CardId" text,
    "CeWTransactionID" text,
    "EncryptedPIN" text,
    "HubjectSessionId" text,
    "Odometer" text,
    "PumpNumber" integer,
    "ReservePumpRequestTime" timestamp,
    "Status" text,
    "TWINTStartOrderStatus" text,
    "TransactionGuid" uuid,
    "TransactionMatchCode" text,
    "UserId" text,
    "WorkstationID" text,
    primary key ("Guid")
);

create table "TransactionCompletedStatus" (
    "Guid" uuid not null,
    "UserId" text,
    primary key ("Guid")
);

create table "TransactionNotFinalizedStatus" (
    "Guid" uuid not null,
    "UserId" text,
    "CardAcceptorID" text,
    "Status" text,
    "TransactionGuid" uuid not null,
    primary key ("Guid")
);

create table "CardAlias" (
    "Guid" uuid not null,
    "AliasId" text,
    "CountryCode" text,
    "DisplayText" text,
    "ExpMonth" integer not null,
    "ExpYear" integer not null,
    "HolderName" text,
    "IsDefault" boolean not null,
    "Lifetime" integer not null,
    "MaskedNumber" text,
    "Name" text,
    "PaymentMethod" text,
    "UserId" text,
    primary key ("Guid")
);

create table "CardImportHistories" (
    "Guid" uuid not null,
    "Date" timestamp not null,
    "ErrorMessage" text,
    "FileName" text,
    "MandatorGuid" uuid not null,
    "NumberOfCardsImported" text,
    "NumberOfExceptions" text,
    "NumberOfExistingCards" text,
    "NumbersOfCardsUpdated" text,
    "Status" text,
    primary key ("Guid")
);

create table "ChargePointConnectors" (
    "ChargePointGuid" uuid not null,
    "ConnectorsGuid" uuid not null,
    primary key ("ChargePointGuid", "ConnectorsGuid")
);

create table "Connectors" (
    "Guid" uuid not null,
    "ConnectorFormat" text,
    "ConnectorStandard" text,
    "ProviderName" text,
    primary key ("Guid")
);

create table "ChargingFacilities" (
    "Guid" uuid not null,
    "Amperage" integer,
    "ChargingModes" text,
    "Power" double precision,
    "PowerType" text,
    "Voltage" integer,
    primary key ("Guid")
);

create table "ChargingPointChargingFacilities" (
    "ChargingPointGuid" uuid not null,
    "ChargingFacilitiesGuid" uuid not null,
    primary key ("ChargingPointGuid", "ChargingFacilitiesGuid")
);

create table "ChargingPoints" (
    "Guid" uuid not null,
    "AuthenticationModes" text,
    "EvseId" text,
    "MajorStatus" text,
    "MinorStatus" text,
    "OpeningTimesGuid" uuid,
    "PaymentOptions" text,
    "ProviderName" text,
    "StationGuid" uuid not null,
    "Status" text,
    "TTL" timestamp,
    "maximumPower" double precision,
    "nominalVoltage" integer,
    primary key ("Guid")
);

create table "ClientSecrets" (
    "Guid" uuid not null,
    primary key ("Guid")
);

create table "ContactUsEmails" (
    "Guid" uuid not null,
    "FirstName" text,
    "LastName" text,
    "Email" text,
    "Message" text,
    "MobileApplicationId" text,
    "SentTo" text,
    "Date" timestamp not null,
    primary key ("Guid")
);

create table "Countries" (
    "Guid" uuid not null,
    "Name" text,
    primary key ("Guid")
);

create table "Currencies" (
    "Code" text not null,
    "Value" text,
    primary key ("Code")
);

create table "Devices" (
    "Guid" uuid not null,
    "OS" text,
    "Token" text,
    "UserGuid" text,
    primary key ("Guid")
);

create table "Functions" (
    "Id" integer generated by default as identity not null,
    "Category" text,
    "FunctionName" text,
    "IsMobileFunction" boolean,
    primary key ("Id")
);

create table "GroupCodeMappings" (
    "Guid" uuid not null,
    "ThirdParty" text,
    "Description" text,
    "GroupCode" text,
    "PaymentMethod" text,
    "Status" boolean not null,
    primary key ("Guid")
);

create table "Hosts" (
    "Guid" uuid not null,
    "BatchNumber" integer not null,
    "CertificateThumbprint" text,
    "ConnectionAttempts" integer,
    "ConnectionTimeOut" integer,
    "IP" text,
    "MerchantID" text,
    "Name" text,
    "Port" integer,
    "RequestAttempts" integer,
    "RequestResponseTimeOut" integer,
    "TerminalID" text,
    primary key ("Guid")
);

create table "IMEIs" (
    "Guid" uuid not null,
    "IMEIID" text,
    primary key ("Guid")
);

create table "MandatorFunctions" (
    "MandatorGuid" uuid not null,
    "FunctionId" integer not null,
    primary key ("MandatorGuid", "FunctionId")
);

create table "MandatorProductLinks" (
    "Guid" uuid not null,
    "MandatorCode" text,
    "MandatorGuid" uuid,
    "ProductHostGuid" uuid not null,
    primary key ("Guid")
);

create table "Notifications" (
    "Guid" uuid not null,
    "EndDate" timestamp,
    "HeaderText" text,
    "MandatorGuid" text,
    "MessageText" text,
    "MessageType" text,
    "StartDate" timestamp,
    "UserGuid" text,
    "UserName" text,
    primary key ("Guid")
);

create table "OCHPCdrInfoes" (
    "Guid" uuid not null,
    "Address" text,
    "ChargePointType" text,
    "City" text,
    "ConnectorFormat" text,
    "ConnectorStandard" text,
    "ContractId" text,
    "Duration" text,
    "EndDateTime" timestamp not null,
    "EvseId" text,
    "HouseNumber" text,
    "MaxSocketPower" text,
    "ZipCode" text,
    "Uploaded" boolean not null default false,
    primary key ("Guid")
);

create table "OCHPCdrPeriods" (
    "Guid" uuid not null,
    "BillingValueField" double precision,
    "CdrGuid" uuid not null,
    "Currency" text,
    primary key ("Guid")
);

create table "OperatingTimes" (
    "Guid" uuid not null,
    "twentyforseven" boolean not null,
    primary key ("Guid")
);

create table "ProductPumpLinks" (
    "Guid" uuid not null,
    "ProductGuid" uuid not null,
    "PumpGuid" uuid not null,
    "Sequence" integer,
    primary key ("Guid")
);

create table "Products" (
    "Guid" uuid not null,
    "AdditionalProductCode" integer,
    "AdditionalProductInfo" text,
    "ProductCode" text,
    "UnitMeasure" text,
    "UnitPrice" numeric(18,4),
    primary key ("Guid")
);

create table "VehicleProductMappings" (
    "Guid" uuid not null,
    "LogoVehicle" text,
    "ProductGuid" uuid not null,
    "VehicleType" text,
    "VideoPath" text,
    primary key ("Guid")
);

create table "Pumps" (
    "Guid" uuid not null,
    "PumpIdentifier" text,
    "PumpNumber" integer not null,
    "TerminalGuid" uuid,
    "TwintPumpQRCode" text,
    primary key ("Guid")
);

create table "Terminals" (
    "Guid" uuid not null,
    "CertificateThumbprint" text,
    "EnviromentInUse" text,
    "IsLoggedIn" boolean not null,
    "LogInTimeStamp" timestamp,
    "LogOffTimeStamp" timestamp,
    "PetroPointAccess" boolean,
    "SendPingMessage" boolean,
    "StationGuid" uuid,
    "WorkstationID" text,
    primary key ("Guid")
);

create table "Stations" (
    "Guid" uuid not null,
    "AboveSite" boolean not null,
    "CardAcceptorID" text,
    "ChargingStationID" text,
    "Email" text,
    "Fax" text,
    "GPSLat" numeric(18,4),
    "GPSLong" numeric(18,4),
    "IsActive" boolean not null,
    "MandatorGuid" uuid not null,
    "MerchantID" text,
    "Name" text,
    "Phone" text,
    "PopId" text,
    "PostCode" text,
    "Protocol" text,
    "ProviderLogo" text,
    "ProviderName" text,
    "StationGuid" uuid,
    "StationType" text,
    "Street1" text,
    "Street2" text,
    "TerminalID" text,
    "Town" text,
    "TwintStationQRCode" text,
    "UpdateSiteInfo" boolean not null,
    "VatNumber" text,
    "Country" text,
    primary key ("Guid")
);

create table "ServiceStationMappings" (
    "Guid" uuid not null,
    "ServiceName" text,
    "StationGuid" uuid not null,
    primary key ("Guid")
);

create table "VeltatroPumps" (
    "Guid" uuid not null,
    "TerminalGuid" uuid not null,
    "Mode" text,
    "PumpNo" integer,
    "State" text,
    primary key ("Guid")
);

create table "ProductsHosts" (
    "Guid" uuid not null,
    "Description" text,
    "HostCode" text,
    "HostGuid" uuid not null,
    primary key ("Guid")
);

create table "RefreshAuthorizations" (
    "Guid" uuid not null,
    primary key ("Guid")
);

create table "RegularHours" (
    "Guid" uuid not null,
    "ChargingPointGuid" uuid not null,
    "Is24Hours" boolean not null,
    "ProviderName" text,
    "WeekDaysAvailability" text,
    "periodBegin" text,
    "periodEnd" text,
    primary key ("Guid")
);

create table "SettingsForAdmins" (
    "Guid" uuid not null,
    "CarEWalletPassword" text,
    "CarEWalletUsername" text,
    "HubjectLogo" text,
    "SmartLabPassword" text,
    "SmartLabUserName" text,
    "SmartlabLogo" text,
    "TWINTPassword" text,
    "TWINTUsername" text,
    "Token" text,
    primary key ("Guid")
);

create table "ThirdParties" (
    "Guid" uuid not null,
    "APIUrl" text,
    "MobileApplicationId" text,
    "Password" text,
    "Username" text,
    primary key ("Guid")
);

create table "TWINTSessions" (
    "Guid" uuid not null,
    "CreationReceiptTime" timestamp not null,
    "CreationWebShopTime" timestamp not null,
    "ExpirationReceiptTime" timestamp not null,
    "ExpirationWebShopTime" timestamp not null,
    "PairingID" text,
    "ReceiptSessionID" text,
    "Token" text,
    "WebShopSessionID" text,
    primary key ("Guid")
);

create table "UniquePrices" (
    "Guid" uuid not null,
    "ActivationDateTime" timestamp not null,
    "ArticleCode" text,
    "ArticleNumber" text,
    "Description" text,
    "Number" integer not null,
    "Type" text,
    "UserId" text,
    "Value" numeric(18,4) not null,
    primary key ("Guid")
);

create table "ValidityDatePrices" (
    "Guid" uuid not null,
    "ExpiryDate" timestamp,
    "ExpiryTime" time,
    "ReleaseDate" timestamp,
    "ReleaseTime" time,
    "UniquePriceGuid" uuid not null,
    primary key ("Guid")
);

create table "VINs" (
    "Guid" uuid not null,
    "VinNumber" text,
    primary key ("Guid")
);

create table "AspNetUserRoles" (
    "UserId" text not null,
    "RoleId" text not null,
    primary key ("UserId", "RoleId")
);

alter table "RolePermissions" add foreign key ("RoleGuid") references "AspNetRoles" ("Id");
alter table "ModulePermissions" add foreign key ("ModuleGuid") references "Modules" ("Guid");
alter table "ModulePermissions" add foreign key ("PermissionGuid") references "Permissions" ("Guid");
alter table "RolePermissions" add foreign key ("ModulePermissionGuid") references "ModulePermissions" ("Guid");
alter table "AspNetUserRoles" add foreign key ("UserId") references "AspNetUsers" ("Id");
alter table "AspNetUserRoles" add foreign key ("RoleId") references "AspNetRoles" ("Id");
alter table "CardLayoutSettings" add foreign key ("CardLayoutsGuid") references "CardLayouts" ("Guid");
alter table "CardLayouts" add foreign key ("CardTypesGuid") references "CardTypes" ("Guid");
alter table "Cards" add foreign key ("CardLayoutGuid") references "CardLayouts" ("Guid");
alter table "Cards" add foreign key ("CardSystemTypesID") references "CardSystemTypes" ("Guid");
alter table "Cards" add foreign key ("MandatorGuid") references "Mandators" ("Guid");
alter table "Transactions" add foreign key ("CardGuid") references "Cards" ("Guid");
alter table "Receipts" add foreign key ("TransactionGuid") references "Transactions" ("Guid");
alter table "AspNetUsers_Cards" add foreign key ("CardGuid") references "Cards" ("Guid");
alter table "AspNetUsers_Cards" add foreign key ("UserId") references "AspNetUsers" ("Id");
alter table "FavoriteStations" add foreign key ("UserId") references "AspNetUsers" ("Id");
alter table "PaymentTransactions" add foreign key ("UserId") references "AspNetUsers" ("Id");
alter table "Sessions" add foreign key ("UserGuid") references "AspNetUsers" ("Id");
alter table "TransactionActiveStatus" add foreign key ("CardGuid") references "Cards" ("Guid");
alter table "TransactionActiveStatus" add foreign key ("TransactionGuid") references "Transactions" ("Guid");
alter table "TransactionActiveStatus" add foreign key ("UserId") references "AspNetUsers" ("Id");
alter table "TransactionCompletedStatus" add foreign key ("UserId") references "AspNetUsers" ("Id");
alter table "TransactionNotFinalizedStatus" add foreign key ("UserId") references "AspNetUsers" ("Id");
alter table "Transactions" add foreign key ("UserId") references "AspNetUsers" ("Id");
alter table "ChargePointConnectors" add foreign key ("ConnectorsGuid") references "Connectors" ("Guid");
alter table "ChargePointConnectors" add foreign key ("ChargePointGuid") references "ChargingPoints" ("Guid");
alter table "MandatorFunctions" add foreign key ("FunctionId") references "Functions" ("Id") on delete cascade;
alter table "VehicleProductMappings" add foreign key ("ProductGuid") references "Products" ("Guid");
alter table "ProductPumpLinks" add foreign key ("ProductGuid") references "Products" ("Guid");
alter table "ArticleStationMappings" add foreign key ("StationGuid") references "Stations" ("Guid");
alter table "ChargingPoints" add foreign key ("StationGuid") references "Stations" ("Guid");
alter table "FavoriteStations" add foreign key ("StationGuid") references "Stations" ("Guid");
alter table "ServiceStationMappings" add foreign key ("StationGuid") references "Stations" ("Guid");
alter table "Terminals" add foreign key ("StationGuid") references "Stations" ("Guid");
alter table "Transactions" add foreign key ("TerminalGuid") references "Terminals" ("Guid");
alter table "VeltatroPumps" add foreign key ("TerminalGuid") references "Terminals" ("Guid");
alter table "Pumps" add foreign key ("TerminalGuid") references "Terminals" ("Guid");
alter table "ProductPumpLinks" add foreign key ("PumpGuid") references "Pumps" ("Guid") on delete cascade;
create unique index on "AspNetUsers" ("UserName");
create unique index on "AspNetRoles" ("Name");

-- Fuel and charging transactions with their station (through the terminal, else the charging point), terminal and customer.
create view "TransactionView" as
select t."Guid", t."UserId", t."StartDateTime", s."Guid" as "StationGuid", t."TerminalGuid", s."MandatorGuid",
       s."Name", t."ProductCode", t."PumpNumber",
       coalesce(t."ConsumedEnergy", t."TotalAmount" / nullif(t."ProductUnitPrice", 0)) as "Quantity",
       t."TotalAmount", t."Currency", t."Status", nullif(concat_ws(' ', u."FirstName", u."LastName"), '') as "Customer",
       u."IsPSP", te."EnviromentInUse" as "Environment", t."ExternalCustomer", u."MandatorGuid" as "UserMandator"
from "Transactions" t
left join "Terminals" te on te."Guid" = t."TerminalGuid"
left join "ChargingPoints" cp on cp."Guid" = t."ChargingPointGuid"
left join "Stations" s on s."Guid" = coalesce(te."StationGuid", cp."StationGuid")
left join "AspNetUsers" u on u."Id" = t."UserId";

-- Finished transactions and the still active ones, told apart by TransactionType.
create view "MixedTransactionsView" as
select t."Guid", t."TerminalGuid", t."StartDateTime", s."Name", t."ProductCode", t."PumpNumber",
       coalesce(t."ConsumedEnergy", t."TotalAmount" / nullif(t."ProductUnitPrice", 0)) as "Quantity",
       t."TotalAmount", t."Currency", t."Status", nullif(concat_ws(' ', u."FirstName", u."LastName"), '') as "Customer",
       u."IsPSP", te."EnviromentInUse" as "Environment", u."MandatorGuid" as "UserMandator",
       'Transaction'::text as "TransactionType", t."Information" as "ErrorDescription"
from "Transactions" t
left join "Terminals" te on te."Guid" = t."TerminalGuid"
left join "Stations" s on s."Guid" = te."StationGuid"
left join "AspNetUsers" u on u."Id" = t."UserId"
union all
select a."Guid", te."Guid", a."ReservePumpRequestTime", s."Name", null::text, a."PumpNumber",
       null::numeric, null::numeric, null::text, a."Status", nullif(concat_ws(' ', u."FirstName", u."LastName"), ''),
       u."IsPSP", te."EnviromentInUse", u."MandatorGuid",
       'ActiveTransactionStatus'::text, a."ActionCode"
from "TransactionActiveStatus" a
left join "Stations" s on s."CardAcceptorID" = a."CardAcceptorID"
left join "Terminals" te on te."WorkstationID" = a."WorkstationID" and te."StationGuid" = s."Guid"
left join "AspNetUsers" u on u."Id" = a."UserId";

-- Charging transactions with their charging point's station.
create view "ElectricalTransactionsView" as
select t."Guid", t."UserId", t."StartDateTime", cp."StationGuid", t."ChargingPointGuid", s."Name",
       t."ProductName" as "Article", t."ConsumedEnergy" as "Quantity", t."Status",
       nullif(concat_ws(' ', u."FirstName", u."LastName"), '') as "Customer", t."ExternalCustomer",
       u."MandatorGuid"::text as "UserMandator"
from "Transactions" t
join "ChargingPoints" cp on cp."Guid" = t."ChargingPointGuid"
left join "Stations" s on s."Guid" = cp."StationGuid"
left join "AspNetUsers" u on u."Id" = t."UserId";

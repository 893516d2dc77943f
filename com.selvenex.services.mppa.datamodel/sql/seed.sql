-- Data that must exist before anyone can act: the module permissions and functions whose names the
-- code checks, the roles it names, one global-admin role holding every permission, one mandator and
-- one global-admin user. Load with psql, setting :admin_user and :admin_password_hash (the password
-- in UserClass.HashPassword's format, computed by scripts/db.sh from a setting).

insert into "Modules" ("Guid", "Name")
select gen_random_uuid(), m from unnest(array['Card layouts', 'Cards', 'ErroneousTransactions', 'Group Code Mapping',
    'Mandators', 'Messages', 'Prices', 'Reports', 'Stations', 'TaskList', 'User permissions', 'Users']) m;

insert into "Permissions" ("Guid", "Name")
select gen_random_uuid(), p from unnest(array['Add', 'Delete', 'Update', 'View']) p;

-- Module/permission pairs checked by the code, as "Module/Permission".
insert into "ModulePermissions" ("Guid", "ModuleGuid", "PermissionGuid")
select gen_random_uuid(), m."Guid", p."Guid"
from unnest(array['Card layouts/Add', 'Card layouts/Delete', 'Card layouts/Update', 'Card layouts/View',
    'Cards/Add', 'Cards/Delete', 'Cards/Update', 'Cards/View',
    'ErroneousTransactions/Delete', 'ErroneousTransactions/View',
    'Group Code Mapping/Add', 'Group Code Mapping/Delete', 'Group Code Mapping/Update', 'Group Code Mapping/View',
    'Mandators/Add', 'Mandators/Update', 'Mandators/View',
    'Messages/Add', 'Messages/Delete', 'Messages/Update', 'Messages/View',
    'Prices/View', 'Reports/View',
    'Stations/Add', 'Stations/Delete', 'Stations/Update', 'Stations/View',
    'TaskList/Delete', 'TaskList/View',
    'User permissions/Add', 'User permissions/Delete', 'User permissions/Update', 'User permissions/View',
    'Users/Add', 'Users/Delete', 'Users/Update', 'Users/View']) mp
join "Modules" m on m."Name" = split_part(mp, '/', 1)
join "Permissions" p on p."Name" = split_part(mp, '/', 2);

-- Functions checked by name (web functions: GetUserFunctions is called with isMobile false).
insert into "Functions" ("FunctionName", "Category", "IsMobileFunction")
select f, null, false from unnest(array['Transaction List', 'Charging Point', 'ChargingPointHubject', 'ErroneousTransactions',
    'Payment Service Provider (PSP)', 'CarEWallet', 'Link Cards Automatically', 'News', 'RYD Web Service Interface',
    'VELTATRO', 'Show PIN Request', 'PayLane', 'AutomaticLinkingCustomerNumber', 'PetroPoint IoT Cloud-All',
    'PetroPoint IoT Cloud-Individual', 'Send Ping Message-All', 'Send Ping Message-Individual']) f;

insert into "AspNetRoles" ("Id", "Name", "AccessLevel", "IsGlobalAdmin", "IsSendEmail", "isAssigned") values
    (gen_random_uuid()::text, 'Global Admin', 1, true, false, true),
    (gen_random_uuid()::text, 'M-Commerce', 2, false, false, false),
    (gen_random_uuid()::text, 'Customer', 3, false, false, false);

insert into "RolePermissions" ("Guid", "RoleGuid", "ModulePermissionGuid")
select gen_random_uuid(), r."Id", mp."Guid" from "AspNetRoles" r, "ModulePermissions" mp where r."Name" = 'Global Admin';

insert into "Countries" ("Guid", "Name") values (gen_random_uuid(), 'Switzerland');

-- Its mails go to the mail server of the settings (MPPA_SMTP_PORT, passed as :smtp_port); its Guid is the
-- Web.config appSetting MandatorGuid, the mandator of registrations without one (UserClass.RegisterCustomerNoMandator).
insert into "Mandators" ("Guid", "Name", "ShortName", "IsActive", "Amount", "NumberOfDecimals", "Currency", "SmtpHost", "SmtpPort", "SmtpSender", "CountryGuid", "IsPaymentPage",
    "ChangePasswordEmailSubject", "ChangePasswordEmailBody", "RegisterUserEmailSubject", "RegisterUserEmailBody",
    "RegistrationInProcessEmailSubject", "RegistrationInProcessEmailBody")
select '00000000-0000-0000-0000-000000000001', 'Admin', 'Admin', true, 0, '2', 'CHF', '127.0.0.1', :smtp_port, 'mppa@127.0.0.1', c."Guid", false,
    'Your password', '<p>%n% (%u%): %p%%l%%d%</p>', 'Welcome', '<p>%n% (%u%): %p%</p>',
    'Registration in process', '<p>%n%: your registration is being processed.</p>' from "Countries" c;

insert into "MandatorFunctions" ("MandatorGuid", "FunctionId")
select m."Guid", f."Id" from "Mandators" m, "Functions" f where m."Name" = 'Admin';

insert into "AspNetUsers" ("Id", "UserName", "Email", "PasswordHash", "SecurityStamp", "MandatorGuid", "IsActive",
    "AccessFailedCount", "AllowNotifications", "AutomaticLinking", "HasMobileAccess", "NumberOfCards",
    "PendingRegistration", "LastLogin", "RegistrationTime")
select gen_random_uuid()::text, :'admin_user', :'admin_user', :'admin_password_hash', gen_random_uuid()::text, m."Guid", true,
    0, false, false, false, 0, false, now(), now()
from "Mandators" m where m."Name" = 'Admin';

insert into "AspNetUserRoles" ("UserId", "RoleId")
select u."Id", r."Id" from "AspNetUsers" u, "AspNetRoles" r where u."UserName" = :'admin_user' and r."Name" = 'Global Admin';

-- Card system types the cards refer to (CardSystemTypeEnumType's values); no endpoint creates them.
insert into "CardSystemTypes" ("Guid", "Description", "Number", "LastChangedByUser", "LastChangedDateTime")
select gen_random_uuid(), t, n::text, 'seed', now() from unnest(array['VehicleCardA', 'DriverCardB', 'VehicleCardC',
    'DriverCardC', 'ManagementCard', 'ManualInput', 'PetroPoint', 'TechnicianCard', 'LoyaltyCard', 'SingleWashCard']) with ordinality s(t, n);

-- The single row of the integration settings (SettingsForAdmin); its RYD token is made on first read.
insert into "SettingsForAdmins" ("Guid") values (gen_random_uuid());

-- Currencies and further countries offered in the mandator forms; no endpoint creates them.
insert into "Currencies" ("Code", "Value") values ('CHF', 'Swiss franc'), ('EUR', 'Euro');
insert into "Countries" ("Guid", "Name") values (gen_random_uuid(), 'Austria'), (gen_random_uuid(), 'Germany');

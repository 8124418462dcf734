-- The tables the stored procedures use, in MariaDB's SQL. start.sh loads this folder in name
-- order into a fresh ShuttleMobile database.

CREATE TABLE Company (
  CompanyId_Pk INT AUTO_INCREMENT PRIMARY KEY,
  CompanyKey VARCHAR(100) NOT NULL,
  CompanyName VARCHAR(200) NOT NULL,
  Domain VARCHAR(200),
  TwilioNumber VARCHAR(30),
  BandWidth VARCHAR(30),
  -- Time zone of the company, as a tz database name (Usp_Get_Mobile_TimeZone).
  Identifier VARCHAR(100) NOT NULL DEFAULT 'UTC',
  DefaultQuoateTime INT NOT NULL DEFAULT 15,
  -- Minutes a finished party stays on the Gmap list.
  GMapSetting INT NOT NULL DEFAULT 30,
  -- Minutes of waiting after which a party is shown late.
  TimeWarn INT NOT NULL DEFAULT 20,
  -- The company's mail server (SendSmsEmail).
  Host VARCHAR(200),
  Port INT,
  UserName VARCHAR(200),
  Password VARCHAR(200),
  EnableSSL TINYINT(1) NOT NULL DEFAULT 0,
  Status INT NOT NULL DEFAULT 1
);

CREATE TABLE Role (
  RoleId_Pk INT AUTO_INCREMENT PRIMARY KEY,
  RoleName VARCHAR(100) NOT NULL,
  RoleCode VARCHAR(20) NOT NULL
);

CREATE TABLE Users (
  UserId_Pk INT AUTO_INCREMENT PRIMARY KEY,
  CompanyId_Fk INT NOT NULL,
  RoleId_Fk INT NOT NULL,
  UserName VARCHAR(100) NOT NULL,
  -- As UserAccountBal.EncrypttString stores it.
  Password VARCHAR(200) NOT NULL,
  FirstName VARCHAR(100) NOT NULL DEFAULT '',
  MiddleName VARCHAR(100) NOT NULL DEFAULT '',
  LastName VARCHAR(100) NOT NULL DEFAULT '',
  Email VARCHAR(200) NOT NULL DEFAULT '',
  Phone VARCHAR(30) NOT NULL DEFAULT '',
  DailCode VARCHAR(10) NOT NULL DEFAULT '',
  CanBeDriver INT NOT NULL DEFAULT 0,
  ShiftIn TINYINT(1) NOT NULL DEFAULT 0,
  mod_yn TINYINT(1) NOT NULL DEFAULT 0,
  -- 1 active, 0 inactive.
  Status INT NOT NULL DEFAULT 1,
  -- How the user takes notices: by mail, by text, by SMS, or by free SMS mail.
  EmailComm TINYINT(1) NOT NULL DEFAULT 0,
  Text TINYINT(1) NOT NULL DEFAULT 0,
  SMS TINYINT(1) NOT NULL DEFAULT 0,
  FreeSMSEmail VARCHAR(200) NOT NULL DEFAULT '',
  DeviceToken VARCHAR(300) NOT NULL DEFAULT '',
  DeviceType VARCHAR(30) NOT NULL DEFAULT '',
  VehicleImageId_Fk INT,
  LocationSetupId INT,
  CreatedBy VARCHAR(100) NOT NULL DEFAULT '',
  CreatedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  ModifiedBy VARCHAR(100),
  ModifiedDate DATETIME,
  UNIQUE KEY UserName_Company (CompanyId_Fk, UserName)
);

-- The rules a user may hold (RuleId_Pk 42 see assigned, 43 see unassigned, 44 see others', 45
-- direct drop-off, 52 remove, 53 edit) and which of them each user has.
CREATE TABLE Rule (
  RuleId_Pk INT PRIMARY KEY,
  Name VARCHAR(100) NOT NULL
);

CREATE TABLE UserRuleAccess (
  UserId_Fk INT NOT NULL,
  RuleId_Fk INT NOT NULL,
  Access TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (UserId_Fk, RuleId_Fk)
);

-- The payment options a company offers. Id is the option (55 account, 56 credit card, 57 cash,
-- 58 collect at pickup), the same for every company.
CREATE TABLE PaymentOption (
  Id INT NOT NULL,
  CompanyId_Fk INT NOT NULL,
  TypeId_Fk INT NOT NULL DEFAULT 0,
  Name VARCHAR(100) NOT NULL,
  -- 1 offered, 0 not offered.
  Status INT NOT NULL DEFAULT 1,
  CreatedBy VARCHAR(100) NOT NULL DEFAULT '',
  CreatedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  ModifiedBy VARCHAR(100),
  ModifiedDate DATETIME,
  PRIMARY KEY (CompanyId_Fk, Id)
);

-- Every position and event a driver's device reports (Usp_Mobile_DriverHistory).
CREATE TABLE DriverHistory (
  DriverHistoryId_Pk INT AUTO_INCREMENT PRIMARY KEY,
  CompanyId_Fk INT NOT NULL,
  UserId_Fk INT NOT NULL,
  PartyId_Fk INT NOT NULL DEFAULT -1,
  Longitude DOUBLE NOT NULL DEFAULT 0,
  Latitude DOUBLE NOT NULL DEFAULT 0,
  Message VARCHAR(500) NOT NULL DEFAULT '',
  RecordType VARCHAR(50) NOT NULL DEFAULT '',
  DeviceToken VARCHAR(300) NOT NULL DEFAULT '',
  Status TINYINT(1) NOT NULL DEFAULT 1,
  CreatedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

-- Written by Entity Framework (ExceptionDAL); the column names are the model's.
CREATE TABLE ExceptionLog (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  Message LONGTEXT,
  Source LONGTEXT,
  TargetSite LONGTEXT,
  StrackTrace LONGTEXT,
  File LONGTEXT,
  MethodName LONGTEXT,
  CreatedDate DATETIME
);

INSERT INTO Rule (RuleId_Pk, Name) VALUES
  (42, 'See Assigned Parties'), (43, 'See Unassigned Parties'), (44, 'See Other Drivers Parties'),
  (45, 'Direct Drop Off'), (52, 'Remove Parties'), (53, 'Edit Customer');

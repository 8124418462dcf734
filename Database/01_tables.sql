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

-- Locations: a category (Location, e.g. 'OTH' other, 'AIR' airport, 'HTL' hotel) holds the
-- places (SubLocation) parties are picked up from and dropped off at.
CREATE TABLE Location (
  LocationId_Pk INT AUTO_INCREMENT PRIMARY KEY,
  CompanyId_Fk INT NOT NULL,
  Name VARCHAR(200) NOT NULL,
  Code VARCHAR(20) NOT NULL,
  CatCode VARCHAR(20) NOT NULL DEFAULT '',
  Status INT NOT NULL DEFAULT 1,
  CreatedBy VARCHAR(100) NOT NULL DEFAULT '',
  CreatedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  ModifiedBy VARCHAR(100),
  ModifiedDate DATETIME
);

CREATE TABLE SubLocation (
  SubLocationId_Pk INT AUTO_INCREMENT PRIMARY KEY,
  LocationId_Fk INT NOT NULL,
  CompanyId_Fk INT NOT NULL,
  SubLocation VARCHAR(200) NOT NULL,
  SubLocationCategory VARCHAR(100) NOT NULL DEFAULT '',
  Code VARCHAR(20) NOT NULL DEFAULT '',
  Address VARCHAR(300) NOT NULL DEFAULT '',
  LPoint VARCHAR(100) NOT NULL DEFAULT '',
  Latitude VARCHAR(30) NOT NULL DEFAULT '',
  Longitude VARCHAR(30) NOT NULL DEFAULT '',
  Phone VARCHAR(30) NOT NULL DEFAULT '',
  Url VARCHAR(300) NOT NULL DEFAULT '',
  -- Pickup and drop-off notes for drivers.
  SubLocNotes VARCHAR(500) NOT NULL DEFAULT '',
  SubLocDropoffNotes VARCHAR(500) NOT NULL DEFAULT '',
  IsDefault TINYINT(1) NOT NULL DEFAULT 0,
  IsAirline TINYINT(1) NOT NULL DEFAULT 0,
  -- The path of an airline's flights in the flight tracker (navurl, navurl2 of a party).
  NavUrl VARCHAR(200) NOT NULL DEFAULT '',
  Status INT NOT NULL DEFAULT 1,
  CreatedBy VARCHAR(100) NOT NULL DEFAULT '',
  CreatedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  ModifiedBy VARCHAR(100),
  ModifiedDate DATETIME
);

CREATE TABLE PartyType (
  PartyTypeId_Pk INT PRIMARY KEY,
  Name VARCHAR(50) NOT NULL
);

-- A party's states; Activity is how lists name them.
CREATE TABLE PartyStatus (
  StatusId_Pk INT PRIMARY KEY,
  Name VARCHAR(50) NOT NULL,
  Activity VARCHAR(50) NOT NULL
);

-- A party: the guests moved together on one ride. Status: 4 will call, 5 picked up, 6 dropped
-- off, 7 active, 8 cancelled, 24 Gmap, 59 pending, 74 in transit with an other driver.
-- PartyTypeId_Fk: 11 dispatch, 12 reservation. DriverId_Fk: -1 unassigned, -2 any available,
-- -3 an other (outside) driver, else the driver's UserId_Pk. PaymentOption: 55 account,
-- 56 credit card, 57 cash, 58 collect at pickup, -1 complimentary.
CREATE TABLE Party (
  PartyId_Pk INT AUTO_INCREMENT PRIMARY KEY,
  CompanyId_Fk INT NOT NULL,
  PartyTypeId_Fk INT NOT NULL DEFAULT 11,
  Code VARCHAR(50) NOT NULL,
  CommonId VARCHAR(50) NOT NULL DEFAULT '',
  Status INT NOT NULL DEFAULT 7,
  InTransit TINYINT(1) NOT NULL DEFAULT 0,
  DriverId_Fk INT NOT NULL DEFAULT -1,
  OtherDriverName VARCHAR(100) NOT NULL DEFAULT '',
  OtherDriverDescription VARCHAR(300) NOT NULL DEFAULT '',
  FirstName VARCHAR(100) NOT NULL DEFAULT '',
  LastName VARCHAR(100) NOT NULL DEFAULT '',
  PhoneNumber VARCHAR(30) NOT NULL DEFAULT '',
  -- The country of the phone number, as an id of App_Data/CountryDailCodes.xml.
  DailCode VARCHAR(10) NOT NULL DEFAULT '1',
  NoPhone TINYINT(1) NOT NULL DEFAULT 0,
  AlternatePhone VARCHAR(30) NOT NULL DEFAULT '',
  Email VARCHAR(200) NOT NULL DEFAULT '',
  RoomNumber VARCHAR(30) NOT NULL DEFAULT '',
  AdultCount INT NOT NULL DEFAULT 1,
  ChildCount INT NOT NULL DEFAULT 0,
  -- Reservation date and time; for a dispatch party, when it was taken.
  Booking_Date DATETIME NOT NULL,
  QuotedWait INT,
  FromId INT NOT NULL,
  ToId INT NOT NULL,
  Direction VARCHAR(30) NOT NULL DEFAULT '',
  RecordType VARCHAR(30) NOT NULL DEFAULT 'Pickup',
  TransportationType VARCHAR(50) NOT NULL DEFAULT '',
  PaymentOption INT NOT NULL DEFAULT 58,
  AccountRefNumber VARCHAR(50) NOT NULL DEFAULT '',
  TripCharge DECIMAL(10,2) NOT NULL DEFAULT 0,
  Tax DECIMAL(10,2) NOT NULL DEFAULT 0,
  ServiceFee DECIMAL(10,2) NOT NULL DEFAULT 0,
  Gratuiaty DECIMAL(10,2) NOT NULL DEFAULT 0,
  AddlGratuiaty DECIMAL(10,2) NOT NULL DEFAULT 0,
  luggagecost DECIMAL(10,2) NOT NULL DEFAULT 0,
  TotalCharge DECIMAL(10,2) NOT NULL DEFAULT 0,
  Notes VARCHAR(1000) NOT NULL DEFAULT '',
  ExternalNotes VARCHAR(1000) NOT NULL DEFAULT '',
  FlightNUmber VARCHAR(30) NOT NULL DEFAULT '',
  FlightNumberDeparture VARCHAR(30) NOT NULL DEFAULT '',
  VIP TINYINT(1) NOT NULL DEFAULT 0,
  WheelChair TINYINT(1) NOT NULL DEFAULT 0,
  BabySeat TINYINT(1) NOT NULL DEFAULT 0,
  Pet TINYINT(1) NOT NULL DEFAULT 0,
  PartySMS TINYINT(1) NOT NULL DEFAULT 1,
  SMSProvider VARCHAR(30) NOT NULL DEFAULT '',
  ParkingType VARCHAR(100) NOT NULL DEFAULT '',
  PickedupTime DATETIME,
  DroppedOffTime DATETIME,
  -- When the party went to Gmap (status 24).
  GmapTime DATETIME,
  CreatedBy VARCHAR(100) NOT NULL DEFAULT '',
  CreatedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  ModifiedBy VARCHAR(100),
  ModifiedDate DATETIME,
  KEY Party_Company (CompanyId_Fk, Status)
);

-- Every change to a party (Usp_CreatePartyHistory, Usp_Insert_Tx_Party_History).
CREATE TABLE PartyHistory (
  PartyHistoryId_Pk INT AUTO_INCREMENT PRIMARY KEY,
  CompanyId_Fk INT NOT NULL,
  PartyId_Fk INT NOT NULL,
  Options VARCHAR(100) NOT NULL DEFAULT '',
  FieldName VARCHAR(100) NOT NULL DEFAULT '',
  OldValue VARCHAR(1000) NOT NULL DEFAULT '',
  NewValue VARCHAR(1000) NOT NULL DEFAULT '',
  Message VARCHAR(1000) NOT NULL DEFAULT '',
  UserName VARCHAR(100) NOT NULL DEFAULT '',
  Longitude VARCHAR(30) NOT NULL DEFAULT '',
  Latitude VARCHAR(30) NOT NULL DEFAULT '',
  CreatedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

-- The icons a company marks parties with, and which party has which.
CREATE TABLE IconList (
  IconList_PK INT AUTO_INCREMENT PRIMARY KEY,
  CompanyId_Fk INT NOT NULL,
  Name VARCHAR(100) NOT NULL,
  Image VARCHAR(200) NOT NULL
);

CREATE TABLE PartyIcon (
  PartyIconId_Pk INT AUTO_INCREMENT PRIMARY KEY,
  PartyId_Fk INT NOT NULL,
  IconId INT NOT NULL
);

-- The ready messages a driver can send with one button (USP_Mobile_Get_Messages_ByType).
CREATE TABLE ButtonMessage (
  ButtonMessageId_Pk INT AUTO_INCREMENT PRIMARY KEY,
  CompanyId_Fk INT NOT NULL,
  Code VARCHAR(20) NOT NULL DEFAULT '',
  MessageType VARCHAR(30) NOT NULL DEFAULT 'BUTTON',
  ButtonText VARCHAR(100) NOT NULL,
  Message VARCHAR(1000) NOT NULL,
  TypeId INT NOT NULL DEFAULT 0,
  Status INT NOT NULL DEFAULT 0
);

-- A company's notice templates, by type (Usp_GetNotificationByType): 15 party assigned to the
-- driver, 16 driver assigned to the guest, 18 party taken from the driver, 82 cancelled, …
-- Placeholders such as ::p:: are filled by Helper.
CREATE TABLE Notification (
  NotificationId_Pk INT AUTO_INCREMENT PRIMARY KEY,
  CompanyId_Fk INT NOT NULL,
  TypeId INT NOT NULL,
  Message VARCHAR(2000) NOT NULL DEFAULT '',
  EmailSubject VARCHAR(200) NOT NULL DEFAULT ''
);

-- Every text and mail sent (Usp_Mobile_InsertMessageLog); the columns of ShuttleQDAL.TX_Message.
CREATE TABLE TX_Message (
  MessageId_Pk INT AUTO_INCREMENT PRIMARY KEY,
  `From` VARCHAR(200) NOT NULL DEFAULT '',
  `To` VARCHAR(200) NOT NULL DEFAULT '',
  Message VARCHAR(2000) NOT NULL DEFAULT '',
  ReceiverId_Fk INT,
  PartyId_Fk INT,
  Status INT NOT NULL DEFAULT 1,
  CreatedBy VARCHAR(100) NOT NULL DEFAULT '',
  CreatedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  ModifiedBy VARCHAR(100),
  ModifiedDate DATETIME,
  IsRead TINYINT(1) NOT NULL DEFAULT 0,
  identifier VARCHAR(50) NOT NULL DEFAULT '',
  companyId INT NOT NULL,
  CommunicationType VARCHAR(20) NOT NULL DEFAULT '',
  ActionType VARCHAR(30) NOT NULL DEFAULT '',
  -- 160-character parts of a text.
  Segment INT NOT NULL DEFAULT 1
);

-- The packages a company buys and what each allows. A company's text messages are limited by
-- the 'Texting' feature of its current package; without one no text goes out.
CREATE TABLE Package (
  PackageId_Pk INT AUTO_INCREMENT PRIMARY KEY,
  Name VARCHAR(100) NOT NULL
);

CREATE TABLE PackageFeature (
  PackageFeatureId_Pk INT AUTO_INCREMENT PRIMARY KEY,
  PackageId_Fk INT NOT NULL,
  FeatureName VARCHAR(100) NOT NULL,
  -- The usage counter the feature is measured by (USP_INCR_USERS_PKG_COUNT1), e.g. TEXT_COUNT.
  FeatureType VARCHAR(50) NOT NULL,
  Allowed INT NOT NULL
);

CREATE TABLE CompanyPackage (
  CompanyPackageId_Pk INT AUTO_INCREMENT PRIMARY KEY,
  CompanyId_Fk INT NOT NULL,
  PackageId_Fk INT NOT NULL,
  StartDate DATETIME NOT NULL,
  EndDate DATETIME NOT NULL
);

CREATE TABLE CompanyFeatureUsage (
  CompanyId_Fk INT NOT NULL,
  FeatureType VARCHAR(50) NOT NULL,
  Used INT NOT NULL DEFAULT 0,
  PRIMARY KEY (CompanyId_Fk, FeatureType)
);

INSERT INTO PartyType (PartyTypeId_Pk, Name) VALUES (11, 'Dispatch'), (12, 'Reservation');
INSERT INTO PartyStatus (StatusId_Pk, Name, Activity) VALUES
  (4, 'Will Call', 'WILLCALL'), (5, 'Picked Up', 'PICKEDUP'), (6, 'Dropped Off', 'DROPPEDOFF'),
  (7, 'Active', 'ACTIVE'), (8, 'Removed', 'CANCELLED'), (24, 'Gmap', 'GMAP'), (54, 'Deleted', 'DELETED'),
  (59, 'Pending', 'PENDING'), (74, 'In Transit', 'INTRANSIT');

-- A company's settings for outside services by type, e.g. 'Stripe': first the public key, then
-- the secret key (USP_Mobile_AppSettings).
CREATE TABLE AppSettings (
  AppSettingId_Pk INT AUTO_INCREMENT PRIMARY KEY,
  CompanyId_Fk INT NOT NULL,
  Type VARCHAR(50) NOT NULL,
  Name VARCHAR(100) NOT NULL,
  Value VARCHAR(300) NOT NULL
);

-- A card payment taken for a party or a parking permit.
CREATE TABLE PaymentDetails (
  PaymentDetailsId_Pk INT AUTO_INCREMENT PRIMARY KEY,
  CompanyId_Fk INT NOT NULL,
  PartyId_Fk INT NOT NULL DEFAULT 0,
  ParkingId INT NOT NULL DEFAULT 0,
  PaymentOptionId INT NOT NULL,
  Amount DECIMAL(10,2) NOT NULL,
  FirstName VARCHAR(100) NOT NULL DEFAULT '',
  LastName VARCHAR(100) NOT NULL DEFAULT '',
  Phone VARCHAR(30) NOT NULL DEFAULT '',
  Email VARCHAR(200) NOT NULL DEFAULT '',
  CardNumber VARCHAR(30) NOT NULL DEFAULT '',
  ChargeId VARCHAR(100) NOT NULL DEFAULT '',
  CommonId VARCHAR(50) NOT NULL DEFAULT '',
  CreatedBy VARCHAR(100) NOT NULL DEFAULT '',
  CreatedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

-- Every payment recorded for a party (RecordType R reservation, D dispatch) or a parking
-- permit (P).
CREATE TABLE PaymentTransactionHistory (
  PaymentTransactionId_Pk INT AUTO_INCREMENT PRIMARY KEY,
  CompanyId_Fk INT NOT NULL,
  PartyId_Fk INT NOT NULL DEFAULT 0,
  ParkingId INT NOT NULL DEFAULT 0,
  OperatedBy VARCHAR(100) NOT NULL DEFAULT '',
  RecordType VARCHAR(10) NOT NULL DEFAULT '',
  PaymentOption VARCHAR(50) NOT NULL DEFAULT '',
  PaymentOptionId INT NOT NULL,
  AccountRefNumber VARCHAR(50) NOT NULL DEFAULT '',
  discounttype VARCHAR(50) NOT NULL DEFAULT '',
  OriginalCharge DECIMAL(10,2) NOT NULL DEFAULT 0,
  luggagecost DECIMAL(10,2) NOT NULL DEFAULT 0,
  taxAmount DECIMAL(10,2) NOT NULL DEFAULT 0,
  ServiceTaxAmount DECIMAL(10,2) NOT NULL DEFAULT 0,
  Gratuiaty DECIMAL(10,2) NOT NULL DEFAULT 0,
  PassengerCost DECIMAL(10,2) NOT NULL DEFAULT 0,
  AddlGratuiaty DECIMAL(10,2) NOT NULL DEFAULT 0,
  CreatedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

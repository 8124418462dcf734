-- Parking permits: the cars a company parks for its guests, with the parking types (the
-- "packages" the apps offer), the lots of each type, vehicle makes and models, the saved
-- parking filters, and the procedures of the parking operations.

-- A parking type (package) of a company, with its rate: CostTypeId 1 per day, 2 per hour,
-- 3 flat.
CREATE TABLE ParkingType (
  ParkingTypeId_Pk INT AUTO_INCREMENT PRIMARY KEY,
  CompanyId_Fk INT NOT NULL,
  Name VARCHAR(100) NOT NULL,
  Code VARCHAR(20) NOT NULL DEFAULT '',
  Cost DECIMAL(10,2) NOT NULL DEFAULT 0,
  CostTypeId INT NOT NULL DEFAULT 1,
  -- 1 offered, 0 not offered.
  Status INT NOT NULL DEFAULT 1,
  CreatedBy VARCHAR(100) NOT NULL DEFAULT '',
  CreatedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

-- A parking lot (location) and the parking type it serves.
CREATE TABLE ParkingLot (
  ParkingLotId_Pk INT AUTO_INCREMENT PRIMARY KEY,
  CompanyId_Fk INT NOT NULL,
  ParkingTypeId_Fk INT NOT NULL,
  Name VARCHAR(200) NOT NULL,
  Status INT NOT NULL DEFAULT 1,
  CreatedBy VARCHAR(100) NOT NULL DEFAULT '',
  CreatedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

-- Vehicle makes and models, the same for every company.
CREATE TABLE VehicleMake (
  MakeId_Pk INT AUTO_INCREMENT PRIMARY KEY,
  Name VARCHAR(100) NOT NULL,
  Status INT NOT NULL DEFAULT 1
);

CREATE TABLE VehicleModel (
  ModelId_Pk INT AUTO_INCREMENT PRIMARY KEY,
  MakeId_Fk INT NOT NULL,
  Name VARCHAR(100) NOT NULL,
  Status INT NOT NULL DEFAULT 1
);

-- A parking permit: one guest's car parked from FromDate to ToDate. Status is a party status:
-- 7 active, 4 will call, 6 checked out, 8 cancelled, 54 deleted. PaymentOptionId: 55 account,
-- 56 credit card, 57 cash, 58 collect at pickup, -1 complimentary. The barcode on the guest's
-- ticket finds the permit. Permit ids start at 1000000000, apart from party ids: the payment
-- code hands a permit id to Usp_Insert_Tx_Party_History, which takes party ids too.
CREATE TABLE ParkingPermit (
  ParkingPermitId_Pk INT AUTO_INCREMENT PRIMARY KEY,
  CompanyId_Fk INT NOT NULL,
  ParkingTypeId_Fk INT NOT NULL,
  ParkingLotId_Fk INT,
  Barcode VARCHAR(100) NOT NULL,
  CommonId VARCHAR(50) NOT NULL DEFAULT '',
  -- The hotel folio or confirmation number.
  FolioNo VARCHAR(50) NOT NULL DEFAULT '',
  FromDate DATETIME NOT NULL,
  ToDate DATETIME NOT NULL,
  Status INT NOT NULL DEFAULT 7,
  FirstName VARCHAR(100) NOT NULL DEFAULT '',
  LastName VARCHAR(100) NOT NULL DEFAULT '',
  Email VARCHAR(200) NOT NULL DEFAULT '',
  Phone VARCHAR(30) NOT NULL DEFAULT '',
  DailCode VARCHAR(10) NOT NULL DEFAULT '1',
  AdultCount INT NOT NULL DEFAULT 1,
  ChildCount INT NOT NULL DEFAULT 0,
  LuggageCount INT NOT NULL DEFAULT 0,
  TransportTypeId INT NOT NULL DEFAULT 0,
  -- The car: IsVehicleDetails is set once make, model, colour or tag are given.
  IsVehicleDetails TINYINT(1) NOT NULL DEFAULT 0,
  Make VARCHAR(100) NOT NULL DEFAULT '',
  Model VARCHAR(100) NOT NULL DEFAULT '',
  Color VARCHAR(50) NOT NULL DEFAULT '',
  TagNumber VARCHAR(30) NOT NULL DEFAULT '',
  KeyTagNumber VARCHAR(30) NOT NULL DEFAULT '',
  ParkingSpaceNo VARCHAR(30) NOT NULL DEFAULT '',
  -- Notes the guest sees, and notes for staff only.
  Notes VARCHAR(1000) NOT NULL DEFAULT '',
  InternalNotes VARCHAR(1000) NOT NULL DEFAULT '',
  -- Set when the ticket has been scanned.
  Checkscan TINYINT(1) NOT NULL DEFAULT 0,
  PaymentOptionId INT NOT NULL DEFAULT 58,
  AccountRefNumber VARCHAR(50) NOT NULL DEFAULT '',
  -- The parking charge, then what is added to it and taken off it, and the total.
  ParkingCharge DECIMAL(10,2) NOT NULL DEFAULT 0,
  taxAmount DECIMAL(10,2) NOT NULL DEFAULT 0,
  ServiceTaxAmount DECIMAL(10,2) NOT NULL DEFAULT 0,
  luggagecost DECIMAL(10,2) NOT NULL DEFAULT 0,
  passengercost DECIMAL(10,2) NOT NULL DEFAULT 0,
  discounttype INT NOT NULL DEFAULT 0,
  discountamount DECIMAL(10,2) NOT NULL DEFAULT 0,
  couponCode VARCHAR(50) NOT NULL DEFAULT '',
  couponAmount DECIMAL(10,2) NOT NULL DEFAULT 0,
  TotalCharge DECIMAL(10,2) NOT NULL DEFAULT 0,
  CreatedBy VARCHAR(100) NOT NULL DEFAULT '',
  CreatedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  ModifiedBy VARCHAR(100),
  ModifiedDate DATETIME,
  UNIQUE KEY Permit_Barcode (CompanyId_Fk, Barcode)
) AUTO_INCREMENT = 1000000000;

-- Every change to a permit: bulk updates, cancels and deletes, and payments
-- (Usp_Insert_Tx_Party_History).
CREATE TABLE ParkingHistory (
  ParkingHistoryId_Pk INT AUTO_INCREMENT PRIMARY KEY,
  CompanyId_Fk INT NOT NULL,
  ParkingPermitId_Fk INT NOT NULL,
  Options VARCHAR(100) NOT NULL DEFAULT '',
  FieldName VARCHAR(100) NOT NULL DEFAULT '',
  OldValue VARCHAR(1000) NOT NULL DEFAULT '',
  NewValue VARCHAR(1000) NOT NULL DEFAULT '',
  Message VARCHAR(1000) NOT NULL DEFAULT '',
  UserName VARCHAR(100) NOT NULL DEFAULT '',
  CreatedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

-- A user's saved parking filter: which permits (active, cancelled, will call) the list shows.
CREATE TABLE ParkingFilterLookUp (
  ParkingFilterId_Pk INT AUTO_INCREMENT PRIMARY KEY,
  CompanyId_Fk INT NOT NULL,
  Userid_Fk INT NOT NULL,
  FilterName VARCHAR(100) NOT NULL,
  Active TINYINT(1) NOT NULL DEFAULT 0,
  Cancel TINYINT(1) NOT NULL DEFAULT 0,
  WillCall TINYINT(1) NOT NULL DEFAULT 0,
  CreatedBy VARCHAR(100) NOT NULL DEFAULT '',
  CreatedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  ModifiedBy VARCHAR(100),
  ModifiedDate DATETIME,
  UNIQUE KEY Filter_Name (CompanyId_Fk, Userid_Fk, FilterName)
);

INSERT INTO VehicleMake (MakeId_Pk, Name) VALUES (1, 'Toyota'), (2, 'Honda'), (3, 'Ford'), (4, 'Chevrolet');
INSERT INTO VehicleModel (MakeId_Fk, Name) VALUES
  (1, 'Camry'), (1, 'Corolla'), (2, 'Accord'), (2, 'Civic'), (3, 'F-150'), (3, 'Focus'), (4, 'Malibu'), (4, 'Tahoe');

-- vw_ParkingPermit: one row per permit in the shape the permit lists and look-ups read, with its
-- type, lot, status and payment option named, its length of stay in days and hours, and the
-- parking charge under the names the callers read it by.
CREATE VIEW vw_ParkingPermit AS
SELECT p.ParkingPermitId_Pk AS ParkingPermitId, p.ParkingPermitId_Pk, p.CompanyId_Fk AS CompanyId, p.Barcode, p.CommonId,
       p.FolioNo, p.FromDate, p.ToDate, p.Status, COALESCE(ps.Activity, '') AS Activity, COALESCE(ps.Name, '') AS ParkingStatus,
       p.FirstName, p.LastName, p.Email, p.Phone, p.DailCode,
       p.AdultCount AS adultCount, p.ChildCount AS childCount, p.AdultCount + p.ChildCount AS Size,
       p.LuggageCount AS luggageCount, p.TransportTypeId,
       p.IsVehicleDetails AS IsVechileDetails, p.Make, p.Model, p.Color, p.TagNumber, p.KeyTagNumber AS keyTagNumber,
       p.ParkingSpaceNo, p.Notes, p.InternalNotes, p.Checkscan,
       p.ParkingTypeId_Fk AS ParkingTypeId, COALESCE(t.Name, '') AS ParkingTypeName,
       COALESCE(t.Cost, 0) AS Cost, COALESCE(t.CostTypeId, 0) AS CostTypeId,
       CASE t.CostTypeId WHEN 1 THEN 'Per Day' WHEN 2 THEN 'Per Hour' WHEN 3 THEN 'Flat' ELSE '' END AS CostTypeName,
       COALESCE(p.ParkingLotId_Fk, 0) AS ParkingLocationId, COALESCE(l.Name, '') AS LocationName,
       p.PaymentOptionId,
       CASE p.PaymentOptionId WHEN 56 THEN 'Credit' WHEN 57 THEN 'Cash' WHEN 58 THEN 'Collect@PickUp'
            WHEN -1 THEN 'COMPLIMENTARY' ELSE 'Account' END AS PaymentOption,
       p.AccountRefNumber,
       p.ParkingCharge AS Charged, p.ParkingCharge AS Charge, p.ParkingCharge AS parkingcost,
       p.taxAmount, p.ServiceTaxAmount, p.luggagecost, p.passengercost, p.discounttype, p.discountamount,
       p.couponCode, p.couponAmount, p.TotalCharge,
       TIMESTAMPDIFF(HOUR, p.FromDate, p.ToDate) DIV 24 AS TDays, TIMESTAMPDIFF(HOUR, p.FromDate, p.ToDate) MOD 24 AS THours,
       CONCAT(TIMESTAMPDIFF(HOUR, p.FromDate, p.ToDate) DIV 24, 'D ', TIMESTAMPDIFF(HOUR, p.FromDate, p.ToDate) MOD 24, 'H') AS TotalDays,
       CAST(DATEDIFF(p.ToDate, p.FromDate) AS CHAR) AS ParkingDays,
       p.CreatedBy, p.CreatedDate, COALESCE(p.ModifiedBy, '') AS ModifiedBy, COALESCE(p.ModifiedDate, p.CreatedDate) AS ModifiedDate
  FROM ParkingPermit p
  LEFT JOIN ParkingType t ON t.ParkingTypeId_Pk = p.ParkingTypeId_Fk
  LEFT JOIN ParkingLot l ON l.ParkingLotId_Pk = p.ParkingLotId_Fk
  LEFT JOIN PartyStatus ps ON ps.StatusId_Pk = p.Status;

DELIMITER $$

-- The company's permits between two dates, then respcode. CommandType CHECKIN takes the permits
-- parked in within the dates, CHECKOUT those leaving within them, anything else those parked at
-- any time between them. An end date without a time takes in that whole day. FilterQry is a
-- list of statuses (e.g. '7,54'); empty takes every status.
CREATE PROCEDURE USP_Mobile_GetParkingPermitsBetweenDates(IN CompanyID INT, IN StartDate VARCHAR(50), IN EndDate VARCHAR(50), IN CommandType VARCHAR(30), IN CompanyKey VARCHAR(100), IN FilterQry VARCHAR(500))
BEGIN
  DECLARE v_valid INT DEFAULT (SELECT COUNT(*) FROM Company c WHERE c.CompanyId_Pk = CompanyID AND c.CompanyKey = CompanyKey);
  DECLARE v_start DATETIME;
  DECLARE v_end DATETIME;
  DECLARE v_type VARCHAR(30) DEFAULT UPPER(COALESCE(CommandType, ''));
  DECLARE v_statuses VARCHAR(500) DEFAULT REPLACE(COALESCE(FilterQry, ''), ' ', '');
  SET v_start = Fn_ClientDate(StartDate);
  SET v_end = Fn_ClientDate(EndDate);
  IF LOCATE(':', COALESCE(EndDate, '')) = 0 THEN
    SET v_end = v_end + INTERVAL 1 DAY - INTERVAL 1 SECOND;
  END IF;
  SELECT v.* FROM vw_ParkingPermit v
   WHERE v_valid = 1 AND v_start IS NOT NULL AND v_end IS NOT NULL AND v.CompanyId = CompanyID
     AND (v_statuses = '' OR FIND_IN_SET(v.Status, v_statuses))
     AND CASE v_type WHEN 'CHECKIN' THEN v.FromDate BETWEEN v_start AND v_end
                     WHEN 'CHECKOUT' THEN v.ToDate BETWEEN v_start AND v_end
                     ELSE v.FromDate <= v_end AND v.ToDate >= v_start END
   ORDER BY v.FromDate, v.ParkingPermitId;
  IF v_valid = 0 THEN
    SELECT 103 AS respcode, 'Invalid company key' AS description;
  ELSEIF v_start IS NULL OR v_end IS NULL THEN
    SELECT 104 AS respcode, 'Invalid date' AS description;
  ELSE
    SELECT 1 AS respcode, 'Success' AS description;
  END IF;
END$$

-- The permit whose ticket barcode is scanned, with respcode and description in its row.
-- DriverId is the scanning driver.
CREATE PROCEDURE USP_Mobile_GET_ParkingInfoBy_Barcode(IN CompanyID INT, IN Code VARCHAR(100), IN CompanyKey VARCHAR(100), IN DriverId INT)
BEGIN
  IF NOT EXISTS (SELECT 1 FROM Company c WHERE c.CompanyId_Pk = CompanyID AND c.CompanyKey = CompanyKey) THEN
    SELECT 103 AS respcode, 'Invalid company key' AS description;
  ELSEIF NOT EXISTS (SELECT 1 FROM ParkingPermit p WHERE p.CompanyId_Fk = CompanyID AND p.Barcode = Code) THEN
    SELECT 105 AS respcode, 'No parking permit found with this code' AS description;
  ELSE
    SELECT 1 AS respcode, 'Success' AS description, v.*
      FROM vw_ParkingPermit v WHERE v.CompanyId = CompanyID AND v.Barcode = Code;
  END IF;
END$$

-- The permit of a barcode, for the payment operations; no row for a wrong key or code.
CREATE PROCEDURE USP_Mobile_GETParkingInfoByBarcode(IN CompanyId INT, IN Code VARCHAR(100), IN CompanyKey VARCHAR(100))
BEGIN
  SELECT v.* FROM vw_ParkingPermit v JOIN Company c ON c.CompanyId_Pk = v.CompanyId
   WHERE v.CompanyId = CompanyId AND c.CompanyKey = CompanyKey AND v.Barcode = Code;
END$$

-- The listed permits (ids separated by commas); none for a wrong key.
CREATE PROCEDURE USP_Mobile_GetParkingPermitsByIds(IN CompanyId INT, IN Ids VARCHAR(4000), IN CompanyKey VARCHAR(100))
BEGIN
  SELECT v.* FROM vw_ParkingPermit v JOIN Company c ON c.CompanyId_Pk = v.CompanyId
   WHERE v.CompanyId = CompanyId AND c.CompanyKey = CompanyKey AND FIND_IN_SET(v.ParkingPermitId, REPLACE(Ids, ' ', ''))
   ORDER BY v.ParkingPermitId;
END$$

-- The parking types (packages) the company offers.
CREATE PROCEDURE USP_Mobile_Get_Parkingpackages(IN CompanyId INT)
BEGIN
  SELECT t.ParkingTypeId_Pk, t.Name, t.Code, t.Status, t.Cost, t.CostTypeId
    FROM ParkingType t WHERE t.CompanyId_Fk = CompanyId AND t.Status = 1
    ORDER BY t.Name;
END$$

-- The open lots of a parking type.
CREATE PROCEDURE Usp_Mobile_GetParkingLocationsByParkingPackage(IN ParkingPackageId INT)
BEGIN
  SELECT l.ParkingLotId_Pk, l.ParkingTypeId_Fk AS ParkingPackageId_Fk, l.Name AS ParkingLocationName, t.Name AS ParkingPackageName
    FROM ParkingLot l JOIN ParkingType t ON t.ParkingTypeId_Pk = l.ParkingTypeId_Fk
    WHERE l.ParkingTypeId_Fk = ParkingPackageId AND l.Status = 1
    ORDER BY l.Name;
END$$

-- Vehicle makes and models. CommandType MAKEBYMAKENAME and MODELBYMODELNAME look a make or a
-- model up by its Name; otherwise a MakeId lists the models of that make, and no MakeId lists
-- the makes. Only makes and models in use (Status 1) come back.
CREATE PROCEDURE Usp_Mobile_GetvehicleMakeModel(IN CommandType VARCHAR(30), IN MakeId INT, IN Name VARCHAR(100))
BEGIN
  DECLARE v_type VARCHAR(30) DEFAULT UPPER(COALESCE(CommandType, ''));
  IF v_type = 'MAKEBYMAKENAME' THEN
    SELECT m.MakeId_Pk, m.Name, m.Status FROM VehicleMake m WHERE m.Name = TRIM(Name) AND m.Status = 1;
  ELSEIF v_type = 'MODELBYMODELNAME' THEN
    SELECT o.ModelId_Pk, o.MakeId_Fk, o.Name, o.Status FROM VehicleModel o WHERE o.Name = TRIM(Name) AND o.Status = 1;
  ELSEIF MakeId IS NOT NULL THEN
    SELECT o.ModelId_Pk, o.MakeId_Fk, o.Name, o.Status FROM VehicleModel o
     WHERE o.MakeId_Fk = MakeId AND o.Status = 1 ORDER BY o.Name;
  ELSE
    SELECT m.MakeId_Pk, m.Name, m.Status FROM VehicleMake m WHERE m.Status = 1 ORDER BY m.Name;
  END IF;
END$$

-- Gives the listed permits (ids separated by commas) of the company whose key is given the
-- values sent; a value not sent (NULL) is kept. A parking type or lot is taken only when it is
-- one of the company's; an unparsable date is kept. The vehicle (make, model, colour, tag) goes
-- together. Each changed permit gets a history row.
CREATE PROCEDURE USP_Mobile_BulkUpdate_Parkings(IN CompanyID INT, IN ParkingIds VARCHAR(4000), IN ParkingTypeId VARCHAR(20), IN ParkingLocId VARCHAR(20),
    IN fromDate VARCHAR(50), IN ToDate VARCHAR(50), IN keytag VARCHAR(30), IN ParkingSpace VARCHAR(30), IN ConfirmationNo VARCHAR(50),
    IN InternalNotes VARCHAR(1000), IN ExternalNotes VARCHAR(1000), IN CarMake VARCHAR(100), IN carModel VARCHAR(100), IN CarColor VARCHAR(50),
    IN CarTagNumber VARCHAR(30), IN ModifiedBy VARCHAR(100), IN CompanyKey VARCHAR(100))
BEGIN
  DECLARE v_ids VARCHAR(4000) DEFAULT REPLACE(COALESCE(ParkingIds, ''), ' ', '');
  DECLARE v_type INT;
  DECLARE v_lot INT;
  DECLARE v_from DATETIME;
  DECLARE v_to DATETIME;
  SET v_from = Fn_ClientDate(fromDate);
  SET v_to = Fn_ClientDate(ToDate);
  SET v_type = (SELECT t.ParkingTypeId_Pk FROM ParkingType t WHERE t.CompanyId_Fk = CompanyID AND t.ParkingTypeId_Pk = ParkingTypeId);
  SET v_lot = (SELECT l.ParkingLotId_Pk FROM ParkingLot l WHERE l.CompanyId_Fk = CompanyID AND l.ParkingLotId_Pk = ParkingLocId);
  IF NOT EXISTS (SELECT 1 FROM Company c WHERE c.CompanyId_Pk = CompanyID AND c.CompanyKey = CompanyKey) THEN
    SELECT 103 AS respcode, 'Invalid company key' AS description;
  ELSEIF NOT EXISTS (SELECT 1 FROM ParkingPermit p WHERE p.CompanyId_Fk = CompanyID AND FIND_IN_SET(p.ParkingPermitId_Pk, v_ids)) THEN
    SELECT 105 AS respcode, 'No parking permit found' AS description;
  ELSE
    UPDATE ParkingPermit p
       SET p.ParkingTypeId_Fk = COALESCE(v_type, p.ParkingTypeId_Fk),
           p.ParkingLotId_Fk = COALESCE(v_lot, p.ParkingLotId_Fk),
           p.FromDate = COALESCE(v_from, p.FromDate),
           p.ToDate = COALESCE(v_to, p.ToDate),
           p.KeyTagNumber = COALESCE(keytag, p.KeyTagNumber),
           p.ParkingSpaceNo = COALESCE(ParkingSpace, p.ParkingSpaceNo),
           p.FolioNo = COALESCE(ConfirmationNo, p.FolioNo),
           p.InternalNotes = COALESCE(InternalNotes, p.InternalNotes),
           p.Notes = COALESCE(ExternalNotes, p.Notes),
           p.Make = COALESCE(CarMake, p.Make),
           p.Model = COALESCE(carModel, p.Model),
           p.Color = COALESCE(CarColor, p.Color),
           p.TagNumber = COALESCE(CarTagNumber, p.TagNumber),
           p.IsVehicleDetails = IF(CONCAT(COALESCE(CarMake, ''), COALESCE(carModel, ''), COALESCE(CarColor, ''), COALESCE(CarTagNumber, '')) <> '', 1, p.IsVehicleDetails),
           p.ModifiedBy = ModifiedBy, p.ModifiedDate = NOW()
     WHERE p.CompanyId_Fk = CompanyID AND FIND_IN_SET(p.ParkingPermitId_Pk, v_ids);
    INSERT INTO ParkingHistory (CompanyId_Fk, ParkingPermitId_Fk, Options, FieldName, Message, UserName)
      SELECT p.CompanyId_Fk, p.ParkingPermitId_Pk, 'BulkUpdate', 'Bulk Update', 'Parking bulk update', COALESCE(ModifiedBy, '')
        FROM ParkingPermit p WHERE p.CompanyId_Fk = CompanyID AND FIND_IN_SET(p.ParkingPermitId_Pk, v_ids);
    SELECT 1 AS respcode, 'Parking permits updated' AS description;
  END IF;
END$$

-- Cancels (status 8) or deletes (status 54) the listed permits (ids separated by commas) of the
-- company whose key is given; CommandType names the change in the permits' history.
CREATE PROCEDURE USP_Mobile_CancelOrDeleteParkings(IN ParkingIds VARCHAR(4000), IN CompanyID INT, IN Status INT, IN UserName VARCHAR(100), IN CommandType VARCHAR(30), IN CompanyKey VARCHAR(100))
BEGIN
  DECLARE v_ids VARCHAR(4000) DEFAULT REPLACE(COALESCE(ParkingIds, ''), ' ', '');
  IF NOT EXISTS (SELECT 1 FROM Company c WHERE c.CompanyId_Pk = CompanyID AND c.CompanyKey = CompanyKey) THEN
    SELECT 103 AS respcode, 'Invalid company key' AS description;
  ELSEIF COALESCE(Status, 0) NOT IN (8, 54) THEN
    SELECT 106 AS respcode, 'Invalid status' AS description;
  ELSEIF NOT EXISTS (SELECT 1 FROM ParkingPermit p WHERE p.CompanyId_Fk = CompanyID AND FIND_IN_SET(p.ParkingPermitId_Pk, v_ids)) THEN
    SELECT 105 AS respcode, 'No parking permit found' AS description;
  ELSE
    INSERT INTO ParkingHistory (CompanyId_Fk, ParkingPermitId_Fk, Options, FieldName, OldValue, NewValue, Message, UserName)
      SELECT p.CompanyId_Fk, p.ParkingPermitId_Pk, COALESCE(CommandType, ''), 'Status', p.Status, Status,
             CONCAT('Parking ', IF(Status = 8, 'cancelled', 'deleted'), ' by ', COALESCE(UserName, '')), COALESCE(UserName, '')
        FROM ParkingPermit p WHERE p.CompanyId_Fk = CompanyID AND FIND_IN_SET(p.ParkingPermitId_Pk, v_ids);
    UPDATE ParkingPermit p SET p.Status = Status, p.ModifiedBy = UserName, p.ModifiedDate = NOW()
     WHERE p.CompanyId_Fk = CompanyID AND FIND_IN_SET(p.ParkingPermitId_Pk, v_ids);
    SELECT 1 AS respcode, IF(Status = 8, 'Parking permits cancelled', 'Parking permits deleted') AS description;
  END IF;
END$$

-- Records how the permit of a barcode is paid: the payment option, the account number for an
-- account payment, and the status the permit keeps (WillCall).
CREATE PROCEDURE USP_Mobile_UpdateParkingPaymentStatus(IN PaymentOption VARCHAR(10), IN UniqueCode VARCHAR(100), IN WillCall INT, IN AccountNumber VARCHAR(50), IN CompanyID INT, IN UserName VARCHAR(100), IN CompanyKey VARCHAR(100))
BEGIN
  IF NOT EXISTS (SELECT 1 FROM Company c WHERE c.CompanyId_Pk = CompanyID AND c.CompanyKey = CompanyKey) THEN
    SELECT 103 AS respcode, 'Invalid company key' AS description;
  ELSEIF COALESCE(PaymentOption, '') NOT IN ('55', '56', '57', '58', '-1') THEN
    SELECT 106 AS respcode, 'Invalid payment option' AS description;
  ELSEIF NOT EXISTS (SELECT 1 FROM ParkingPermit p WHERE p.CompanyId_Fk = CompanyID AND p.Barcode = UniqueCode) THEN
    SELECT 105 AS respcode, 'No parking permit found with this code' AS description;
  ELSE
    UPDATE ParkingPermit p
       SET p.PaymentOptionId = CAST(PaymentOption AS INT), p.AccountRefNumber = COALESCE(NULLIF(AccountNumber, ''), p.AccountRefNumber),
           p.Status = COALESCE(WillCall, p.Status), p.ModifiedBy = UserName, p.ModifiedDate = NOW()
     WHERE p.CompanyId_Fk = CompanyID AND p.Barcode = UniqueCode;
    SELECT 1 AS respcode, 'Payment status updated' AS description;
  END IF;
END$$

-- The user's saved parking filters: respcode first, then the filters.
CREATE PROCEDURE Mobile_Parking_GetFilterLookUpData(IN CompanyID INT, IN CompanyKey VARCHAR(100), IN Userid_Fk INT)
BEGIN
  DECLARE v_valid INT DEFAULT (SELECT COUNT(*) FROM Company c WHERE c.CompanyId_Pk = CompanyID AND c.CompanyKey = CompanyKey);
  IF v_valid = 1 THEN
    SELECT 1 AS respcode, 'Success' AS description;
  ELSE
    SELECT 103 AS respcode, 'Invalid company key' AS description;
  END IF;
  SELECT f.Userid_Fk, f.CompanyId_Fk, f.FilterName, f.CreatedBy, f.Active, f.Cancel, f.WillCall
    FROM ParkingFilterLookUp f
   WHERE v_valid = 1 AND f.CompanyId_Fk = CompanyID AND f.Userid_Fk = Userid_Fk
   ORDER BY f.FilterName;
END$$

CREATE PROCEDURE USP_Mobile_Parking_InsertFilterLookUpData(IN Userid_Fk INT, IN CompanyId_Fk INT, IN FilterName VARCHAR(100), IN CreatedBy VARCHAR(100), IN Active TINYINT(1), IN Cancel TINYINT(1), IN WillCall TINYINT(1), IN CompanyKey VARCHAR(100))
BEGIN
  IF NOT EXISTS (SELECT 1 FROM Company c WHERE c.CompanyId_Pk = CompanyId_Fk AND c.CompanyKey = CompanyKey) THEN
    SELECT 103 AS respcode, 'Invalid company key' AS description;
  ELSEIF TRIM(COALESCE(FilterName, '')) = '' THEN
    SELECT 107 AS respcode, 'Filter name is required' AS description;
  ELSEIF EXISTS (SELECT 1 FROM ParkingFilterLookUp f WHERE f.CompanyId_Fk = CompanyId_Fk AND f.Userid_Fk = Userid_Fk AND f.FilterName = TRIM(FilterName)) THEN
    SELECT 104 AS respcode, 'A filter with this name already exists' AS description;
  ELSE
    INSERT INTO ParkingFilterLookUp (CompanyId_Fk, Userid_Fk, FilterName, Active, Cancel, WillCall, CreatedBy)
      VALUES (CompanyId_Fk, Userid_Fk, TRIM(FilterName), COALESCE(Active, 0), COALESCE(Cancel, 0), COALESCE(WillCall, 0), COALESCE(CreatedBy, ''));
    SELECT 1 AS respcode, 'Filter saved' AS description;
  END IF;
END$$

CREATE PROCEDURE USP_Mobile_Parking_UpdateFilterLookUpData(IN Userid_Fk INT, IN CompanyId_Fk INT, IN FilterName VARCHAR(100), IN ModifiedBy VARCHAR(100), IN Active TINYINT(1), IN Cancel TINYINT(1), IN WillCall TINYINT(1), IN CompanyKey VARCHAR(100))
BEGIN
  IF NOT EXISTS (SELECT 1 FROM Company c WHERE c.CompanyId_Pk = CompanyId_Fk AND c.CompanyKey = CompanyKey) THEN
    SELECT 103 AS respcode, 'Invalid company key' AS description;
  ELSEIF NOT EXISTS (SELECT 1 FROM ParkingFilterLookUp f WHERE f.CompanyId_Fk = CompanyId_Fk AND f.Userid_Fk = Userid_Fk AND f.FilterName = TRIM(FilterName)) THEN
    SELECT 105 AS respcode, 'No filter found with this name' AS description;
  ELSE
    UPDATE ParkingFilterLookUp f
       SET f.Active = COALESCE(Active, 0), f.Cancel = COALESCE(Cancel, 0), f.WillCall = COALESCE(WillCall, 0),
           f.ModifiedBy = ModifiedBy, f.ModifiedDate = NOW()
     WHERE f.CompanyId_Fk = CompanyId_Fk AND f.Userid_Fk = Userid_Fk AND f.FilterName = TRIM(FilterName);
    SELECT 1 AS respcode, 'Filter updated' AS description;
  END IF;
END$$

CREATE PROCEDURE USP_Mobile_Parking_DeleteFilterLookUpDataByFilterName(IN Userid_Fk INT, IN CompanyId_Fk INT, IN FilterName VARCHAR(100), IN CompanyKey VARCHAR(100))
BEGIN
  IF NOT EXISTS (SELECT 1 FROM Company c WHERE c.CompanyId_Pk = CompanyId_Fk AND c.CompanyKey = CompanyKey) THEN
    SELECT 103 AS respcode, 'Invalid company key' AS description;
  ELSEIF NOT EXISTS (SELECT 1 FROM ParkingFilterLookUp f WHERE f.CompanyId_Fk = CompanyId_Fk AND f.Userid_Fk = Userid_Fk AND f.FilterName = TRIM(FilterName)) THEN
    SELECT 105 AS respcode, 'No filter found with this name' AS description;
  ELSE
    DELETE f FROM ParkingFilterLookUp f WHERE f.CompanyId_Fk = CompanyId_Fk AND f.Userid_Fk = Userid_Fk AND f.FilterName = TRIM(FilterName);
    SELECT 1 AS respcode, 'Filter deleted' AS description;
  END IF;
END$$

DELIMITER ;

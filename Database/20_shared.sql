-- Procedures that many operations share: the company row, a party by code or id, the icons,
-- button messages and counts every party list attaches, drivers and locations, notice
-- templates, party history, the message log with the package usage that limits texts, the
-- status and driver changes of parties, and the payment records of parties and parking permits.
DELIMITER $$

-- A date, or a date and time, as the apps send it: month/day/year or year-month-day, then
-- nothing, h:mm(:ss) AM/PM or HH:mm(:ss), after a space, a 'T' or a '|'. NULL when it is none of
-- these or no real date.
CREATE FUNCTION Fn_ClientDate(Value VARCHAR(50)) RETURNS DATETIME DETERMINISTIC
BEGIN
  DECLARE t VARCHAR(50) DEFAULT TRIM(REPLACE(REPLACE(COALESCE(Value, ''), '|', ' '), 'T', ' '));
  DECLARE d VARCHAR(50) DEFAULT SUBSTRING_INDEX(t, ' ', 1);
  DECLARE tm VARCHAR(50) DEFAULT TRIM(SUBSTRING(t, CHAR_LENGTH(d) + 1));
  DECLARE v_day DATE;
  DECLARE EXIT HANDLER FOR SQLEXCEPTION RETURN NULL;
  IF d REGEXP '^[0-9]{1,2}/[0-9]{1,2}/[0-9]{4}$' THEN SET v_day = STR_TO_DATE(d, '%m/%d/%Y');
  ELSEIF d REGEXP '^[0-9]{4}-[0-9]{1,2}-[0-9]{1,2}$' THEN SET v_day = STR_TO_DATE(d, '%Y-%m-%d');
  ELSE RETURN NULL;
  END IF;
  IF tm = '' THEN RETURN v_day;
  ELSEIF tm REGEXP '^(0?[1-9]|1[0-2]):[0-5][0-9](:[0-5][0-9])? ?[AaPp][Mm]$' THEN
    RETURN TIMESTAMP(v_day, STR_TO_DATE(REPLACE(tm, ' ', ''), IF(tm REGEXP ':[0-9]{2}:', '%h:%i:%s%p', '%h:%i%p')));
  ELSEIF tm REGEXP '^([01]?[0-9]|2[0-3]):[0-5][0-9](:[0-5][0-9])?$' THEN RETURN TIMESTAMP(v_day, tm);
  END IF;
  RETURN NULL;
END$$

CREATE PROCEDURE Usp_Mobile_Get_Company_Deatils(IN CompanyID INT)
BEGIN
  SELECT c.CompanyId_Pk AS CompanyId, c.CompanyName, c.Domain, c.TwilioNumber, c.BandWidth, c.DefaultQuoateTime,
         c.GMapSetting, c.TimeWarn, c.Host, c.Port, c.UserName, c.Password, c.EnableSSL, c.Identifier
    FROM Company c WHERE c.CompanyId_Pk = CompanyID;
END$$

-- One party found by its code, with respcode and description in its row.
CREATE PROCEDURE USP_Mobile_GET_PartyInfoBy_code(IN CompanyID INT, IN Code VARCHAR(50), IN CompanyKey VARCHAR(100))
BEGIN
  IF EXISTS (SELECT 1 FROM Party p WHERE p.CompanyId_Fk = CompanyID AND p.Code = Code) THEN
    SELECT 1 AS respcode, 'Success' AS description, v.*, v.PartyName AS Name
      FROM vw_Party v WHERE v.CompanyId_Fk = CompanyID AND v.Code = Code LIMIT 1;
  ELSE
    SELECT 105 AS respcode, 'No party found with this code' AS description;
  END IF;
END$$

CREATE PROCEDURE Get_PartyInfoBy_PartyId(IN PartyId INT)
BEGIN
  SELECT v.*, v.PartyName AS Name FROM vw_Party v WHERE v.PartyId_Pk = PartyId;
END$$

-- PartyId is a list of ids, each followed by a comma.
CREATE PROCEDURE Get_PartyInfoBy_PartyId_List(IN PartyId VARCHAR(4000))
BEGIN
  SELECT v.*, v.PaymentName AS Name FROM vw_Party v WHERE FIND_IN_SET(v.PartyId_Pk, PartyId) ORDER BY v.PartyId_Pk;
END$$

CREATE PROCEDURE Get_PartyIconList(IN PartyId INT)
BEGIN
  SELECT i.Name, i.Image, pi.IconId, pi.PartyId_Fk, pi.PartyIconId_Pk, i.IconList_PK
    FROM PartyIcon pi JOIN IconList i ON i.IconList_PK = pi.IconId
    WHERE pi.PartyId_Fk = PartyId ORDER BY i.Name;
END$$

CREATE PROCEDURE USP_Mobile_Get_Messages_ByType(IN CompanyID INT, IN CompanyKey VARCHAR(100), IN Status INT, IN MessageType VARCHAR(30))
BEGIN
  SELECT b.ButtonMessageId_Pk, b.Message, b.Code, b.MessageType, b.Status, b.ButtonText, b.TypeId
    FROM ButtonMessage b
    WHERE b.CompanyId_Fk = CompanyID AND b.MessageType = MessageType AND b.Status = Status
    ORDER BY b.ButtonMessageId_Pk;
END$$

-- The driver's own parties in three counts, each with the guests it carries: pick-ups still to
-- do (active, pending), drop-offs still to do (picked up) and Gmap.
CREATE PROCEDURE USP_Mobile_Get_Counts_For_Allassingments(IN CompanyId INT, IN DriverId INT)
BEGIN
  SELECT COALESCE(SUM(p.Status IN (7, 59)), 0) AS mypickupcounts, COALESCE(SUM(IF(p.Status IN (7, 59), p.AdultCount + p.ChildCount, 0)), 0) AS mypickupfsize,
         COALESCE(SUM(p.Status = 5), 0) AS mydropoffcounts, COALESCE(SUM(IF(p.Status = 5, p.AdultCount + p.ChildCount, 0)), 0) AS mydropoffsize,
         COALESCE(SUM(p.Status = 24), 0) AS mygmapcounts, COALESCE(SUM(IF(p.Status = 24, p.AdultCount + p.ChildCount, 0)), 0) AS mygmapsize
    FROM (SELECT 1) one
    LEFT JOIN Party p ON p.CompanyId_Fk = CompanyId AND p.DriverId_Fk = DriverId;
END$$

CREATE PROCEDURE Usp_GetNotificationByType(IN CompanyId INT, IN TypeId INT)
BEGIN
  SELECT n.Message, n.EmailSubject, n.TypeId
    FROM Notification n WHERE n.CompanyId_Fk = CompanyId AND n.TypeId = TypeId
    ORDER BY n.NotificationId_Pk LIMIT 1;
END$$

CREATE PROCEDURE USP_Mobile_GetUserDetailsById(IN CompanyId INT, IN UserId INT)
BEGIN
  SELECT u.UserId_Pk, u.FirstName, u.LastName, u.UserName, u.Phone, u.DailCode, u.Email, u.DeviceToken, u.DeviceType,
         u.Text, u.SMS, u.EmailComm, u.FreeSMSEmail, u.ShiftIn
    FROM Users u WHERE u.CompanyId_Fk = CompanyId AND u.UserId_Pk = UserId;
END$$

-- The company's drivers in the given user status, then respcode.
CREATE PROCEDURE USP_Mobile_GetDriverList(IN CompanyID INT, IN Status INT, IN CompanyKey VARCHAR(100))
BEGIN
  DECLARE v_valid INT DEFAULT (SELECT COUNT(*) FROM Company c WHERE c.CompanyId_Pk = CompanyID AND c.CompanyKey = CompanyKey);
  SELECT u.CompanyId_Fk, u.FirstName, u.MiddleName, u.LastName, u.Email, u.UserName, u.UserId_Pk, r.RoleName AS Role,
         r.RoleCode, u.RoleId_Fk, u.CanBeDriver, u.ShiftIn, u.Status, u.CreatedBy, u.CreatedDate, u.DeviceToken,
         u.DeviceType, u.Phone, u.Text, u.SMS, u.EmailComm, u.FreeSMSEmail
    FROM Users u JOIN Role r ON r.RoleId_Pk = u.RoleId_Fk
    WHERE v_valid = 1 AND u.CompanyId_Fk = CompanyID AND u.CanBeDriver = 1 AND u.Status = Status
    ORDER BY u.FirstName, u.LastName;
  IF v_valid = 1 THEN
    SELECT 1 AS respcode, 'Success' AS description;
  ELSE
    SELECT 103 AS respcode, 'Invalid company key' AS description;
  END IF;
END$$

CREATE PROCEDURE USP_Get_From_OR_To_Locations(IN CompanyID INT)
BEGIN
  SELECT l.Name AS Location, s.SubLocation, s.SubLocationCategory, s.LPoint, s.IsDefault, s.CreatedBy, s.CreatedDate,
         s.ModifiedBy, s.ModifiedDate, s.SubLocationId_Pk, l.LocationId_Pk, l.CatCode, s.CompanyId_Fk, s.SubLocNotes,
         s.SubLocDropoffNotes, l.Code, s.IsAirline
    FROM SubLocation s JOIN Location l ON l.LocationId_Pk = s.LocationId_Fk
    WHERE s.CompanyId_Fk = CompanyID AND s.Status = 1 AND l.Status = 1
    ORDER BY l.Name, s.SubLocation;
END$$

-- One history row for each listed party of the company (PartyId: ids followed by commas).
CREATE PROCEDURE Usp_CreatePartyHistory(IN CompanyId INT, IN PartyId VARCHAR(4000), IN OldValue VARCHAR(1000), IN NewValue VARCHAR(1000), IN Message VARCHAR(1000), IN UseName VARCHAR(100), IN FieldName VARCHAR(100), IN Longitude VARCHAR(30), IN Latitude VARCHAR(30))
BEGIN
  INSERT INTO PartyHistory (CompanyId_Fk, PartyId_Fk, FieldName, OldValue, NewValue, Message, UserName, Longitude, Latitude)
    SELECT p.CompanyId_Fk, p.PartyId_Pk, COALESCE(FieldName, ''), COALESCE(OldValue, ''), COALESCE(NewValue, ''),
           COALESCE(Message, ''), COALESCE(UseName, ''), COALESCE(Longitude, ''), COALESCE(Latitude, '')
      FROM Party p WHERE p.CompanyId_Fk = CompanyId AND FIND_IN_SET(p.PartyId_Pk, PartyId);
  SELECT 1 AS respcode, 'Success' AS description;
END$$

CREATE PROCEDURE Usp_Insert_Tx_Party_History(IN PartyIds VARCHAR(4000), IN options VARCHAR(100), IN OldValue VARCHAR(1000), IN NewValue VARCHAR(1000), IN Message VARCHAR(1000), IN UseName VARCHAR(100), IN FieldName VARCHAR(100), IN CompanyId INT, IN Longitude VARCHAR(30), IN Latitude VARCHAR(30))
BEGIN
  INSERT INTO PartyHistory (CompanyId_Fk, PartyId_Fk, Options, FieldName, OldValue, NewValue, Message, UserName, Longitude, Latitude)
    SELECT p.CompanyId_Fk, p.PartyId_Pk, COALESCE(options, ''), COALESCE(FieldName, ''), COALESCE(OldValue, ''), COALESCE(NewValue, ''),
           COALESCE(Message, ''), COALESCE(UseName, ''), COALESCE(Longitude, ''), COALESCE(Latitude, '')
      FROM Party p WHERE p.CompanyId_Fk = CompanyId AND FIND_IN_SET(p.PartyId_Pk, PartyIds);
  -- The parking payments hand their permit ids here too (ParkingPermit, 38_parking.sql).
  INSERT INTO ParkingHistory (CompanyId_Fk, ParkingPermitId_Fk, Options, FieldName, OldValue, NewValue, Message, UserName)
    SELECT pp.CompanyId_Fk, pp.ParkingPermitId_Pk, COALESCE(options, ''), COALESCE(FieldName, ''), COALESCE(OldValue, ''), COALESCE(NewValue, ''),
           COALESCE(Message, ''), COALESCE(UseName, '')
      FROM ParkingPermit pp WHERE pp.CompanyId_Fk = CompanyId AND FIND_IN_SET(pp.ParkingPermitId_Pk, PartyIds);
  SELECT 1 AS respcode, 'Success' AS description;
END$$

-- What the company's current package allows of each feature; the seventh column (Remaining)
-- is what Helper checks before it sends a text.
CREATE PROCEDURE Usp_GetCurrentPackageUsageByCompany(IN CompanyID INT)
BEGIN
  SELECT cp.CompanyId_Fk AS CompanyId, pk.Name AS PackageName, cp.StartDate, cp.EndDate, f.FeatureName, f.Allowed,
         GREATEST(f.Allowed - COALESCE(u.Used, 0), 0) AS Remaining
    FROM CompanyPackage cp
    JOIN Package pk ON pk.PackageId_Pk = cp.PackageId_Fk
    JOIN PackageFeature f ON f.PackageId_Fk = cp.PackageId_Fk
    LEFT JOIN CompanyFeatureUsage u ON u.CompanyId_Fk = cp.CompanyId_Fk AND u.FeatureType = f.FeatureType
    WHERE cp.CompanyId_Fk = CompanyID AND NOW() BETWEEN cp.StartDate AND cp.EndDate;
END$$

CREATE PROCEDURE USP_INCR_USERS_PKG_COUNT1(IN CompanyID INT, IN FeatureType VARCHAR(50))
BEGIN
  INSERT INTO CompanyFeatureUsage (CompanyId_Fk, FeatureType, Used) VALUES (CompanyID, FeatureType, 1)
    ON DUPLICATE KEY UPDATE Used = Used + 1;
END$$

CREATE PROCEDURE Usp_Mobile_InsertMessageLog(IN CompanyID INT, IN `From` VARCHAR(200), IN `To` VARCHAR(200), IN Message VARCHAR(2000), IN PartyId INT, IN CreatedBy VARCHAR(100), IN Identifier VARCHAR(50), IN CommunicationType VARCHAR(20), IN ActionType VARCHAR(30))
BEGIN
  INSERT INTO TX_Message (`From`, `To`, Message, PartyId_Fk, CreatedBy, identifier, companyId, CommunicationType, ActionType, Segment)
    VALUES (COALESCE(`From`, ''), COALESCE(`To`, ''), COALESCE(Message, ''), PartyId, COALESCE(CreatedBy, ''), COALESCE(Identifier, ''),
            CompanyID, COALESCE(CommunicationType, ''), COALESCE(ActionType, ''), GREATEST(CEILING(CHAR_LENGTH(COALESCE(Message, '')) / 160), 1));
  SELECT 1 AS respcode, 'Success' AS description, LAST_INSERT_ID() AS MessageId_Pk;
END$$

-- Moves the listed parties (ids followed by commas) of the company whose key is given. Status 0
-- keeps the status. PICKUP, DROPOFF, INTRANIST, CHANGEINTRANIST and the assignment types
-- (assigndriver, pickup, dropoff, Other…) give the parties to DriverID; the KEEP… and UNDO… types
-- (UNDOINTRANIST, UNDODROPOFF, UNDOCANCELLED) keep their driver. INTRANIST types set the
-- in-transit flag and UNDOINTRANIST clears it. Picked up, dropped off and Gmap are stamped with
-- their time; an UNDO… type keeps the pickup time and takes the drop-off time away from a party
-- it moves out of dropped off.
CREATE PROCEDURE USP_Mobile_ChangePartyStatus(IN CompanyKey VARCHAR(100), IN DriverID INT, IN Type VARCHAR(30), IN PartyID VARCHAR(4000), IN ModifiedBy VARCHAR(100), IN Status INT)
BEGIN
  DECLARE v_company INT DEFAULT (SELECT c.CompanyId_Pk FROM Company c WHERE c.CompanyKey = CompanyKey);
  DECLARE v_type VARCHAR(30) DEFAULT UPPER(COALESCE(Type, ''));
  IF v_company IS NULL THEN
    SELECT 103 AS respcode, 'Invalid company key' AS description;
  ELSEIF NOT EXISTS (SELECT 1 FROM Party p WHERE p.CompanyId_Fk = v_company AND FIND_IN_SET(p.PartyId_Pk, PartyID)) THEN
    SELECT 105 AS respcode, 'No party found' AS description;
  ELSE
    UPDATE Party p
       SET p.PickedupTime = IF(Status = 5 AND p.Status <> 5 AND v_type NOT LIKE 'UNDO%', NOW(), p.PickedupTime),
           p.DroppedOffTime = CASE WHEN Status = 6 THEN NOW() WHEN v_type LIKE 'UNDO%' AND p.Status = 6 AND COALESCE(Status, 0) <> 0 THEN NULL ELSE p.DroppedOffTime END,
           p.GmapTime = IF(Status = 24, NOW(), p.GmapTime),
           p.Status = IF(COALESCE(Status, 0) = 0, p.Status, Status),
           p.DriverId_Fk = IF(DriverID IS NOT NULL AND v_type NOT LIKE 'KEEP%' AND v_type NOT LIKE 'UNDO%' AND v_type NOT IN ('PENDING', 'GMAP'), DriverID, p.DriverId_Fk),
           p.InTransit = CASE WHEN v_type LIKE '%INTRANIST' AND v_type <> 'UNDOINTRANIST' THEN 1 WHEN v_type = 'UNDOINTRANIST' THEN 0 ELSE p.InTransit END,
           p.ModifiedBy = ModifiedBy, p.ModifiedDate = NOW()
     WHERE p.CompanyId_Fk = v_company AND FIND_IN_SET(p.PartyId_Pk, PartyID);
    SELECT 1 AS respcode, 'Party status updated' AS description;
  END IF;
END$$

-- Gives the listed parties (ids followed by commas) to a driver.
CREATE PROCEDURE Usp_Mobile_AssignDriver(IN PartyID VARCHAR(4000), IN DriverId INT, IN ModifiedBy VARCHAR(100))
BEGIN
  UPDATE Party p SET p.DriverId_Fk = DriverId, p.ModifiedBy = ModifiedBy, p.ModifiedDate = NOW()
    WHERE FIND_IN_SET(p.PartyId_Pk, PartyID);
  SELECT 1 AS respcode, 'Driver assigned' AS description;
END$$

CREATE PROCEDURE USP_Mobile_AppSettings(IN CompanyId INT, IN Type VARCHAR(50))
BEGIN
  SELECT a.Name, a.Value FROM AppSettings a
    WHERE a.CompanyId_Fk = CompanyId AND a.Type = Type ORDER BY a.AppSettingId_Pk;
END$$

CREATE PROCEDURE USP_Mobile_InsertPaymentDetails(IN PartyId_Fk INT, IN PaymentOptionId INT, IN Amount DECIMAL(10,2), IN CompanyId INT, IN CreatedBy VARCHAR(100), IN FirstName VARCHAR(100), IN LastName VARCHAR(100), IN Phone VARCHAR(30), IN Email VARCHAR(200), IN cardnumber VARCHAR(30), IN chargeid VARCHAR(100), IN commonid VARCHAR(50), IN parkingid INT)
BEGIN
  INSERT INTO PaymentDetails (CompanyId_Fk, PartyId_Fk, ParkingId, PaymentOptionId, Amount, FirstName, LastName, Phone, Email, CardNumber, ChargeId, CommonId, CreatedBy)
    VALUES (CompanyId, COALESCE(PartyId_Fk, 0), COALESCE(parkingid, 0), PaymentOptionId, Amount, COALESCE(FirstName, ''), COALESCE(LastName, ''),
            COALESCE(Phone, ''), COALESCE(Email, ''), COALESCE(cardnumber, ''), COALESCE(chargeid, ''), COALESCE(commonid, ''), COALESCE(CreatedBy, ''));
  SELECT 1 AS respcode, 'Success' AS description;
END$$

CREATE PROCEDURE USP_Mobile_InsertPaymentTransactionHistory(IN PartyId_Fk INT, IN ParkingId INT, IN OperatedBy VARCHAR(100), IN RecordType VARCHAR(10), IN CompanyId_Fk INT, IN PaymentOption VARCHAR(50), IN AccountRefNumber VARCHAR(50), IN discounttype VARCHAR(50), IN OriginalCharge DECIMAL(10,2), IN PaymentOptionId INT, IN luggagecost DECIMAL(10,2), IN taxAmount DECIMAL(10,2), IN ServiceTaxAmount DECIMAL(10,2), IN Gratuiaty DECIMAL(10,2), IN PassengerCost DECIMAL(10,2), IN AddlGratuiaty DECIMAL(10,2))
BEGIN
  INSERT INTO PaymentTransactionHistory (CompanyId_Fk, PartyId_Fk, ParkingId, OperatedBy, RecordType, PaymentOption, PaymentOptionId, AccountRefNumber,
                                         discounttype, OriginalCharge, luggagecost, taxAmount, ServiceTaxAmount, Gratuiaty, PassengerCost, AddlGratuiaty)
    VALUES (CompanyId_Fk, COALESCE(PartyId_Fk, 0), COALESCE(ParkingId, 0), COALESCE(OperatedBy, ''), COALESCE(RecordType, ''), COALESCE(PaymentOption, ''),
            PaymentOptionId, COALESCE(AccountRefNumber, ''), COALESCE(discounttype, ''), COALESCE(OriginalCharge, 0), COALESCE(luggagecost, 0),
            COALESCE(taxAmount, 0), COALESCE(ServiceTaxAmount, 0), COALESCE(Gratuiaty, 0), COALESCE(PassengerCost, 0), COALESCE(AddlGratuiaty, 0));
  SELECT 1 AS respcode, 'Success' AS description;
END$$

DELIMITER ;

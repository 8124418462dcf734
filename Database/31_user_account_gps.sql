-- The user account operations after login (drivers, notifications, shifts, vehicles, logout,
-- locations) and the driver history the GPS service reads.

-- The vehicles a company's drivers can drive; a driver's choice is Users.VehicleImageId_Fk.
CREATE TABLE Driver_Vehicle_Mstr (
  Driver_Vehicle_Mstr_Pk INT AUTO_INCREMENT PRIMARY KEY,
  CompanyId_Fk INT NOT NULL,
  MakeName VARCHAR(100) NOT NULL,
  Model VARCHAR(100) NOT NULL DEFAULT '',
  -- The file name under the VehicleIamgePath setting.
  VehicleImage VARCHAR(200) NOT NULL DEFAULT '',
  -- 1 in use, 0 retired.
  Status INT NOT NULL DEFAULT 1
);

-- Outside drivers a party can be handed to (DriverId_Fk -3).
CREATE TABLE OtherDriver (
  OtherDriverId_Pk INT AUTO_INCREMENT PRIMARY KEY,
  CompanyId_Fk INT NOT NULL,
  Name VARCHAR(100) NOT NULL,
  Code VARCHAR(20) NOT NULL DEFAULT '',
  Description VARCHAR(300) NOT NULL DEFAULT '',
  -- 1 active, 0 inactive.
  Status INT NOT NULL DEFAULT 1
);

DELIMITER $$

-- The company's outside drivers in the given status, respcode and description in each row.
CREATE PROCEDURE USP_Mobile_Other_DriverList(IN CompanyID INT, IN CompanyKey VARCHAR(100), IN Status INT)
BEGIN
  SELECT 1 AS respcode, 'Success' AS description, o.Name, o.CompanyId_Fk, o.Code, o.Description, o.Status
    FROM OtherDriver o JOIN Company c ON c.CompanyId_Pk = o.CompanyId_Fk
    WHERE o.CompanyId_Fk = CompanyID AND c.CompanyKey = CompanyKey AND o.Status = Status
    ORDER BY o.Name;
END$$

-- The messages sent in the last 7 days about the parties the user drives, newest first, then
-- respcode.
CREATE PROCEDURE Usp_Mobile_Get_MessageHistory_Between_Dates(IN CompanyId INT, IN UserId INT, IN CompanyKey VARCHAR(100))
BEGIN
  DECLARE v_valid INT DEFAULT (SELECT COUNT(*) FROM Company c WHERE c.CompanyId_Pk = CompanyId AND c.CompanyKey = CompanyKey);
  SELECT m.companyId AS CompanyId_Fk, m.ActionType, m.CommunicationType, m.CreatedDate,
         COALESCE(TRIM(CONCAT(d.FirstName, ' ', d.LastName)), '') AS DriverName, m.`From`, m.`To`, m.Message,
         CHAR_LENGTH(m.Message) AS MessageLength, p.PartyId_Pk, TRIM(CONCAT(p.FirstName, ' ', p.LastName)) AS Name,
         m.Segment, m.CreatedBy, m.Status
    FROM TX_Message m
    JOIN Party p ON p.PartyId_Pk = m.PartyId_Fk AND p.CompanyId_Fk = m.companyId
    LEFT JOIN Users d ON d.UserId_Pk = p.DriverId_Fk
    WHERE v_valid = 1 AND m.companyId = CompanyId AND p.DriverId_Fk = UserId
      AND m.CreatedDate >= NOW() - INTERVAL 7 DAY
    ORDER BY m.CreatedDate DESC, m.MessageId_Pk DESC;
  IF v_valid = 1 THEN
    SELECT 1 AS respcode, 'Success' AS description;
  ELSE
    SELECT 103 AS respcode, 'Invalid company key' AS description;
  END IF;
END$$

-- One driver of the company (in the given user status, when one is given), then respcode.
CREATE PROCEDURE USP_Mobile_GetDriverDataById(IN CompanyID INT, IN Status INT, IN UserId INT, IN CompanyKey VARCHAR(100))
BEGIN
  DECLARE v_valid INT DEFAULT (SELECT COUNT(*) FROM Company c WHERE c.CompanyId_Pk = CompanyID AND c.CompanyKey = CompanyKey);
  DECLARE v_found INT DEFAULT (SELECT COUNT(*) FROM Users u WHERE u.CompanyId_Fk = CompanyID AND u.UserId_Pk = UserId AND (Status IS NULL OR u.Status = Status));
  SELECT u.CompanyId_Fk, u.FirstName, u.MiddleName, u.LastName, u.Email, u.UserName, u.UserId_Pk, u.CanBeDriver,
         u.ShiftIn, u.mod_yn, u.Phone, u.CreatedBy, u.VehicleImageId_Fk
    FROM Users u
    WHERE v_valid = 1 AND v_found = 1 AND u.CompanyId_Fk = CompanyID AND u.UserId_Pk = UserId;
  IF v_valid = 0 THEN
    SELECT 103 AS respcode, 'Invalid company key' AS description;
  ELSEIF v_found = 0 THEN
    SELECT 104 AS respcode, 'No driver found' AS description;
  ELSE
    SELECT 1 AS respcode, 'Success' AS description;
  END IF;
END$$

-- The company's vehicles in use that no other user of the company has chosen.
CREATE PROCEDURE USP_Mobile_SelectedAndAvailableVehicleData(IN CompanyId INT, IN UserId INT)
BEGIN
  SELECT v.CompanyId_Fk AS CompanyId, v.Driver_Vehicle_Mstr_Pk, v.MakeName, v.Model, v.VehicleImage
    FROM Driver_Vehicle_Mstr v
    WHERE v.CompanyId_Fk = CompanyId AND v.Status = 1
      AND NOT EXISTS (SELECT 1 FROM Users u WHERE u.CompanyId_Fk = CompanyId AND u.UserId_Pk <> UserId
                      AND u.VehicleImageId_Fk = v.Driver_Vehicle_Mstr_Pk)
    ORDER BY v.MakeName, v.Model, v.Driver_Vehicle_Mstr_Pk;
END$$

-- Sets the user's shift (Status) and the mod flag (ModStatus), each when given: 1/0 or true/false.
CREATE PROCEDURE USP_Mobile_UpdateShiftStatus(IN CompanyID INT, IN CompanyKey VARCHAR(100), IN Status VARCHAR(10), IN ModStatus VARCHAR(10), IN UserId INT)
BEGIN
  IF NOT EXISTS (SELECT 1 FROM Company c WHERE c.CompanyId_Pk = CompanyID AND c.CompanyKey = CompanyKey) THEN
    SELECT 103 AS respcode, 'Invalid company key' AS description;
  ELSEIF NOT EXISTS (SELECT 1 FROM Users u WHERE u.CompanyId_Fk = CompanyID AND u.UserId_Pk = UserId) THEN
    SELECT 104 AS respcode, 'No driver found' AS description;
  ELSE
    UPDATE Users u
       SET u.ShiftIn = IF(NULLIF(Status, '') IS NULL, u.ShiftIn, LOWER(Status) IN ('1', 'true')),
           u.mod_yn = IF(NULLIF(ModStatus, '') IS NULL, u.mod_yn, LOWER(ModStatus) IN ('1', 'true')),
           u.ModifiedDate = NOW()
     WHERE u.UserId_Pk = UserId;
    SELECT 1 AS respcode, 'Shift status updated' AS description;
  END IF;
END$$

-- Gives the user the company's vehicle, unless another user of the company has it.
CREATE PROCEDURE USP_Mobile_UpdateDriverVehicleData(IN CompanyID INT, IN CompanyKey VARCHAR(100), IN Vehicleid INT, IN UserId INT)
BEGIN
  IF NOT EXISTS (SELECT 1 FROM Company c WHERE c.CompanyId_Pk = CompanyID AND c.CompanyKey = CompanyKey) THEN
    SELECT 103 AS respcode, 'Invalid company key' AS description;
  ELSEIF NOT EXISTS (SELECT 1 FROM Users u WHERE u.CompanyId_Fk = CompanyID AND u.UserId_Pk = UserId) THEN
    SELECT 104 AS respcode, 'No driver found' AS description;
  ELSEIF NOT EXISTS (SELECT 1 FROM Driver_Vehicle_Mstr v WHERE v.CompanyId_Fk = CompanyID AND v.Driver_Vehicle_Mstr_Pk = Vehicleid AND v.Status = 1) THEN
    SELECT 106 AS respcode, 'No vehicle found' AS description;
  ELSEIF EXISTS (SELECT 1 FROM Users u WHERE u.CompanyId_Fk = CompanyID AND u.UserId_Pk <> UserId AND u.VehicleImageId_Fk = Vehicleid) THEN
    SELECT 107 AS respcode, 'Vehicle is taken by another driver' AS description;
  ELSE
    UPDATE Users u SET u.VehicleImageId_Fk = Vehicleid, u.ModifiedDate = NOW() WHERE u.UserId_Pk = UserId;
    SELECT 1 AS respcode, 'Vehicle updated' AS description;
  END IF;
END$$

-- Ends the user's shift (Status, 0 when not given) and forgets the device logged out from, so no
-- notice goes to it.
CREATE PROCEDURE USP_Mobile_LogOut(IN CompanyID INT, IN CompanyKey VARCHAR(100), IN Status INT, IN UserId INT, IN DeviceToken VARCHAR(300), IN DeviceType VARCHAR(30))
BEGIN
  IF NOT EXISTS (SELECT 1 FROM Company c WHERE c.CompanyId_Pk = CompanyID AND c.CompanyKey = CompanyKey) THEN
    SELECT 103 AS respcode, 'Invalid company key' AS description;
  ELSEIF NOT EXISTS (SELECT 1 FROM Users u WHERE u.CompanyId_Fk = CompanyID AND u.UserId_Pk = UserId) THEN
    SELECT 104 AS respcode, 'No driver found' AS description;
  ELSE
    UPDATE Users u
       SET u.ShiftIn = COALESCE(Status, 0) <> 0,
           u.DeviceType = IF(u.DeviceToken = COALESCE(DeviceToken, ''), '', u.DeviceType),
           u.DeviceToken = IF(u.DeviceToken = COALESCE(DeviceToken, ''), '', u.DeviceToken),
           u.ModifiedDate = NOW()
     WHERE u.UserId_Pk = UserId;
    SELECT 1 AS respcode, 'Logged out' AS description;
  END IF;
END$$

-- The company's location categories in the given status.
CREATE PROCEDURE USP_Get_Locations_List(IN CompanyID INT, IN Status INT)
BEGIN
  SELECT l.LocationId_Pk, l.CompanyId_Fk, l.Name, l.Code, l.CatCode, l.CreatedBy
    FROM Location l
    WHERE l.CompanyId_Fk = CompanyID AND l.Status = Status
    ORDER BY l.Name;
END$$

-- Adds a place to one of the company's location categories.
CREATE PROCEDURE USP_Mobile_AddSubLocation(IN LocationId INT, IN CompanyId INT, IN SubLocation VARCHAR(200), IN Code VARCHAR(20), IN Address VARCHAR(300), IN LPoint VARCHAR(100), IN SubLocNotes VARCHAR(500), IN SubLocDropoffNotes VARCHAR(500), IN Phone VARCHAR(30), IN Url VARCHAR(300), IN Latitude VARCHAR(30), IN Longitude VARCHAR(30))
BEGIN
  IF NOT EXISTS (SELECT 1 FROM Location l WHERE l.LocationId_Pk = LocationId AND l.CompanyId_Fk = CompanyId) THEN
    SELECT 108 AS respcode, 'No location category found' AS description;
  ELSEIF COALESCE(TRIM(SubLocation), '') = '' THEN
    SELECT 109 AS respcode, 'Location name is required' AS description;
  ELSE
    INSERT INTO SubLocation (LocationId_Fk, CompanyId_Fk, SubLocation, Code, Address, LPoint, SubLocNotes, SubLocDropoffNotes, Phone, Url, Latitude, Longitude)
      VALUES (LocationId, CompanyId, TRIM(SubLocation), COALESCE(Code, ''), COALESCE(Address, ''), COALESCE(LPoint, ''), COALESCE(SubLocNotes, ''),
              COALESCE(SubLocDropoffNotes, ''), COALESCE(Phone, ''), COALESCE(Url, ''), COALESCE(Latitude, ''), COALESCE(Longitude, ''));
    SELECT 1 AS respcode, 'Location added' AS description, LAST_INSERT_ID() AS SubLocationId_Pk;
  END IF;
END$$

-- The driver's positions and events of one day, oldest first, then respcode. date is the start
-- of the day (the company's midnight) as the server's clock, which stamps the rows, reads it.
-- status is not used.
CREATE PROCEDURE Usp_Mobile_Get_DriverHistory(IN CompanyID INT, IN CompanyKey VARCHAR(100), IN UserId INT, IN date DATETIME, IN status VARCHAR(10))
BEGIN
  DECLARE v_valid INT DEFAULT (SELECT COUNT(*) FROM Company c WHERE c.CompanyId_Pk = CompanyID AND c.CompanyKey = CompanyKey);
  SELECT h.UserId_Fk, h.CompanyId_Fk, h.Message, h.Longitude, h.Latitude, h.RecordType, h.PartyId_Fk, h.Status,
         COALESCE(TRIM(CONCAT(u.FirstName, ' ', u.LastName)), '') AS DriverName, h.CreatedDate
    FROM DriverHistory h LEFT JOIN Users u ON u.UserId_Pk = h.UserId_Fk
    WHERE v_valid = 1 AND h.CompanyId_Fk = CompanyID AND h.UserId_Fk = UserId
      AND h.CreatedDate >= date AND h.CreatedDate < date + INTERVAL 1 DAY
    ORDER BY h.CreatedDate, h.DriverHistoryId_Pk;
  IF v_valid = 1 THEN
    SELECT 1 AS respcode, 'Success' AS description;
  ELSE
    SELECT 103 AS respcode, 'Invalid company key' AS description;
  END IF;
END$$

DELIMITER ;

-- Login, user rules and payment options, the driver history, and the company's time zone.
DELIMITER $$

-- Checks the company key, the user name and the password as EncrypttString stores it, and keeps
-- the device the user signed in on. respcode 1 carries the user's row.
CREATE PROCEDURE USP_Mobile_GetLoginDetails(IN DeviceType VARCHAR(30), IN UserName VARCHAR(100), IN Password VARCHAR(200), IN CompanyKey VARCHAR(100), IN DeviceToken VARCHAR(300))
BEGIN
  DECLARE v_company INT;
  DECLARE v_user INT;
  DECLARE v_status INT;
  SET v_company = (SELECT c.CompanyId_Pk FROM Company c WHERE c.CompanyKey = CompanyKey AND c.Status = 1);
  IF v_company IS NULL THEN
    SELECT 103 AS respcode, 'Invalid company key' AS description;
  ELSE
    SELECT u.UserId_Pk, u.Status INTO v_user, v_status FROM Users u
      WHERE u.CompanyId_Fk = v_company AND u.UserName = UserName AND u.Password = Password LIMIT 1;
    IF v_user IS NULL THEN
      SELECT 101 AS respcode, 'Invalid user name or password' AS description;
    ELSEIF v_status <> 1 THEN
      SELECT 102 AS respcode, 'User is inactive' AS description;
    ELSE
      UPDATE Users u SET u.DeviceToken = COALESCE(DeviceToken, ''), u.DeviceType = COALESCE(DeviceType, '')
        WHERE u.UserId_Pk = v_user;
      SELECT 1 AS respcode, 'Success' AS description, c.CompanyId_Pk AS CompanyID, u.FirstName, u.MiddleName,
             u.LastName, u.Email, u.UserName, u.UserId_Pk, r.RoleName, r.RoleCode, r.RoleId_Pk, c.CompanyName,
             u.CanBeDriver, u.ShiftIn, u.mod_yn, c.Domain, c.TwilioNumber, u.Status AS UserStatus, u.EmailComm,
             u.Phone, u.CreatedBy, u.CreatedDate, u.LocationSetupId
        FROM Users u JOIN Company c ON c.CompanyId_Pk = u.CompanyId_Fk JOIN Role r ON r.RoleId_Pk = u.RoleId_Fk
        WHERE u.UserId_Pk = v_user;
    END IF;
  END IF;
END$$

CREATE PROCEDURE Usp_GetUserRuleAccess(IN UserId INT)
BEGIN
  SELECT r.Name, a.Access, a.RuleId_Fk
    FROM UserRuleAccess a JOIN Rule r ON r.RuleId_Pk = a.RuleId_Fk
    WHERE a.UserId_Fk = UserId
    ORDER BY a.RuleId_Fk;
END$$

CREATE PROCEDURE USP_Mobile_Get_PaymentOptions(IN CompanyID INT)
BEGIN
  SELECT p.Name, p.Id, p.TypeId_Fk, p.CompanyId_Fk, p.Status, p.CreatedBy, p.CreatedDate, p.ModifiedBy, p.ModifiedDate
    FROM PaymentOption p
    WHERE p.CompanyId_Fk = CompanyID
    ORDER BY p.Id;
END$$

-- Records one position or event of a driver's device, for the company whose key it gives.
CREATE PROCEDURE Usp_Mobile_DriverHistory(IN CompanyID INT, IN CompanyKey VARCHAR(100), IN UserId INT, IN Longitude VARCHAR(50), IN Latitude VARCHAR(50), IN PartyId VARCHAR(20), IN Message VARCHAR(500), IN RecordType VARCHAR(50), IN DeviceToken VARCHAR(300))
BEGIN
  IF NOT EXISTS (SELECT 1 FROM Company c WHERE c.CompanyId_Pk = CompanyID AND c.CompanyKey = CompanyKey) THEN
    SELECT 103 AS respcode, 'Invalid company key' AS description;
  ELSE
    INSERT INTO DriverHistory (CompanyId_Fk, UserId_Fk, PartyId_Fk, Longitude, Latitude, Message, RecordType, DeviceToken)
      VALUES (CompanyID, UserId, COALESCE(CAST(NULLIF(PartyId, '') AS INT), -1),
              COALESCE(CAST(NULLIF(Longitude, '') AS DOUBLE), 0), COALESCE(CAST(NULLIF(Latitude, '') AS DOUBLE), 0),
              COALESCE(Message, ''), COALESCE(RecordType, ''), COALESCE(DeviceToken, ''));
    SELECT 1 AS respcode, 'Success' AS description;
  END IF;
END$$

CREATE PROCEDURE Usp_Get_Mobile_TimeZone(IN CompanyID INT)
BEGIN
  SELECT c.Identifier FROM Company c WHERE c.CompanyId_Pk = CompanyID;
END$$

DELIMITER ;

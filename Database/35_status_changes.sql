-- Party status changes: the barcode scan that picks a party up or drops it off, activating a
-- pending party, undoing a pickup, cancelling parties, and what the cancel notices read (the
-- managers, a user's contact settings and the confirmation card header).

-- The header of a company's confirmation card: the name and phone the guest is given.
CREATE TABLE ConfirmationCard (
  CompanyId_Fk INT PRIMARY KEY,
  CompanyName VARCHAR(200) NOT NULL,
  ContactPhone VARCHAR(30) NOT NULL DEFAULT ''
);

DELIMITER $$

-- A driver scans a party's code (Unicode). PICKUP picks it up, DROPOFF drops it off, any other
-- type takes the next step (picked up and in transit parties are dropped off, the others picked
-- up). Picking up gives the party to the scanning driver. A party collecting at pickup (58) is not
-- dropped off before it pays: 106 then tells the amount. The change is written to the party's and
-- the driver's history.
CREATE PROCEDURE USP_Mobile_UpdatePartyStatus(IN Type VARCHAR(30), IN Unicode VARCHAR(50), IN CompanyID INT, IN CompanyKey VARCHAR(100), IN DriverID INT, IN Longitude VARCHAR(50), IN Latitude VARCHAR(50))
BEGIN
  DECLARE v_party INT;
  DECLARE v_status INT;
  DECLARE v_payment INT;
  DECLARE v_new INT;
  DECLARE v_user VARCHAR(100);
  SELECT p.PartyId_Pk, p.Status, p.PaymentOption INTO v_party, v_status, v_payment
    FROM Party p WHERE p.CompanyId_Fk = CompanyID AND p.Code = Unicode ORDER BY p.PartyId_Pk LIMIT 1;
  SET v_new = CASE UPPER(COALESCE(Type, '')) WHEN 'PICKUP' THEN 5 WHEN 'DROPOFF' THEN 6
                   ELSE IF(v_status IN (5, 74), 6, 5) END;
  IF NOT EXISTS (SELECT 1 FROM Company c WHERE c.CompanyId_Pk = CompanyID AND c.CompanyKey = CompanyKey) THEN
    SELECT 103 AS respcode, 'Invalid company key' AS description;
  ELSEIF v_party IS NULL THEN
    SELECT 105 AS respcode, 'No party found with this code' AS description;
  ELSEIF v_status IN (8, 54) THEN
    SELECT 107 AS respcode, 'Cancelled parties can not be picked up or dropped off' AS description;
  ELSEIF v_status = 6 THEN
    SELECT 108 AS respcode, 'Party is already dropped off' AS description;
  ELSEIF v_new = 5 AND v_status = 5 THEN
    SELECT 109 AS respcode, 'Party is already picked up' AS description;
  ELSEIF v_new = 6 AND v_payment = 58 THEN
    SELECT 106 AS respcode, 'Collect the amount before drop-off' AS description;
  ELSE
    SET v_user = COALESCE((SELECT u.UserName FROM Users u WHERE u.UserId_Pk = DriverID AND u.CompanyId_Fk = CompanyID), 'Barcode');
    INSERT INTO PartyHistory (CompanyId_Fk, PartyId_Fk, Options, FieldName, OldValue, NewValue, Message, UserName, Longitude, Latitude)
      SELECT CompanyID, v_party, 'Barcode', 'Status', o.Name, n.Name,
             CONCAT('Party ', n.Name, ' by barcode scan by ', v_user), v_user, COALESCE(Longitude, ''), COALESCE(Latitude, '')
        FROM PartyStatus o, PartyStatus n WHERE o.StatusId_Pk = v_status AND n.StatusId_Pk = v_new;
    UPDATE Party p
       SET p.PickedupTime = IF(v_new = 5, NOW(), p.PickedupTime),
           p.DroppedOffTime = IF(v_new = 6, NOW(), p.DroppedOffTime),
           p.DriverId_Fk = IF(v_new = 5 AND DriverID > 0, DriverID, p.DriverId_Fk),
           p.Status = v_new, p.ModifiedBy = v_user, p.ModifiedDate = NOW()
     WHERE p.PartyId_Pk = v_party;
    IF DriverID > 0 THEN
      INSERT INTO DriverHistory (CompanyId_Fk, UserId_Fk, PartyId_Fk, Longitude, Latitude, Message, RecordType)
        VALUES (CompanyID, DriverID, v_party, COALESCE(CAST(NULLIF(Longitude, '') AS DOUBLE), 0), COALESCE(CAST(NULLIF(Latitude, '') AS DOUBLE), 0),
                IF(v_new = 5, 'Picked up', 'Dropped Off'), 'New Record');
    END IF;
    SELECT 1 AS respcode, IF(v_new = 5, 'Party picked up', 'Party dropped off') AS description;
  END IF;
END$$

-- Activates one pending party (59) of the company, with the quoted wait when one is given.
CREATE PROCEDURE USP_Mobile_ChangePendingToActive(IN CompanyId INT, IN PartyId INT, IN QuotedWait VARCHAR(20), IN CompanyKey VARCHAR(100), IN ModifiedBy VARCHAR(100))
BEGIN
  DECLARE v_status INT;
  SELECT p.Status INTO v_status FROM Party p WHERE p.PartyId_Pk = PartyId AND p.CompanyId_Fk = CompanyId;
  IF NOT EXISTS (SELECT 1 FROM Company c WHERE c.CompanyId_Pk = CompanyId AND c.CompanyKey = CompanyKey) THEN
    SELECT 103 AS respcode, 'Invalid company key' AS description;
  ELSEIF v_status IS NULL THEN
    SELECT 105 AS respcode, 'No party found' AS description;
  ELSEIF v_status <> 59 THEN
    SELECT 110 AS respcode, 'Party is not pending' AS description;
  ELSE
    UPDATE Party p
       SET p.Status = 7, p.QuotedWait = COALESCE(CAST(NULLIF(TRIM(QuotedWait), '') AS INT), p.QuotedWait),
           p.ModifiedBy = ModifiedBy, p.ModifiedDate = NOW()
     WHERE p.PartyId_Pk = PartyId;
    INSERT INTO PartyHistory (CompanyId_Fk, PartyId_Fk, FieldName, OldValue, NewValue, Message, UserName)
      VALUES (CompanyId, PartyId, 'Status', 'Pending', 'Active', CONCAT('Party activated from pending by ', COALESCE(ModifiedBy, '')), COALESCE(ModifiedBy, ''));
    SELECT 1 AS respcode, 'Party activated' AS description;
  END IF;
END$$

-- Puts the listed picked-up parties (ids followed by commas) back to active, with no pickup time.
-- Refused when one of them is not picked up.
CREATE PROCEDURE USP_Mobile_PartyStatusToUnDoPickup(IN CompanyId INT, IN PartyID VARCHAR(4000), IN CompanyKey VARCHAR(100), IN ModifiedBy VARCHAR(100))
BEGIN
  IF NOT EXISTS (SELECT 1 FROM Company c WHERE c.CompanyId_Pk = CompanyId AND c.CompanyKey = CompanyKey) THEN
    SELECT 103 AS respcode, 'Invalid company key' AS description;
  ELSEIF NOT EXISTS (SELECT 1 FROM Party p WHERE p.CompanyId_Fk = CompanyId AND FIND_IN_SET(p.PartyId_Pk, PartyID)) THEN
    SELECT 105 AS respcode, 'No party found' AS description;
  ELSEIF EXISTS (SELECT 1 FROM Party p WHERE p.CompanyId_Fk = CompanyId AND FIND_IN_SET(p.PartyId_Pk, PartyID) AND p.Status <> 5) THEN
    SELECT 104 AS respcode, 'Some of the parties are not picked up' AS description;
  ELSE
    UPDATE Party p
       SET p.Status = 7, p.PickedupTime = NULL, p.InTransit = 0, p.ModifiedBy = ModifiedBy, p.ModifiedDate = NOW()
     WHERE p.CompanyId_Fk = CompanyId AND FIND_IN_SET(p.PartyId_Pk, PartyID);
    SELECT 1 AS respcode, 'Pickup undone' AS description;
  END IF;
END$$

-- Cancels the listed parties (ids followed by commas) of the company. Refused when one of them
-- is already cancelled or dropped off.
CREATE PROCEDURE USP_Mobile_Cancel_Parties(IN CompanyId INT, IN PartyID VARCHAR(4000), IN CompanyKey VARCHAR(100), IN ModifiedBy VARCHAR(100))
BEGIN
  IF NOT EXISTS (SELECT 1 FROM Company c WHERE c.CompanyId_Pk = CompanyId AND c.CompanyKey = CompanyKey) THEN
    SELECT 103 AS respcode, 'Invalid company key' AS description;
  ELSEIF NOT EXISTS (SELECT 1 FROM Party p WHERE p.CompanyId_Fk = CompanyId AND FIND_IN_SET(p.PartyId_Pk, PartyID)) THEN
    SELECT 105 AS respcode, 'No party found' AS description;
  ELSEIF EXISTS (SELECT 1 FROM Party p WHERE p.CompanyId_Fk = CompanyId AND FIND_IN_SET(p.PartyId_Pk, PartyID) AND p.Status IN (8, 54)) THEN
    SELECT 107 AS respcode, 'Some of the parties are already cancelled' AS description;
  ELSEIF EXISTS (SELECT 1 FROM Party p WHERE p.CompanyId_Fk = CompanyId AND FIND_IN_SET(p.PartyId_Pk, PartyID) AND p.Status = 6) THEN
    SELECT 108 AS respcode, 'Dropped-off parties can not be cancelled' AS description;
  ELSE
    UPDATE Party p
       SET p.Status = 8, p.InTransit = 0, p.ModifiedBy = ModifiedBy, p.ModifiedDate = NOW()
     WHERE p.CompanyId_Fk = CompanyId AND FIND_IN_SET(p.PartyId_Pk, PartyID);
    SELECT 1 AS respcode, 'Parties cancelled' AS description;
  END IF;
END$$

-- The company's confirmation card header for a party of the company; without a card of its own
-- the company's name and no phone.
CREATE PROCEDURE Get_ConfirmationCardHeaderDetails(IN partyId INT, IN companyId INT)
BEGIN
  SELECT COALESCE(cc.CompanyName, c.CompanyName) AS CompanyName, COALESCE(cc.ContactPhone, '') AS ContactPhone
    FROM Party p
    JOIN Company c ON c.CompanyId_Pk = p.CompanyId_Fk
    LEFT JOIN ConfirmationCard cc ON cc.CompanyId_Fk = p.CompanyId_Fk
    WHERE p.PartyId_Pk = partyId AND p.CompanyId_Fk = companyId;
END$$

-- GetRole: the role named rolename. Otherwise (GetManagerDetails): the company's active users in
-- role roleId.
CREATE PROCEDURE USP_Mobile_GetManagerDetailsById(IN rolename VARCHAR(100), IN companyId INT, IN roleId INT, IN commandName VARCHAR(50))
BEGIN
  IF commandName = 'GetRole' THEN
    SELECT r.RoleId_Pk, r.RoleName, r.RoleCode FROM Role r WHERE r.RoleName = rolename ORDER BY r.RoleId_Pk LIMIT 1;
  ELSE
    SELECT u.UserId_Pk, u.FirstName, u.LastName, u.UserName, u.Email, u.Phone, u.RoleId_Fk
      FROM Users u WHERE u.CompanyId_Fk = companyId AND u.RoleId_Fk = roleId AND u.Status = 1
      ORDER BY u.UserId_Pk;
  END IF;
END$$

-- A user's contact details and how the user takes notices.
CREATE PROCEDURE USP_Get_User(IN UserId INT)
BEGIN
  SELECT u.UserId_Pk, u.CompanyId_Fk, u.FirstName, u.LastName, u.UserName, u.Email, u.Phone, u.DailCode,
         u.Text, u.SMS, u.EmailComm, u.FreeSMSEmail, u.DeviceToken, u.DeviceType
    FROM Users u WHERE u.UserId_Pk = UserId;
END$$

DELIMITER ;

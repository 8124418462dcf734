-- Driver assignment and conversions: an other (outside) driver's name on parties, the Gmap and
-- will-call conversion, and the conversion of active parties to dispatch, reservation or pending.
-- The driver changes themselves go through Usp_Mobile_AssignDriver and USP_Mobile_ChangePartyStatus
-- (20_shared.sql).
DELIMITER $$

-- Gives the listed parties (ids followed by commas) of the company whose key is given to an
-- other driver (-3), with the name and description the app shows for it.
CREATE PROCEDURE Usp_Mobile_Assign_OtherDriver(IN CompanyId INT, IN PartyID VARCHAR(4000), IN CompanyKey VARCHAR(100), IN OtherDriverName VARCHAR(100), IN OtherDriverDescription VARCHAR(300))
BEGIN
  IF NOT EXISTS (SELECT 1 FROM Company c WHERE c.CompanyId_Pk = CompanyId AND c.CompanyKey = CompanyKey) THEN
    SELECT 103 AS respcode, 'Invalid company key' AS description;
  ELSEIF NOT EXISTS (SELECT 1 FROM Party p WHERE p.CompanyId_Fk = CompanyId AND FIND_IN_SET(p.PartyId_Pk, PartyID)) THEN
    SELECT 105 AS respcode, 'No party found' AS description;
  ELSE
    UPDATE Party p
       SET p.DriverId_Fk = -3, p.OtherDriverName = COALESCE(OtherDriverName, ''),
           p.OtherDriverDescription = COALESCE(OtherDriverDescription, ''), p.ModifiedDate = NOW()
     WHERE p.CompanyId_Fk = CompanyId AND FIND_IN_SET(p.PartyId_Pk, PartyID);
    SELECT 1 AS respcode, 'Other driver assigned' AS description;
  END IF;
END$$

-- Puts the listed parties (ids followed by commas) in the given status: 24 Gmap (stamped with
-- its time) or 4 will call.
CREATE PROCEDURE USP_ChangePartyStatus(IN PartyID VARCHAR(4000), IN Status INT, IN ModifiedBy VARCHAR(100))
BEGIN
  IF NOT EXISTS (SELECT 1 FROM Party p WHERE FIND_IN_SET(p.PartyId_Pk, PartyID)) THEN
    SELECT 105 AS respcode, 'No party found' AS description;
  ELSE
    UPDATE Party p
       SET p.GmapTime = IF(Status = 24, NOW(), p.GmapTime), p.Status = Status,
           p.ModifiedBy = ModifiedBy, p.ModifiedDate = NOW()
     WHERE FIND_IN_SET(p.PartyId_Pk, PartyID);
    SELECT 1 AS respcode, 'Party status updated' AS description;
  END IF;
END$$

-- Converts the listed parties (ids separated by commas) of the company whose key is given:
-- 'Dispatch' makes them dispatch parties taken now with the quoted wait, 'Reservation'
-- reservations at BookingDate (the app's date and time, e.g. '12/13/2026 10:30 AM' or
-- '2026-12-13 10:30'). Both take the party type and status sent (59 makes a reservation
-- pending); 0 or none keeps them.
CREATE PROCEDURE USP_Mobile_ActiveToConvertion(IN CompanyID INT, IN PartyId VARCHAR(4000), IN ModifiedBy VARCHAR(100), IN Status INT, IN CompanyKey VARCHAR(100), IN QuotedWait INT, IN commandType VARCHAR(30), IN PartyTypeId INT, IN BookingDate VARCHAR(50))
BEGIN
  DECLARE v_date DATETIME DEFAULT Fn_ClientDate(BookingDate);
  IF NOT EXISTS (SELECT 1 FROM Company c WHERE c.CompanyId_Pk = CompanyID AND c.CompanyKey = CompanyKey) THEN
    SELECT 103 AS respcode, 'Invalid company key' AS description;
  ELSEIF NOT EXISTS (SELECT 1 FROM Party p WHERE p.CompanyId_Fk = CompanyID AND FIND_IN_SET(p.PartyId_Pk, REPLACE(PartyId, ' ', ''))) THEN
    SELECT 105 AS respcode, 'No party found' AS description;
  ELSEIF COALESCE(commandType, '') NOT IN ('Dispatch', 'Reservation') THEN
    SELECT 106 AS respcode, 'Unknown conversion' AS description;
  ELSEIF commandType = 'Reservation' AND v_date IS NULL THEN
    SELECT 107 AS respcode, 'Invalid booking date' AS description;
  ELSE
    UPDATE Party p
       SET p.PartyTypeId_Fk = IF(COALESCE(PartyTypeId, 0) = 0, p.PartyTypeId_Fk, PartyTypeId),
           p.Status = IF(COALESCE(Status, 0) = 0, p.Status, Status),
           p.QuotedWait = IF(commandType = 'Dispatch', QuotedWait, p.QuotedWait),
           p.Booking_Date = IF(commandType = 'Reservation', v_date, NOW()),
           p.ModifiedBy = ModifiedBy, p.ModifiedDate = NOW()
     WHERE p.CompanyId_Fk = CompanyID AND FIND_IN_SET(p.PartyId_Pk, REPLACE(PartyId, ' ', ''));
    SELECT 1 AS respcode, 'Party converted' AS description;
  END IF;
END$$

DELIMITER ;

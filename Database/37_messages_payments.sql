-- Messages, party payments, saved filters and reservations: a party's message thread, the
-- payment option a party pays by, the list filters a user saves, the reservations between two
-- dates and the bulk update of reservations.

-- The list filters a user saves under a name: the status categories to show and the pickup and
-- drop-off places to match. A name is unique per user.
CREATE TABLE FilterLookUp (
  FilterLookUpId_Pk INT AUTO_INCREMENT PRIMARY KEY,
  CompanyId_Fk INT NOT NULL,
  Userid_Fk INT NOT NULL,
  FilterName VARCHAR(100) NOT NULL,
  FromLocation VARCHAR(200) NOT NULL DEFAULT '',
  ToLocation VARCHAR(200) NOT NULL DEFAULT '',
  Active TINYINT(1) NOT NULL DEFAULT 0,
  Gmap TINYINT(1) NOT NULL DEFAULT 0,
  PickUp TINYINT(1) NOT NULL DEFAULT 0,
  Pending TINYINT(1) NOT NULL DEFAULT 0,
  Complete TINYINT(1) NOT NULL DEFAULT 0,
  Cancel TINYINT(1) NOT NULL DEFAULT 0,
  WillCall TINYINT(1) NOT NULL DEFAULT 0,
  CreatedBy VARCHAR(100) NOT NULL DEFAULT '',
  CreatedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  ModifiedBy VARCHAR(100),
  ModifiedDate DATETIME,
  UNIQUE KEY FilterLookUp_Name (CompanyId_Fk, Userid_Fk, FilterName)
);

DELIMITER $$

-- The messages logged for one party of the company, oldest first, each row with respcode and
-- description; 117 when there are none.
CREATE PROCEDURE USP_Mobile_Party_Messages(IN CompanyID INT, IN CompanyKey VARCHAR(100), IN PartyId INT)
BEGIN
  IF NOT EXISTS (SELECT 1 FROM Company c WHERE c.CompanyId_Pk = CompanyID AND c.CompanyKey = CompanyKey) THEN
    SELECT 103 AS respcode, 'Invalid company key' AS description;
  ELSEIF NOT EXISTS (SELECT 1 FROM TX_Message m WHERE m.companyId = CompanyID AND m.PartyId_Fk = PartyId) THEN
    SELECT 117 AS respcode, 'No messages found' AS description;
  ELSE
    SELECT 1 AS respcode, 'Success' AS description, m.MessageId_Pk, m.`From`, m.`To`, m.Status, m.Message, m.PartyId_Fk,
           m.CreatedDate, m.CreatedBy, m.ModifiedBy, c.CompanyName
      FROM TX_Message m JOIN Company c ON c.CompanyId_Pk = m.companyId
      WHERE m.companyId = CompanyID AND m.PartyId_Fk = PartyId
      ORDER BY m.CreatedDate, m.MessageId_Pk;
  END IF;
END$$

-- Sets how the party with this code pays (55 account, 56 credit card, 57 cash, 58 collect at
-- pickup, -1 complimentary), its account number and, when given, its additional gratuity.
-- WillCall carries the party's status as the caller read it; the update does not need it.
CREATE PROCEDURE USP_Mobile_UpdatePartyPaymentStatus(IN PaymentOption INT, IN UniqueCode VARCHAR(50), IN WillCall INT, IN AccountNumber VARCHAR(50), IN CompanyID INT, IN UserName VARCHAR(100), IN CompanyKey VARCHAR(100), IN AddlGratuiaty VARCHAR(20))
BEGIN
  DECLARE v_addl DECIMAL(10,2) DEFAULT IF(TRIM(COALESCE(AddlGratuiaty, '')) REGEXP '^[0-9]{1,8}(\\.[0-9]+)?$', CAST(TRIM(AddlGratuiaty) AS DECIMAL(10,2)), NULL);
  IF NOT EXISTS (SELECT 1 FROM Company c WHERE c.CompanyId_Pk = CompanyID AND c.CompanyKey = CompanyKey) THEN
    SELECT 103 AS respcode, 'Invalid company key' AS description;
  ELSEIF NOT EXISTS (SELECT 1 FROM Party p WHERE p.CompanyId_Fk = CompanyID AND p.Code = UniqueCode) THEN
    SELECT 105 AS respcode, 'No party found with this code' AS description;
  ELSEIF PaymentOption IS NULL OR PaymentOption NOT IN (55, 56, 57, 58, -1) THEN
    SELECT 106 AS respcode, 'Invalid payment option' AS description;
  ELSE
    UPDATE Party p
       SET p.PaymentOption = PaymentOption, p.AccountRefNumber = COALESCE(AccountNumber, ''),
           p.AddlGratuiaty = COALESCE(v_addl, p.AddlGratuiaty), p.ModifiedBy = UserName, p.ModifiedDate = NOW()
     WHERE p.CompanyId_Fk = CompanyID AND p.Code = UniqueCode;
    SELECT 1 AS respcode, 'Payment status updated' AS description;
  END IF;
END$$

CREATE PROCEDURE USP_Mobile_InsertFilterLookUpData(IN Userid_Fk INT, IN CompanyId_Fk INT, IN FilterName VARCHAR(100), IN FromLocation VARCHAR(200), IN ToLocation VARCHAR(200), IN CreatedBy VARCHAR(100), IN Active TINYINT(1), IN Gmap TINYINT(1), IN PickUp TINYINT(1), IN Pending TINYINT(1), IN Complete TINYINT(1), IN Cancel TINYINT(1), IN WillCall TINYINT(1), IN CompanyKey VARCHAR(100))
BEGIN
  IF NOT EXISTS (SELECT 1 FROM Company c WHERE c.CompanyId_Pk = CompanyId_Fk AND c.CompanyKey = CompanyKey) THEN
    SELECT 103 AS respcode, 'Invalid company key' AS description;
  ELSEIF TRIM(COALESCE(FilterName, '')) = '' THEN
    SELECT 104 AS respcode, 'Filter name is required' AS description;
  ELSEIF NOT EXISTS (SELECT 1 FROM Users u WHERE u.UserId_Pk = Userid_Fk AND u.CompanyId_Fk = CompanyId_Fk) THEN
    SELECT 107 AS respcode, 'Unknown user' AS description;
  ELSEIF EXISTS (SELECT 1 FROM FilterLookUp f WHERE f.CompanyId_Fk = CompanyId_Fk AND f.Userid_Fk = Userid_Fk AND f.FilterName = TRIM(FilterName)) THEN
    SELECT 106 AS respcode, 'A filter with this name already exists' AS description;
  ELSE
    INSERT INTO FilterLookUp (CompanyId_Fk, Userid_Fk, FilterName, FromLocation, ToLocation, Active, Gmap, PickUp, Pending, Complete, Cancel, WillCall, CreatedBy)
      VALUES (CompanyId_Fk, Userid_Fk, TRIM(FilterName), COALESCE(FromLocation, ''), COALESCE(ToLocation, ''), COALESCE(Active, 0), COALESCE(Gmap, 0),
              COALESCE(PickUp, 0), COALESCE(Pending, 0), COALESCE(Complete, 0), COALESCE(Cancel, 0), COALESCE(WillCall, 0), COALESCE(CreatedBy, ''));
    SELECT 1 AS respcode, 'Filter saved' AS description;
  END IF;
END$$

CREATE PROCEDURE USP_Mobile_UpdateFilterLookUpData(IN Userid_Fk INT, IN CompanyId_Fk INT, IN FilterName VARCHAR(100), IN FromLocation VARCHAR(200), IN ToLocation VARCHAR(200), IN ModifiedBy VARCHAR(100), IN Active TINYINT(1), IN Gmap TINYINT(1), IN PickUp TINYINT(1), IN Pending TINYINT(1), IN Complete TINYINT(1), IN Cancel TINYINT(1), IN WillCall TINYINT(1), IN CompanyKey VARCHAR(100))
BEGIN
  IF NOT EXISTS (SELECT 1 FROM Company c WHERE c.CompanyId_Pk = CompanyId_Fk AND c.CompanyKey = CompanyKey) THEN
    SELECT 103 AS respcode, 'Invalid company key' AS description;
  ELSEIF NOT EXISTS (SELECT 1 FROM FilterLookUp f WHERE f.CompanyId_Fk = CompanyId_Fk AND f.Userid_Fk = Userid_Fk AND f.FilterName = TRIM(FilterName)) THEN
    SELECT 105 AS respcode, 'No filter found with this name' AS description;
  ELSE
    UPDATE FilterLookUp f
       SET f.FromLocation = COALESCE(FromLocation, ''), f.ToLocation = COALESCE(ToLocation, ''), f.Active = COALESCE(Active, 0),
           f.Gmap = COALESCE(Gmap, 0), f.PickUp = COALESCE(PickUp, 0), f.Pending = COALESCE(Pending, 0), f.Complete = COALESCE(Complete, 0),
           f.Cancel = COALESCE(Cancel, 0), f.WillCall = COALESCE(WillCall, 0), f.ModifiedBy = ModifiedBy, f.ModifiedDate = NOW()
     WHERE f.CompanyId_Fk = CompanyId_Fk AND f.Userid_Fk = Userid_Fk AND f.FilterName = TRIM(FilterName);
    SELECT 1 AS respcode, 'Filter updated' AS description;
  END IF;
END$$

CREATE PROCEDURE USP_Mobile_DeleteFilterLookUpDataByFilterName(IN Userid_Fk INT, IN CompanyId_Fk INT, IN FilterName VARCHAR(100), IN CompanyKey VARCHAR(100))
BEGIN
  IF NOT EXISTS (SELECT 1 FROM Company c WHERE c.CompanyId_Pk = CompanyId_Fk AND c.CompanyKey = CompanyKey) THEN
    SELECT 103 AS respcode, 'Invalid company key' AS description;
  ELSEIF NOT EXISTS (SELECT 1 FROM FilterLookUp f WHERE f.CompanyId_Fk = CompanyId_Fk AND f.Userid_Fk = Userid_Fk AND f.FilterName = TRIM(FilterName)) THEN
    SELECT 105 AS respcode, 'No filter found with this name' AS description;
  ELSE
    DELETE f FROM FilterLookUp f WHERE f.CompanyId_Fk = CompanyId_Fk AND f.Userid_Fk = Userid_Fk AND f.FilterName = TRIM(FilterName);
    SELECT 1 AS respcode, 'Filter deleted' AS description;
  END IF;
END$$

-- respcode first, then the user's saved filters by name.
CREATE PROCEDURE Mobile_GetFilterLookUpData(IN CompanyID INT, IN CompanyKey VARCHAR(100), IN Userid_Fk INT)
BEGIN
  DECLARE v_valid INT DEFAULT (SELECT COUNT(*) FROM Company c WHERE c.CompanyId_Pk = CompanyID AND c.CompanyKey = CompanyKey);
  IF v_valid = 1 THEN
    SELECT 1 AS respcode, 'Success' AS description;
  ELSE
    SELECT 103 AS respcode, 'Invalid company key' AS description;
  END IF;
  SELECT f.Userid_Fk, f.CompanyId_Fk, f.FilterName, f.FromLocation, f.ToLocation, f.CreatedBy, f.Active, f.Gmap, f.PickUp,
         f.Pending, f.Complete, f.Cancel, f.WillCall
    FROM FilterLookUp f
    WHERE v_valid = 1 AND f.CompanyId_Fk = CompanyID AND f.Userid_Fk = Userid_Fk
    ORDER BY f.FilterName;
END$$

-- The company's reservations still to finish (will call, picked up, active, pending) booked
-- between two dates. A date without a time takes in the whole day; the dates come as
-- month/day/year or year-month-day, with or without a time.
CREATE PROCEDURE USP_GET_Transactions_BetweenDates(IN CompanyID INT, IN FromDate VARCHAR(50), IN ToDate VARCHAR(50))
BEGIN
  DECLARE v_from DATETIME DEFAULT Fn_ClientDate(FromDate);
  DECLARE v_to DATETIME DEFAULT Fn_ClientDate(ToDate);
  IF TIME(v_to) = '00:00:00' THEN
    SET v_to = v_to + INTERVAL 1 DAY - INTERVAL 1 SECOND;
  END IF;
  SELECT v.*, v.PaymentName AS Name FROM vw_Party v
    WHERE v.CompanyId_Fk = CompanyID AND v.PartyTypeId_Fk = 12 AND v.Status IN (4, 5, 7, 59)
      AND v.Booking_Date BETWEEN v_from AND v_to
    ORDER BY v.Booking_Date, v.PartyId_Pk;
  SELECT 1 AS respcode, 'Success' AS description;
END$$

-- Applies the given values to the company's listed reservations (ids followed by commas) that
-- are not picked up, dropped off or cancelled. An empty value, and the date 1/1/0001, leave that
-- field as it is. The date replaces the day of the booking and the time its time of day; the
-- places are SubLocation ids of the company; the driver is a driver of the company, -1
-- unassigned or -2 any available.
CREATE PROCEDURE USP_BulkUpdate_Reservations(IN CompanyId INT, IN PartyIds VARCHAR(4000), IN ReservationDate VARCHAR(50), IN ReservationTime VARCHAR(30), IN PickupLocation VARCHAR(20), IN DrpOffLocation VARCHAR(20), IN Driver VARCHAR(20), IN phoneNumber VARCHAR(30), IN QuotedWait VARCHAR(20), IN RoomNumber VARCHAR(30), IN InternalNotes VARCHAR(1000), IN ExternalNotes VARCHAR(1000), IN ModifiedBy VARCHAR(100))
BEGIN
  DECLARE v_date_text VARCHAR(50) DEFAULT NULLIF(TRIM(COALESCE(ReservationDate, '')), '');
  DECLARE v_time_text VARCHAR(30) DEFAULT NULLIF(TRIM(COALESCE(ReservationTime, '')), '');
  DECLARE v_date DATE DEFAULT DATE(Fn_ClientDate(v_date_text));
  DECLARE v_time TIME DEFAULT TIME(Fn_ClientDate(CONCAT('2000-01-01 ', v_time_text)));
  DECLARE v_from INT DEFAULT IF(TRIM(COALESCE(PickupLocation, '')) REGEXP '^[0-9]{1,9}$', CAST(TRIM(PickupLocation) AS SIGNED), NULL);
  DECLARE v_to INT DEFAULT IF(TRIM(COALESCE(DrpOffLocation, '')) REGEXP '^[0-9]{1,9}$', CAST(TRIM(DrpOffLocation) AS SIGNED), NULL);
  DECLARE v_driver INT DEFAULT IF(TRIM(COALESCE(Driver, '')) REGEXP '^-?[0-9]{1,9}$', CAST(TRIM(Driver) AS SIGNED), NULL);
  DECLARE v_wait INT DEFAULT IF(TRIM(COALESCE(QuotedWait, '')) REGEXP '^[0-9]{1,9}$', CAST(TRIM(QuotedWait) AS SIGNED), NULL);
  IF YEAR(v_date) = 1 THEN
    SET v_date = NULL, v_date_text = NULL;
  END IF;
  IF (v_date_text IS NOT NULL AND v_date IS NULL) OR (v_time_text IS NOT NULL AND v_time IS NULL) THEN
    SELECT 104 AS respcode, 'Invalid reservation date or time' AS description;
  ELSEIF (TRIM(COALESCE(PickupLocation, '')) <> '' AND NOT EXISTS (SELECT 1 FROM SubLocation s WHERE s.SubLocationId_Pk = v_from AND s.CompanyId_Fk = CompanyId AND s.Status = 1))
      OR (TRIM(COALESCE(DrpOffLocation, '')) <> '' AND NOT EXISTS (SELECT 1 FROM SubLocation s WHERE s.SubLocationId_Pk = v_to AND s.CompanyId_Fk = CompanyId AND s.Status = 1)) THEN
    SELECT 106 AS respcode, 'Unknown pickup or drop-off location' AS description;
  ELSEIF TRIM(COALESCE(Driver, '')) <> '' AND NOT (COALESCE(v_driver IN (-1, -2), 0)
      OR EXISTS (SELECT 1 FROM Users u WHERE u.UserId_Pk = v_driver AND u.CompanyId_Fk = CompanyId AND u.CanBeDriver = 1 AND u.Status = 1)) THEN
    SELECT 107 AS respcode, 'Unknown driver' AS description;
  ELSEIF TRIM(COALESCE(QuotedWait, '')) <> '' AND v_wait IS NULL THEN
    SELECT 108 AS respcode, 'Invalid quoted wait' AS description;
  ELSE
    UPDATE Party p
       SET p.Booking_Date = TIMESTAMP(COALESCE(v_date, DATE(p.Booking_Date)), COALESCE(v_time, TIME(p.Booking_Date))),
           p.FromId = COALESCE(v_from, p.FromId), p.ToId = COALESCE(v_to, p.ToId), p.DriverId_Fk = COALESCE(v_driver, p.DriverId_Fk),
           p.PhoneNumber = IF(TRIM(COALESCE(phoneNumber, '')) <> '', TRIM(phoneNumber), p.PhoneNumber),
           p.QuotedWait = COALESCE(v_wait, p.QuotedWait),
           p.RoomNumber = IF(TRIM(COALESCE(RoomNumber, '')) <> '', TRIM(RoomNumber), p.RoomNumber),
           p.Notes = IF(TRIM(COALESCE(InternalNotes, '')) <> '', InternalNotes, p.Notes),
           p.ExternalNotes = IF(TRIM(COALESCE(ExternalNotes, '')) <> '', ExternalNotes, p.ExternalNotes),
           p.ModifiedBy = ModifiedBy, p.ModifiedDate = NOW()
     WHERE p.CompanyId_Fk = CompanyId AND FIND_IN_SET(p.PartyId_Pk, PartyIds) AND p.PartyTypeId_Fk = 12 AND p.Status NOT IN (5, 6, 8);
    SELECT 1 AS respcode, 'Reservations updated' AS description, ROW_COUNT() AS Updated;
  END IF;
END$$

DELIMITER ;

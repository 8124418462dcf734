-- The party lists of dispatch and of a driver: the open parties of a company (all of them, on one
-- day, or between two dates with a choice of states) and the picked-up ones. Each list gives the
-- party rows first, then respcode and description; no rows is respcode 1. The business layer
-- leaves out what the user's rules or the driver do not allow.
DELIMITER $$

-- The open parties of the company: active, pending, and Gmap ones until the company's Gmap time
-- (GMapSetting minutes) has passed. GetMyPickUps keeps the driver's own.
CREATE PROCEDURE USP_Mobile_Get_All_Assignments(IN CompanyID INT, IN CompanyKey VARCHAR(100))
BEGIN
  DECLARE v_valid INT DEFAULT (SELECT COUNT(*) FROM Company c WHERE c.CompanyId_Pk = CompanyID AND c.CompanyKey = CompanyKey);
  SELECT v.*, v.PaymentName AS Name
    FROM vw_Party v JOIN Company c ON c.CompanyId_Pk = v.CompanyId_Fk
    WHERE v_valid = 1 AND v.CompanyId_Fk = CompanyID
      AND (v.Status IN (7, 59) OR (v.Status = 24 AND (v.timeDisappearfromGmap IS NULL OR v.timeDisappearfromGmap < c.GMapSetting)))
    ORDER BY v.Booking_Date, v.PartyId_Pk;
  IF v_valid = 1 THEN
    SELECT 1 AS respcode, 'Success' AS description;
  ELSE
    SELECT 103 AS respcode, 'Invalid company key' AS description;
  END IF;
END$$

-- The open parties (as above) booked on one day. Type picks the party type by id or name
-- (11 or Dispatch, 12 or Reservation); empty or anything else lists both.
CREATE PROCEDURE USP_Mobile_Get_All_Assignments_new(IN CompanyID INT, IN CompanyKey VARCHAR(100), IN Type VARCHAR(30), IN BookingDate VARCHAR(50))
BEGIN
  DECLARE v_valid INT DEFAULT (SELECT COUNT(*) FROM Company c WHERE c.CompanyId_Pk = CompanyID AND c.CompanyKey = CompanyKey);
  DECLARE v_day DATE DEFAULT DATE(Fn_ClientDate(BookingDate));
  DECLARE v_type VARCHAR(30) DEFAULT (SELECT CAST(t.PartyTypeId_Pk AS CHAR) FROM PartyType t
                                       WHERE CAST(t.PartyTypeId_Pk AS CHAR) = TRIM(Type) OR t.Name = TRIM(Type));
  SELECT v.*, v.PaymentName AS Name
    FROM vw_Party v JOIN Company c ON c.CompanyId_Pk = v.CompanyId_Fk
    WHERE v_valid = 1 AND v_day IS NOT NULL AND v.CompanyId_Fk = CompanyID
      AND v.Booking_Date >= v_day AND v.Booking_Date < v_day + INTERVAL 1 DAY
      AND (v_type IS NULL OR v.PartyTypeId_Fk = v_type)
      AND (v.Status IN (7, 59) OR (v.Status = 24 AND (v.timeDisappearfromGmap IS NULL OR v.timeDisappearfromGmap < c.GMapSetting)))
    ORDER BY v.Booking_Date, v.PartyId_Pk;
  IF v_valid = 0 THEN
    SELECT 103 AS respcode, 'Invalid company key' AS description;
  ELSEIF v_day IS NULL THEN
    SELECT 104 AS respcode, 'Invalid date' AS description;
  ELSE
    SELECT 1 AS respcode, 'Success' AS description;
  END IF;
END$$

-- The company's parties booked from FromDate to ToDate (a ToDate without a time takes in that
-- whole day), of the party type Type picks (as above). FilterQry names the states to list,
-- separated by commas or spaces: Active, Pending, Gmap, PickUp (picked up or in transit with an
-- other driver), Complete, Cancel, WillCall, or their status numbers; without any of them the open
-- states (active, pending, Gmap) are listed. It is read as words, never run.
CREATE PROCEDURE USP_Mobile_Get_All_Assignments_BetweenDates(IN CompanyID INT, IN CompanyKey VARCHAR(100), IN Type VARCHAR(30), IN FromDate VARCHAR(50), IN ToDate VARCHAR(50), IN FilterQry VARCHAR(1000))
BEGIN
  DECLARE v_valid INT DEFAULT (SELECT COUNT(*) FROM Company c WHERE c.CompanyId_Pk = CompanyID AND c.CompanyKey = CompanyKey);
  DECLARE v_from DATETIME DEFAULT Fn_ClientDate(FromDate);
  DECLARE v_to DATETIME DEFAULT Fn_ClientDate(ToDate);
  DECLARE v_type VARCHAR(30) DEFAULT (SELECT CAST(t.PartyTypeId_Pk AS CHAR) FROM PartyType t
                                       WHERE CAST(t.PartyTypeId_Pk AS CHAR) = TRIM(Type) OR t.Name = TRIM(Type));
  DECLARE v_words VARCHAR(1000) DEFAULT LOWER(REGEXP_REPLACE(TRIM(COALESCE(FilterQry, '')), '[[:space:],;|]+', ','));
  DECLARE v_states VARCHAR(100) DEFAULT CONCAT_WS(',',
    IF(FIND_IN_SET('active', v_words) OR FIND_IN_SET('7', v_words), '7', NULL),
    IF(FIND_IN_SET('pending', v_words) OR FIND_IN_SET('59', v_words), '59', NULL),
    IF(FIND_IN_SET('gmap', v_words) OR FIND_IN_SET('24', v_words), '24', NULL),
    IF(FIND_IN_SET('pickup', v_words) OR FIND_IN_SET('5', v_words), '5', NULL),
    IF(FIND_IN_SET('pickup', v_words) OR FIND_IN_SET('74', v_words), '74', NULL),
    IF(FIND_IN_SET('complete', v_words) OR FIND_IN_SET('6', v_words), '6', NULL),
    IF(FIND_IN_SET('cancel', v_words) OR FIND_IN_SET('8', v_words), '8', NULL),
    IF(FIND_IN_SET('willcall', v_words) OR FIND_IN_SET('4', v_words), '4', NULL));
  IF v_states = '' THEN
    SET v_states = '7,59,24';
  END IF;
  IF ToDate NOT LIKE '%:%' THEN
    SET v_to = v_to + INTERVAL 1 DAY - INTERVAL 1 SECOND;
  END IF;
  SELECT v.*, v.PaymentName AS Name
    FROM vw_Party v
    WHERE v_valid = 1 AND v.CompanyId_Fk = CompanyID
      AND v.Booking_Date BETWEEN v_from AND v_to
      AND (v_type IS NULL OR v.PartyTypeId_Fk = v_type)
      AND FIND_IN_SET(v.Status, v_states)
    ORDER BY v.Booking_Date, v.PartyId_Pk;
  IF v_valid = 0 THEN
    SELECT 103 AS respcode, 'Invalid company key' AS description;
  ELSEIF v_from IS NULL OR v_to IS NULL OR v_from > v_to THEN
    SELECT 104 AS respcode, 'Invalid date range' AS description;
  ELSE
    SELECT 1 AS respcode, 'Success' AS description;
  END IF;
END$$

-- The company's parties on board: picked up, or in transit with an other driver. GetMyDropOffs
-- keeps the driver's own.
CREATE PROCEDURE USP_Mobile_Get_All_Pickedup_Assignments(IN CompanyId INT, IN CompanyKey VARCHAR(100))
BEGIN
  DECLARE v_valid INT DEFAULT (SELECT COUNT(*) FROM Company c WHERE c.CompanyId_Pk = CompanyId AND c.CompanyKey = CompanyKey);
  SELECT v.*, v.PaymentName AS Name
    FROM vw_Party v
    WHERE v_valid = 1 AND v.CompanyId_Fk = CompanyId AND v.Status IN (5, 74)
    ORDER BY v.Booking_Date, v.PartyId_Pk;
  IF v_valid = 1 THEN
    SELECT 1 AS respcode, 'Success' AS description;
  ELSE
    SELECT 103 AS respcode, 'Invalid company key' AS description;
  END IF;
END$$

DELIMITER ;

-- The finished and waiting party lists: picked up, dropped off and cancelled parties between
-- two dates, the cancelled parties of a day, and the will-call parties. Each answers the party
-- rows, then respcode and description: 1 with no rows when nothing is found, 103 for a wrong
-- company key, 104 for a date that can't be read.
DELIMITER $$

-- The company's picked-up (5), dropped-off (6) and cancelled (8) parties booked from FromDate
-- to ToDate; a ToDate without a time (or at midnight) takes in its whole day. The callers keep
-- the one state their list shows.
CREATE PROCEDURE USP_Mobile_Get_CompletedCancelAllPickups_BetweenDate(IN CompanyID INT, IN CompanyKey VARCHAR(100), IN FromDate VARCHAR(50), IN ToDate VARCHAR(50))
BEGIN
  DECLARE v_valid INT DEFAULT (SELECT COUNT(*) FROM Company c WHERE c.CompanyId_Pk = CompanyID AND c.CompanyKey = CompanyKey);
  DECLARE v_from DATETIME DEFAULT Fn_ClientDate(FromDate);
  DECLARE v_to DATETIME DEFAULT Fn_ClientDate(ToDate);
  IF TIME(v_to) = '00:00:00' THEN
    SET v_to = v_to + INTERVAL 1 DAY - INTERVAL 1 SECOND;
  END IF;
  SELECT v.*, v.PaymentName AS Name FROM vw_Party v
    WHERE v_valid = 1 AND v.CompanyId_Fk = CompanyID AND v.Status IN (5, 6, 8)
      AND v.Booking_Date BETWEEN v_from AND v_to
    ORDER BY v.Booking_Date, v.PartyId_Pk;
  IF v_valid = 0 THEN
    SELECT 103 AS respcode, 'Invalid company key' AS description;
  ELSEIF v_from IS NULL OR v_to IS NULL THEN
    SELECT 104 AS respcode, 'Invalid date' AS description;
  ELSE
    SELECT 1 AS respcode, 'Success' AS description;
  END IF;
END$$

-- The company's cancelled parties booked on the day of BookingDate.
CREATE PROCEDURE USP_Mobile_Get_Reservation_List_ByDate(IN CompanyID INT, IN CompanyKey VARCHAR(100), IN BookingDate VARCHAR(50))
BEGIN
  DECLARE v_valid INT DEFAULT (SELECT COUNT(*) FROM Company c WHERE c.CompanyId_Pk = CompanyID AND c.CompanyKey = CompanyKey);
  DECLARE v_day DATE DEFAULT DATE(Fn_ClientDate(BookingDate));
  SELECT v.*, v.PaymentName AS Name FROM vw_Party v
    WHERE v_valid = 1 AND v.CompanyId_Fk = CompanyID AND v.Activity = 'CANCELLED'
      AND v.Booking_Date >= v_day AND v.Booking_Date < v_day + INTERVAL 1 DAY
    ORDER BY v.Booking_Date, v.PartyId_Pk;
  IF v_valid = 0 THEN
    SELECT 103 AS respcode, 'Invalid company key' AS description;
  ELSEIF v_day IS NULL THEN
    SELECT 104 AS respcode, 'Invalid date' AS description;
  ELSE
    SELECT 1 AS respcode, 'Success' AS description;
  END IF;
END$$

-- The company's will-call parties (4).
CREATE PROCEDURE USP_Mobile_Get_AllWillCalls(IN CompanyID INT, IN CompanyKey VARCHAR(100))
BEGIN
  DECLARE v_valid INT DEFAULT (SELECT COUNT(*) FROM Company c WHERE c.CompanyId_Pk = CompanyID AND c.CompanyKey = CompanyKey);
  SELECT v.*, v.PaymentName AS Name FROM vw_Party v
    WHERE v_valid = 1 AND v.CompanyId_Fk = CompanyID AND v.Status = 4
    ORDER BY v.Booking_Date, v.PartyId_Pk;
  IF v_valid = 1 THEN
    SELECT 1 AS respcode, 'Success' AS description;
  ELSE
    SELECT 103 AS respcode, 'Invalid company key' AS description;
  END IF;
END$$

DELIMITER ;

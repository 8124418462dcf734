-- The dashboard and its counts, and the ready-made notes dispatchers put on parties.

-- A company's ready-made notes: a text (NotesDescription) under a name, offered for a party's
-- internal notes, its external notes (shown to the guest), or both. NoteType is the kind of party
-- the note is for (11 dispatch, 12 reservation, 0 any). Status: 1 in use, 0 retired.
CREATE TABLE Notes (
  NoteId_Pk INT AUTO_INCREMENT PRIMARY KEY,
  CompanyId_Fk INT NOT NULL,
  NotesName VARCHAR(100) NOT NULL,
  NotesDescription VARCHAR(1000) NOT NULL DEFAULT '',
  InternalNotes TINYINT(1) NOT NULL DEFAULT 0,
  ExternalNotes TINYINT(1) NOT NULL DEFAULT 0,
  NoteType INT NOT NULL DEFAULT 0,
  Status TINYINT(1) NOT NULL DEFAULT 1,
  CreatedBy VARCHAR(100) NOT NULL DEFAULT '',
  CreatedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  ModifiedBy VARCHAR(100),
  ModifiedDate DATETIME
);

DELIMITER $$

-- The user's open (active, pending) parties, the company's open parties nobody drives yet, and
-- the user's shift and manager-on-duty state, with respcode in the same row.
CREATE PROCEDURE USP_Mobile_Get_Counts_For_Dashboard(IN CompanyID INT, IN UserId INT, IN CompanyKey VARCHAR(100))
BEGIN
  DECLARE v_ismod TINYINT(1) DEFAULT 0;
  IF NOT EXISTS (SELECT 1 FROM Company c WHERE c.CompanyId_Pk = CompanyID AND c.CompanyKey = CompanyKey) THEN
    SELECT 103 AS respcode, 'Invalid company key' AS description;
  ELSEIF NOT EXISTS (SELECT 1 FROM Users u WHERE u.UserId_Pk = UserId AND u.CompanyId_Fk = CompanyID) THEN
    SELECT 104 AS respcode, 'No such user in this company' AS description;
  ELSE
    SET v_ismod = (SELECT r.RoleCode = 'MGR' FROM Users u JOIN Role r ON r.RoleId_Pk = u.RoleId_Fk WHERE u.UserId_Pk = UserId);
    SELECT 1 AS respcode, 'Success' AS description,
           (SELECT COUNT(*) FROM Party p WHERE p.CompanyId_Fk = CompanyID AND p.Status IN (7, 59) AND p.DriverId_Fk = UserId) AS assigned,
           (SELECT COUNT(*) FROM Party p WHERE p.CompanyId_Fk = CompanyID AND p.Status IN (7, 59) AND p.DriverId_Fk = -1) AS unassigned,
           u.ShiftIn AS driverStatus, u.mod_yn AS ModStatus, v_ismod AS IsMod
      FROM Users u WHERE u.UserId_Pk = UserId;
  END IF;
END$$

-- The company's parties booked on the given day (the company's today, as text in the client's
-- format, with or without a time), with what the day's totals and late parties are counted
-- from, then respcode.
CREATE PROCEDURE USP_Mobile_Get_All_RecordManagement_Counts_ByDate(IN CompanyID INT, IN CompanyKey VARCHAR(100), IN BookingDate VARCHAR(50))
BEGIN
  DECLARE v_valid INT DEFAULT (SELECT COUNT(*) FROM Company c WHERE c.CompanyId_Pk = CompanyID AND c.CompanyKey = CompanyKey);
  DECLARE v_day DATE DEFAULT DATE(Fn_ClientDate(BookingDate));
  SELECT v.PartyId_Pk, v.PartyType, v.ReserveTime, v.PartyTypeId_Fk, v.Status, v.Wait, v.AdultCount, v.ChildCount,
         v.QuotedWait, v.TimeWarn
    FROM vw_Party v
    WHERE v_valid = 1 AND v.CompanyId_Fk = CompanyID AND v.Booking_Date >= v_day AND v.Booking_Date < v_day + INTERVAL 1 DAY
    ORDER BY v.Booking_Date;
  IF v_valid <> 1 THEN
    SELECT 103 AS respcode, 'Invalid company key' AS description;
  ELSEIF v_day IS NULL THEN
    SELECT 104 AS respcode, 'Invalid date' AS description;
  ELSE
    SELECT 1 AS respcode, 'Success' AS description;
  END IF;
END$$

-- The dispatch desk: every party of the company not yet done (will call, picked up, active,
-- Gmap, pending, in transit), earliest first. Gmap parties stay until the business layer drops
-- those gone longer than the company's GMapSetting.
CREATE PROCEDURE USP_Get_All_Parties_DashBoard(IN CompanyID INT)
BEGIN
  SELECT v.*, v.PaymentName AS Name FROM vw_Party v
    WHERE v.CompanyId_Fk = CompanyID AND v.Status IN (4, 5, 7, 24, 59, 74)
    ORDER BY v.Booking_Date, v.PartyId_Pk;
  SELECT 1 AS respcode, 'Success' AS description;
END$$

-- The company's notes in the given status for one kind of party (Type 0: every kind): first
-- those offered for internal notes, then those offered for external notes.
CREATE PROCEDURE Usp_Get_InternalNotes_OR_ExternalNotes_WithFilter(IN CompanyId INT, IN status INT, IN Type INT)
BEGIN
  SELECT n.NoteId_Pk, n.NotesName, n.NotesDescription, n.InternalNotes, n.ExternalNotes, n.Status AS status,
         n.CompanyId_Fk AS CompanyId, n.CreatedDate, n.CreatedBy, n.ModifiedBy, n.ModifiedDate
    FROM Notes n
    WHERE n.CompanyId_Fk = CompanyId AND n.Status = status AND n.InternalNotes = 1
      AND (COALESCE(Type, 0) = 0 OR n.NoteType IN (Type, 0))
    ORDER BY n.NotesName;
  SELECT n.NoteId_Pk, n.NotesName, n.NotesDescription, n.InternalNotes, n.ExternalNotes, n.Status AS status,
         n.CompanyId_Fk AS CompanyId, n.CreatedDate, n.CreatedBy, n.ModifiedBy, n.ModifiedDate
    FROM Notes n
    WHERE n.CompanyId_Fk = CompanyId AND n.Status = status AND n.ExternalNotes = 1
      AND (COALESCE(Type, 0) = 0 OR n.NoteType IN (Type, 0))
    ORDER BY n.NotesName;
END$$

DELIMITER ;

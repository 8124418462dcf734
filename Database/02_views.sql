-- vw_Party: one row per party in the shape the party lists read, with its driver, places,
-- payment option and times worked out. Wait is in minutes: for a reservation (12) the time left
-- until it in the company's own time (its Identifier), negative when late; for a dispatch party
-- (11) the time it has waited.
-- timeDisappearfromGmap is the minutes since a party went to Gmap.
CREATE VIEW vw_Party AS
SELECT p.PartyId_Pk, p.CompanyId_Fk, p.PartyTypeId_Fk, pt.Name AS PartyType, p.Code, p.CommonId,
       p.Status, COALESCE(ps.Activity, '') AS Activity, p.InTransit,
       p.DriverId_Fk,
       CASE p.DriverId_Fk WHEN -1 THEN 'Unassigned' WHEN -2 THEN 'Any Available' WHEN -3 THEN p.OtherDriverName
            ELSE COALESCE(TRIM(CONCAT(d.FirstName, ' ', d.LastName)), '') END AS DriverName,
       CASE p.DriverId_Fk WHEN -1 THEN 'Unassigned' WHEN -2 THEN 'Any Available' WHEN -3 THEN p.OtherDriverName
            ELSE COALESCE(TRIM(CONCAT(d.FirstName, ' ', d.LastName)), '') END AS Driver,
       COALESCE(d.Phone, '') AS DriverPhone, d.ShiftIn + 0 AS DriverStatus, d.UserId_Pk, COALESCE(d.FreeSMSEmail, '') AS FreeSMSEmail,
       p.OtherDriverName, p.OtherDriverDescription,
       p.FirstName, p.LastName, TRIM(CONCAT(p.FirstName, ' ', p.LastName)) AS PartyInfo,
       TRIM(CONCAT(p.FirstName, ' ', p.LastName)) AS PartyName,
       p.PhoneNumber, p.DailCode, p.NoPhone, p.AlternatePhone, p.Email, p.RoomNumber,
       p.AdultCount, p.ChildCount, p.AdultCount + p.ChildCount AS Size,
       p.Booking_Date, DATE_FORMAT(p.Booking_Date, '%l:%i %p') AS ReserveTime,
       DATE_FORMAT(p.Booking_Date, '%l') AS Res_Hours, DATE_FORMAT(p.Booking_Date, '%i') AS Res_Minutes,
       DATE_FORMAT(p.Booking_Date, '%p') AS Reserve_day_format,
       DATE_FORMAT(p.Booking_Date, '%m/%d/%Y %l:%i %p') AS ReservationDateTime,
       p.QuotedWait,
       CASE p.PartyTypeId_Fk WHEN 12 THEN TIMESTAMPDIFF(MINUTE, CONVERT_TZ(UTC_TIMESTAMP(), 'UTC', c.Identifier), p.Booking_Date)
            ELSE TIMESTAMPDIFF(MINUTE, p.CreatedDate, NOW()) END AS Wait,
       CONCAT(ABS(CASE p.PartyTypeId_Fk WHEN 12 THEN TIMESTAMPDIFF(MINUTE, CONVERT_TZ(UTC_TIMESTAMP(), 'UTC', c.Identifier), p.Booking_Date) ELSE TIMESTAMPDIFF(MINUTE, p.CreatedDate, NOW()) END) DIV 1440, 'D ',
              ABS(CASE p.PartyTypeId_Fk WHEN 12 THEN TIMESTAMPDIFF(MINUTE, CONVERT_TZ(UTC_TIMESTAMP(), 'UTC', c.Identifier), p.Booking_Date) ELSE TIMESTAMPDIFF(MINUTE, p.CreatedDate, NOW()) END) MOD 1440 DIV 60, 'H ',
              ABS(CASE p.PartyTypeId_Fk WHEN 12 THEN TIMESTAMPDIFF(MINUTE, CONVERT_TZ(UTC_TIMESTAMP(), 'UTC', c.Identifier), p.Booking_Date) ELSE TIMESTAMPDIFF(MINUTE, p.CreatedDate, NOW()) END) MOD 60, 'M') AS WaitDHM,
       c.TimeWarn,
       CASE WHEN p.Status = 24 THEN TIMESTAMPDIFF(MINUTE, p.GmapTime, NOW()) END AS timeDisappearfromGmap,
       p.FromId, p.ToId,
       COALESCE(fs.SubLocation, '') AS LocFrom, COALESCE(ts.SubLocation, '') AS LocTo,
       CONCAT(COALESCE(fs.SubLocation, ''), ' - ', COALESCE(ts.SubLocation, '')) AS LocFromTo,
       fs.LPoint AS LOC,
       fs.Address AS FromLocationAddress, ts.Address AS ToLocationAddress, ts.Phone AS ToLocationPhone,
       fs.SubLocation AS FromLocName, fs.Latitude AS FromLocLat, fs.Longitude AS FromLocLong, fs.Phone AS FromLocPhone,
       fs.Url AS FromLocUrl, fs.SubLocNotes AS FromPickupNote, fs.SubLocDropoffNotes AS FromDropOffNote,
       ts.SubLocation AS ToLocName, ts.Latitude AS ToLocLat, ts.Longitude AS ToLocLong, ts.Phone AS ToLocPhone,
       ts.Url AS ToLocUrl, ts.SubLocNotes AS ToPickupNote, ts.SubLocDropoffNotes AS ToDropOffNote,
       fs.NavUrl AS navurl, ts.NavUrl AS navurl2,
       p.Direction, p.Direction AS PartyDirection, p.RecordType, p.TransportationType,
       p.PaymentOption, p.PaymentOption AS PaymentOptionId, COALESCE(po.Name, '') AS PaymentName, p.AccountRefNumber,
       p.TripCharge, p.Tax, p.ServiceFee, p.Gratuiaty, p.AddlGratuiaty, p.luggagecost, p.TotalCharge,
       p.TripCharge AS Charge, p.Tax AS taxAmount, p.ServiceFee AS ServiceTaxAmount,
       p.Notes, p.ExternalNotes, p.FlightNUmber, p.FlightNumberDeparture,
       p.VIP, p.WheelChair, p.BabySeat, p.Pet, p.PartySMS, p.SMSProvider,
       p.ParkingType, p.ParkingType AS ParkingTypeName,
       COALESCE(DATE_FORMAT(p.PickedupTime, '%m/%d/%Y %l:%i %p'), '') AS PickedupTime,
       p.CreatedBy, p.CreatedDate, p.ModifiedBy, p.ModifiedDate
  FROM Party p
  JOIN Company c ON c.CompanyId_Pk = p.CompanyId_Fk
  JOIN PartyType pt ON pt.PartyTypeId_Pk = p.PartyTypeId_Fk
  LEFT JOIN PartyStatus ps ON ps.StatusId_Pk = p.Status
  LEFT JOIN Users d ON d.UserId_Pk = p.DriverId_Fk
  LEFT JOIN SubLocation fs ON fs.SubLocationId_Pk = p.FromId
  LEFT JOIN SubLocation ts ON ts.SubLocationId_Pk = p.ToId
  LEFT JOIN PaymentOption po ON po.CompanyId_Fk = p.CompanyId_Fk AND po.Id = p.PaymentOption;

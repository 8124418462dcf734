using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Net.Sockets;

namespace DalsaNo
{
    public partial class GetAllAssignmentsBal
    {

        /// <summary>
        /// Builds the pickup list for one company. Setting "bydriver" groups trips by DriverName,
        /// "bytime" by ReserveTime, and any other value (null included) by LocFromTo. Any exception
        /// is logged and swallowed, and the caller gets back an empty result.
        /// </summary>
        public ShuttleQEntities.PartiesResult GetAllPickups(string companyId, string UserId, string deviceType, string setting ,string key)
        {

            // Only the operation name and className are used after this, by the exception
            // handler. Both are captured before the try block so the catch can use them.
            string OpName = MethodBase.GetCurrentMethod().Name.Trim();
            string className = this.ToString();
            string strResult = string.Empty;
            int PartyCount = 0;
            string bucketSize = string.Empty;
            int PickLocCount = 0;
            string totalSize = string.Empty;
            DataSet ds = new DataSet();
            DataSet ds2 = new DataSet();
            DataSet ds3 = new DataSet();
            DataSet ds4 = new DataSet();
            List<ShuttleQEntities.PartysCounts> myDropOffCount = new List<ShuttleQEntities.PartysCounts>();
            int rowIndex = 0;
            ShuttleQEntities.PartiesResult result = new ShuttleQEntities.PartiesResult();

            try
            {
                // The result set must have at least two tables. Table 0 holds one row per trip,
                // and the table named "Table1" holds the respcode and description in its first
                // row. The branches below index both without checking, so a missing table throws
                // and ends up in the catch.
                ds = dal.GetAllPickups(companyId, key);

                // The comparison is exact and case-sensitive, so "ByDriver" or " bydriver" falls
                // through to the route grouping in the final else.
                if (setting == "bydriver")
                {                
                    // A non-empty trip table is the only way to get a data payload with the
                    // database's response code. An empty table goes to the "117" branch, which
                    // still returns message buttons and counts.
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        DataTable dataTable = new DataTable();
                        dataTable = ds.Tables[0];

                        // The groups only set the order in which trips are visited, ordered by
                        // PartyId_Pk inside each group. The grouping that is returned is built
                        // separately from distinctLocFromTo further down.
                        var tripGroupsQuery = from r in dataTable.AsEnumerable()
                                            group r by new { DriverName = r["DriverName"] } into g
                                            select g.OrderBy(r => r["PartyId_Pk"]);

                        var tripGroups = tripGroupsQuery.ToList();
                        // PickLocCount counts every trip row, and totalSize sums the Size column
                        // over the same rows. With three trips of sizes 2, 1 and 4, PartyAllcounts
                        // becomes "3(7)".
                        PickLocCount = ds.Tables[0].Rows.Count;
                        // Field<int> needs Size to be a non-null Int32 column. A DBNull or a
                        // column of another numeric type throws InvalidCastException here, before
                        // any row is mapped.
                        totalSize = dataTable.AsEnumerable().Sum(k => k.Field<int>("Size")).ToString();
                        // rowIndex is never changed from 0, so this always reads the first row of
                        // Table1.
                        string code1 = ds.Tables["Table1"].Rows[rowIndex]["respcode"].ToString();
                        string Message1 = ds.Tables["Table1"].Rows[rowIndex]["description"].ToString();

                        result.ResposeCode = code1;
                        result.Description = Message1;


                        // These are the distinct driver names, and each one becomes a bucket in
                        // the response. Distinct on the anonymous type compares by value, so
                        // repeated names give one bucket. A null DriverName gives its own bucket.
                        var distinctLocFromTo = (from dataRow in ds.Tables[0].AsEnumerable() select new { Name = dataRow.Field<string>("DriverName") }).Distinct().ToList();

                        // Only respcode "1" fills in trips, buttons and counts. Any other code
                        // leaves result.data unset, and the caller sees only the code and
                        // description from Table1.
                        if (code1 == "1")
                        {                       
                            List<ShuttleQEntities.Parties> tripList = new List<ShuttleQEntities.Parties>();
                            ShuttleQEntities.PartyAddress partyObj = new ShuttleQEntities.PartyAddress();
                            List<ShuttleQEntities.PartyMessages> _dMessages = new List<ShuttleQEntities.PartyMessages>();


                            // Each trip is mapped, added to tripList, and then every bucket is
                            // rebuilt from the full tripList list. The buckets from the last
                            // trip therefore hold all trips. Partial buckets from earlier trips
                            // are replaced, not merged.
                            foreach (var item in tripGroups)
                            {
                                foreach (var item1 in item.AsEnumerable())
                                {
                                    // The value itself is not used. The parse makes a Booking_Date
                                    // that cannot be read as a date throw here, before the URL
                                    // code below parses the same value again.
                                    var bookingDate = Convert.ToDateTime(item1["Booking_Date"].ToString());
                                    ShuttleQEntities.Parties _data = new ShuttleQEntities.Parties();
                                    List<ShuttleQEntities.IconList> _data2 = new List<ShuttleQEntities.IconList>();
                                    _data.Booking_Date = item1["Booking_Date"].ToString();
                                    _data.PartyInfo = item1["PartyInfo"].ToString();
                                    _data.FirstName = item1["FirstName"].ToString();
                                    _data.LastName = item1["LastName"].ToString();
                                    _data.Code = item1["Code"].ToString();
                                    _data.CommonId = item1["CommonId"].ToString();

                                    _data.DriverName = item1["DriverName"].ToString();
                                    // In the driver grouping, CommonKeyDriver carries the route
                                    // key and CommonKeyTime carries the reservation time. Clients
                                    // read these keys together with the grouping mode.
                                    _data.CommonKeyDriver = item1["LocFromTo"].ToString();
                                    _data.CommonKeyTime = item1["ReserveTime"].ToString();
                                    _data.LOC = item1["LOC"].ToString();
                                    _data.PhoneNumber = item1["PhoneNumber"].ToString();
                                    _data.PartyType = item1["PartyType"].ToString();
                                    _data.LocTo = item1["LocTo"].ToString();
                                    _data.LocFrom = item1["LocFrom"].ToString();
                                    _data.LocFromTo = item1["LocFromTo"].ToString();
                                    _data.FromLocationAddress = item1["FromLocationAddress"].ToString();
                                    _data.ToLocationAddress = item1["ToLocationAddress"].ToString();
                                    _data.ReserveTime = item1["ReserveTime"].ToString();
                                    _data.TripCharge = Convert.ToDouble(item1["TripCharge"]);
                                    _data.Tax = Convert.ToDouble(item1["Tax"]);
                                    _data.ServiceFee = Convert.ToDouble(item1["ServiceFee"]);
                                    _data.Gratuiaty = Convert.ToDouble(item1["Gratuiaty"]);
                                    _data.AddlGratuiaty = Convert.ToDouble(item1["AddlGratuiaty"]);
                                    _data.TotalCharge = Convert.ToDouble(item1["TotalCharge"]);
                                    // For a TotalCharge of 58.00 and an AddlGratuiaty of 5.00 this
                                    // gives 53.00. The value is computed in double, so tiny binary
                                    // rounding residue is possible.
                                    _data.TotalChargeWithOutAddlGratuity = Convert.ToDouble(item1["TotalCharge"]) - Convert.ToDouble(item1["AddlGratuiaty"]);
                                    _data.Status = Convert.ToInt32(item1["Status"].ToString());
                                    // An empty string, which is also what DBNull.ToString() gives,
                                    // is treated as 0 minutes. Any other non-numeric text throws
                                    // FormatException.
                                    _data.Wait = Convert.ToInt32((item1["Wait"].ToString() == "") ? "0" : item1["Wait"].ToString());
                                    // The wait colour depends on the wait minutes, the party type,
                                    // the quoted wait (empty means 0) and TimeWarn. Unlike the
                                    // other two wait values, TimeWarn gets no empty-value
                                    // fallback, so it must be non-null.
                                    _data.WaitingColor =  Getwaitingcolor(Convert.ToInt32((item1["Wait"].ToString() == "") ? "0" : item1["Wait"].ToString()), Convert.ToInt32(item1["PartyTypeId_Fk"]), Convert.ToInt32((item1["QuotedWait"].ToString() == "") ? "0" : item1["QuotedWait"].ToString()), Convert.ToInt32(item1["TimeWarn"]));

                                    // The same empty-means-zero rule is applied to Wait, so
                                    // WaitHours and Wait always agree.
                                    _data.WaitHours = GetMintsToHours(item1["Wait"].ToString() == "" ? "0" : item1["Wait"].ToString());

                                    _data.DriverId = Convert.ToInt32(item1["DriverId_Fk"]);
                                    // An empty DriverStatus reads as 0, the same as an unset
                                    // value.
                                    _data.DriverStatus = Convert.ToInt32((item1["DriverStatus"].ToString() == "") ? "0" : item1["DriverStatus"].ToString());
                                    _data.PartyId = Convert.ToInt32(item1["PartyId_Pk"]);
                                    _data.PaymentOption = Convert.ToInt32(item1["PaymentOption"]);
                                    _data.PartyTypeId = Convert.ToInt32(item1["PartyTypeId_Fk"]);
                                    _data.Size = Convert.ToInt32(item1["Size"]);
                                    _data.ChildCount = Convert.ToInt32(item1["ChildCount"]);
                                    _data.AdultCount = Convert.ToInt32(item1["AdultCount"]);

                                    _data.DriverPhone = item1["DriverPhone"].ToString();
                                    _data.Res_Hours = item1["Res_Hours"].ToString();
                                    _data.Res_Minutes = item1["Res_Minutes"].ToString();
                                    _data.SMSProvider = item1["SMSProvider"].ToString();
                                    // The payment method name comes from the generic "Name" column
                                    // of the trip row.
                                    _data.PaymentName = item1["Name"].ToString();
                                    _data.RoomNumber = item1["RoomNumber"].ToString();
                                    _data.Notes = item1["Notes"].ToString();
                                    _data.ExternalNotes = item1["ExternalNotes"].ToString();
                                    _data.AlternatePhone = item1["AlternatePhone"].ToString();
                                    _data.PickedupTime = item1["PickedupTime"].ToString();
                                    _data.Reserve_day_format = item1["Reserve_day_format"].ToString();
                                    // The sentinel "No FlightNumber" is normalised to an empty
                                    // string. The URL building below tests only for the empty
                                    // string.
                                    _data.FlightNUmber = item1["FlightNUmber"].ToString() == "No FlightNumber" ? "" : item1["FlightNUmber"].ToString();
                                    _data.Email = item1["Email"].ToString();

                                    _data.navurl = item1["navurl"].ToString();
                                    _data.navurl2 = item1["navurl2"].ToString();
                                    _data.FlightNumberDeparture = item1["FlightNumberDeparture"].ToString() == "No FlightNumber" ? "" : item1["FlightNumberDeparture"].ToString();

                                    // A tracking link is built only when a flight number is
                                    // present. The date parts come from Booking_Date. For a
                                    // booking on 2024-03-05, navurl "XX" and flight "123", the
                                    // result is FlightTrackingUrl +
                                    // "XX/123?year=2024&month=03&date=05". The zero-padded MM and
                                    // dd keep the query two digits wide.
                                    if (_data.FlightNUmber != "")
                                    {
                                        _data.PickupAirlineUrl = FlightTrackingUrl + _data.navurl + "/" + _data.FlightNUmber + "?year=" + Convert.ToDateTime(_data.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(_data.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(_data.Booking_Date).ToString("dd");
                                    }
                                    else
                                    {
                                        _data.PickupAirlineUrl = "";
                                    }

                                    // The departure link uses navurl2 with the departure flight
                                    // number, but takes the date from the same Booking_Date as the
                                    // pickup link.
                                    if (_data.FlightNumberDeparture != "")
                                    {
                                        _data.DropoffAirlineUrl = FlightTrackingUrl + _data.navurl2 + "/" + _data.FlightNumberDeparture + "?year=" + Convert.ToDateTime(_data.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(_data.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(_data.Booking_Date).ToString("dd");
                                    }
                                    else
                                    {
                                        _data.DropoffAirlineUrl = "";
                                    }

                                    _data.FromLocLat = item1["FromLocLat"].ToString();
                                    _data.FromLocLong = item1["FromLocLong"].ToString();
                                    _data.ToLocLat = item1["ToLocLat"].ToString();
                                    _data.ToLocLong = item1["ToLocLong"].ToString();
                                    _data.ToLocName = item1["ToLocName"].ToString();
                                    _data.FromLocName = item1["FromLocName"].ToString();
                                    _data.FromLocPhone = item1["FromLocPhone"].ToString();
                                    _data.ToLocPhone = item1["ToLocPhone"].ToString();
                                    _data.FromLocUrl = item1["FromLocUrl"].ToString();
                                    _data.ToLocUrl = item1["ToLocUrl"].ToString();
                                    _data.FromPickupNote = item1["FromPickupNote"].ToString();
                                    _data.FromDropOffNote = item1["FromDropOffNote"].ToString();
                                    _data.ToPickupNote = item1["ToPickupNote"].ToString();
                                    _data.ToDropOffNote = item1["ToDropOffNote"].ToString();
                                    _data.CreatedBy = item1["CreatedBy"].ToString();
                                    _data.VIP = item1["VIP"].ToString();
                                    _data.WheelChair = item1["WheelChair"].ToString();
                                    _data.BabySeat = item1["BabySeat"].ToString();
                                    _data.Pet = item1["Pet"].ToString();
                                    // The flag is true for any non-empty ParkingType text. The
                                    // text itself is kept in ParkingTypeName.
                                    _data.ParkingType = Convert.ToBoolean((item1["ParkingType"].ToString() == "" ? 0 : 1));
                                    _data.ParkingTypeName = item1["ParkingType"].ToString();

                                    // The configured prefix is put in front of each icon image
                                    // file name. If the key is missing, the prefix is null and
                                    // concatenation treats it as empty.
                                    string iconPath = System.Web.Configuration.WebConfigurationManager.AppSettings["IconListPath"];
                                    // This makes one database round trip per trip to load its
                                    // icons.
                                    DataSet dsIconList = dal.GetPartyIconList(Convert.ToInt32(item1["PartyId_Pk"]));

                                    // When a trip has no icon rows, IconList is left unassigned
                                    // rather than set to an empty list.
                                    if (dsIconList.Tables[0].Rows.Count > 0)
                                    {

                                        foreach (DataRow _dr in dsIconList.Tables[0].Rows)
                                        {
                                            ShuttleQEntities.IconList obj = new ShuttleQEntities.IconList();
                                            obj.IconList_PK = Convert.ToInt32(_dr["IconList_PK"].ToString());
                                            obj.IconName = _dr["Name"].ToString();
                                            obj.Image = iconPath + _dr["Image"].ToString();
                                            _data2.Add(obj);

                                            // The same list instance is assigned on every pass, so
                                            // after the loop IconList holds all of the trip's
                                            // icons.
                                            _data.IconList = _data2;
                                        }
                                    }


                                    // Convert.ToBoolean accepts a bit or boolean column. A DBNull
                                    // here throws.
                                    _data.PartySMS = Convert.ToBoolean(item1["PartySMS"]);

                                    tripList.Add(_data);                               

                                    List<ShuttleQEntities.Parties> PartyList = new List<ShuttleQEntities.Parties>();
                                    List<ShuttleQEntities.LocationFrom> LocationFromList = new List<ShuttleQEntities.LocationFrom>();

                                    // Each bucket takes the trips whose DriverName equals the
                                    // bucket name. Buckets keep the order of first appearance in
                                    // table 0, and trips inside a bucket follow tripList order.
                                    foreach (var bucketKey in distinctLocFromTo)
                                    {
                                        ShuttleQEntities.LocationFrom _datalocation = new ShuttleQEntities.LocationFrom();
                                        _datalocation.LocFromTo = bucketKey.Name;
                                        PartyList = tripList.Where(j => j.DriverName == (_datalocation.LocFromTo ?? "")).ToList<ShuttleQEntities.Parties>();
                                        // PartyCount and bucketSize are overwritten for every
                                        // bucket, so after the loop they reflect only the last
                                        // bucket.
                                        PartyCount = PartyList.Count();
                                        bucketSize = PartyList.Sum(kk => kk.Size).ToString();
                                        _datalocation.PartiesList = PartyList;
                                        LocationFromList.Add(_datalocation);
                                    }
                                    partyObj.LocFromTo = LocationFromList;
                                    partyObj.PartyAllcounts = PickLocCount.ToString() + "(" + totalSize + ")";
                                }
                            }

                            // Quick-message buttons are loaded for the company. The query reads
                            // the table named "table" from the result set.
                            ds2 = dal.GetPartyMessages(companyId.ToString(), "123456", "0", "BUTTON");

                            foreach (DataRow _dr in ds2.Tables["table"].Rows)
                            {
                                ShuttleQEntities.PartyMessages buttonMessage = new ShuttleQEntities.PartyMessages();
                                buttonMessage.ButtonMessageId = _dr["ButtonMessageId_Pk"].ToString();
                                buttonMessage.Message = _dr["Message"].ToString();
                                buttonMessage.Code = _dr["Code"].ToString();
                                buttonMessage.MessageType = _dr["MessageType"].ToString();
                                buttonMessage.Status = _dr["Status"].ToString();
                                buttonMessage.ButtonText = _dr["ButtonText"].ToString();
                                buttonMessage.TypeId = _dr["TypeId"].ToString();
                                _dMessages.Add(buttonMessage);
                            }
                            partyObj.PartyMessageslist = _dMessages;

                            // companyId must parse as an Int32. A non-numeric id throws here after
                            // the trips are already mapped, and result keeps the response code but
                            // gets no data.
                            ds3 = dal.GetPickupAndDropoffCounts(Convert.ToInt32(companyId), UserId);

                            foreach (DataRow _drC in ds3.Tables["table"].Rows)
                            {
                                ShuttleQEntities.PartysCounts item = new ShuttleQEntities.PartysCounts();
                                // Each count is shown as "count(size)". For example, 4 drop-offs
                                // carrying 9 passengers give "4(9)".
                                item.MyDropOff = _drC["mydropoffcounts"].ToString() + "(" + _drC["mydropoffsize"].ToString() + ")";
                                item.MyPickUp = _drC["mypickupcounts"].ToString() + "(" + _drC["mypickupfsize"].ToString() + ")";
                                item.Gmap = _drC["mygmapcounts"].ToString() + "(" + _drC["mygmapsize"].ToString() + ")";
                                myDropOffCount.Add(item);
                            }

                            partyObj.PickupAndDropoffCounts = myDropOffCount;
                            // This sets the same "rows(total size)" string again, so it holds even
                            // if the trip loop made no assignment.
                            partyObj.PartyAllcounts = PickLocCount.ToString() + "(" + totalSize + ")";
                            result.data = partyObj;
                        }

                    }
                    else
                    {
                        // "117" marks an empty trip list. The buttons and counts are still
                        // returned so the client can render its toolbar.
                        result.ResposeCode = "117";
                        result.Description = "No records found";
                        ShuttleQEntities.PartyAddress partyObj = new ShuttleQEntities.PartyAddress();
                        List<ShuttleQEntities.PartyMessages> _dMessages = new List<ShuttleQEntities.PartyMessages>();
                        ds2 = dal.GetPartyMessages(companyId.ToString(), "123456", "0", "BUTTON");
                        foreach (DataRow _dr in ds2.Tables["table"].Rows)
                        {
                            ShuttleQEntities.PartyMessages buttonMessage = new ShuttleQEntities.PartyMessages();
                            buttonMessage.ButtonMessageId = _dr["ButtonMessageId_Pk"].ToString();
                            buttonMessage.Message = _dr["Message"].ToString();
                            buttonMessage.Code = _dr["Code"].ToString();
                            buttonMessage.MessageType = _dr["MessageType"].ToString();
                            buttonMessage.Status = _dr["Status"].ToString();
                            buttonMessage.ButtonText = _dr["ButtonText"].ToString();
                            buttonMessage.TypeId = _dr["TypeId"].ToString();
                            _dMessages.Add(buttonMessage);
                        }
                        partyObj.PartyMessageslist = _dMessages;
                        ds3 = dal.GetPickupAndDropoffCounts(Convert.ToInt32(companyId), UserId);

                        foreach (DataRow _drC in ds3.Tables["table"].Rows)
                        {
                            ShuttleQEntities.PartysCounts item = new ShuttleQEntities.PartysCounts();
                            item.MyDropOff = _drC["mydropoffcounts"].ToString() + "(" + _drC["mydropoffsize"].ToString() + ")";
                            item.MyPickUp = _drC["mypickupcounts"].ToString() + "(" + _drC["mypickupfsize"].ToString() + ")";
                            item.Gmap = _drC["mygmapcounts"].ToString() + "(" + _drC["mygmapsize"].ToString() + ")";
                            myDropOffCount.Add(item);
                        }
                        partyObj.PickupAndDropoffCounts = myDropOffCount;
                        // totalSize is still empty on this path, so the total reads "0(0)".
                        partyObj.PartyAllcounts = PickLocCount.ToString() + "(" + ((totalSize.ToString() == "") ? "0" : totalSize) + ")";
                        result.data = partyObj;
                    }
                }
                else if (setting == "bytime")
                {
                    
                    // This is the same flow as the driver grouping, with trips grouped and
                    // bucketed by ReserveTime.
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        DataTable dataTable = new DataTable();
                        dataTable = ds.Tables[0];

                        var tripGroupsQuery = from r in dataTable.AsEnumerable()
                                            group r by new { ReserveTime = r["ReserveTime"] } into g
                                            select g.OrderBy(r => r["PartyId_Pk"]);

                        var tripGroups = tripGroupsQuery.ToList();
                        PickLocCount = ds.Tables[0].Rows.Count;
                        totalSize = dataTable.AsEnumerable().Sum(k => k.Field<int>("Size")).ToString();
                        string code1 = ds.Tables["Table1"].Rows[rowIndex]["respcode"].ToString();
                        string Message1 = ds.Tables["Table1"].Rows[rowIndex]["description"].ToString();

                        result.ResposeCode = code1;
                        result.Description = Message1;
                        // The buckets key on the ReserveTime text exactly as the database returns
                        // it. Two spellings of the same time give separate buckets.
                        var distinctLocFromTo = (from dataRow in ds.Tables[0].AsEnumerable() select new { Name = dataRow.Field<string>("ReserveTime") }).Distinct().ToList();

                        // Only respcode "1" fills the payload. Any other code returns just the
                        // code and description.
                        if (code1 == "1")
                        {

                            List<ShuttleQEntities.Parties> tripList = new List<ShuttleQEntities.Parties>();
                            ShuttleQEntities.PartyAddress partyObj = new ShuttleQEntities.PartyAddress();
                            List<ShuttleQEntities.PartyMessages> _dMessages = new List<ShuttleQEntities.PartyMessages>();


                            foreach (var item in tripGroups)
                            {
                                foreach (var item1 in item.AsEnumerable())
                                {
                                    var bookingDate = Convert.ToDateTime(item1["Booking_Date"].ToString());
                                    ShuttleQEntities.Parties _data = new ShuttleQEntities.Parties();
                                    List<ShuttleQEntities.IconList> _data2 = new List<ShuttleQEntities.IconList>();
                                    _data.Booking_Date = item1["Booking_Date"].ToString();
                                    _data.PartyInfo = item1["PartyInfo"].ToString();
                                    _data.FirstName = item1["FirstName"].ToString();
                                    _data.LastName = item1["LastName"].ToString();
                                    _data.Code = item1["Code"].ToString();
                                    _data.CommonId = item1["CommonId"].ToString();
                                    _data.DriverName = item1["DriverName"].ToString();
                                    _data.CommonKeyDriver = item1["LocFromTo"].ToString();
                                    _data.CommonKeyTime = item1["DriverName"].ToString();
                                    _data.LOC = item1["LOC"].ToString();
                                    _data.PhoneNumber = item1["PhoneNumber"].ToString();
                                    _data.PartyType = item1["PartyType"].ToString();
                                    _data.LocTo = item1["LocTo"].ToString();
                                    _data.LocFrom = item1["LocFrom"].ToString();
                                    _data.LocFromTo = item1["LocFromTo"].ToString();
                                    _data.FromLocationAddress = item1["FromLocationAddress"].ToString();
                                    _data.ToLocationAddress = item1["ToLocationAddress"].ToString();
                                    _data.ReserveTime = item1["ReserveTime"].ToString();
                                    _data.TripCharge = Convert.ToDouble(item1["TripCharge"]);
                                    _data.Tax = Convert.ToDouble(item1["Tax"]);
                                    _data.ServiceFee = Convert.ToDouble(item1["ServiceFee"]);
                                    _data.Gratuiaty = Convert.ToDouble(item1["Gratuiaty"]);
                                    _data.AddlGratuiaty = Convert.ToDouble(item1["AddlGratuiaty"]);
                                    _data.TotalCharge = Convert.ToDouble(item1["TotalCharge"]);
                                    _data.TotalChargeWithOutAddlGratuity = Convert.ToDouble(item1["TotalCharge"]) - Convert.ToDouble(item1["AddlGratuiaty"]);
                                    _data.Status = Convert.ToInt32(item1["Status"].ToString());
                                    _data.Wait = Convert.ToInt32((item1["Wait"].ToString() == "") ? "0" : item1["Wait"].ToString());
                                    // The wait colour is derived the same way as in the driver
                                    // grouping: empty Wait and QuotedWait count as 0, and TimeWarn
                                    // must be non-null.
                                    _data.WaitingColor = Getwaitingcolor(Convert.ToInt32((item1["Wait"].ToString() == "") ? "0" : item1["Wait"].ToString()), Convert.ToInt32(item1["PartyTypeId_Fk"]), Convert.ToInt32((item1["QuotedWait"].ToString() == "") ? "0" : item1["QuotedWait"].ToString()), Convert.ToInt32(item1["TimeWarn"]));
                                    _data.WaitHours = GetMintsToHours(item1["Wait"].ToString() == "" ? "0" : item1["Wait"].ToString());
                                    _data.DriverId = Convert.ToInt32(item1["DriverId_Fk"]);
                                    _data.DriverStatus = Convert.ToInt32((item1["DriverStatus"].ToString() == "") ? "0" : item1["DriverStatus"].ToString());
                                    _data.PartyId = Convert.ToInt32(item1["PartyId_Pk"]);
                                    _data.PaymentOption = Convert.ToInt32(item1["PaymentOption"]);
                                    _data.PartyTypeId = Convert.ToInt32(item1["PartyTypeId_Fk"]);
                                    _data.Size = Convert.ToInt32(item1["Size"]);
                                    _data.ChildCount = Convert.ToInt32(item1["ChildCount"]);
                                    _data.AdultCount = Convert.ToInt32(item1["AdultCount"]);

                                    _data.DriverPhone = item1["DriverPhone"].ToString();
                                    _data.Res_Hours = item1["Res_Hours"].ToString();
                                    _data.Res_Minutes = item1["Res_Minutes"].ToString();
                                    _data.SMSProvider = item1["SMSProvider"].ToString();
                                    _data.PaymentName = item1["Name"].ToString();
                                    _data.RoomNumber = item1["RoomNumber"].ToString();
                                    _data.Notes = item1["Notes"].ToString();
                                    _data.ExternalNotes = item1["ExternalNotes"].ToString();
                                    _data.AlternatePhone = item1["AlternatePhone"].ToString();
                                    _data.PickedupTime = item1["PickedupTime"].ToString();
                                    _data.Reserve_day_format = item1["Reserve_day_format"].ToString();
                                    _data.FlightNUmber = item1["FlightNUmber"].ToString() == "No FlightNumber" ? "" : item1["FlightNUmber"].ToString();
                                    _data.Email = item1["Email"].ToString();

                                    _data.navurl = item1["navurl"].ToString();
                                    _data.navurl2 = item1["navurl2"].ToString();
                                    _data.FlightNumberDeparture = item1["FlightNumberDeparture"].ToString() == "No FlightNumber" ? "" : item1["FlightNumberDeparture"].ToString();

                                    // The pickup tracking link is built only when a flight number
                                    // is present. The date comes from Booking_Date, the same as in
                                    // the driver grouping.
                                    if (_data.FlightNUmber != "")
                                    {
                                        _data.PickupAirlineUrl = FlightTrackingUrl + _data.navurl + "/" + _data.FlightNUmber + "?year=" + Convert.ToDateTime(_data.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(_data.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(_data.Booking_Date).ToString("dd");
                                    }
                                    else
                                    {
                                        _data.PickupAirlineUrl = "";
                                    }

                                    if (_data.FlightNumberDeparture != "")
                                    {
                                        _data.DropoffAirlineUrl = FlightTrackingUrl + _data.navurl2 + "/" + _data.FlightNumberDeparture + "?year=" + Convert.ToDateTime(_data.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(_data.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(_data.Booking_Date).ToString("dd");
                                    }
                                    else
                                    {
                                        _data.DropoffAirlineUrl = "";
                                    }

                                    _data.FromLocLat = item1["FromLocLat"].ToString();
                                    _data.FromLocLong = item1["FromLocLong"].ToString();
                                    _data.ToLocLat = item1["ToLocLat"].ToString();
                                    _data.ToLocLong = item1["ToLocLong"].ToString();
                                    _data.ToLocName = item1["ToLocName"].ToString();
                                    _data.FromLocName = item1["FromLocName"].ToString();
                                    _data.FromLocPhone = item1["FromLocPhone"].ToString();
                                    _data.ToLocPhone = item1["ToLocPhone"].ToString();
                                    _data.FromLocUrl = item1["FromLocUrl"].ToString();
                                    _data.ToLocUrl = item1["ToLocUrl"].ToString();
                                    _data.FromPickupNote = item1["FromPickupNote"].ToString();
                                    _data.FromDropOffNote = item1["FromDropOffNote"].ToString();
                                    _data.ToPickupNote = item1["ToPickupNote"].ToString();
                                    _data.ToDropOffNote = item1["ToDropOffNote"].ToString();
                                    _data.CreatedBy = item1["CreatedBy"].ToString();
                                    _data.VIP = item1["VIP"].ToString();
                                    _data.WheelChair = item1["WheelChair"].ToString();
                                    _data.BabySeat = item1["BabySeat"].ToString();
                                    _data.Pet = item1["Pet"].ToString();
                                    _data.ParkingType = Convert.ToBoolean((item1["ParkingType"].ToString() == "" ? 0 : 1));
                                    _data.ParkingTypeName = item1["ParkingType"].ToString();


                                    string iconPath = System.Web.Configuration.WebConfigurationManager.AppSettings["IconListPath"];
                                    DataSet dsIconList = dal.GetPartyIconList(Convert.ToInt32(item1["PartyId_Pk"]));

                                    // When there are no icon rows, IconList is left unassigned.
                                    if (dsIconList.Tables[0].Rows.Count > 0)
                                    {

                                        foreach (DataRow _dr in dsIconList.Tables[0].Rows)
                                        {
                                            ShuttleQEntities.IconList obj = new ShuttleQEntities.IconList();
                                            obj.IconList_PK = Convert.ToInt32(_dr["IconList_PK"].ToString());
                                            obj.IconName = _dr["Name"].ToString();
                                            obj.Image = iconPath + _dr["Image"].ToString();
                                            _data2.Add(obj);

                                            _data.IconList = _data2;
                                        }
                                    }

                                    _data.PartySMS = Convert.ToBoolean(item1["PartySMS"]);

                                    tripList.Add(_data);

                                    List<ShuttleQEntities.Parties> PartyList = new List<ShuttleQEntities.Parties>();
                                    List<ShuttleQEntities.LocationFrom> LocationFromList = new List<ShuttleQEntities.LocationFrom>();

                                    // All buckets are rebuilt after each trip, so the final
                                    // buckets hold every trip.
                                    foreach (var bucketKey in distinctLocFromTo)
                                    {
                                        ShuttleQEntities.LocationFrom _datalocation = new ShuttleQEntities.LocationFrom();

                                        _datalocation.LocFromTo = bucketKey.Name;

                                        // Matching is by exact string equality on ReserveTime.
                                        PartyList = tripList.Where(j => j.ReserveTime == _datalocation.LocFromTo).ToList<ShuttleQEntities.Parties>();

                                        PartyCount = PartyList.Count();
                                        bucketSize = PartyList.Sum(kk => kk.Size).ToString();
                                        _datalocation.PartiesList = PartyList;

                                        LocationFromList.Add(_datalocation);

                                    }
                                    partyObj.LocFromTo = LocationFromList;
                                    partyObj.PartyAllcounts = PickLocCount.ToString() + "(" + totalSize + ")";
                                }
                            }

                            ds2 = dal.GetPartyMessages(companyId.ToString(), "123456", "0", "BUTTON");

                            foreach (DataRow _dr in ds2.Tables["table"].Rows)
                            {
                                ShuttleQEntities.PartyMessages buttonMessage = new ShuttleQEntities.PartyMessages();
                                buttonMessage.ButtonMessageId = _dr["ButtonMessageId_Pk"].ToString();
                                buttonMessage.Message = _dr["Message"].ToString();
                                buttonMessage.Code = _dr["Code"].ToString();
                                buttonMessage.MessageType = _dr["MessageType"].ToString();
                                buttonMessage.Status = _dr["Status"].ToString();
                                buttonMessage.ButtonText = _dr["ButtonText"].ToString();
                                buttonMessage.TypeId = _dr["TypeId"].ToString();
                                _dMessages.Add(buttonMessage);
                            }
                            partyObj.PartyMessageslist = _dMessages;

                            ds3 = dal.GetPickupAndDropoffCounts(Convert.ToInt32(companyId), UserId);

                            foreach (DataRow _drC in ds3.Tables["table"].Rows)
                            {
                                ShuttleQEntities.PartysCounts item = new ShuttleQEntities.PartysCounts();
                                item.MyDropOff = _drC["mydropoffcounts"].ToString() + "(" + _drC["mydropoffsize"].ToString() + ")";
                                item.MyPickUp = _drC["mypickupcounts"].ToString() + "(" + _drC["mypickupfsize"].ToString() + ")";
                                item.Gmap = _drC["mygmapcounts"].ToString() + "(" + _drC["mygmapsize"].ToString() + ")";
                                myDropOffCount.Add(item);
                            }

                            partyObj.PickupAndDropoffCounts = myDropOffCount;
                            partyObj.PartyAllcounts = PickLocCount.ToString() + "(" + totalSize + ")";
                            result.data = partyObj;
                        }

                    }
                    else
                    {
                        // For an empty trip list, the buttons and counts are still returned, and
                        // the total reads "0(0)".
                        result.ResposeCode = "117";
                        result.Description = "No records found";
                        ShuttleQEntities.PartyAddress partyObj = new ShuttleQEntities.PartyAddress();
                        List<ShuttleQEntities.PartyMessages> _dMessages = new List<ShuttleQEntities.PartyMessages>();
                        ds2 = dal.GetPartyMessages(companyId.ToString(), "123456", "0", "BUTTON");
                        foreach (DataRow _dr in ds2.Tables["table"].Rows)
                        {
                            ShuttleQEntities.PartyMessages buttonMessage = new ShuttleQEntities.PartyMessages();
                            buttonMessage.ButtonMessageId = _dr["ButtonMessageId_Pk"].ToString();
                            buttonMessage.Message = _dr["Message"].ToString();
                            buttonMessage.Code = _dr["Code"].ToString();
                            buttonMessage.MessageType = _dr["MessageType"].ToString();
                            buttonMessage.Status = _dr["Status"].ToString();
                            buttonMessage.ButtonText = _dr["ButtonText"].ToString();
                            buttonMessage.TypeId = _dr["TypeId"].ToString();
                            _dMessages.Add(buttonMessage);
                        }
                        partyObj.PartyMessageslist = _dMessages;
                        ds3 = dal.GetPickupAndDropoffCounts(Convert.ToInt32(companyId), UserId);

                        foreach (DataRow _drC in ds3.Tables["table"].Rows)
                        {
                            ShuttleQEntities.PartysCounts item = new ShuttleQEntities.PartysCounts();
                            item.MyDropOff = _drC["mydropoffcounts"].ToString() + "(" + _drC["mydropoffsize"].ToString() + ")";
                            item.MyPickUp = _drC["mypickupcounts"].ToString() + "(" + _drC["mypickupfsize"].ToString() + ")";
                            item.Gmap = _drC["mygmapcounts"].ToString() + "(" + _drC["mygmapsize"].ToString() + ")";
                            myDropOffCount.Add(item);
                        }
                        partyObj.PickupAndDropoffCounts = myDropOffCount;
                        partyObj.PartyAllcounts = PickLocCount.ToString() + "(" + ((totalSize.ToString() == "") ? "0" : totalSize) + ")";
                        result.data = partyObj;
                    }
                }
                else
                {
                    // Any setting other than "bydriver" or "bytime" groups trips by the route key
                    // LocFromTo.
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        DataTable dataTable = new DataTable();
                        dataTable = ds.Tables[0];

                        var tripGroupsQuery = from r in dataTable.AsEnumerable()
                                            group r by new { LocFromTo = r["LocFromTo"] } into g
                                            select g.OrderBy(r => r["PartyId_Pk"]);

                        var tripGroups = tripGroupsQuery.ToList();
                        PickLocCount = ds.Tables[0].Rows.Count;
                        totalSize = dataTable.AsEnumerable().Sum(k => k.Field<int>("Size")).ToString();
                        string code1 = ds.Tables["Table1"].Rows[rowIndex]["respcode"].ToString();
                        string Message1 = ds.Tables["Table1"].Rows[rowIndex]["description"].ToString();

                        result.ResposeCode = code1;
                        result.Description = Message1;
                        // Routes become buckets in the order they first appear. Exact LocFromTo
                        // text decides membership.
                        var distinctLocFromTo = (from dataRow in ds.Tables[0].AsEnumerable() select new { Name = dataRow.Field<string>("LocFromTo") }).Distinct().ToList();

                        // Only respcode "1" fills the payload.
                        if (code1 == "1")
                        {

                            List<ShuttleQEntities.Parties> tripList = new List<ShuttleQEntities.Parties>();
                            ShuttleQEntities.PartyAddress partyObj = new ShuttleQEntities.PartyAddress();
                            List<ShuttleQEntities.PartyMessages> _dMessages = new List<ShuttleQEntities.PartyMessages>();


                            foreach (var item in tripGroups)
                            {
                                foreach (var item1 in item.AsEnumerable())
                                {
                                    var bookingDate = Convert.ToDateTime(item1["Booking_Date"].ToString());
                                    ShuttleQEntities.Parties _data = new ShuttleQEntities.Parties();
                                    List<ShuttleQEntities.IconList> _data2 = new List<ShuttleQEntities.IconList>();
                                    _data.Booking_Date = item1["Booking_Date"].ToString();
                                    _data.PartyInfo = item1["PartyInfo"].ToString();
                                    _data.FirstName = item1["FirstName"].ToString();
                                    _data.LastName = item1["LastName"].ToString();
                                    _data.Code = item1["Code"].ToString();
                                    _data.CommonId = item1["CommonId"].ToString();
                                    _data.DriverName = item1["DriverName"].ToString();
                                    // In the route grouping, CommonKeyDriver carries the driver
                                    // name and CommonKeyTime carries the reservation time.
                                    _data.CommonKeyDriver = item1["DriverName"].ToString();
                                    _data.CommonKeyTime = item1["ReserveTime"].ToString();
                                    _data.LOC = item1["LOC"].ToString();
                                    _data.PhoneNumber = item1["PhoneNumber"].ToString();
                                    _data.PartyType = item1["PartyType"].ToString();
                                    _data.LocTo = item1["LocTo"].ToString();
                                    _data.LocFrom = item1["LocFrom"].ToString();
                                    _data.LocFromTo = item1["LocFromTo"].ToString();
                                    _data.FromLocationAddress = item1["FromLocationAddress"].ToString();
                                    _data.ToLocationAddress = item1["ToLocationAddress"].ToString();
                                    _data.ReserveTime = item1["ReserveTime"].ToString();
                                    _data.TripCharge = Convert.ToDouble(item1["TripCharge"]);
                                    _data.Tax = Convert.ToDouble(item1["Tax"]);
                                    _data.ServiceFee = Convert.ToDouble(item1["ServiceFee"]);
                                    _data.Gratuiaty = Convert.ToDouble(item1["Gratuiaty"]);
                                    _data.AddlGratuiaty = Convert.ToDouble(item1["AddlGratuiaty"]);
                                    _data.TotalCharge = Convert.ToDouble(item1["TotalCharge"]);
                                    _data.TotalChargeWithOutAddlGratuity = Convert.ToDouble(item1["TotalCharge"]) - Convert.ToDouble(item1["AddlGratuiaty"]);
                                    _data.Status = Convert.ToInt32(item1["Status"].ToString());
                                    _data.Wait = Convert.ToInt32((item1["Wait"].ToString() == "") ? "0" : item1["Wait"].ToString());
                                    // The same wait colour rules apply: empty Wait and QuotedWait
                                    // count as 0, and TimeWarn must be non-null.
                                    _data.WaitingColor = Getwaitingcolor(Convert.ToInt32((item1["Wait"].ToString() == "") ? "0" : item1["Wait"].ToString()), Convert.ToInt32(item1["PartyTypeId_Fk"]), Convert.ToInt32((item1["QuotedWait"].ToString() == "") ? "0" : item1["QuotedWait"].ToString()), Convert.ToInt32(item1["TimeWarn"]));
                                    _data.WaitHours = GetMintsToHours(item1["Wait"].ToString() == "" ? "0" : item1["Wait"].ToString());
                                    _data.DriverId = Convert.ToInt32(item1["DriverId_Fk"]);
                                    _data.DriverStatus = Convert.ToInt32((item1["DriverStatus"].ToString() == "") ? "0" : item1["DriverStatus"].ToString());
                                    _data.PartyId = Convert.ToInt32(item1["PartyId_Pk"]);
                                    _data.PaymentOption = Convert.ToInt32(item1["PaymentOption"]);
                                    _data.PartyTypeId = Convert.ToInt32(item1["PartyTypeId_Fk"]);
                                    _data.Size = Convert.ToInt32(item1["Size"]);
                                    _data.ChildCount = Convert.ToInt32(item1["ChildCount"]);
                                    _data.AdultCount = Convert.ToInt32(item1["AdultCount"]);

                                    _data.DriverPhone = item1["DriverPhone"].ToString();
                                    _data.Res_Hours = item1["Res_Hours"].ToString();
                                    _data.Res_Minutes = item1["Res_Minutes"].ToString();
                                    _data.SMSProvider = item1["SMSProvider"].ToString();
                                    _data.PaymentName = item1["Name"].ToString();
                                    _data.RoomNumber = item1["RoomNumber"].ToString();
                                    _data.Notes = item1["Notes"].ToString();
                                    _data.ExternalNotes = item1["ExternalNotes"].ToString();
                                    _data.AlternatePhone = item1["AlternatePhone"].ToString();
                                    _data.PickedupTime = item1["PickedupTime"].ToString();
                                    _data.Reserve_day_format = item1["Reserve_day_format"].ToString();
                                    _data.FlightNUmber = item1["FlightNUmber"].ToString() == "No FlightNumber" ? "" : item1["FlightNUmber"].ToString();
                                    _data.Email = item1["Email"].ToString();

                                    _data.navurl = item1["navurl"].ToString();
                                    _data.navurl2 = item1["navurl2"].ToString();
                                    _data.FlightNumberDeparture = item1["FlightNumberDeparture"].ToString() == "No FlightNumber" ? "" : item1["FlightNumberDeparture"].ToString();

                                    // The pickup tracking link follows the same format, dated from
                                    // Booking_Date.
                                    if (_data.FlightNUmber != "")
                                    {
                                        _data.PickupAirlineUrl = FlightTrackingUrl + _data.navurl + "/" + _data.FlightNUmber + "?year=" + Convert.ToDateTime(_data.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(_data.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(_data.Booking_Date).ToString("dd");
                                    }
                                    else
                                    {
                                        _data.PickupAirlineUrl = "";
                                    }

                                    if (_data.FlightNumberDeparture != "")
                                    {
                                        _data.DropoffAirlineUrl = FlightTrackingUrl + _data.navurl2 + "/" + _data.FlightNumberDeparture + "?year=" + Convert.ToDateTime(_data.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(_data.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(_data.Booking_Date).ToString("dd");
                                    }
                                    else
                                    {
                                        _data.DropoffAirlineUrl = "";
                                    }


                                    _data.FromLocLat = item1["FromLocLat"].ToString();
                                    _data.FromLocLong = item1["FromLocLong"].ToString();
                                    _data.ToLocLat = item1["ToLocLat"].ToString();
                                    _data.ToLocLong = item1["ToLocLong"].ToString();
                                    _data.ToLocName = item1["ToLocName"].ToString();
                                    _data.FromLocName = item1["FromLocName"].ToString();
                                    _data.FromLocPhone = item1["FromLocPhone"].ToString();
                                    _data.ToLocPhone = item1["ToLocPhone"].ToString();
                                    _data.FromLocUrl = item1["FromLocUrl"].ToString();
                                    _data.ToLocUrl = item1["ToLocUrl"].ToString();
                                    _data.FromPickupNote = item1["FromPickupNote"].ToString();
                                    _data.FromDropOffNote = item1["FromDropOffNote"].ToString();
                                    _data.ToPickupNote = item1["ToPickupNote"].ToString();
                                    _data.ToDropOffNote = item1["ToDropOffNote"].ToString();
                                    _data.CreatedBy = item1["CreatedBy"].ToString();
                                    _data.VIP = item1["VIP"].ToString();
                                    _data.WheelChair = item1["WheelChair"].ToString();
                                    _data.BabySeat = item1["BabySeat"].ToString();
                                    _data.Pet = item1["Pet"].ToString();
                                    _data.ParkingType = Convert.ToBoolean((item1["ParkingType"].ToString() == "" ? 0 : 1));
                                    _data.ParkingTypeName = item1["ParkingType"].ToString();



                                    string iconPath = System.Web.Configuration.WebConfigurationManager.AppSettings["IconListPath"];
                                    DataSet dsIconList = dal.GetPartyIconList(Convert.ToInt32(item1["PartyId_Pk"]));

                                    // When there are no icon rows, IconList is left unassigned.
                                    if (dsIconList.Tables[0].Rows.Count > 0)
                                    {

                                        foreach (DataRow _dr in dsIconList.Tables[0].Rows)
                                        {
                                            ShuttleQEntities.IconList obj = new ShuttleQEntities.IconList();
                                            obj.IconList_PK = Convert.ToInt32(_dr["IconList_PK"].ToString());
                                            obj.IconName = _dr["Name"].ToString();
                                            obj.Image = iconPath + _dr["Image"].ToString();
                                            _data2.Add(obj);

                                            _data.IconList = _data2;
                                        }
                                    }

                                    _data.PartySMS = Convert.ToBoolean(item1["PartySMS"]);

                                    tripList.Add(_data);

                                    List<ShuttleQEntities.Parties> PartyList = new List<ShuttleQEntities.Parties>();
                                    List<ShuttleQEntities.LocationFrom> LocationFromList = new List<ShuttleQEntities.LocationFrom>();

                                    // All buckets are rebuilt after each trip, so only the final
                                    // pass matters.
                                    foreach (var bucketKey in distinctLocFromTo)
                                    {
                                        ShuttleQEntities.LocationFrom _datalocation = new ShuttleQEntities.LocationFrom();

                                        _datalocation.LocFromTo = bucketKey.Name;

                                        // Membership is by exact string equality on LocFromTo.
                                        PartyList = tripList.Where(j => j.LocFromTo == _datalocation.LocFromTo).ToList<ShuttleQEntities.Parties>();

                                        PartyCount = PartyList.Count();

                                        bucketSize = PartyList.Sum(kk => kk.Size).ToString();
                                        _datalocation.PartiesList = PartyList;

                                        LocationFromList.Add(_datalocation);

                                    }
                                    partyObj.LocFromTo = LocationFromList;
                                    partyObj.PartyAllcounts = PickLocCount.ToString() + "(" + totalSize + ")";
                                }
                            }

                            ds2 = dal.GetPartyMessages(companyId.ToString(), "123456", "0", "BUTTON");

                            foreach (DataRow _dr in ds2.Tables["table"].Rows)
                            {
                                ShuttleQEntities.PartyMessages buttonMessage = new ShuttleQEntities.PartyMessages();
                                buttonMessage.ButtonMessageId = _dr["ButtonMessageId_Pk"].ToString();
                                buttonMessage.Message = _dr["Message"].ToString();
                                buttonMessage.Code = _dr["Code"].ToString();
                                buttonMessage.MessageType = _dr["MessageType"].ToString();
                                buttonMessage.Status = _dr["Status"].ToString();
                                buttonMessage.ButtonText = _dr["ButtonText"].ToString();
                                buttonMessage.TypeId = _dr["TypeId"].ToString();
                                _dMessages.Add(buttonMessage);
                            }
                            partyObj.PartyMessageslist = _dMessages;

                            // companyId must be numeric, or this call throws and no data is set.
                            ds3 = dal.GetPickupAndDropoffCounts(Convert.ToInt32(companyId), UserId);

                            foreach (DataRow _drC in ds3.Tables["table"].Rows)
                            {
                                ShuttleQEntities.PartysCounts item = new ShuttleQEntities.PartysCounts();
                                item.MyDropOff = _drC["mydropoffcounts"].ToString() + "(" + _drC["mydropoffsize"].ToString() + ")";
                                item.MyPickUp = _drC["mypickupcounts"].ToString() + "(" + _drC["mypickupfsize"].ToString() + ")";
                                item.Gmap = _drC["mygmapcounts"].ToString() + "(" + _drC["mygmapsize"].ToString() + ")";
                                myDropOffCount.Add(item);
                            }

                            partyObj.PickupAndDropoffCounts = myDropOffCount;
                            partyObj.PartyAllcounts = PickLocCount.ToString() + "(" + totalSize + ")";
                            result.data = partyObj;
                        }

                    }
                    else
                    {
                        // For an empty trip list, the buttons and counts are still returned, and
                        // the total reads "0(0)".
                        result.ResposeCode = "117";
                        result.Description = "No records found";
                        ShuttleQEntities.PartyAddress partyObj = new ShuttleQEntities.PartyAddress();
                        List<ShuttleQEntities.PartyMessages> _dMessages = new List<ShuttleQEntities.PartyMessages>();
                        ds2 = dal.GetPartyMessages(companyId.ToString(), "123456", "0", "BUTTON");
                        foreach (DataRow _dr in ds2.Tables["table"].Rows)
                        {
                            ShuttleQEntities.PartyMessages buttonMessage = new ShuttleQEntities.PartyMessages();
                            buttonMessage.ButtonMessageId = _dr["ButtonMessageId_Pk"].ToString();
                            buttonMessage.Message = _dr["Message"].ToString();
                            buttonMessage.Code = _dr["Code"].ToString();
                            buttonMessage.MessageType = _dr["MessageType"].ToString();
                            buttonMessage.Status = _dr["Status"].ToString();
                            buttonMessage.ButtonText = _dr["ButtonText"].ToString();
                            buttonMessage.TypeId = _dr["TypeId"].ToString();
                            _dMessages.Add(buttonMessage);
                        }
                        partyObj.PartyMessageslist = _dMessages;
                        ds3 = dal.GetPickupAndDropoffCounts(Convert.ToInt32(companyId), UserId);

                        foreach (DataRow _drC in ds3.Tables["table"].Rows)
                        {
                            ShuttleQEntities.PartysCounts item = new ShuttleQEntities.PartysCounts();
                            item.MyDropOff = _drC["mydropoffcounts"].ToString() + "(" + _drC["mydropoffsize"].ToString() + ")";
                            item.MyPickUp = _drC["mypickupcounts"].ToString() + "(" + _drC["mypickupfsize"].ToString() + ")";
                            item.Gmap = _drC["mygmapcounts"].ToString() + "(" + _drC["mygmapsize"].ToString() + ")";
                            myDropOffCount.Add(item);
                        }
                        partyObj.PickupAndDropoffCounts = myDropOffCount;
                        partyObj.PartyAllcounts = PickLocCount.ToString() + "(" + ((totalSize.ToString() == "") ? "0" : totalSize) + ")";
                        result.data = partyObj;
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is logged under the method name. The caller gets back an empty
                // result, so no success code goes out with partial data.
                ExceptionBAL.Exception(ex, OpName, className);
                result = new ShuttleQEntities.PartiesResult();
                strResult = Helper.ErrorXml(ex.Message, className);
            }

            return result;
        }
    }
}

/*
 * Turns one company's party rows into a driver's grouped drop-off view for a client. A single data
 * call returns party rows in its first table and a response code in "Table1". Rows are filtered to
 * the given driver, mapped one by one into Parties objects and bucketed under labels in a
 * PartyAddress. The three branches picked by the setting differ in the grouping column, the bucket
 * join field and the two CommonKey values. After the party loop the company's button messages and
 * the driver's pickup, drop-off and map counts are attached; with no matching rows the same counts
 * go back under code "117".
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ShuttleQDAL;
using ShuttleQEntities;
using System.Web;
using System.Web.Configuration;
using Stripe;
using System.Security.Cryptography;

namespace DalsaNo
{
    public partial class GetAllAssignmentsBal
    {
        /// <summary>
        /// Builds one driver's party list for a company. "setting" picks the grouping: "bydriver"
        /// groups by driver name, "bytime" by reservation time, and any other value (including
        /// null) by the LocFromTo route key. The match is exact and case-sensitive. Any exception
        /// is logged and an empty result is returned rather than rethrown.
        /// </summary>
        public PartiesResult GetMyDropOffs(string companyId, string driverId, string deviceType, string setting,string key)
        {
         
            // Method, className and xmlClassName are read only in the catch block. The first two
            // label the logged exception and the third goes into the error XML. Taking the method
            // name by reflection keeps the log label tied to this method without a hard-coded
            // string.
            string Method = System.Reflection.MethodBase.GetCurrentMethod().Name.Trim();

            string className = this.ToString();
            string xmlClassName = this.ToString();

            
            // strOutPut stays empty on success. Only the catch block fills it, with the error XML,
            // and it is not part of what the method returns.
            string strOutPut = string.Empty;
           
 
            // "count" and "groupSize" are overwritten for every group key and are not copied
            // into the result.
            int count = 0;
            string groupSize = string.Empty;

            // totalParties and PartySizeAllParties feed the "count(size)" text in PartyAllcounts.
            // They keep their initial 0 and empty string when the first table has no rows. For
            // that reason every use checks the size for empty and substitutes "0".
            int totalParties = 0;
            string PartySizeAllParties = string.Empty;
            // Both data sets start empty and are replaced by data-access calls. On the success
            // path dtMessages is reused, first for the button messages and then for the counts, so
            // each loop reads the table named "table" from whichever call ran last.
            DataSet dtMyDropOff=new DataSet();
            DataSet dtMessages = new DataSet();
            
            // Collects one PartysCounts per row of the counts query. Exactly one branch fills it
            // on each call, and that branch then attaches it to the PartyAddress it returns.
            List<PartysCounts> _datapartyy = new List<PartysCounts>();
            // Stays 0, so only the first row of "Table1" supplies the response code and
            // description.
            int rowIndex = 0;
            // Created before the try so that a result exists on every path. On the success path
            // only ResposeCode, Description and data are set, and data stays unset when the
            // response code is not "1".
            var result = new PartiesResult();

            try
            {

                // One call fetches everything the branches read: Tables[0] holds the party rows,
                // and the table named "Table1" carries respcode and description. A missing table
                // or row raises an exception that ends in the catch block, so the caller gets an
                // empty result.
                dtMyDropOff = dal.GetAllPickups(companyId,key);
                // Branch that groups by DriverName. Every row kept below has the same DriverId_Fk,
                // so the number of buckets equals the number of distinct DriverName values among
                // that driver's rows.
                if (setting == "bydriver")
                {
                 
                    // An empty first table skips all grouping and falls to the else at the bottom
                    // of this branch, which still returns the driver's counts with code "117".
                    if (dtMyDropOff.Tables[0].Rows.Count > 0)
                    {
                        DataTable Tbl = new DataTable();
                        DataSet ds1 = new DataSet();
                        // Tbl now refers to the same DataTable as dtMyDropOff.Tables[0], replacing
                        // the one just created. The queries below read the rows in place and do
                        // not copy them.
                        Tbl = dtMyDropOff.Tables[0];
                         // Keeps rows whose DriverId_Fk equals driverId, groups them by DriverName
                         // in order of first appearance and sorts each group by PartyId_Pk.
                         // Field<int> needs a non-null integer column, and driverId is converted
                         // for each row: a null driverId becomes 0, and non-numeric text throws
                         // and ends in the catch. Table rows A(id 9), B(id 4), A(id 2) are visited
                         // as A:2, A:9, B:4.
                         var query1 = (from x in Tbl.AsEnumerable()
                                       where x.Field<int>("DriverId_Fk") == Convert.ToInt32(driverId)
                                       group x by new { Drivername = x["DriverName"] } into g
                                       select g.OrderBy(r => r["PartyId_Pk"])).ToList();

                        // Counts the driver's rows across all groups. This is the first number in
                        // PartyAllcounts and does not depend on the response code.
                        totalParties = (from x in Tbl.AsEnumerable()
                                        where x.Field<int>("DriverId_Fk") == Convert.ToInt32(driverId)
                                        select x).Count();

                        // Sums Size over the same rows and stores the sum as text; an empty
                        // selection sums to 0 and gives "0". Sizes 2, 4 and 1 give "7", and with
                        // those three rows PartyAllcounts becomes "3(7)".
                        PartySizeAllParties = (from x in Tbl.AsEnumerable()
                                               where x.Field<int>("DriverId_Fk") == Convert.ToInt32(driverId)
                                               select x.Field<int>("Size")).Sum().ToString();

                        // Zero groups means the table had rows but none for this driver. That case
                        // is answered like an empty table, with code "117", the counts, and "0(0)"
                        // as PartyAllcounts.
                        if (query1.Count > 0)
                        {

                            // The response code and description are read as text from the first
                            // row of "Table1". Only the exact string "1" lets the party data be
                            // built below.
                            string Code = dtMyDropOff.Tables["Table1"].Rows[rowIndex]["respcode"].ToString();
                            string Description = dtMyDropOff.Tables["Table1"].Rows[rowIndex]["description"].ToString();
                            // Copied before the code is checked, so a code other than "1" still
                            // reaches the caller together with its description.
                            result.ResposeCode = Code;
                            result.Description = Description;
                            // Distinct relies on the anonymous type's value equality, so repeated
                            // names collapse: names A, A, B give labels A and B in that order.
                            // These labels, not query1's group keys, decide which buckets appear
                            // in the result and in what order.
                            var reservedriver = (from dataRow in dtMyDropOff.Tables[0].AsEnumerable()
                                where dataRow.Field<int>("DriverId_Fk") == Convert.ToInt32(driverId)
                                select new { Name = dataRow.Field<string>("DriverName") }).Distinct().ToList();

                            // Any other code leaves result.data unset. The caller then gets only
                            // the code and description from "Table1", and no messages or counts
                            // are loaded.
                            if (Code == "1")
                            {
                                // _pickup grows by one Parties per row across every group and is
                                // the source the buckets are rebuilt from. Its order is therefore
                                // query1's visit order, grouped and sorted by PartyId_Pk.
                                List<Parties> _pickup = new List<Parties>();

                                // One PartyAddress per call collects the buckets, button messages,
                                // counts and total. _datapartymessage holds the messages until
                                // they are attached after the row loop.
                                PartyAddress _dataparty = new PartyAddress();
                                List<PartyMessages> _datapartymessage = new List<PartyMessages>();
                                foreach (var group in query1)
                                {

                                    foreach (DataRow dataRow in group.AsEnumerable())
                                    {
                                        // Parsing Booking_Date here makes a row with an
                                        // unparseable date throw, under the current culture's
                                        // rules, before any of its fields are copied.
                                        DateTime BookingDate = Convert.ToDateTime(dataRow["Booking_Date"].ToString());
                                        var _listdropoff = new Parties();
                                    
                                        List<IconList> iconlistnew = new List<IconList>();
                                        // Booking_Date is kept as the row's text. The flight URLs
                                        // below convert this text back to a date, so its format
                                        // must be one Convert.ToDateTime accepts.
                                        _listdropoff.Booking_Date = dataRow["Booking_Date"].ToString();
                                        _listdropoff.FirstName = dataRow["FirstName"].ToString();
                                        _listdropoff.LastName = dataRow["LastName"].ToString();
                                        _listdropoff.PartyInfo = dataRow["PartyInfo"].ToString();
                                        _listdropoff.Code = dataRow["Code"].ToString();
                                        _listdropoff.DriverName = dataRow["DriverName"].ToString();
                                        _listdropoff.CommonId = dataRow["CommonId"].ToString();
                                        // In this branch CommonKeyDriver takes LocFromTo and
                                        // CommonKeyTime takes ReserveTime. The other two branches
                                        // assign these keys from different columns.
                                        _listdropoff.CommonKeyDriver = dataRow["LocFromTo"].ToString();
                                        _listdropoff.CommonKeyTime = dataRow["ReserveTime"].ToString();
                                        _listdropoff.LOC = dataRow["LOC"].ToString();
                                        _listdropoff.PhoneNumber = dataRow["PhoneNumber"].ToString();
                                        _listdropoff.PartyType = dataRow["PartyType"].ToString();
                                        _listdropoff.LocTo = dataRow["LocTo"].ToString();
                                        _listdropoff.LocFrom = dataRow["LocFrom"].ToString();
                                        _listdropoff.LocFromTo = dataRow["LocFromTo"].ToString();
                                        _listdropoff.FromLocationAddress = dataRow["FromLocationAddress"].ToString();
                                        _listdropoff.ToLocationAddress = dataRow["ToLocationAddress"].ToString();
                                        _listdropoff.ReserveTime = dataRow["ReserveTime"].ToString();
                                        // Charges are converted from the column values as they
                                        // are, without rounding. These columns have no empty-text
                                        // guard, so they must hold numeric values.
                                        _listdropoff.TripCharge = Convert.ToDouble(dataRow["TripCharge"]);
                                        _listdropoff.Tax = Convert.ToDouble(dataRow["Tax"]);
                                        _listdropoff.ServiceFee = Convert.ToDouble(dataRow["ServiceFee"]);
                                        _listdropoff.Gratuiaty = Convert.ToDouble(dataRow["Gratuiaty"]);
                                        _listdropoff.AddlGratuiaty = Convert.ToDouble(dataRow["AddlGratuiaty"]);
                                        _listdropoff.TotalCharge = Convert.ToDouble(dataRow["TotalCharge"]);
                                        // Computed rather than read: TotalCharge minus
                                        // AddlGratuiaty. A total of 55.0 with 5.0 additional
                                        // gratuity gives 50.0.
                                        _listdropoff.TotalChargeWithOutAddlGratuity = Convert.ToDouble(dataRow["TotalCharge"]) - Convert.ToDouble(dataRow["AddlGratuiaty"]);
                                        // Status is converted from its text directly, with no
                                        // substitution for empty text.
                                        _listdropoff.Status = Convert.ToInt32(dataRow["Status"].ToString());
                                        _listdropoff.Direction = dataRow["Direction"].ToString();
                                        // Empty Wait text becomes "0" before conversion, so ""
                                        // gives 0 and "12" gives 12. The same guard is repeated
                                        // inline for the colour and hours calls below.
                                        _listdropoff.Wait = Convert.ToInt32(dataRow["Wait"].ToString() == "" ? "0" : dataRow["Wait"].ToString());
                                        // Getwaitingcolor receives four integers: the wait, the
                                        // party type id, the quoted wait (empty text treated as 0)
                                        // and TimeWarn. Its return value is stored as the party's
                                        // colour.
                                        _listdropoff.WaitingColor = Getwaitingcolor(Convert.ToInt32(dataRow["Wait"].ToString() == "" ? "0" : dataRow["Wait"].ToString()), Convert.ToInt32(dataRow["PartyTypeId_Fk"]), Convert.ToInt32(dataRow["QuotedWait"].ToString() == "" ? "0" : dataRow["QuotedWait"].ToString()), Convert.ToInt32(dataRow["TimeWarn"]));
                                        // GetMintsToHours gets the wait as text after the same
                                        // empty-to-"0" substitution, so an empty Wait is passed as
                                        // "0".
                                        _listdropoff.WaitHours = GetMintsToHours(dataRow["Wait"].ToString() == "" ? "0" : dataRow["Wait"].ToString());
                                        _listdropoff.DriverId = Convert.ToInt32(dataRow["DriverId_Fk"]);
                                        // DriverStatus also becomes 0 when its text is empty.
                                        _listdropoff.DriverStatus = Convert.ToInt32(dataRow["DriverStatus"].ToString() == "" ? "0" : dataRow["DriverStatus"].ToString());
                                        _listdropoff.PartyId = Convert.ToInt32(dataRow["PartyId_Pk"]);
                                        // PaymentOption, PartyTypeId, Size and the child and adult
                                        // counts are converted directly, so these columns must
                                        // hold numbers. Size here is the same column summed into
                                        // PartySizeAllParties.
                                        _listdropoff.PaymentOption = Convert.ToInt32(dataRow["PaymentOption"]);
                                        _listdropoff.PartyTypeId = Convert.ToInt32(dataRow["PartyTypeId_Fk"]);
                                        _listdropoff.Size = Convert.ToInt32(dataRow["Size"]);
                                        _listdropoff.ChildCount = Convert.ToInt32(dataRow["ChildCount"]);
                                        _listdropoff.AdultCount = Convert.ToInt32(dataRow["AdultCount"]);
                                        _listdropoff.DriverPhone = dataRow["DriverPhone"].ToString();
                                        _listdropoff.Res_Hours = dataRow["Res_Hours"].ToString();
                                        _listdropoff.Res_Minutes = dataRow["Res_Minutes"].ToString();
                                        _listdropoff.SMSProvider = dataRow["SMSProvider"].ToString();
                                        // PaymentName comes from the party row's column named
                                        // "Name".
                                        _listdropoff.PaymentName = dataRow["Name"].ToString();
                                        _listdropoff.RoomNumber = dataRow["RoomNumber"].ToString();
                                        _listdropoff.Notes = dataRow["Notes"].ToString();
                                        _listdropoff.ExternalNotes = dataRow["ExternalNotes"].ToString();
                                        _listdropoff.AlternatePhone = dataRow["AlternatePhone"].ToString();
                                        _listdropoff.PickedupTime = dataRow["PickedupTime"].ToString();
                                        _listdropoff.Reserve_day_format = dataRow["Reserve_day_format"].ToString();
                                        // The text "No FlightNumber" becomes an empty string, and
                                        // an empty flight number is what stops a tracking URL from
                                        // being built below. The departure flight number two lines
                                        // down gets the same treatment.
                                        _listdropoff.FlightNUmber = dataRow["FlightNUmber"].ToString() == "No FlightNumber" ? "" : dataRow["FlightNUmber"].ToString();
                                        _listdropoff.Email = dataRow["Email"].ToString();
                                        _listdropoff.navurl = dataRow["navurl"].ToString();
                                        _listdropoff.navurl2 = dataRow["navurl2"].ToString();
                                        _listdropoff.FlightNumberDeparture = dataRow["FlightNumberDeparture"].ToString() == "No FlightNumber" ? "" : dataRow["FlightNumberDeparture"].ToString();
                                        // The arrival URL is built only for a non-empty flight
                                        // number and otherwise set to an empty string, so the
                                        // property holds text either way.
                                        if (_listdropoff.FlightNUmber != "")
                                        {
                                            // The URL is FlightTrackingUrl followed by navurl, a
                                            // slash, the flight number and the booking date split
                                            // into query values. The year has four digits and the
                                            // month and day two each. With navurl N and flight F
                                            // this is FlightTrackingUrl +
                                            // "N/F?year=yyyy&month=MM&date=dd", with the booking
                                            // date's parts filled in.
                                            string Flight1 = FlightTrackingUrl + _listdropoff.navurl + "/" + _listdropoff.FlightNUmber + "?year=" + Convert.ToDateTime(_listdropoff.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(_listdropoff.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(_listdropoff.Booking_Date).ToString("dd");
                                            _listdropoff.PickupAirlineUrl = Flight1;
                                        }
                                        else
                                        {
                                            _listdropoff.PickupAirlineUrl = "";
                                        }
                                        if (_listdropoff.FlightNumberDeparture != "")
                                        {
                                            // The departure URL is built the same way with navurl2
                                            // and FlightNumberDeparture. It still takes its date
                                            // from Booking_Date, not from a separate departure
                                            // date.
                                            string Flight2 = FlightTrackingUrl + _listdropoff.navurl2 + "/" + _listdropoff.FlightNumberDeparture + "?year=" + Convert.ToDateTime(_listdropoff.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(_listdropoff.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(_listdropoff.Booking_Date).ToString("dd");
                                            _listdropoff.DropoffAirlineUrl = Flight2;
                                        }
                                        else
                                        {
                                            _listdropoff.DropoffAirlineUrl = "";
                                        }
                                        // Coordinates, location names, phones, URLs and notes are
                                        // copied as text, without numeric conversion or checks.
                                        _listdropoff.FromLocLat = dataRow["FromLocLat"].ToString();
                                        _listdropoff.FromLocLong = dataRow["FromLocLong"].ToString();
                                        _listdropoff.ToLocLat = dataRow["ToLocLat"].ToString();
                                        _listdropoff.ToLocLong = dataRow["ToLocLong"].ToString();
                                        _listdropoff.ToLocName = dataRow["ToLocName"].ToString();
                                        _listdropoff.FromLocName = dataRow["FromLocName"].ToString();
                                        _listdropoff.FromLocPhone = dataRow["FromLocPhone"].ToString();
                                        _listdropoff.ToLocPhone = dataRow["ToLocPhone"].ToString();
                                        _listdropoff.FromLocUrl = dataRow["FromLocUrl"].ToString();
                                        _listdropoff.ToLocUrl = dataRow["ToLocUrl"].ToString();
                                        _listdropoff.FromPickupNote = dataRow["FromPickupNote"].ToString();
                                        _listdropoff.FromDropOffNote = dataRow["FromDropOffNote"].ToString();
                                        _listdropoff.ToPickupNote = dataRow["ToPickupNote"].ToString();
                                        _listdropoff.ToDropOffNote = dataRow["ToDropOffNote"].ToString();
                                        _listdropoff.CreatedBy = dataRow["CreatedBy"].ToString();
                                        // The VIP, WheelChair, BabySeat and Pet values are passed
                                        // through as text, not converted to booleans.
                                        _listdropoff.VIP = dataRow["VIP"].ToString();
                                        _listdropoff.WheelChair = dataRow["WheelChair"].ToString();
                                        _listdropoff.BabySeat = dataRow["BabySeat"].ToString();
                    
                                        _listdropoff.Pet = dataRow["Pet"].ToString();
                                        // ParkingType is true for any non-empty text, while
                                        // ParkingTypeName keeps the raw text, so the client gets
                                        // both a flag and the label.
                                        _listdropoff.ParkingType = dataRow["ParkingType"].ToString() == "" ? false : true;
                                        _listdropoff.ParkingTypeName = dataRow["ParkingType"].ToString();

                                        // The icon path is read from app settings on every row and
                                        // prefixed to each icon's Image value. If the setting is
                                        // absent, the null prefix adds nothing to the
                                        // concatenation.
                                        string IconListPath = WebConfigurationManager.AppSettings["IconListPath"];
                                        // Icons are fetched with one data call per party, keyed by
                                        // PartyId_Pk. A driver with ten parties makes ten icon
                                        // calls in addition to the main query.
                                        DataSet GetPartyIconList = dal.GetPartyIconList(Convert.ToInt32(dataRow["PartyId_Pk"]));
                                        // When the party has no icon rows, IconList is not
                                        // assigned here and keeps whatever value a new Parties
                                        // starts with.
                                        if (GetPartyIconList.Tables[0].Rows.Count > 0)
                                        {
                                            foreach (DataRow iconRow in GetPartyIconList.Tables[0].Rows)
                                            {
                                                IconList iconlist = new IconList();
                                                iconlist.IconList_PK = Convert.ToInt32(iconRow["IconList_PK"].ToString());
                                                iconlist.IconName = iconRow["Name"].ToString();
                                                iconlist.Image = IconListPath + iconRow["Image"].ToString();
                                                iconlistnew.Add(iconlist);
                                                // The same list is assigned on every pass, so after
                                                // the loop IconList refers to the list holding all
                                                // of this party's icons.
                                                _listdropoff.IconList = iconlistnew;
                                            }
                                        }
                                     
                                        // PartySMS is read with Convert.ToBoolean on the column
                                        // value, so the column must hold something convertible to
                                        // bool.
                                        _listdropoff.PartySMS = Convert.ToBoolean(dataRow["PartySMS"]);


                                        // The party is added before the buckets are rebuilt, so
                                        // the rebuild below includes the row just processed.
                                        _pickup.Add(_listdropoff);
                             
                                        // The buckets are rebuilt from scratch after every row.
                                        // Each pass makes fresh lists from all of _pickup so far
                                        // and replaces _dataparty.LocFromTo. With three rows, the
                                        // third pass sees all three, and its lists are the ones
                                        // left in the result.
                                        List<Parties> _join = new List<Parties>();
                                        List<LocationFrom> _datalocation = new List<LocationFrom>();
                                        // Every distinct label gets a bucket on every pass. Before
                                        // any of a label's parties have been read, its list is
                                        // empty; by the final pass every built party is in _pickup
                                        // and can be matched.
                                        foreach (var groupKey in reservedriver)
                                        {
                                            LocationFrom _datalocationnew = new LocationFrom();
                                            _datalocationnew.LocFromTo = groupKey.Name;

                                            // A party joins a bucket when its DriverName text
                                            // equals the label exactly, by ordinal string
                                            // comparison. Parties keep their _pickup order inside
                                            // each bucket.
                                            _join = (from j in _pickup
                                                     where j.DriverName == _datalocationnew.LocFromTo
                                                     select j).ToList();
                                            count = _join.Count();
                                            groupSize = _join.Sum(kk => kk.Size).ToString();
                                            _datalocationnew.PartiesList = _join;
                                            _datalocation.Add(_datalocationnew);
                                        }
                                        // Overwritten on every row, so only the assignment made
                                        // after the last row reaches the result.
                                        _dataparty.LocFromTo = _datalocation;

                                    }

                                }
                                // Button messages are loaded once per call, after all rows, using
                                // the company id and the fixed arguments shown. Each row of the
                                // returned "table" becomes one PartyMessages, with each column
                                // copied as text.
                                dtMessages = dal.GetPartyMessages(companyId.ToString(), "123456", "0", "BUTTON");
                                foreach (DataRow dataRow1 in dtMessages.Tables["table"].Rows)
                                {
                                    var partymessg = new PartyMessages();


                                    partymessg.ButtonMessageId = dataRow1["ButtonMessageId_Pk"].ToString();
                                    partymessg.Message = dataRow1["Message"].ToString();
                                    partymessg.Code = dataRow1["Code"].ToString();
                                    partymessg.MessageType = dataRow1["MessageType"].ToString();
                                    partymessg.Status = dataRow1["Status"].ToString();
                                    partymessg.ButtonText = dataRow1["ButtonText"].ToString();
                                    partymessg.TypeId = dataRow1["TypeId"].ToString();
                                    _datapartymessage.Add(partymessg);

                                }
                                // The message list is attached even when the query returns no
                                // rows, in which case it is an empty list.
                                _dataparty.PartyMessageslist = _datapartymessage;

                                // The counts query takes the company id as an integer, so a
                                // non-numeric companyId throws here and ends in the catch.
                                // driverId is passed as the original text.
                                dtMessages = dal.GetPickupAndDropoffCounts(Convert.ToInt32(companyId),  driverId );
                                foreach (DataRow dataRow1 in dtMessages.Tables["table"].Rows)
                                {
                                    var partyCounts = new PartysCounts();
                                    // Each count is shown with its size in parentheses: 4
                                    // drop-offs of total size 9 give "4(9)". The pickup size comes
                                    // from the column named mypickupfsize.
                                    partyCounts.MyDropOff = dataRow1["mydropoffcounts"].ToString() + "(" + dataRow1["mydropoffsize"].ToString() + ")"; 
                                    partyCounts.MyPickUp = dataRow1["mypickupcounts"].ToString() + "(" + dataRow1["mypickupfsize"].ToString() + ")";
                                    partyCounts.Gmap = dataRow1["mygmapcounts"].ToString() + "(" + dataRow1["mygmapsize"].ToString() + ")";
                                    _datapartyy.Add(partyCounts);
                                }
                                 _dataparty.PickupAndDropoffCounts = _datapartyy;
                                // PartyAllcounts joins the driver's row count and size sum in the
                                // same way, e.g. "3(7)". The empty check turns a size that was
                                // never computed into "0".
                                _dataparty.PartyAllcounts = totalParties.ToString() + "(" + (PartySizeAllParties.ToString() == "" ? "0" : PartySizeAllParties) + ")";

                                // data is attached only after the buckets, messages and counts are
                                // all in place.
                                result.data = _dataparty;
                            }
                        }
                        else
                        {
                            // The driver has no rows although the company does. The code and
                            // description are fixed here instead of read from "Table1", and only
                            // the counts and the total are returned, with the total as "0(0)".
                            result.ResposeCode = "117";
                            result.Description = "No Drop off's for you!";
                            List<Parties> _datanew12 = new List<Parties>();
                            // This bare PartyAddress carries only the counts and the total. Its
                            // buckets and message list are not set on this path.
                            PartyAddress _dataparty = new PartyAddress();

                            dtMessages = dal.GetPickupAndDropoffCounts(Convert.ToInt32(companyId), driverId);
                            foreach (DataRow dataRow1 in dtMessages.Tables["table"].Rows)
                            {
                                var partyCounts = new PartysCounts();
                                partyCounts.MyDropOff = dataRow1["mydropoffcounts"].ToString() + "(" + dataRow1["mydropoffsize"].ToString() + ")";
                                partyCounts.MyPickUp = dataRow1["mypickupcounts"].ToString() + "(" + dataRow1["mypickupfsize"].ToString() + ")";
                                partyCounts.Gmap = dataRow1["mygmapcounts"].ToString() + "(" + dataRow1["mygmapsize"].ToString() + ")";
                                _datapartyy.Add(partyCounts);
                            }
                            _dataparty.PickupAndDropoffCounts = _datapartyy;
                            _dataparty.PartyAllcounts = totalParties.ToString() + "(" + (PartySizeAllParties.ToString() == "" ? "0" : PartySizeAllParties) + ")";
                            result.data = _dataparty;
                        }
                    }
                    else
                    {
                        // The first table is empty, so the row count and size sum were never
                        // computed. PartySizeAllParties is still empty, and the check below turns
                        // the total into "0(0)".
                        result.ResposeCode = "117";
                        result.Description = "No Drop off's for you!";
                        List<Parties> _datanew12 = new List<Parties>();
                        PartyAddress _dataparty = new PartyAddress();
                      
                        // Counts are still fetched with no rows to show, so this response carries
                        // PickupAndDropoffCounts like the others.
                        dtMessages = dal.GetPickupAndDropoffCounts(Convert.ToInt32(companyId), driverId);
                        foreach (DataRow dataRow1 in dtMessages.Tables["table"].Rows)
                        {
                            var partyCounts = new PartysCounts();
                            partyCounts.MyDropOff = dataRow1["mydropoffcounts"].ToString() + "(" + dataRow1["mydropoffsize"].ToString() + ")";
                            partyCounts.MyPickUp = dataRow1["mypickupcounts"].ToString() + "(" + dataRow1["mypickupfsize"].ToString() + ")";
                            partyCounts.Gmap = dataRow1["mygmapcounts"].ToString() + "(" + dataRow1["mygmapsize"].ToString() + ")";
                            _datapartyy.Add(partyCounts);
                        }
                        _dataparty.PickupAndDropoffCounts = _datapartyy;
                        _dataparty.PartyAllcounts = totalParties.ToString() + "(" + (PartySizeAllParties.ToString() == "" ? "0" : PartySizeAllParties) + ")";
                        result.data = _dataparty;
                    }

                }
                else if (setting == "bytime")
                {

                    if (dtMyDropOff.Tables[0].Rows.Count > 0)
                    {
                        DataTable Tbl = new DataTable();
                        DataSet ds1 = new DataSet();
                        Tbl = dtMyDropOff.Tables[0];
                        // Groups by the raw ReserveTime value in order of first appearance and
                        // orders each group by PartyId_Pk, so parties booked for the same time are
                        // built one after another.
                        var query1 = (from x in Tbl.AsEnumerable()
                                      where x.Field<int>("DriverId_Fk") == Convert.ToInt32(driverId)
                                      group x by new { reservetime = x["ReserveTime"] } into g
                                      select g.OrderBy(r => r["PartyId_Pk"])).ToList();

                        totalParties = (from x in Tbl.AsEnumerable()
                                        where x.Field<int>("DriverId_Fk") == Convert.ToInt32(driverId)
                                        select x).Count();

                        PartySizeAllParties = (from x in Tbl.AsEnumerable()
                                               where x.Field<int>("DriverId_Fk") == Convert.ToInt32(driverId)
                                               select x.Field<int>("Size")).Sum().ToString();

                        if (query1.Count > 0)
                        {

                            // As in the other branches, "Table1" must exist with at least one row.
                            // Otherwise the indexer throws and the method returns the empty result
                            // from the catch.
                            string Code = dtMyDropOff.Tables["Table1"].Rows[rowIndex]["respcode"].ToString();
                            string Description = dtMyDropOff.Tables["Table1"].Rows[rowIndex]["description"].ToString();

                            result.ResposeCode = Code;
                            result.Description = Description;


                            // Labels are the distinct ReserveTime strings; Field<string> requires
                            // the column to hold strings. Each label becomes the LocFromTo name of
                            // one bucket even though it holds a time.
                            var reservedriver = (from dataRow in dtMyDropOff.Tables[0].AsEnumerable()
                                                 where dataRow.Field<int>("DriverId_Fk") == Convert.ToInt32(driverId)
                                                 select new { Name = dataRow.Field<string>("ReserveTime") }).Distinct().ToList();

                            if (Code == "1")
                            {
                                List<Parties> _pickup = new List<Parties>();

                                PartyAddress _dataparty = new PartyAddress();
                                List<PartyMessages> _datapartymessage = new List<PartyMessages>();
                                foreach (var group in query1)
                                {

                                    foreach (DataRow dataRow in group.AsEnumerable())
                                    {
                                        DateTime BookingDate = Convert.ToDateTime(dataRow["Booking_Date"].ToString());
                                        var _listdropoff = new Parties();
                                   
                                        List<IconList> iconlistnew = new List<IconList>();
                                        _listdropoff.Booking_Date = dataRow["Booking_Date"].ToString();
                                        _listdropoff.FirstName = dataRow["FirstName"].ToString();
                                        _listdropoff.LastName = dataRow["LastName"].ToString();
                                        _listdropoff.PartyInfo = dataRow["PartyInfo"].ToString();
                                        _listdropoff.Code = dataRow["Code"].ToString();
                                        _listdropoff.CommonId = dataRow["CommonId"].ToString();
                                        _listdropoff.DriverName = dataRow["DriverName"].ToString();
                                        _listdropoff.CommonId = dataRow["CommonId"].ToString();
                                        // In this branch CommonKeyDriver takes LocFromTo and
                                        // CommonKeyTime takes DriverName.
                                        _listdropoff.CommonKeyDriver = dataRow["LocFromTo"].ToString();
                                        _listdropoff.CommonKeyTime = dataRow["DriverName"].ToString();
                                        _listdropoff.LOC = dataRow["LOC"].ToString();
                                        _listdropoff.PhoneNumber = dataRow["PhoneNumber"].ToString();
                                        _listdropoff.PartyType = dataRow["PartyType"].ToString();
                                        _listdropoff.LocTo = dataRow["LocTo"].ToString();
                                        _listdropoff.LocFrom = dataRow["LocFrom"].ToString();
                                        _listdropoff.LocFromTo = dataRow["LocFromTo"].ToString();
                                        _listdropoff.FromLocationAddress = dataRow["FromLocationAddress"].ToString();
                                        _listdropoff.ToLocationAddress = dataRow["ToLocationAddress"].ToString();
                                        _listdropoff.ReserveTime = dataRow["ReserveTime"].ToString();
                                        _listdropoff.TripCharge = Convert.ToDouble(dataRow["TripCharge"]);
                                        _listdropoff.Tax = Convert.ToDouble(dataRow["Tax"]);
                                        _listdropoff.ServiceFee = Convert.ToDouble(dataRow["ServiceFee"]);
                                        _listdropoff.Gratuiaty = Convert.ToDouble(dataRow["Gratuiaty"]);
                                        _listdropoff.AddlGratuiaty = Convert.ToDouble(dataRow["AddlGratuiaty"]);
                                        _listdropoff.TotalCharge = Convert.ToDouble(dataRow["TotalCharge"]);
                                        _listdropoff.TotalChargeWithOutAddlGratuity = Convert.ToDouble(dataRow["TotalCharge"]) - Convert.ToDouble(dataRow["AddlGratuiaty"]);

                                        _listdropoff.Status = Convert.ToInt32(dataRow["Status"].ToString());
                                        _listdropoff.Direction = dataRow["Direction"].ToString();
                                        _listdropoff.Wait = Convert.ToInt32(dataRow["Wait"].ToString() == "" ? "0" : dataRow["Wait"].ToString());
                                        _listdropoff.WaitingColor = Getwaitingcolor(Convert.ToInt32(dataRow["Wait"].ToString() == "" ? "0" : dataRow["Wait"].ToString()), Convert.ToInt32(dataRow["PartyTypeId_Fk"]), Convert.ToInt32(dataRow["QuotedWait"].ToString() == "" ? "0" : dataRow["QuotedWait"].ToString()), Convert.ToInt32(dataRow["TimeWarn"]));
                                        _listdropoff.WaitHours = GetMintsToHours(dataRow["Wait"].ToString() == "" ? "0" : dataRow["Wait"].ToString());
                                        _listdropoff.DriverId = Convert.ToInt32(dataRow["DriverId_Fk"]);
                                        _listdropoff.DriverStatus = Convert.ToInt32(dataRow["DriverStatus"].ToString() == "" ? "0" : dataRow["DriverStatus"].ToString());
                                        _listdropoff.PartyId = Convert.ToInt32(dataRow["PartyId_Pk"]);
                                        _listdropoff.PaymentOption = Convert.ToInt32(dataRow["PaymentOption"]);
                                        _listdropoff.PartyTypeId = Convert.ToInt32(dataRow["PartyTypeId_Fk"]);
                                        _listdropoff.Size = Convert.ToInt32(dataRow["Size"]);
                                        _listdropoff.ChildCount = Convert.ToInt32(dataRow["ChildCount"]);
                                        _listdropoff.AdultCount = Convert.ToInt32(dataRow["AdultCount"]);
                                        _listdropoff.DriverPhone = dataRow["DriverPhone"].ToString();
                                        _listdropoff.Res_Hours = dataRow["Res_Hours"].ToString();
                                        _listdropoff.Res_Minutes = dataRow["Res_Minutes"].ToString();
                                        _listdropoff.SMSProvider = dataRow["SMSProvider"].ToString();
                                        _listdropoff.PaymentName = dataRow["Name"].ToString();
                                        _listdropoff.RoomNumber = dataRow["RoomNumber"].ToString();
                                        _listdropoff.Notes = dataRow["Notes"].ToString();
                                        _listdropoff.ExternalNotes = dataRow["ExternalNotes"].ToString();
                                        _listdropoff.AlternatePhone = dataRow["AlternatePhone"].ToString();
                                        _listdropoff.PickedupTime = dataRow["PickedupTime"].ToString();
                                        _listdropoff.Reserve_day_format = dataRow["Reserve_day_format"].ToString();
                                        _listdropoff.FlightNUmber = dataRow["FlightNUmber"].ToString() == "No FlightNumber" ? "" : dataRow["FlightNUmber"].ToString();
                                        _listdropoff.Email = dataRow["Email"].ToString();
                                        _listdropoff.navurl = dataRow["navurl"].ToString();
                                        _listdropoff.navurl2 = dataRow["navurl2"].ToString();
                                        _listdropoff.FlightNumberDeparture = dataRow["FlightNumberDeparture"].ToString() == "No FlightNumber" ? "" : dataRow["FlightNumberDeparture"].ToString();
                                        if (_listdropoff.FlightNUmber != "")
                                        {
                                            string Flight1 = FlightTrackingUrl + _listdropoff.navurl + "/" + _listdropoff.FlightNUmber + "?year=" + Convert.ToDateTime(_listdropoff.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(_listdropoff.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(_listdropoff.Booking_Date).ToString("dd");
                                            _listdropoff.PickupAirlineUrl = Flight1;
                                        }
                                        else
                                        {
                                            _listdropoff.PickupAirlineUrl = "";
                                        }
                                        if (_listdropoff.FlightNumberDeparture != "")
                                        {
                                            string Flight2 = FlightTrackingUrl + _listdropoff.navurl2 + "/" + _listdropoff.FlightNumberDeparture + "?year=" + Convert.ToDateTime(_listdropoff.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(_listdropoff.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(_listdropoff.Booking_Date).ToString("dd");
                                            _listdropoff.DropoffAirlineUrl = Flight2;
                                        }
                                        else
                                        {
                                            _listdropoff.DropoffAirlineUrl = "";
                                        }
                                        _listdropoff.FromLocLat = dataRow["FromLocLat"].ToString();
                                        _listdropoff.FromLocLong = dataRow["FromLocLong"].ToString();
                                        _listdropoff.ToLocLat = dataRow["ToLocLat"].ToString();
                                        _listdropoff.ToLocLong = dataRow["ToLocLong"].ToString();
                                        _listdropoff.ToLocName = dataRow["ToLocName"].ToString();
                                        _listdropoff.FromLocName = dataRow["FromLocName"].ToString();
                                        _listdropoff.FromLocPhone = dataRow["FromLocPhone"].ToString();
                                        _listdropoff.ToLocPhone = dataRow["ToLocPhone"].ToString();
                                        _listdropoff.FromLocUrl = dataRow["FromLocUrl"].ToString();
                                        _listdropoff.ToLocUrl = dataRow["ToLocUrl"].ToString();
                                        _listdropoff.FromPickupNote = dataRow["FromPickupNote"].ToString();
                                        _listdropoff.FromDropOffNote = dataRow["FromDropOffNote"].ToString();
                                        _listdropoff.ToPickupNote = dataRow["ToPickupNote"].ToString();
                                        _listdropoff.ToDropOffNote = dataRow["ToDropOffNote"].ToString();
                                        _listdropoff.CreatedBy = dataRow["CreatedBy"].ToString();
                                        _listdropoff.VIP = dataRow["VIP"].ToString();
                                        _listdropoff.WheelChair = dataRow["WheelChair"].ToString();
                                        _listdropoff.BabySeat = dataRow["BabySeat"].ToString();

                                        _listdropoff.Pet = dataRow["Pet"].ToString();
                                        _listdropoff.ParkingType = dataRow["ParkingType"].ToString() == "" ? false : true;
                                        _listdropoff.ParkingTypeName = dataRow["ParkingType"].ToString();

                                        string IconListPath = WebConfigurationManager.AppSettings["IconListPath"];
                                        DataSet GetPartyIconList = dal.GetPartyIconList(Convert.ToInt32(dataRow["PartyId_Pk"]));
                                        if (GetPartyIconList.Tables[0].Rows.Count > 0)
                                        {
                                            foreach (DataRow iconRow in GetPartyIconList.Tables[0].Rows)
                                            {
                                                IconList iconlist = new IconList();
                                                iconlist.IconList_PK = Convert.ToInt32(iconRow["IconList_PK"].ToString());
                                                iconlist.IconName = iconRow["Name"].ToString();
                                                iconlist.Image = IconListPath + iconRow["Image"].ToString();
                                                iconlistnew.Add(iconlist);
                                                _listdropoff.IconList = iconlistnew;
                                            }
                                        }

                                        _listdropoff.PartySMS = Convert.ToBoolean(dataRow["PartySMS"]);


                                        _pickup.Add(_listdropoff);
                                      

                                        List<Parties> _join = new List<Parties>();
                                        List<LocationFrom> _datalocation = new List<LocationFrom>();
                                        foreach (var groupKey in reservedriver)
                                        {
                                            LocationFrom _datalocationnew = new LocationFrom();
                                            _datalocationnew.LocFromTo = groupKey.Name;

                                            // Parties join a bucket when their ReserveTime text
                                            // equals the label, so each bucket lists the parties
                                            // sharing one reservation time.
                                            _join = (from j in _pickup
                                                     where j.ReserveTime == _datalocationnew.LocFromTo
                                                     select j).ToList();
                                            count = _join.Count();
                                            groupSize = _join.Sum(kk => kk.Size).ToString();
                                            _datalocationnew.PartiesList = _join;
                                            _datalocation.Add(_datalocationnew);
                                        }
                                        _dataparty.LocFromTo = _datalocation;

                                    }

                                }
                                // Messages and counts are loaded after the row loop in the same
                                // way whatever grouping was chosen.
                                dtMessages = dal.GetPartyMessages(companyId.ToString(), "123456", "0", "BUTTON");
                                foreach (DataRow dataRow1 in dtMessages.Tables["table"].Rows)
                                {
                                    var partymessg = new PartyMessages();


                                    partymessg.ButtonMessageId = dataRow1["ButtonMessageId_Pk"].ToString();
                                    partymessg.Message = dataRow1["Message"].ToString();
                                    partymessg.Code = dataRow1["Code"].ToString();
                                    partymessg.MessageType = dataRow1["MessageType"].ToString();
                                    partymessg.Status = dataRow1["Status"].ToString();
                                    partymessg.ButtonText = dataRow1["ButtonText"].ToString();
                                    partymessg.TypeId = dataRow1["TypeId"].ToString();
                                    _datapartymessage.Add(partymessg);

                                }
                                _dataparty.PartyMessageslist = _datapartymessage;

                                dtMessages = dal.GetPickupAndDropoffCounts(Convert.ToInt32(companyId), driverId);
                                foreach (DataRow dataRow1 in dtMessages.Tables["table"].Rows)
                                {
                                    var partyCounts = new PartysCounts();
                                    partyCounts.MyDropOff = dataRow1["mydropoffcounts"].ToString() + "(" + dataRow1["mydropoffsize"].ToString() + ")";
                                    partyCounts.MyPickUp = dataRow1["mypickupcounts"].ToString() + "(" + dataRow1["mypickupfsize"].ToString() + ")";
                                    partyCounts.Gmap = dataRow1["mygmapcounts"].ToString() + "(" + dataRow1["mygmapsize"].ToString() + ")";
                                    _datapartyy.Add(partyCounts);
                                }
                                _dataparty.PickupAndDropoffCounts = _datapartyy;
                                _dataparty.PartyAllcounts = totalParties.ToString() + "(" + (PartySizeAllParties.ToString() == "" ? "0" : PartySizeAllParties) + ")";

                                result.data = _dataparty;
                            }
                        }
                        else
                        {
                            result.ResposeCode = "117";
                            result.Description = "No Drop off's for you!";
                            List<Parties> _datanew12 = new List<Parties>();
                            PartyAddress _dataparty = new PartyAddress();

                            // Even with no rows for this driver, the counts query runs and its
                            // rows are added before the result is returned.
                            dtMessages = dal.GetPickupAndDropoffCounts(Convert.ToInt32(companyId), driverId);
                            foreach (DataRow dataRow1 in dtMessages.Tables["table"].Rows)
                            {
                                var partyCounts = new PartysCounts();
                                partyCounts.MyDropOff = dataRow1["mydropoffcounts"].ToString() + "(" + dataRow1["mydropoffsize"].ToString() + ")";
                                partyCounts.MyPickUp = dataRow1["mypickupcounts"].ToString() + "(" + dataRow1["mypickupfsize"].ToString() + ")";
                                partyCounts.Gmap = dataRow1["mygmapcounts"].ToString() + "(" + dataRow1["mygmapsize"].ToString() + ")";
                                _datapartyy.Add(partyCounts);
                            }
                            _dataparty.PickupAndDropoffCounts = _datapartyy;
                            _dataparty.PartyAllcounts = totalParties.ToString() + "(" + (PartySizeAllParties.ToString() == "" ? "0" : PartySizeAllParties) + ")";
                            result.data = _dataparty;
                        }
                    }
                    else
                    {
                        // Reached when the company has no party rows at all; the "117" answer here
                        // matches the no-match case above.
                        result.ResposeCode = "117";
                        result.Description = "No Drop off's for you!";
                        List<Parties> _datanew12 = new List<Parties>();
                        PartyAddress _dataparty = new PartyAddress();

                        dtMessages = dal.GetPickupAndDropoffCounts(Convert.ToInt32(companyId), driverId);
                        foreach (DataRow dataRow1 in dtMessages.Tables["table"].Rows)
                        {
                            var partyCounts = new PartysCounts();
                            partyCounts.MyDropOff = dataRow1["mydropoffcounts"].ToString() + "(" + dataRow1["mydropoffsize"].ToString() + ")";
                            partyCounts.MyPickUp = dataRow1["mypickupcounts"].ToString() + "(" + dataRow1["mypickupfsize"].ToString() + ")";
                            partyCounts.Gmap = dataRow1["mygmapcounts"].ToString() + "(" + dataRow1["mygmapsize"].ToString() + ")";
                            _datapartyy.Add(partyCounts);
                        }
                        _dataparty.PickupAndDropoffCounts = _datapartyy;
                        _dataparty.PartyAllcounts = totalParties.ToString() + "(" + (PartySizeAllParties.ToString() == "" ? "0" : PartySizeAllParties) + ")";
                        result.data = _dataparty;
                    }
                }
                else
                {
                    // Reached for every other setting value. Buckets here are keyed by the
                    // LocFromTo column, the column whose name the LocationFrom label property
                    // carries.
                    if (dtMyDropOff.Tables[0].Rows.Count > 0)
                    {
                        DataTable Tbl = new DataTable();
                        DataSet ds1 = new DataSet();
                        Tbl = dtMyDropOff.Tables[0];
                        // Groups by LocFromTo in order of first appearance, each group sorted by
                        // PartyId_Pk, so parties on one route are built one after another.
                        var query1 = (from x in Tbl.AsEnumerable()
                                      where x.Field<int>("DriverId_Fk") == Convert.ToInt32(driverId)
                                      group x by new { commonkeyd = x["LocFromTo"] } into g
                                      select g.OrderBy(r => r["PartyId_Pk"])).ToList();

                        totalParties = (from x in Tbl.AsEnumerable()
                                        where x.Field<int>("DriverId_Fk") == Convert.ToInt32(driverId)
                                        select x).Count();

                        PartySizeAllParties = (from x in Tbl.AsEnumerable()
                                               where x.Field<int>("DriverId_Fk") == Convert.ToInt32(driverId)
                                               select x.Field<int>("Size")).Sum().ToString();

                        if (query1.Count > 0)
                        {

                            string Code = dtMyDropOff.Tables["Table1"].Rows[rowIndex]["respcode"].ToString();
                            string Description = dtMyDropOff.Tables["Table1"].Rows[rowIndex]["description"].ToString();

                            result.ResposeCode = Code;
                            result.Description = Description;
                            // The distinct LocFromTo strings become the bucket labels. In this
                            // branch each label is a route key rather than a driver name or a
                            // time.
                            var reservedriver = (from dataRow in dtMyDropOff.Tables[0].AsEnumerable()
                                                 where dataRow.Field<int>("DriverId_Fk") == Convert.ToInt32(driverId)
                                                 select new { Name = dataRow.Field<string>("LocFromTo") }).Distinct().ToList();

                            if (Code == "1")
                            {
                                List<Parties> _pickup = new List<Parties>();

                                PartyAddress _dataparty = new PartyAddress();
                                List<PartyMessages> _datapartymessage = new List<PartyMessages>();
                                foreach (var group in query1)
                                {

                                    foreach (DataRow dataRow in group.AsEnumerable())
                                    {
                                        DateTime BookingDate = Convert.ToDateTime(dataRow["Booking_Date"].ToString());
                                        var _listdropoff = new Parties();
                                    
                                        List<IconList> iconlistnew = new List<IconList>();
                                        _listdropoff.Booking_Date = dataRow["Booking_Date"].ToString();
                                        _listdropoff.FirstName = dataRow["FirstName"].ToString();
                                        _listdropoff.LastName = dataRow["LastName"].ToString();
                                        _listdropoff.PartyInfo = dataRow["PartyInfo"].ToString();
                                        _listdropoff.Code = dataRow["Code"].ToString();
                                        _listdropoff.DriverName = dataRow["DriverName"].ToString();
                                        _listdropoff.CommonId = dataRow["CommonId"].ToString();
                                        // Here CommonKeyDriver takes DriverName and CommonKeyTime
                                        // takes ReserveTime.
                                        _listdropoff.CommonKeyDriver = dataRow["DriverName"].ToString();
                                        _listdropoff.CommonKeyTime = dataRow["ReserveTime"].ToString();
                                        _listdropoff.LOC = dataRow["LOC"].ToString();
                                        _listdropoff.PhoneNumber = dataRow["PhoneNumber"].ToString();
                                        _listdropoff.PartyType = dataRow["PartyType"].ToString();
                                        _listdropoff.LocTo = dataRow["LocTo"].ToString();
                                        _listdropoff.LocFrom = dataRow["LocFrom"].ToString();
                                        _listdropoff.LocFromTo = dataRow["LocFromTo"].ToString();
                                        _listdropoff.FromLocationAddress = dataRow["FromLocationAddress"].ToString();
                                        _listdropoff.ToLocationAddress = dataRow["ToLocationAddress"].ToString();
                                        _listdropoff.ReserveTime = dataRow["ReserveTime"].ToString();
                                        _listdropoff.TripCharge = Convert.ToDouble(dataRow["TripCharge"]);
                                        _listdropoff.Tax = Convert.ToDouble(dataRow["Tax"]);
                                        _listdropoff.ServiceFee = Convert.ToDouble(dataRow["ServiceFee"]);
                                        _listdropoff.Gratuiaty = Convert.ToDouble(dataRow["Gratuiaty"]);
                                        _listdropoff.AddlGratuiaty = Convert.ToDouble(dataRow["AddlGratuiaty"]);
                                        _listdropoff.TotalCharge = Convert.ToDouble(dataRow["TotalCharge"]);
                                        _listdropoff.TotalChargeWithOutAddlGratuity = Convert.ToDouble(dataRow["TotalCharge"]) - Convert.ToDouble(dataRow["AddlGratuiaty"]);

                                        _listdropoff.Status = Convert.ToInt32(dataRow["Status"].ToString());
                                        _listdropoff.Direction = dataRow["Direction"].ToString();
                                        _listdropoff.Wait = Convert.ToInt32(dataRow["Wait"].ToString() == "" ? "0" : dataRow["Wait"].ToString());
                                        _listdropoff.WaitingColor = Getwaitingcolor(Convert.ToInt32(dataRow["Wait"].ToString() == "" ? "0" : dataRow["Wait"].ToString()), Convert.ToInt32(dataRow["PartyTypeId_Fk"]), Convert.ToInt32(dataRow["QuotedWait"].ToString() == "" ? "0" : dataRow["QuotedWait"].ToString()), Convert.ToInt32(dataRow["TimeWarn"]));
                                        _listdropoff.WaitHours = GetMintsToHours(dataRow["Wait"].ToString() == "" ? "0" : dataRow["Wait"].ToString());
                                        _listdropoff.DriverId = Convert.ToInt32(dataRow["DriverId_Fk"]);
                                        _listdropoff.DriverStatus = Convert.ToInt32(dataRow["DriverStatus"].ToString() == "" ? "0" : dataRow["DriverStatus"].ToString());
                                        _listdropoff.PartyId = Convert.ToInt32(dataRow["PartyId_Pk"]);
                                        _listdropoff.PaymentOption = Convert.ToInt32(dataRow["PaymentOption"]);
                                        _listdropoff.PartyTypeId = Convert.ToInt32(dataRow["PartyTypeId_Fk"]);
                                        _listdropoff.Size = Convert.ToInt32(dataRow["Size"]);
                                        _listdropoff.ChildCount = Convert.ToInt32(dataRow["ChildCount"]);
                                        _listdropoff.AdultCount = Convert.ToInt32(dataRow["AdultCount"]);
                                        _listdropoff.DriverPhone = dataRow["DriverPhone"].ToString();
                                        _listdropoff.Res_Hours = dataRow["Res_Hours"].ToString();
                                        _listdropoff.Res_Minutes = dataRow["Res_Minutes"].ToString();
                                        _listdropoff.SMSProvider = dataRow["SMSProvider"].ToString();
                                        _listdropoff.PaymentName = dataRow["Name"].ToString();
                                        _listdropoff.RoomNumber = dataRow["RoomNumber"].ToString();
                                        _listdropoff.Notes = dataRow["Notes"].ToString();
                                        _listdropoff.ExternalNotes = dataRow["ExternalNotes"].ToString();
                                        _listdropoff.AlternatePhone = dataRow["AlternatePhone"].ToString();
                                        _listdropoff.PickedupTime = dataRow["PickedupTime"].ToString();
                                        _listdropoff.Reserve_day_format = dataRow["Reserve_day_format"].ToString();
                                        _listdropoff.FlightNUmber = dataRow["FlightNUmber"].ToString() == "No FlightNumber" ? "" : dataRow["FlightNUmber"].ToString();
                                        _listdropoff.Email = dataRow["Email"].ToString();
                                        _listdropoff.navurl = dataRow["navurl"].ToString();
                                        _listdropoff.navurl2 = dataRow["navurl2"].ToString();
                                        _listdropoff.FlightNumberDeparture = dataRow["FlightNumberDeparture"].ToString() == "No FlightNumber" ? "" : dataRow["FlightNumberDeparture"].ToString();
                                        if (_listdropoff.FlightNUmber != "")
                                        {
                                            string Flight1 = FlightTrackingUrl + _listdropoff.navurl + "/" + _listdropoff.FlightNUmber + "?year=" + Convert.ToDateTime(_listdropoff.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(_listdropoff.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(_listdropoff.Booking_Date).ToString("dd");
                                            _listdropoff.PickupAirlineUrl = Flight1;
                                        }
                                        else
                                        {
                                            _listdropoff.PickupAirlineUrl = "";
                                        }
                                        if (_listdropoff.FlightNumberDeparture != "")
                                        {
                                            string Flight2 = FlightTrackingUrl + _listdropoff.navurl2 + "/" + _listdropoff.FlightNumberDeparture + "?year=" + Convert.ToDateTime(_listdropoff.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(_listdropoff.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(_listdropoff.Booking_Date).ToString("dd");
                                            _listdropoff.DropoffAirlineUrl = Flight2;
                                        }
                                        else
                                        {
                                            _listdropoff.DropoffAirlineUrl = "";
                                        }
                                        _listdropoff.FromLocLat = dataRow["FromLocLat"].ToString();
                                        _listdropoff.FromLocLong = dataRow["FromLocLong"].ToString();
                                        _listdropoff.ToLocLat = dataRow["ToLocLat"].ToString();
                                        _listdropoff.ToLocLong = dataRow["ToLocLong"].ToString();
                                        _listdropoff.ToLocName = dataRow["ToLocName"].ToString();
                                        _listdropoff.FromLocName = dataRow["FromLocName"].ToString();
                                        _listdropoff.FromLocPhone = dataRow["FromLocPhone"].ToString();
                                        _listdropoff.ToLocPhone = dataRow["ToLocPhone"].ToString();
                                        _listdropoff.FromLocUrl = dataRow["FromLocUrl"].ToString();
                                        _listdropoff.ToLocUrl = dataRow["ToLocUrl"].ToString();
                                        _listdropoff.FromPickupNote = dataRow["FromPickupNote"].ToString();
                                        _listdropoff.FromDropOffNote = dataRow["FromDropOffNote"].ToString();
                                        _listdropoff.ToPickupNote = dataRow["ToPickupNote"].ToString();
                                        _listdropoff.ToDropOffNote = dataRow["ToDropOffNote"].ToString();
                                        _listdropoff.CreatedBy = dataRow["CreatedBy"].ToString();
                                        _listdropoff.VIP = dataRow["VIP"].ToString();
                                        _listdropoff.WheelChair = dataRow["WheelChair"].ToString();
                                        _listdropoff.BabySeat = dataRow["BabySeat"].ToString();

                                        _listdropoff.Pet = dataRow["Pet"].ToString();
                                        _listdropoff.ParkingType = dataRow["ParkingType"].ToString() == "" ? false : true;
                                        _listdropoff.ParkingTypeName = dataRow["ParkingType"].ToString();

                                        string IconListPath = WebConfigurationManager.AppSettings["IconListPath"];
                                        DataSet GetPartyIconList = dal.GetPartyIconList(Convert.ToInt32(dataRow["PartyId_Pk"]));
                                        if (GetPartyIconList.Tables[0].Rows.Count > 0)
                                        {
                                            foreach (DataRow iconRow in GetPartyIconList.Tables[0].Rows)
                                            {
                                                IconList iconlist = new IconList();
                                                iconlist.IconList_PK = Convert.ToInt32(iconRow["IconList_PK"].ToString());
                                                iconlist.IconName = iconRow["Name"].ToString();
                                                iconlist.Image = IconListPath + iconRow["Image"].ToString();
                                                iconlistnew.Add(iconlist);
                                                _listdropoff.IconList = iconlistnew;
                                            }
                                        }

                                        _listdropoff.PartySMS = Convert.ToBoolean(dataRow["PartySMS"]);


                                        _pickup.Add(_listdropoff);
                                    

                                        // As in the other branches, the whole set of buckets is
                                        // rebuilt after each row and only the last rebuild is
                                        // kept.
                                        List<Parties> _join = new List<Parties>();
                                        List<LocationFrom> _datalocation = new List<LocationFrom>();
                                        foreach (var groupKey in reservedriver)
                                        {
                                            LocationFrom _datalocationnew = new LocationFrom();
                                            _datalocationnew.LocFromTo = groupKey.Name;

                                            // Membership is by equal LocFromTo text: parties with
                                            // routes X, X and Y fill two buckets, one with two
                                            // parties and one with one.
                                            _join = (from j in _pickup
                                                     where j.LocFromTo == _datalocationnew.LocFromTo
                                                     select j).ToList();
                                            count = _join.Count();
                                            groupSize = _join.Sum(kk => kk.Size).ToString();
                                            _datalocationnew.PartiesList = _join;
                                            _datalocation.Add(_datalocationnew);
                                        }
                                        _dataparty.LocFromTo = _datalocation;

                                    }

                                }
                                dtMessages = dal.GetPartyMessages(companyId.ToString(), "123456", "0", "BUTTON");
                                foreach (DataRow dataRow1 in dtMessages.Tables["table"].Rows)
                                {
                                    var partymessg = new PartyMessages();


                                    partymessg.ButtonMessageId = dataRow1["ButtonMessageId_Pk"].ToString();
                                    partymessg.Message = dataRow1["Message"].ToString();
                                    partymessg.Code = dataRow1["Code"].ToString();
                                    partymessg.MessageType = dataRow1["MessageType"].ToString();
                                    partymessg.Status = dataRow1["Status"].ToString();
                                    partymessg.ButtonText = dataRow1["ButtonText"].ToString();
                                    partymessg.TypeId = dataRow1["TypeId"].ToString();
                                    _datapartymessage.Add(partymessg);

                                }
                                _dataparty.PartyMessageslist = _datapartymessage;

                                dtMessages = dal.GetPickupAndDropoffCounts(Convert.ToInt32(companyId), driverId);
                                foreach (DataRow dataRow1 in dtMessages.Tables["table"].Rows)
                                {
                                    var partyCounts = new PartysCounts();
                                    partyCounts.MyDropOff = dataRow1["mydropoffcounts"].ToString() + "(" + dataRow1["mydropoffsize"].ToString() + ")";
                                    partyCounts.MyPickUp = dataRow1["mypickupcounts"].ToString() + "(" + dataRow1["mypickupfsize"].ToString() + ")";
                                    partyCounts.Gmap = dataRow1["mygmapcounts"].ToString() + "(" + dataRow1["mygmapsize"].ToString() + ")";
                                    _datapartyy.Add(partyCounts);
                                }
                                _dataparty.PickupAndDropoffCounts = _datapartyy;
                                _dataparty.PartyAllcounts = totalParties.ToString() + "(" + (PartySizeAllParties.ToString() == "" ? "0" : PartySizeAllParties) + ")";

                                result.data = _dataparty;
                            }
                        }
                        else
                        {
                            result.ResposeCode = "117";
                            result.Description = "No Drop off's for you!";
                            List<Parties> _datanew12 = new List<Parties>();
                            PartyAddress _dataparty = new PartyAddress();

                            dtMessages = dal.GetPickupAndDropoffCounts(Convert.ToInt32(companyId), driverId);
                            foreach (DataRow dataRow1 in dtMessages.Tables["table"].Rows)
                            {
                                var partyCounts = new PartysCounts();
                                partyCounts.MyDropOff = dataRow1["mydropoffcounts"].ToString() + "(" + dataRow1["mydropoffsize"].ToString() + ")";
                                partyCounts.MyPickUp = dataRow1["mypickupcounts"].ToString() + "(" + dataRow1["mypickupfsize"].ToString() + ")";
                                partyCounts.Gmap = dataRow1["mygmapcounts"].ToString() + "(" + dataRow1["mygmapsize"].ToString() + ")";
                                _datapartyy.Add(partyCounts);
                            }
                            _dataparty.PickupAndDropoffCounts = _datapartyy;
                            _dataparty.PartyAllcounts = totalParties.ToString() + "(" + (PartySizeAllParties.ToString() == "" ? "0" : PartySizeAllParties) + ")";
                            result.data = _dataparty;
                        }
                    }
                    else
                    {
                        result.ResposeCode = "117";
                        result.Description = "No Drop off's for you!";
                        List<Parties> _datanew12 = new List<Parties>();
                        PartyAddress _dataparty = new PartyAddress();

                        dtMessages = dal.GetPickupAndDropoffCounts(Convert.ToInt32(companyId), driverId);
                        foreach (DataRow dataRow1 in dtMessages.Tables["table"].Rows)
                        {
                            var partyCounts = new PartysCounts();
                            partyCounts.MyDropOff = dataRow1["mydropoffcounts"].ToString() + "(" + dataRow1["mydropoffsize"].ToString() + ")";
                            partyCounts.MyPickUp = dataRow1["mypickupcounts"].ToString() + "(" + dataRow1["mypickupfsize"].ToString() + ")";
                            partyCounts.Gmap = dataRow1["mygmapcounts"].ToString() + "(" + dataRow1["mygmapsize"].ToString() + ")";
                            _datapartyy.Add(partyCounts);
                        }
                        _dataparty.PickupAndDropoffCounts = _datapartyy;
                        _dataparty.PartyAllcounts = totalParties.ToString() + "(" + (PartySizeAllParties.ToString() == "" ? "0" : PartySizeAllParties) + ")";
                        result.data = _dataparty;
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs the failure under this method's name. Anything set on the result before the
                // failure is dropped, so no success code is returned with partial data.
                ExceptionBAL.Exception(ex, Method, className);
                result = new PartiesResult();
                // The error XML built from the exception message and xmlClassName is stored only
                // in strOutPut. The returned PartiesResult has no code, description or data.
                strOutPut = Helper.ErrorXml(ex.Message, xmlClassName);
            }
            // Returns one of four results: full data with code "1", a code-only result for any
            // other code, a "117" result with counts, or the empty result from the catch.
            return result;
        }
    }
}

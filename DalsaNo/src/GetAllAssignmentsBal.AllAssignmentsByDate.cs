/*
 * Builds the client replies for logging a party history note and for listing a company's
 * assignments on one date. PartyHistory passes its arguments to the data layer and turns success
 * or an exception into a response code. AllAssignmentsByDate first reads the user's rule rows into
 * local flags and the class's shared flag fields. It then fetches the date's assignments, keeps
 * only the rows the user may see by driver id, and groups them by LocFromTo. Whenever the data
 * layer answers respcode "1", the reply also carries the company's BUTTON messages and the user's
 * pickup and drop-off count strings, even if no row survives the filter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using ShuttleQDAL;
using ShuttleQEntities;
using Stripe;
using System.Web.Configuration;
using DalsaNo;
namespace DalsaNo
{
    public partial class GetAllAssignmentsBal
    {
        /// <summary>
        /// partyId and companyId go through Convert.ToInt32. A non-numeric id throws
        /// FormatException inside the try and comes back as code "101" with the exception text. A
        /// null id string converts to 0 instead of throwing.
        /// </summary>
        public PartyHistoryResult PartyHistory(string companyId, string partyId, string message, string userName, string deviceType, string key)
        {
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name.Trim();
            string serviceName = ToString();
            string path = ToString();
            string controllerName = ToString();
            string responsexml = string.Empty;
            DataSet ds = new DataSet();
            int N = 0;
            PartyHistoryResult party = new PartyHistoryResult();
            try
            {
                // The DataSet returned here is never inspected, so "1"/"Success" means only that
                // the call did not throw. The note is written with the fixed label "New Record"
                // and empty values for the other text arguments.
                ds = dal.CreatePartyHistory(Convert.ToInt32(partyId), Convert.ToInt32(companyId), "", "", message, userName, "New Record", "", " ");
                party.ResposeCode = "1";
                party.Description = "Success";
            }
            catch (Exception e)
            {
                // The failure is logged under this method's name and the class's ToString text
                // before the error code and message are put on the reply.
                ExceptionBAL.Exception(e, methodName, serviceName);
                responsexml = Helper.ErrorXml(e.Message, serviceName);
                party.ResposeCode = "101";
                party.Description = e.Message;
            }
            return party;
        }

        /// <summary>
        /// Response codes: the data layer's respcode and description when that code is not "1";
        /// "117" when no row is visible to this user; otherwise the data layer's pair with the
        /// grouped listing in data. Any exception returns a fresh PartiesResult with nothing set.
        /// </summary>
        public PartiesResult AllAssignmentsByDate(string companyId, string userId, string date, string type, string deviceType, string key)
        {
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name.Trim();
            string serviceName = ToString();

            string path = ToString();
            string controllerName = ToString();
            string responsexml = String.Empty;
            int count = 0;
            int count2 = 0;
            string size = string.Empty;
            string adultvalue = string.Empty;
            DataSet ds = new DataSet();
            DataSet ds1 = new DataSet();
            DataSet ds4 = new DataSet();
            DataSet dse = new DataSet();
            DataSet _dataSetpartymessage = new DataSet();
            List<PartysCounts> _partyAllcounts = new List<PartysCounts>();
            int i = 0;
            PartiesResult party = new PartiesResult();
            bool seeAssigned = false;
            bool seeUnassigned = false;
            bool seeOthers = false;

            try
            {
                // Each rule row sets one flag by RuleId_Fk, and a later duplicate row for the same
                // rule overwrites an earlier one. The three visibility flags are kept locally for
                // the filter below and also copied to the shared fields. This method does not
                // reset those fields first, unlike GetAllAssignmentsByTime, so a rule missing from
                // the rows leaves the field with whatever this instance already held.
                dse = Userdal.GetUserRuleAccess(Convert.ToInt32(userId));

                if (dse != null)
                {
                    // Tables[0] must exist; a DataSet with no tables throws here, and the call
                    // ends in the catch.
                    foreach (DataRow dataRow in dse.Tables[0].Rows)
                    {
                        if (Convert.ToInt32(dataRow["RuleId_Fk"]) == (int)UserRules.SeeAssigned)
                        {
                            seeAssigned = Convert.ToBoolean(dataRow["Access"]);
                            _seeAssigned = seeAssigned;
                        }
                        else if (Convert.ToInt32(dataRow["RuleId_Fk"]) == (int)UserRules.SeeUnassigned)
                        {
                            seeUnassigned = Convert.ToBoolean(dataRow["Access"]);
                            _seeUnassigned = seeUnassigned;
                        }
                        else if (Convert.ToInt32(dataRow["RuleId_Fk"]) == (int)UserRules.SeeOthers)
                        {
                            seeOthers = Convert.ToBoolean(dataRow["Access"]);
                            _seeOthers = seeOthers;
                        }
                        else if (Convert.ToInt32(dataRow["RuleId_Fk"]) == (int)UserRules.IsDirectDropOff)
                        {
                            _isDirectDropOff = Convert.ToBoolean(dataRow["Access"]);
                        }

                        else if (Convert.ToInt32(dataRow["RuleId_Fk"]) == (int)UserRules.Remove)
                        {
                            _remove = Convert.ToBoolean(dataRow["Access"]);
                        }
                        else if (Convert.ToInt32(dataRow["RuleId_Fk"]) == (int)UserRules.Edit)
                        {
                            _edit = Convert.ToBoolean(dataRow["Access"]);
                        }

                    }
                }
                // The status row comes from the second result set, Table1. i stays 0, so only its
                // first row is read, and a missing Table1 or an empty status table throws into the
                // catch.
                ds = dal.AllAssignmentsByDate(Convert.ToInt32(companyId), type, date, key);
                string respCode = ds.Tables["Table1"].Rows[i]["respcode"].ToString();
                string description = ds.Tables["Table1"].Rows[i]["description"].ToString();
                if (respCode == "1")
                {
                    // A row count above zero on the first result set chooses between building the
                    // listing and the "117" reply. The visibility filter below can still remove
                    // every row.
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        // The company master query must return at least one row, or Rows[0] below
                        // throws into the catch.
                        ds4 = dal.GetCompanymaster(Convert.ToInt32(companyId));
                        var dlist = new DataTable();
                        dlist = ds4.Tables[0];
                        var GMapSetting = dlist.Rows[0]["GMapSetting"];
                        // The view filters assignment rows by driver id according to the three
                        // flags. -1 is the DriverId_Fk value the SeeUnassigned case selects, and
                        // the unbraced if covers the whole chain. With all three flags true no
                        // branch matches, so RowFilter stays empty and every row is kept. With all
                        // three false the view is dropped and the reply becomes "117". Example:
                        // userId "42" with only SeeAssigned gives "DriverId_Fk=42".
                        DataView view = ds.Tables[0].DefaultView;
                        if (view != null)
                            if (!seeAssigned && !seeUnassigned && !seeOthers)
                            {
                                view = null;
                            }
                            else if (!seeAssigned && !seeUnassigned && seeOthers)
                            {
                                // Keeps other drivers' rows only, excluding both this user's rows
                                // and the unassigned ones.
                                view.RowFilter = "DriverId_Fk<>" + userId + " and DriverId_Fk<>-1";
                            }
                            else if (!seeAssigned && seeUnassigned && !seeOthers)
                            {
                                view.RowFilter = "DriverId_Fk=-1";
                            }
                            else if (!seeAssigned && seeUnassigned && seeOthers)
                            {
                                // Keeps every row not assigned to this user, so unassigned rows
                                // stay in along with other drivers' rows.
                                view.RowFilter = "DriverId_Fk<>" + userId;
                            }
                            else if (seeAssigned && !seeUnassigned && !seeOthers)
                            {
                                view.RowFilter = "DriverId_Fk=" + userId;
                            }
                            else if (seeAssigned && !seeUnassigned && seeOthers)
                            {
                                // Keeps every assigned row, this user's and other drivers', but
                                // none of the unassigned ones.
                                view.RowFilter = "DriverId_Fk<>-1";
                            }
                            else if (seeAssigned && seeUnassigned && !seeOthers)
                            {
                                // Example: userId "42" gives "DriverId_Fk=42 or DriverId_Fk=-1",
                                // which is this user's rows plus the unassigned ones.
                                view.RowFilter = "DriverId_Fk=" + userId + " or DriverId_Fk=" + -1;
                            }

                        if (view != null)
                        {
                            // ToTable copies only the rows that pass the filter into a new table.
                            // ds1.Tables[0] is therefore the visible set, and every later sum and
                            // grouping sees only those rows.
                            ds1.Tables.Add(view.ToTable());
                        }

                        if (view != null && ds1.Tables[0].Rows.Count > 0)
                        {

                            var table11 = new DataTable();
                            table11 = ds1.Tables[0];
                            // Groups the visible rows by LocFromTo, in the order each location
                            // first appears, and orders each group by Booking_Date. The loops
                            // below walk this order, so assignmentsList is filled one location at
                            // a time, each in booking order.
                            List<IOrderedEnumerable<DataRow>> groupedLocation = (from r in table11.AsEnumerable() group r by new { LocFromTo = r["LocFromTo"] } into g select g.OrderBy(r => r["Booking_Date"])).ToList();
                            count = ds1.Tables[0].Rows.Count;
                            // Field<int> needs Size to be a non-null int column; a null or another
                            // type throws into the catch. The row count and this sum form the
                            // total, e.g. rows of sizes 2, 3 and 1 give "3(6)".
                            size = table11.AsEnumerable().Sum(k => k.Field<int>("Size")).ToString();
                            // This reads the same Table1 cell as respCode, which is already "1" on
                            // this path. The block below therefore runs whenever rows survive the
                            // filter.
                            string respCode1 = ds.Tables["Table1"].Rows[i]["respcode"].ToString();
                            string description1 = ds.Tables["Table1"].Rows[i]["description"].ToString();


                            party.ResposeCode = respCode1;
                            party.Description = description1;

                            // Distinct LocFromTo names, sorted ascending. They set the order of
                            // the location buckets in the reply, whatever order the grouping above
                            // produced.
                            var Table1 = (from dataRow in ds1.Tables[0].AsEnumerable() orderby dataRow.Field<string>("LocFromTo") select new { Name = dataRow.Field<string>("LocFromTo") }).Distinct().ToList();

                            if (respCode1 == "1")
                            {
                                var assignmentsList = new List<Parties>();
                                var partyAddress = new PartyAddress();
                                List<PartyMessages> messECode = new List<PartyMessages>();

                                foreach (var groupedLoc in groupedLocation)
                                {
                                    foreach (var r in groupedLoc.AsEnumerable())
                                    {
                                        var nBookings = new Parties();
                                        List<IconList> _iconlist = new List<IconList>();
                                        nBookings.Booking_Date = r["Booking_Date"].ToString();
                                        nBookings.FirstName = r["FirstName"].ToString();
                                        nBookings.LastName = r["LastName"].ToString();
                                        nBookings.PartyInfo = r["PartyInfo"].ToString();
                                        nBookings.Code = r["Code"].ToString();
                                        nBookings.CommonId = r["CommonId"].ToString();
                                        nBookings.DriverName = r["DriverName"].ToString();
                                        nBookings.LOC = r["LOC"].ToString();
                                        nBookings.PhoneNumber = r["PhoneNumber"].ToString();
                                        nBookings.PartyType = r["PartyType"].ToString();
                                        nBookings.RecordType = r["RecordType"].ToString();
                                        nBookings.LocTo = r["LocTo"].ToString();
                                        nBookings.LocFrom = r["LocFrom"].ToString();
                                        nBookings.LocFromTo = r["LocFromTo"].ToString();
                                        nBookings.FromLocationAddress = r["FromLocationAddress"].ToString();
                                        nBookings.ToLocationAddress = r["ToLocationAddress"].ToString();
                                        nBookings.ReserveTime = r["ReserveTime"].ToString();
                                        nBookings.TripCharge = Convert.ToDouble(r["TripCharge"]);
                                        nBookings.Tax = Convert.ToDouble(r["Tax"]);
                                        nBookings.ServiceFee = Convert.ToDouble(r["ServiceFee"]);
                                        nBookings.Gratuiaty = Convert.ToDouble(r["Gratuiaty"]);
                                        nBookings.AddlGratuiaty = Convert.ToDouble(r["AddlGratuiaty"]);
                                        nBookings.TotalCharge = Convert.ToDouble(r["TotalCharge"]);
                                        // Only the additional gratuity is taken off, e.g.
                                        // TotalCharge 50 and AddlGratuiaty 5 give 45.
                                        nBookings.TotalChargeWithOutAddlGratuity = Convert.ToDouble(r["TotalCharge"]) - Convert.ToDouble(r["AddlGratuiaty"]);
                                        nBookings.Status = Convert.ToInt32(r["Status"].ToString());
                                        nBookings.Wait = Convert.ToInt32(r["Wait"]);
                                        // DBNull becomes an empty string through ToString, so an
                                        // empty QuotedWait is passed as 0. Wait, PartyTypeId_Fk
                                        // and TimeWarn get no such default and throw if null.
                                        nBookings.WaitingColor = Getwaitingcolor(Convert.ToInt32(r["Wait"]), Convert.ToInt32(r["PartyTypeId_Fk"]), Convert.ToInt32((r["QuotedWait"].ToString() == "") ? "0" : r["QuotedWait"].ToString()), Convert.ToInt32(r["TimeWarn"]));
                                        nBookings.WaitHours = GetMintsToHours(r["Wait"].ToString());
                                        nBookings.Direction = r["Direction"].ToString();
                                        nBookings.DriverId = Convert.ToInt32(r["DriverId_Fk"]);
                                        // An empty DriverStatus is treated as 0, the same way as
                                        // QuotedWait.
                                        nBookings.DriverStatus = Convert.ToInt32((r["DriverStatus"].ToString() == "") ? "0" : r["DriverStatus"].ToString());
                                        nBookings.PartyId = Convert.ToInt32(r["PartyId_Pk"]);
                                        nBookings.PaymentOption = Convert.ToInt32(r["PaymentOption"]);
                                        nBookings.Size = Convert.ToInt32(r["Size"]);
                                        nBookings.ChildCount = Convert.ToInt32(r["ChildCount"]);
                                        nBookings.AdultCount = Convert.ToInt32(r["AdultCount"]);
                                        nBookings.DriverPhone = r["DriverPhone"].ToString();
                                        nBookings.Res_Hours = r["Res_Hours"].ToString();
                                        nBookings.Res_Minutes = r["Res_Minutes"].ToString();
                                        nBookings.SMSProvider = r["SMSProvider"].ToString();
                                        nBookings.PaymentName = r["Name"].ToString();
                                        nBookings.RoomNumber = r["RoomNumber"].ToString();
                                        nBookings.Notes = r["Notes"].ToString();
                                        nBookings.ExternalNotes = r["ExternalNotes"].ToString();
                                        nBookings.PartyTypeId = Convert.ToInt32(r["PartyTypeId_Fk"]);
                                        nBookings.AlternatePhone = r["AlternatePhone"].ToString();
                                        nBookings.PickedupTime = r["PickedupTime"].ToString();
                                        nBookings.Reserve_day_format = r["Reserve_day_format"].ToString();
                                        // The placeholder text "No FlightNumber" is turned into an
                                        // empty string, and an empty value skips the tracking URL
                                        // below.
                                        nBookings.FlightNUmber = (r["FlightNUmber"].ToString() == "No FlightNumber") ? "" : r["FlightNUmber"].ToString();
                                        nBookings.Email = r["Email"].ToString();
                                        nBookings.navurl = r["navurl"].ToString();
                                        nBookings.navurl2 = r["navurl2"].ToString();
                                        nBookings.FlightNumberDeparture = (r["FlightNumberDeparture"].ToString() == "No FlightNumber") ? "" : r["FlightNumberDeparture"].ToString();
                                        if (nBookings.FlightNUmber != "")
                                        {
                                            // The URL is FlightTrackingUrl + navurl + "/" + flight
                                            // number + "?year=yyyy&month=MM&date=dd", with the
                                            // date parts taken from Booking_Date.
                                            // Convert.ToDateTime parses with the current culture,
                                            // and an unparseable date throws into the catch.
                                            nBookings.PickupAirlineUrl = FlightTrackingUrl + nBookings.navurl + "/" + nBookings.FlightNUmber + "?year=" + Convert.ToDateTime(nBookings.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(nBookings.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(nBookings.Booking_Date).ToString("dd");
                                        }
                                        else
                                        {
                                            nBookings.PickupAirlineUrl = "";
                                        }
                                        if (nBookings.FlightNumberDeparture != "")
                                        {
                                            // The drop-off link follows the same pattern but uses
                                            // navurl2 and the departure flight number.
                                            nBookings.DropoffAirlineUrl = FlightTrackingUrl + nBookings.navurl2 + "/" + nBookings.FlightNumberDeparture + "?year=" + Convert.ToDateTime(nBookings.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(nBookings.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(nBookings.Booking_Date).ToString("dd");
                                        }
                                        else
                                        {
                                            nBookings.DropoffAirlineUrl = "";
                                        }
                                        nBookings.FromLocLat = r["FromLocLat"].ToString();
                                        nBookings.FromLocLong = r["FromLocLong"].ToString();
                                        nBookings.ToLocLat= r["ToLocLat"].ToString();
                                        nBookings.ToLocLong = r["ToLocLong"].ToString();
                                        nBookings.ToLocName = r["ToLocName"].ToString();
                                        nBookings.FromLocName = r["FromLocName"].ToString();
                                        nBookings.FromLocPhone = r["FromLocPhone"].ToString();
                                        nBookings.ToLocPhone = r["ToLocPhone"].ToString();
                                        nBookings.FromLocUrl = r["FromLocUrl"].ToString();
                                        nBookings.ToLocUrl = r["ToLocUrl"].ToString();
                                        nBookings.FromPickupNote = r["FromPickupNote"].ToString();
                                        nBookings.FromDropOffNote = r["FromDropOffNote"].ToString();
                                        nBookings.ToPickupNote = r["ToPickupNote"].ToString();
                                        nBookings.ToDropOffNote = r["ToDropOffNote"].ToString();
                                        nBookings.CreatedBy = r["CreatedBy"].ToString();
                                        nBookings.VIP = r["VIP"].ToString();
                                        nBookings.WheelChair = r["WheelChair"].ToString();
                                        nBookings.BabySeat = r["BabySeat"].ToString();
                                        nBookings.Pet = r["Pet"].ToString();
                                        
                                        // ParkingType is true when the column holds any text and
                                        // false when it is empty or DBNull. The raw text goes to
                                        // ParkingTypeName.
                                        nBookings.ParkingType = Convert.ToBoolean((r["ParkingType"].ToString() == "" ? 0 : 1));
                                        nBookings.ParkingTypeName = r["ParkingType"].ToString();
                                        string imagepath = WebConfigurationManager.AppSettings["IconListPath"];

                                        // One icon query runs for each visible row, and each
                                        // icon's Image is prefixed with the IconListPath app
                                        // setting. When a party has no icon rows, IconList is not
                                        // assigned here.
                                        DataSet ds11 = dal.GetPartyIconList(Convert.ToInt32(r["PartyId_Pk"]));
                                        if (ds11.Tables[0].Rows.Count > 0)
                                        {
                                            foreach (DataRow dataRow in ds11.Tables[0].Rows)
                                            {
                                                IconList _iconlistData = new IconList();
                                                _iconlistData.IconList_PK = Convert.ToInt32(dataRow["IconList_PK"].ToString());
                                                _iconlistData.IconName = dataRow["Name"].ToString();
                                                _iconlistData.Image = imagepath + dataRow["Image"].ToString();
                                                _iconlist.Add(_iconlistData);
                                                nBookings.IconList = _iconlist;
                                            }
                                        }
                                        nBookings.PartySMS = Convert.ToBoolean(r["PartySMS"]);
                                        assignmentsList.Add(nBookings);
                                        // After each row, the location buckets are rebuilt from
                                        // all rows collected so far and written to partyAddress,
                                        // so only the pass after the last row is final. Example:
                                        // rows A (X), C (X) and B (Y), in that order, end as X:[A,
                                        // C] and Y:[B]. After A alone, Y would still hold an empty
                                        // list.
                                        var locationlist = new List<LocationFrom>();
                                        var partyList = new List<Parties>();
                                        var TotalParty = new List<TotalCounts>();
                                        var Total = string.Empty;
                                        foreach (var _listLocation in Table1)
                                        {
                                            LocationFrom _dataloaction = new LocationFrom();
                                            _dataloaction.LocFromTo = _listLocation.Name;
                                            // A row goes into the bucket whose name equals its
                                            // LocFromTo exactly. Every name in Table1 comes from
                                            // these same rows, so each row is placed exactly once
                                            // in the final pass.
                                            partyList = (assignmentsList.Where(j => j.LocFromTo == _dataloaction.LocFromTo).ToList());
                                            count2 = partyList.Count();
                                            adultvalue = partyList.Sum(kk => kk.Size).ToString();
                                            _dataloaction.PartiesList = partyList;
                                            locationlist.Add(_dataloaction);
                                        }
                                        partyAddress.LocFromTo = locationlist;
                                    }
                                    
                                  
                                }
                                //Getting Party Messages/Messages index into list 

                                 _dataSetpartymessage = dal.GetPartyMessages((companyId.ToString()), "123456", "0", "BUTTON");
                                // The company's BUTTON messages are read from a table named
                                // "table" in the returned set, and each row is copied to a
                                // PartyMessages field by field as strings.
                                foreach (DataRow dataRow in _dataSetpartymessage.Tables["table"].Rows)
                                {
                                    var messECodeList = new PartyMessages();
                                    messECodeList.ButtonMessageId = dataRow["ButtonMessageId_Pk"].ToString();
                                    messECodeList.Message = dataRow["Message"].ToString();
                                    messECodeList.Code = dataRow["Code"].ToString();
                                    messECodeList.MessageType = dataRow["MessageType"].ToString();
                                    messECodeList.Status = dataRow["Status"].ToString();
                                    messECodeList.ButtonText = dataRow["ButtonText"].ToString();
                                    messECodeList.TypeId = dataRow["TypeId"].ToString();
                                    messECode.Add(messECodeList);
                                }

                                partyAddress.PartyMessageslist = messECode;
                                // Each counts row becomes three "count(size)" strings, e.g.
                                // mydropoffcounts 4 and mydropoffsize 9 give "4(9)". A DBNull
                                // column adds nothing to the string.
                                ds4 = dal.GetPickupAndDropoffCounts(Convert.ToInt32(companyId), userId);
                                foreach (DataRow dataRow in ds4.Tables["table"].Rows)
                                {
                                    var _partyAddressCount = new PartysCounts();
                                    _partyAddressCount.MyDropOff = dataRow["mydropoffcounts"] + "(" + dataRow["mydropoffsize"] + ")";
                                    _partyAddressCount.MyPickUp = dataRow["mypickupcounts"] + "(" + dataRow["mypickupfsize"] + ")";
                                    _partyAddressCount.Gmap = dataRow["mygmapcounts"] + "(" + dataRow["mygmapsize"] + ")";
                                    _partyAllcounts.Add(_partyAddressCount);

                                }
                                partyAddress.PickupAndDropoffCounts = _partyAllcounts;
                                // These totals cover only the rows left after the visibility
                                // filter.
                                partyAddress.PartyAllcounts = count.ToString() +'('+ size +')';
                                party.data = partyAddress;
                            }
                        }
                        else
                        {
                            // This branch runs when every row was filtered out or all three
                            // visibility flags were false. count is still 0 and size still empty,
                            // so the total reads "0(0)", while messages and counts are filled as
                            // in the success path.
                            party.ResposeCode = "117";
                            party.Description = "No assignments found";
                            var partyAddress = new PartyAddress();
                            List<PartyMessages> messECode = new List<PartyMessages>();
                            _dataSetpartymessage = dal.GetPartyMessages((companyId.ToString()), "123456", "0", "BUTTON");
                            foreach (DataRow dataRow in _dataSetpartymessage.Tables["table"].Rows)
                            {
                                var messECodeList = new PartyMessages();
                                messECodeList.ButtonMessageId = dataRow["ButtonMessageId_Pk"].ToString();
                                messECodeList.Message = dataRow["Message"].ToString();
                                messECodeList.Code = dataRow["Code"].ToString();
                                messECodeList.MessageType = dataRow["MessageType"].ToString();
                                messECodeList.Status = dataRow["Status"].ToString();
                                messECodeList.ButtonText = dataRow["ButtonText"].ToString();
                                messECodeList.TypeId = dataRow["TypeId"].ToString();
                                messECode.Add(messECodeList);
                            }
                            partyAddress.PartyMessageslist = messECode;
                            ds4 = dal.GetPickupAndDropoffCounts(Convert.ToInt32(companyId), userId);
                            foreach (DataRow dataRow in ds4.Tables["table"].Rows)
                            {
                                var _partyAddressCount = new PartysCounts();
                                _partyAddressCount.MyDropOff = dataRow["mydropoffcounts"] + "(" + dataRow["mydropoffsize"] + ")";
                                _partyAddressCount.MyPickUp = dataRow["mypickupcounts"] + "(" + dataRow["mypickupfsize"] + ")";
                                _partyAddressCount.Gmap = dataRow["mygmapcounts"] + "(" + dataRow["mygmapsize"] + ")";
                                _partyAllcounts.Add(_partyAddressCount);
                            }
                            partyAddress.PickupAndDropoffCounts = _partyAllcounts;
                            partyAddress.PartyAllcounts = count.ToString() + '('+ (@size.ToString() ==""? "0": @size)+')';
                            party.data = partyAddress;
                        }
                    }
                    else
                    {
                        // This branch runs when the data layer returned no assignment rows at all.
                        // Here companyId goes through Convert.ToInt32 before the message query, so
                        // " 07" becomes "7".
                        party.ResposeCode = "117";
                        party.Description = "No assignments found";
                        var partyAddress = new PartyAddress();
                        List<PartyMessages> messECode = new List<PartyMessages>();
                        _dataSetpartymessage = dal.GetPartyMessages(Convert.ToInt32(companyId).ToString(), "123456", "0", "BUTTON");
                        foreach (DataRow dataRow in _dataSetpartymessage.Tables["table"].Rows)
                        {
                            var messECodeList = new PartyMessages();
                            messECodeList.ButtonMessageId = dataRow["ButtonMessageId_Pk"].ToString();
                            messECodeList.Message = dataRow["Message"].ToString();
                            messECodeList.Code = dataRow["Code"].ToString();
                            messECodeList.MessageType = dataRow["MessageType"].ToString();
                            messECodeList.Status = dataRow["Status"].ToString();
                            messECodeList.ButtonText = dataRow["ButtonText"].ToString();
                            messECodeList.TypeId = dataRow["TypeId"].ToString();
                            messECode.Add(messECodeList);
                        }
                        partyAddress.PartyMessageslist = messECode;
                        ds4 = dal.GetPickupAndDropoffCounts(Convert.ToInt32(companyId), userId);
                        foreach (DataRow dataRow in ds4.Tables["table"].Rows)
                        {
                            var _partyAddressCount = new PartysCounts();
                            _partyAddressCount.MyDropOff = dataRow["mydropoffcounts"] + "(" + dataRow["mydropoffsize"] + ")";
                            _partyAddressCount.MyPickUp = dataRow["mypickupcounts"] + "(" + dataRow["mypickupfsize"] + ")";
                            _partyAddressCount.Gmap = dataRow["mygmapcounts"] + "(" + dataRow["mygmapsize"] + ")";
                            _partyAllcounts.Add(_partyAddressCount);
                        }
                        partyAddress.PickupAndDropoffCounts = _partyAllcounts;
                        partyAddress.PartyAllcounts = count.ToString() + '(' + (@size.ToString()==""?"0": @size) + ')';
                        party.data = partyAddress;
                    }
                }
                else
                {
                    // A respcode other than "1" is passed through with its description; no data,
                    // messages or counts are attached.
                    party.ResposeCode = respCode;
                    party.Description = description;
                }

            }
            catch (Exception e)
            {
                ExceptionBAL.Exception(e, methodName, serviceName);
                responsexml = Helper.ErrorXml(e.Message, serviceName);
                // The reply is replaced by a new PartiesResult, so any code or data set before the
                // failure is discarded. The error text is logged but not put on the reply.
                party = new PartiesResult();
            }
            return party;
        }
    }
}

/*
 * Builds the assignment board for a company. It reads the caller's view rights, loads assignments
 * for a date range from the data layer, narrows them by location text and by driver ownership,
 * then groups the remaining rows by reserve time and by from-to route into a PartyResult. Every
 * populated or empty response also carries the company's button messages and the pick-up, drop-off
 * and map counters as 'count(size)' strings. Reading the rights also sets three instance fields
 * (_isDirectDropOff, _remove, _edit), which keep their values after the call. UndoInTransit sends
 * a status change for a list of parties and then writes party and driver history, and both methods
 * log exceptions through ExceptionBAL instead of throwing.
 */
using ShuttleQDAL;
using ShuttleQEntities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using System.Web.Configuration;

namespace DalsaNo
{
    public partial class GetAllAssignmentsBal
    {
        #region Private Members


        #endregion
        /// <summary>
        /// Returns the grouped assignments between two dates. Only FilterType "T" produces data or
        /// a 117 code. With any other FilterType and a DAL code of "1", Result comes back as
        /// constructed, with no code or data. companyId and userId must parse as integers, because
        /// Convert.ToInt32 throws on anything else and the catch block then returns an empty
        /// PartyResult.
        /// </summary>
        public PartyResult AllAssignmentsBetweenDateByTime(string fromDate, string toDate, string FilterType, string FromId, string ToId, string companyId, string userId, string type, string deviceType,string filterQry, string key)
        {
            // Name of this method, passed to ExceptionBAL with the type name so a logged error
            // points at its source.
            string method = System.Reflection.MethodBase.GetCurrentMethod().Name.Trim();

            // The full type name is the source label for both the exception log and
            // Helper.ErrorXml.
            string getPartiesFilterPath = typeof(GetAllAssignmentsBal).ToString();
            string getPartiesFilterParameter = typeof(GetAllAssignmentsBal).ToString();
            string getPartiesFilterValue = typeof(GetAllAssignmentsBal).ToString();

            string serviceString = string.Empty;
            // These per-time-group counters are rewritten for each group inside the loop below, so
            // only the last group's values remain after it.
            int tripsBtwnDatesByTimeCount = 0;
            // totalCount and size stay 0 and empty unless filtered rows exist. The two 117
            // branches turn an empty size into "0", so their totals read "0(0)".
            int totalCount = 0;
            string timeGroupSize = string.Empty;
            string size = string.Empty;
            DataSet ds_GetAssignment = new DataSet();
            DataSet ds1 = new DataSet();
            DataSet ds_GetPartyMessages = new DataSet();
            DataSet ds = new DataSet();
            DataSet ds_PickUp_DropOff_counts = new DataSet();
            List<PartysCounts> PickupAndDropoffCounts = new List<PartysCounts>();
            // rowseq never changes, so every status lookup reads the first row of the status
            // table.
            int rowseq = 0;
            // Whichever branch runs fills in Result, and the catch block replaces it with a new
            // instance.
            PartyResult Result = new PartyResult();

            // All three start false. If the rights query returns null or lacks a rule row, that
            // right counts as denied, and with all three denied the view is dropped later and the
            // call answers 117.
            bool seeAssigned = false;
            bool seeUnassigned = false;
            bool seeOthers = false;

            try
            {
                #region USER RIGHTS

                // The rights are read in full here because ds is later reused for each party's
                // icon list.
                ds = Userdal.GetUserRuleAccess(Convert.ToInt32(userId));
                if (ds != null)
                {
                    // Each row pairs a RuleId_Fk with an Access flag. Rows whose rule matches none
                    // of the six UserRules values below are ignored, and if a rule repeats, the
                    // last row wins.
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        if (Convert.ToInt32(dr["RuleId_Fk"]) == (int)UserRules.SeeAssigned)
                        {
                            seeAssigned = Convert.ToBoolean(dr["Access"]);
                        }
                        else if (Convert.ToInt32(dr["RuleId_Fk"]) == (int)UserRules.SeeUnassigned)
                        {
                            seeUnassigned = Convert.ToBoolean(dr["Access"]);
                        }
                        else if (Convert.ToInt32(dr["RuleId_Fk"]) == (int)UserRules.SeeOthers)
                        {
                            seeOthers = Convert.ToBoolean(dr["Access"]);
                        }
                        else if (Convert.ToInt32(dr["RuleId_Fk"]) == (int)UserRules.IsDirectDropOff)
                        {
                            // These three are instance fields, not locals, so their values stay on
                            // this object after the call returns.
                            _isDirectDropOff = Convert.ToBoolean(dr["Access"]);
                        }
                        else if (Convert.ToInt32(dr["RuleId_Fk"]) == (int)UserRules.Remove)
                        {
                            _remove = Convert.ToBoolean(dr["Access"]);
                        }
                        else if (Convert.ToInt32(dr["RuleId_Fk"]) == (int)UserRules.Edit)
                        {
                            _edit = Convert.ToBoolean(dr["Access"]);
                        }
                    }
                }
                #endregion

                // The DAL gets a space wherever the caller sent '|', so a value like 'date|hh:mm'
                // is passed as 'date hh:mm'. The reply carries the assignment rows in table 0 and
                // a status row in Table1.
                ds_GetAssignment = dal.AllAssignmentsBetweenDate(fromDate.Replace('|', ' '), toDate.Replace('|', ' '), Convert.ToInt32(companyId), type, filterQry, key);
                // Reading row 0 of Table1 throws if that table is absent or empty, and the call
                // then lands in the catch block.
                string respcode = ds_GetAssignment.Tables["Table1"].Rows[rowseq]["respcode"].ToString();
                string description = ds_GetAssignment.Tables["Table1"].Rows[rowseq]["description"].ToString();

                // Only DAL status "1" continues. Any other code is passed back with its
                // description and no data.
                if (respcode == "1")
                {
                    // The company master's first row is read, so an empty result throws into the
                    // catch block.
                    DataSet ds_CompanyMaster = dal.GetCompanymaster(Convert.ToInt32(companyId));
                    DataTable storeTable = new DataTable();
                    storeTable = ds_CompanyMaster.Tables[0];
                    var gmap = storeTable.Rows[0]["GMapSetting"];

                    #region Filter
                    // Only the "T" filter type is handled. Other values skip all building and
                    // leave Result unset.
                    if (FilterType == "T")
                    {
                        // An empty assignment table goes straight to the 117 branch at the bottom
                        // without applying any filter.
                        if (ds_GetAssignment.Tables[0].Rows.Count > 0)
                        {
                            // Filters are set on the table's DefaultView and the matching rows are
                            // then copied out with ToTable, so no rows are removed from table 0
                            // itself.
                            DataView ViewObj = ds_GetAssignment.Tables[0].DefaultView;
                            // The ids are matched as substrings of LocFrom and LocTo through LIKE
                            // '%...%'. When both are empty, no place filter is set and RowFilter
                            // keeps its empty default.
                            if ((FromId != "") && (ToId != ""))
                            {
                                // EscapeFilterValue doubles single quotes, so a value such as St.
                                // John's stays inside the quoted literal as St. John''s.
                                ViewObj.RowFilter = "[LocFrom] LIKE '%" + EscapeFilterValue(FromId) + "%' and [LocTo] LIKE '%" + EscapeFilterValue(ToId) + "%'";
                            }
                            else if (FromId != "" & ToId == "")
                            {
                                ViewObj.RowFilter = "[LocFrom] LIKE '%" + EscapeFilterValue(FromId) + "%'";
                            }
                            else if ((FromId == "") && (ToId != ""))
                            {
                                ViewObj.RowFilter = "[LocTo] LIKE '%" + EscapeFilterValue(ToId) + "%'";

                            }
                            // The place filter is saved here because the rights filter below
                            // replaces RowFilter. It is merged back afterwards.
                            string placeFilter = ViewObj.RowFilter;

                            // This is the rights filter on DriverId_Fk, where -1 is what the
                            // unassigned right selects. For userId 42 with seeUnassigned and
                            // seeOthers, the filter becomes DriverId_Fk<>42. With all three rights
                            // no case matches, so RowFilter stays as the place filter. userId has
                            // already parsed as an integer above, so it enters the expression as a
                            // number.
                            if (ViewObj != null)
                                if (!seeAssigned && !seeUnassigned && !seeOthers)
                                {
                                    // A null view skips the sort and copy, leaves ds1 with no
                                    // tables and reaches the 117 branch. The && in the check below
                                    // keeps Tables[0] from being read in that case.
                                    ViewObj = null;
                                }
                                else if (!seeAssigned && !seeUnassigned && seeOthers)
                                {
                                    ViewObj.RowFilter = "DriverId_Fk<>" + userId + " and DriverId_Fk<>-1";
                                }
                                else if (!seeAssigned && seeUnassigned && !seeOthers)
                                {
                                    ViewObj.RowFilter = "DriverId_Fk=-1";
                                }
                                else if (!seeAssigned && seeUnassigned && seeOthers)
                                {
                                    ViewObj.RowFilter = "DriverId_Fk<>" + userId;
                                }
                                else if (seeAssigned && !seeUnassigned && !seeOthers)
                                {
                                    ViewObj.RowFilter = "DriverId_Fk=" + userId;
                                }
                                else if (seeAssigned && !seeUnassigned && seeOthers)
                                {
                                    ViewObj.RowFilter = "DriverId_Fk<>-1";
                                }
                                else if (seeAssigned && seeUnassigned && !seeOthers)
                                {
                                    ViewObj.RowFilter = "DriverId_Fk=" + userId + " or DriverId_Fk=" + -1;
                                }

                            // Merges the saved place filter back in through AppendRowFilter. This
                            // is skipped when there was no place filter, and when RowFilter still
                            // equals it (the all-rights case), so the same condition is not added
                            // twice.
                            if (ViewObj != null && placeFilter != "" && ViewObj.RowFilter != placeFilter) ViewObj.RowFilter = AppendRowFilter(ViewObj.RowFilter, placeFilter);
                            if (ViewObj != null)
                            {
                                // Sorting before ToTable puts the rows in Booking_Date order. The
                                // grouping below keeps that order, so time groups and route groups
                                // appear in the order of their first row.
                                ViewObj.Sort = "Booking_Date ASC";
                                ds1.Tables.Add(ViewObj.ToTable());
                            }

                            // This holds only if some rows passed both filters. Otherwise the 117
                            // branch answers with messages and counters only.
                            if (ViewObj != null && (ds1.Tables[0].Rows.Count > 0))
                                {

                                DataTable dt = new DataTable();
                                dt = ds1.Tables[0];

                                // Rows are grouped by ReserveTime, each time group is split by
                                // LocFromTo, and the route groups are regrouped under their time
                                // key. The outer loop below walks time groups, the middle loop
                                // walks route groups and the inner loop walks rows.
                                var groupingByResrvTme =
                                   from rows in dt.AsEnumerable()
                                   group rows by new { ReserveTime = rows["ReserveTime"] }  //Grouping by Time
                                   into grp1
                                   from grp2 in (from rows in grp1.AsEnumerable()
                                                 group rows by new { LocFromTo = rows["LocFromTo"] }) //Grouping by LocFromTo
                                   group grp2 by grp1.Key
                                   into g
                                   select g;
                                totalCount = ds1.Tables[0].Rows.Count;  //Total Count

                                // Field<int> needs Size to be a non-null int column. A null or any
                                // other type throws, and the whole call then returns an empty
                                // PartyResult from the catch block.
                                size = dt.AsEnumerable().Sum(k => k.Field<int>("Size")).ToString(); ////Total Size

                                #endregion

                                // This re-reads the same unchanged status row, so respcode is
                                // still "1" here and the block below runs whenever this point is
                                // reached.
                                respcode = ds_GetAssignment.Tables["Table1"].Rows[rowseq]["respcode"].ToString();
                                description = ds_GetAssignment.Tables["Table1"].Rows[rowseq]["description"].ToString();
                                Result.ResponseCode = respcode;
                                Result.Description = description;

                                if (respcode == "1")
                                {
                                    Data _objData = new Data();
                                    List<PartyMessages> messages = new List<PartyMessages>();
                                    List<PartyTime> PartyTimeListObj = new List<PartyTime>();

                                    #region ADDINGCOUNT
                                    // Each time group yields one PartyTime that holds its route
                                    // groups.
                                    foreach (var item2 in groupingByResrvTme)
                                    {
                                        PartyTime partyTime = new PartyTime();
                                        // PartiesTimeListObj collects every party of the current
                                        // time group across all its route groups. The route lists
                                        // and the time count below are both filtered out of it.
                                        List<Parties> PartiesTimeListObj = new List<Parties>();
                                        List<LocationsFrom> _LocationFromToListObj = new List<LocationsFrom>();
                                        foreach (var item3 in item2)
                                        {

                                            foreach (var item in item3.AsEnumerable())
                                            {

                                                // Each row is copied into a Parties object. The
                                                // Convert calls throw on a database null or
                                                // non-numeric text, except for QuotedWait and
                                                // DriverStatus, which first turn an empty value
                                                // (including a database null) into 0.
                                                Parties party = new Parties();
                                                List<IconList> IconListObj = new List<IconList>();
                                               
                                                    party.Booking_Date = item["Booking_Date"].ToString();
                                                    party.FirstName = item["FirstName"].ToString();
                                                    party.LastName = item["LastName"].ToString();
                                                    party.PartyInfo = item["PartyInfo"].ToString();
                                                    party.Code = item["Code"].ToString();
                                                    party.CommonId = item["CommonId"].ToString();
                                                    party.DriverName = item["DriverName"].ToString();
                                                    party.LOC = item["LOC"].ToString();
                                                    party.PhoneNumber = item["PhoneNumber"].ToString();
                                                    party.PartyType = item["PartyType"].ToString();
                                                    party.RecordType = item["RecordType"].ToString();
                                                    party.LocTo = item["LocTo"].ToString();
                                                    party.LocFrom = item["LocFrom"].ToString();
                                                    party.LocFromTo = item["LocFromTo"].ToString();
                                                    party.FromLocationAddress = item["FromLocationAddress"].ToString();
                                                    party.ToLocationAddress = item["ToLocationAddress"].ToString();
                                                    party.ReserveTime = item["ReserveTime"].ToString();
                                                    party.FromId = Convert.ToInt32(item["FromId"].ToString());
                                                    party.ToId = Convert.ToInt32(item["ToId"].ToString());
                                                    party.CommonKeyDriver = item["LocFromTo"].ToString();
                                                    party.CommonKeyTime = item["DriverName"].ToString();
                                                    party.TripCharge = Convert.ToDouble(item["TripCharge"]);
                                                    party.Tax = Convert.ToDouble(item["Tax"]);
                                                    party.ServiceFee = Convert.ToDouble(item["ServiceFee"]);
                                                    party.Gratuiaty = Convert.ToDouble(item["Gratuiaty"]);
                                                    party.AddlGratuiaty = Convert.ToDouble(item["AddlGratuiaty"]);
                                                    party.TotalCharge = Convert.ToDouble(item["TotalCharge"]);
                                                    // Worked value: a TotalCharge of 50 and an
                                                    // AddlGratuiaty of 5 give 45.
                                                    party.TotalChargeWithOutAddlGratuity = Convert.ToDouble(item["TotalCharge"]) - Convert.ToDouble(item["AddlGratuiaty"]);
                                                    party.Status = Convert.ToInt32(item["Status"].ToString());
                                                    party.Wait = Convert.ToInt32(item["Wait"]);
                                                    // Getwaitingcolor receives the current wait, the
                                                    // party type id, the quoted wait and TimeWarn. An
                                                    // empty QuotedWait is sent as 0.
                                                    party.WaitingColor = Getwaitingcolor(Convert.ToInt32(item["Wait"]), Convert.ToInt32(item["PartyTypeId_Fk"]), Convert.ToInt32((item["QuotedWait"].ToString() == "" ? "0" : item["QuotedWait"].ToString())), Convert.ToInt32(item["TimeWarn"]));
                                                    party.WaitHours =GetMintsToHours(item["Wait"].ToString());
                                                    party.Direction = item["Direction"].ToString();
                                                    party.DriverId = Convert.ToInt32(item["DriverId_Fk"]);
                                                    party.DriverStatus = Convert.ToInt32((item["DriverStatus"].ToString() == "" ? "0" : item["DriverStatus"].ToString()));
                                                    party.PartyId = Convert.ToInt32(item["PartyId_Pk"]);
                                                    // When Status is "4", PaymentOption is set to 999
                                                    // whatever the stored column holds.
                                                    party.PaymentOption = Convert.ToInt32(item["Status"].ToString() == "4" ? "999" : item["PaymentOption"].ToString());
                                                    party.Size = Convert.ToInt32(item["Size"]);
                                                    party.ChildCount = Convert.ToInt32(item["ChildCount"]);
                                                    party.AdultCount = Convert.ToInt32(item["AdultCount"]);
                                                    party.DriverPhone = item["DriverPhone"].ToString();
                                                    party.Res_Hours = item["Res_Hours"].ToString();
                                                    party.Res_Minutes = item["Res_Minutes"].ToString();
                                                    party.SMSProvider = item["SMSProvider"].ToString();
                                                    party.PaymentName = item["Name"].ToString();
                                                    party.RoomNumber = item["RoomNumber"].ToString();
                                                    party.Notes = item["Notes"].ToString();
                                                    party.ExternalNotes = item["ExternalNotes"].ToString();
                                                    party.PartyTypeId = Convert.ToInt32(item["PartyTypeId_Fk"]);
                                                    party.AlternatePhone = item["AlternatePhone"].ToString();
                                                    party.PickedupTime = item["PickedupTime"].ToString();
                                                    party.Reserve_day_format = item["Reserve_day_format"].ToString();
                                                    // The text "No FlightNumber" from the query becomes
                                                    // an empty string, so the URL check below finds no
                                                    // flight.
                                                    party.FlightNUmber = (item["FlightNUmber"].ToString() == "No FlightNumber" ? "" : item["FlightNUmber"].ToString());
                                                    party.Email = item["Email"].ToString();
                                                    party.navurl = item["navurl"].ToString();
                                                    party.navurl2 = item["navurl2"].ToString();
                                                    party.FlightNumberDeparture = (item["FlightNumberDeparture"].ToString() == "No FlightNumber" ? "" : item["FlightNumberDeparture"].ToString());
                                                    // The tracking link is FlightTrackingUrl, navurl, a
                                                    // slash, the flight number, and year, month and date
                                                    // query values taken from Booking_Date as a
                                                    // four-digit year and two-digit month and day.
                                                    // Booking_Date must parse as a date here, or the
                                                    // call fails into the catch block.
                                                    if (party.FlightNUmber != "")
                                                    {
                                                        party.PickupAirlineUrl = FlightTrackingUrl + party.navurl + "/" + party.FlightNUmber + "?year=" + Convert.ToDateTime(party.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(party.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(party.Booking_Date).ToString("dd");
                                                    }
                                                    else
                                                    {
                                                        party.PickupAirlineUrl = "";
                                                    }
                                                    // The departure link follows the same pattern, using
                                                    // navurl2, the departure flight number and the same
                                                    // Booking_Date.
                                                    if (party.FlightNumberDeparture != "")
                                                    {
                                                        party.DropoffAirlineUrl = FlightTrackingUrl + party.navurl2 + "/" + party.FlightNumberDeparture + "?year=" + Convert.ToDateTime(party.Booking_Date).ToString("yyyy") + "&month=" +  Convert.ToDateTime(party.Booking_Date).ToString("MM")  + "&date=" + Convert.ToDateTime(party.Booking_Date).ToString("dd");
                                                    }
                                                    else
                                                    {
                                                        party.DropoffAirlineUrl = "";
                                                    }
                                                    party.CreatedBy = item["CreatedBy"].ToString();
                                                    party.VIP = item["VIP"].ToString();
                                                    party.WheelChair = item["WheelChair"].ToString();
                                                    party.BabySeat = item["BabySeat"].ToString();
                                                    party.Pet = item["Pet"].ToString();
                                                    // ParkingType becomes true whenever the column holds
                                                    // any text. The text itself is kept in
                                                    // ParkingTypeName below.
                                                    party.ParkingType = Convert.ToBoolean((item["ParkingType"].ToString() == "" ? 0 : 1));
                                                    party.FromLocLat = item["FromLocLat"].ToString();
                                                    party.FromLocLong = item["FromLocLong"].ToString();
                                                    party.ToLocLat = item["ToLocLat"].ToString();
                                                    party.ToLocLong = item["ToLocLong"].ToString();
                                                    party.ToLocName = item["ToLocName"].ToString();
                                                    party.FromLocName = item["FromLocName"].ToString();
                                                    party.FromLocPhone = item["FromLocPhone"].ToString();
                                                    party.ToLocPhone = item["ToLocPhone"].ToString();
                                                    party.FromLocUrl = item["FromLocUrl"].ToString();
                                                    party.ToLocUrl = item["ToLocUrl"].ToString();
                                                    party.FromPickupNote = item["FromPickupNote"].ToString();
                                                    party.FromDropOffNote = item["FromDropOffNote"].ToString();
                                                    party.ToPickupNote = item["ToPickupNote"].ToString();
                                                    party.ToDropOffNote = item["ToDropOffNote"].ToString();
                                                    party.ParkingTypeName = item["ParkingType"].ToString();
                                                    // The icon path prefix is read from appSettings for
                                                    // every row and put in front of each icon's Image
                                                    // value.
                                                    string strIconPath = WebConfigurationManager.AppSettings["IconListPath"];
                                                    // One icon query runs per party row, and each one
                                                    // overwrites ds, the rights dataset from above.
                                                    ds = dal.GetPartyIconList(Convert.ToInt32(item["PartyId_Pk"]));

                                                    // IconList is assigned only when icons exist. A
                                                    // party without icons keeps whatever IconList a new
                                                    // Parties object has.
                                                    if (ds.Tables[0].Rows.Count > 0)
                                                    {
                                                        foreach (DataRow dr2 in ds.Tables[0].Rows)
                                                        {
                                                            IconList Icon = new IconList();
                                                            Icon.IconList_PK = Convert.ToInt32(dr2["IconList_PK"].ToString());
                                                            Icon.IconName = dr2["Name"].ToString();
                                                            Icon.Image = strIconPath + dr2["Image"].ToString();
                                                            IconListObj.Add(Icon);
                                                            // This assignment sets the same list on every pass,
                                                            // so after the loop the party holds the full icon
                                                            // list.
                                                            party.IconList = IconListObj;
                                                        }
                                                    }
                                                party.PartySMS = Convert.ToBoolean(item["PartySMS"]);
                                                PartiesTimeListObj.Add(party);
                                            }
                                           
                                            // One LocationsFrom is built per route group. Its
                                            // PartiesList is taken from the time group's collected
                                            // parties by matching LocFromTo text, so it holds only
                                            // this route's rows. OrderBy compares the Booking_Date
                                            // strings as text, not as dates.
                                            LocationsFrom _ObjLoc = new LocationsFrom();
                                            _ObjLoc.LocationFromTo = item3.Key.LocFromTo.ToString();
                                            _ObjLoc.PartiesList = PartiesTimeListObj.Where(j => j.LocFromTo == _ObjLoc.LocationFromTo).OrderBy(j => j.Booking_Date).ToList();
                                            _LocationFromToListObj.Add(_ObjLoc);
                                        }
                                        // The time label reads 'time count(size)'. For example, a
                                        // group at 10:30 with three parties of sizes 2, 4 and 1
                                        // becomes '10:30 3(7)'.
                                        string Time = item2.Key.ReserveTime.ToString();
                                        List<Parties> _ObjPartiesList = PartiesTimeListObj.Where(j => j.ReserveTime == Time).OrderBy(j => j.Booking_Date).ToList();
                                        tripsBtwnDatesByTimeCount = _ObjPartiesList.Count();
                                        timeGroupSize = _ObjPartiesList.Sum(kk => kk.Size).ToString();
                                        partyTime.ReservedTime = item2.Key.ReserveTime.ToString() + " " + tripsBtwnDatesByTimeCount.ToString() + "(" + timeGroupSize + ")";
                                        // Only the route groups go into the PartyTime. The flat
                                        // list is used just for counting.
                                        partyTime.Parties = _LocationFromToListObj;
                                        PartyTimeListObj.Add(partyTime);
                                       
                                        }
                                    _objData.PartyTime = PartyTimeListObj;


                                    // Each returned row becomes one PartyMessages. The same block
                                    // is repeated in both 117 branches, so every response carries
                                    // the button messages.
                                    ds_GetPartyMessages = dal.GetPartyMessages(companyId.ToString(), "123456", "0", "BUTTON");
                                    foreach (DataRow dr3 in ds_GetPartyMessages.Tables["table"].Rows)
                                    {
                                        PartyMessages msgs = new PartyMessages();
                                        msgs.ButtonMessageId = dr3["ButtonMessageId_Pk"].ToString();
                                        msgs.Message = dr3["Message"].ToString();
                                        msgs.Code = dr3["Code"].ToString();
                                        msgs.MessageType = dr3["MessageType"].ToString();
                                        msgs.Status = dr3["Status"].ToString();
                                        msgs.ButtonText = dr3["ButtonText"].ToString();
                                        msgs.TypeId = dr3["TypeId"].ToString();
                                        messages.Add(msgs);
                                    }
                                    _objData.PartyMessageslist = messages;
                                    #endregion

                                    #region COUNTS FOR PICKUP,DROPOFF,GMAP AND ALL

                                    // Each counter row becomes three 'count(size)' strings for
                                    // drop-off, pick-up and map. The query receives only the
                                    // company and the user, so no date or filter from this call
                                    // reaches it.
                                    ds_PickUp_DropOff_counts = dal.GetPickupAndDropoffCounts(Convert.ToInt32(companyId),userId);
                                    foreach (DataRow dr4 in ds_PickUp_DropOff_counts.Tables["table"].Rows)
                                    {
                                        PartysCounts PickDroDropDoff = new PartysCounts();
                                        PickDroDropDoff.MyDropOff = dr4["mydropoffcounts"].ToString() + "(" + dr4["mydropoffsize"].ToString() + ")";
                                        PickDroDropDoff.MyPickUp = dr4["mypickupcounts"].ToString() + "(" + dr4["mypickupfsize"].ToString() + ")";
                                        PickDroDropDoff.Gmap = dr4["mygmapcounts"].ToString() + "(" + dr4["mygmapsize"].ToString() + ")";
                                        PickupAndDropoffCounts.Add(PickDroDropDoff);
                                    }
                                    _objData.PickupAndDropoffCounts = PickupAndDropoffCounts;
                                    // These are the totals over all filtered rows. For example, 12
                                    // rows with sizes summing to 30 give '12(30)'.
                                    _objData.PartyAllcounts = totalCount.ToString() + "(" + size + ")";

                                    // The data is attached only after the groups, messages and
                                    // counters are all built.
                                    Result.data = _objData;
                                    #endregion

                                }
                            }
                            else
                            {
                                // This branch is reached when the view was dropped for lack of
                                // rights or no row passed the filters. The response still carries
                                // the messages and counters.
                                Result.ResponseCode = "117";
                                Result.Description = "No assignments found";
                                Data _objData = new Data();
                                List<PartyMessages> messages2 = new List<PartyMessages>();
                                ds_GetPartyMessages = dal.GetPartyMessages(companyId.ToString(), "123456", "0", "BUTTON");
                                foreach (DataRow dr3 in ds_GetPartyMessages.Tables["table"].Rows)
                                {
                                    PartyMessages msgs = new PartyMessages();
                                    msgs.ButtonMessageId = dr3["ButtonMessageId_Pk"].ToString();
                                    msgs.Message = dr3["Message"].ToString();
                                    msgs.Code = dr3["Code"].ToString();
                                    msgs.MessageType = dr3["MessageType"].ToString();
                                    msgs.Status = dr3["Status"].ToString();
                                    msgs.ButtonText = dr3["ButtonText"].ToString();
                                    msgs.TypeId = dr3["TypeId"].ToString();
                                    messages2.Add(msgs);
                                }
                                _objData.PartyMessageslist = messages2;

                                ds_PickUp_DropOff_counts = dal.GetPickupAndDropoffCounts(Convert.ToInt32(companyId), userId);
                                foreach (DataRow dr4 in ds_PickUp_DropOff_counts.Tables["table"].Rows)
                                {
                                    PartysCounts PickDroDropDoff = new PartysCounts();
                                    PickDroDropDoff.MyDropOff = dr4["mydropoffcounts"].ToString() + "(" + dr4["mydropoffsize"].ToString() + ")";
                                    PickDroDropDoff.MyPickUp = dr4["mypickupcounts"].ToString() + "(" + dr4["mypickupfsize"].ToString() + ")";
                                    PickDroDropDoff.Gmap = dr4["mygmapcounts"].ToString() + "(" + dr4["mygmapsize"].ToString() + ")";
                                    PickupAndDropoffCounts.Add(PickDroDropDoff);
                                }
                                _objData.PickupAndDropoffCounts = PickupAndDropoffCounts;
                                // size is still empty on this path and totalCount is 0, so the
                                // totals read '0(0)'.
                                _objData.PartyAllcounts = totalCount.ToString() + "(" + (size.ToString() == "" ? "0" : size) + ")";
                                Result.data = _objData;
                            }
                        }
                        else
                        {
                            // This branch is reached when the DAL returned no assignment rows at
                            // all.
                            Result.ResponseCode = "117";
                            Result.Description = "No assignments found";

                            Data _objData = new Data();

                            List<PartyMessages> messages1 = new List<PartyMessages>();

                            // companyId goes through Convert.ToInt32 first, so non-numeric text
                            // throws before the message query runs.
                            ds_GetPartyMessages = dal.GetPartyMessages(Convert.ToInt32(companyId).ToString(), "123456", "0", "BUTTON");
                            foreach (DataRow dr3 in ds_GetPartyMessages.Tables["table"].Rows)
                            {
                                PartyMessages msgs = new PartyMessages();
                                msgs.ButtonMessageId = dr3["ButtonMessageId_Pk"].ToString();
                                msgs.Message = dr3["Message"].ToString();
                                msgs.Code = dr3["Code"].ToString();
                                msgs.MessageType = dr3["MessageType"].ToString();
                                msgs.Status = dr3["Status"].ToString();
                                msgs.ButtonText = dr3["ButtonText"].ToString();
                                msgs.TypeId = dr3["TypeId"].ToString();
                                messages1.Add(msgs);
                            }
                            _objData.PartyMessageslist = messages1;

                            ds_PickUp_DropOff_counts = dal.GetPickupAndDropoffCounts(Convert.ToInt32(companyId),userId);
                            foreach (DataRow dr4 in ds_PickUp_DropOff_counts.Tables["table"].Rows)
                            {
                                PartysCounts PickDroDropDoff = new PartysCounts();
                                PickDroDropDoff.MyDropOff = dr4["mydropoffcounts"].ToString() + "(" + dr4["mydropoffsize"].ToString() + ")";
                                PickDroDropDoff.MyPickUp = dr4["mypickupcounts"].ToString() + "(" + dr4["mypickupfsize"].ToString() + ")";
                                PickDroDropDoff.Gmap = dr4["mygmapcounts"].ToString() + "(" + dr4["mygmapsize"].ToString() + ")";
                                PickupAndDropoffCounts.Add(PickDroDropDoff);
                            }
                            _objData.PickupAndDropoffCounts = PickupAndDropoffCounts;

                            _objData.PartyAllcounts =totalCount.ToString() + "(" + (size.ToString() == "" ? "0" : size) + ")";
                            Result.data = _objData;
                        }
                    }
                }
                else
                {
                    // Any DAL status other than "1" is returned as it came, with no data attached.
                    Result.ResponseCode = respcode;
                    Result.Description = description;
                }
                  
            }
            catch (Exception ex)
            {
                ExceptionBAL.Exception(ex, method, getPartiesFilterPath);
                // The partial result is thrown away. The caller gets a new PartyResult with no
                // code, description or data, and the exception is logged through ExceptionBAL.
                Result = new PartyResult();
                serviceString = Helper.ErrorXml(ex.Message, getPartiesFilterPath);
            }
            return Result;
        }

        /// <summary>
        /// Prepares a value for a single-quoted RowFilter literal: null becomes empty and each
        /// single quote is doubled, so ab'c becomes ab''c.
        /// </summary>
        private static string EscapeFilterValue(string value)
        {
            return (value ?? string.Empty).Replace("'", "''");
        }

        /// <summary>
        /// Takes parties out of in-transit through the DAL status update, then writes party and
        /// driver history. The history calls run whatever code the DAL returns. On an exception,
        /// any codes already set stay in Result, because the catch block does not replace it.
        /// </summary>
        public PartyUndoPickupResult UndoInTransit(List<Parties> item, string companyId, string driverId, string userName, string longitude, string latitude, string deviceType, string key, string DeviceToken)
        {
            string method = System.Reflection.MethodBase.GetCurrentMethod().Name.Trim();
            string getPartiesFilterPath = typeof(GetAllAssignmentsBal).ToString();
            string getPartiesFilterParameter = typeof(GetAllAssignmentsBal).ToString();
            string getPartiesFilterValue = typeof(GetAllAssignmentsBal).ToString();
            string serviceString = string.Empty;
            DataSet ds_GetAssignment = new DataSet();
            int rowseq = 0;
            PartyUndoPickupResult Result = new PartyUndoPickupResult();
            try
            {
                // KeyValues builds the party id argument from the PartyId_Pk of the given parties.
                // The same string goes to the status update and to both history calls.
                string partyids = KeyValues("PartyId_Pk", item);
                ds_GetAssignment = dal.UpdatePartyStatus(key, driverId, "UNDOINTRANIST", partyids, userName,"0");
                // The status comes from row 0 of the table named "Table", not "Table1" as in the
                // assignment query. An empty reply throws into the catch block before any history
                // is written.
                string respcode = ds_GetAssignment.Tables["Table"].Rows[rowseq]["respcode"].ToString();
                string description = ds_GetAssignment.Tables["Table"].Rows[rowseq]["description"].ToString();
                Result.ResposeCode = respcode;
                Result.Description = description;

                // companyId and driverId are parsed only here, after the status update has already
                // run, so non-numeric text fails with the update done and no history written. The
                // history text joins deviceType and "Mobile" without a space, so a deviceType of
                // Android gives '...From AndroidMobile'.
                CrearePartyHistory(partyids, "Party Undo In-Transit is done by " + userName + " From " + deviceType + "Mobile", userName, Convert.ToInt32(companyId));
                CreateDriverHistory(Convert.ToInt32(driverId), "Undo In-Transit", userName, Convert.ToInt32(companyId), key, partyids, longitude, latitude, DeviceToken);
            }
            catch (Exception ex)
            {
                // Result keeps any code already copied from the DAL, so a failure in the history
                // calls still returns the status update's code and description.
                ExceptionBAL.Exception(ex, method, getPartiesFilterPath);
                serviceString = Helper.ErrorXml(ex.Message, getPartiesFilterPath);
            }
            return Result;
        }
    }
}

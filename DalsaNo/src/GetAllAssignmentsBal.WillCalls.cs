/*
 * Builds the will-call reply for one company and user. It loads the user's rule flags into
 * instance fields, fetches will-call parties with an outcome row, keeps status 4 rows whose driver
 * the flags allow, and turns each into a Parties object. The parties are bucketed by LocFromTo
 * when setting is "bylocation" and by ReserveTime otherwise, inside one PartyAddress. Replies with
 * code "1" or 117 also carry button messages and pickup/drop-off counts; other outcome codes pass
 * through with no data. An exception is logged and the partly filled response is returned.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Configuration;
using ShuttleQDAL;
using ShuttleQEntities;

namespace DalsaNo
{
    public partial class GetAllAssignmentsBal
    {
        /// <summary>
        /// ResposeCode and Description come from the will-call query's outcome row, or are "117"
        /// and "No WillCall party(s)" when nothing is left after filtering. id is passed to every
        /// data-layer call. userId must parse as an int and is also spliced into the row filter
        /// text. setting picks the grouping, and Key goes only to the will-call query.
        /// </summary>
        public PartiesResult GetAllWillCalls(int id, string userId, string DeviceType, string setting, string Key)
        {
            // StrMethodName and ClassName are set before the try so the catch can hand them to the
            // exception logger; ClassName is this instance's ToString() text.
            string StrMethodName = MethodBase.GetCurrentMethod().Name.Trim(); string CS = ToString(); string ClassName = ToString(); string PartyName = ToString();
            string Exp = string.Empty;
            // PartyCount and PartySize stay 0 and the empty string on every path that finds no
            // party, which is why the empty-result replies print "0" in place of an empty
            // PartySize.
            int PartyCount = 0;
            // AllSize and AllSizeCount are overwritten for each bucket while the grouped list is
            // rebuilt, so after the loops they hold the count and size total of the last bucket
            // built.
            int AllSize = 0;
            string AllSizeCount = string.Empty;
            string PartySize = string.Empty;
            DataSet dataSdetForGetAllWillCalls = new DataSet();
            DataSet GetCompanydataSdet = new DataSet();
            DataSet ruleds = new DataSet();
            // Receives the single filtered table copied from the view; no table is added when the
            // view is dropped.
            DataSet datasdSet = new DataSet();
            DataSet ptsms = new DataSet();
            // Filled by at most one reply branch, one PartysCounts per row of the counts query,
            // then attached to the PartyAddress that branch returns.
            List<PartysCounts> pickupAndDropoffCounts = new List<PartysCounts>();
            // Never changes, so every read of "Table1" uses its first row, and an empty Table1
            // throws into the catch before any field of the response is set.
            int rowIndex = 0;

            PartiesResult response = new PartiesResult();
            try
            {
                // Convert.ToInt32 throws on a non-numeric userId, which sends control straight to
                // the catch with an empty response.
                ruleds = Userdal.GetUserRuleAccess(Convert.ToInt32(userId));

                // Each rule row sets one of six instance fields from its Access column. A rule
                // that has no row keeps whatever value the field already held, and the three
                // visibility flags read below come only from these fields.
                if (ruleds != null)
                {
                    // Only the first table is read. If two rows share a RuleId_Fk, the later row
                    // wins because each assignment overwrites the field, and a row matching none
                    // of the six rules is ignored.
                    foreach (DataRow dr in ruleds.Tables[0].Rows)
                    {
                        if (Convert.ToInt32(dr["RuleId_Fk"]) == (int)UserRules.SeeAssigned)
                        {
                            _seeAssigned = Convert.ToBoolean(dr["Access"]);
                        }
                        else if (Convert.ToInt32(dr["RuleId_Fk"]) == (int)UserRules.SeeUnassigned)
                        {
                            _seeUnassigned = Convert.ToBoolean(dr["Access"]);
                        }
                        else if (Convert.ToInt32(dr["RuleId_Fk"]) == (int)UserRules.SeeOthers)
                        {
                            _seeOthers = Convert.ToBoolean(dr["Access"]);
                        }
                        else if (Convert.ToInt32(dr["RuleId_Fk"]) == (int)UserRules.IsDirectDropOff)
                        {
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

                // The party rows come back in the first table and the outcome code in "Table1".
                // Only the first row of "Table1" (rowIndex stays 0) is read.
                dataSdetForGetAllWillCalls = dal.GetAllWillCalls(id, Key);

                // Both outcome values are read as text. A DBNull cell becomes the empty string,
                // which fails the "1" test below and is then passed back as the response code.
                string respcode = dataSdetForGetAllWillCalls.Tables["Table1"].Rows[rowIndex]["respcode"].ToString(); string description = dataSdetForGetAllWillCalls.Tables["Table1"].Rows[rowIndex]["description"].ToString();


                // Only "1" leads to party processing. Any other code skips both groupings and
                // every later data-layer call.
                if (respcode == "1")
                {
                    // Exact, case-sensitive match: "bylocation" buckets parties by their LocFromTo
                    // text, while any other value, null included, takes the branch further down
                    // that buckets by ReserveTime.
                    if (setting == "bylocation")
                    {
                        // An empty party table skips the company lookup and filtering and goes to
                        // the 117 reply that still lists messages and counts.
                        if (dataSdetForGetAllWillCalls.Tables[0].Rows.Count > 0)
                        {
                            // The company query must return at least one row, or reading Rows[0]
                            // throws and the catch returns a response with nothing set yet.
                            var getcompanymaster = dal.GetCompanymaster(id);

                            var dt = new DataTable(); dt = getcompanymaster.Tables[0];

                            var gmapsetting = dt.Rows[0]["GMapSetting"];


                            // DefaultView is the table's own view, so the filters set below change
                            // that view; ToTable later copies only the rows that pass into a
                            // separate table.
                            DataView view = dataSdetForGetAllWillCalls.Tables[0].DefaultView;
                            // Status=4 is set first so that the combination with all three flags
                            // true, which matches none of the branches below, still keeps only
                            // status 4 rows.
                            if (view != null) view.RowFilter = "Status=4";


                            // The three flags choose a DriverId_Fk condition, with -1 used for
                            // parties that have no driver. With userId "12", assigned only gives
                            // "DriverId_Fk=12", unassigned only gives "DriverId_Fk=-1", and
                            // assigned plus others gives "DriverId_Fk<>-1".
                            if (_seeAssigned == false && _seeUnassigned == false && _seeOthers == false)//Nothing Checked
                            {
                                // Clearing the view makes every later null check fail, so control
                                // reaches the final else of this branch and the reply is 117 with
                                // messages and counts.
                                view = null;
                            }
                            else if (_seeAssigned == false && _seeUnassigned == false && _seeOthers == true)//Only SeeOtherDriverParties Checked
                            {
                                // Other drivers only: with userId "12" this reads "DriverId_Fk<>12
                                // and DriverId_Fk<>-1", which leaves out both the caller's parties
                                // and the unassigned ones.
                                view.RowFilter = "DriverId_Fk<>" + userId + " and DriverId_Fk<>-1";
                            }
                            else if (_seeAssigned == false && _seeUnassigned == true && _seeOthers == false)//Only SeeUnassignedParties Checked
                            {
                                view.RowFilter = "DriverId_Fk=-1";
                            }
                            else if (_seeAssigned == false && _seeUnassigned == true && _seeOthers == true)//Only SeeUnassignedParties and SeeOtherDriverParties Checked
                            {
                                // Unassigned plus others is written as any party not driven by the
                                // caller, which includes the -1 rows.
                                view.RowFilter = "DriverId_Fk<>" + userId;
                            }
                            else if (_seeAssigned == true && _seeUnassigned == false && _seeOthers == false)//Only SeeAssignedParties Checked
                            {
                                view.RowFilter = "DriverId_Fk=" + userId;
                            }
                            else if (_seeAssigned == true && _seeUnassigned == false && _seeOthers == true)//Only SeeAssignedParties and SeeOtherDriverParties Checked
                            {
                                view.RowFilter = "DriverId_Fk<>-1";
                            }
                            else if (_seeAssigned == true && _seeUnassigned == true && _seeOthers == false)//Only SeeAssignedParties and SeeUnassignedParties Checked
                            {
                                // For userId "12" this builds "DriverId_Fk=12 or DriverId_Fk=-1";
                                // the -1 is appended as an int and becomes the text "-1".
                                view.RowFilter = "DriverId_Fk=" + userId + " or DriverId_Fk=" + -1;
                            }
                            // Each driver branch overwrote the Status=4 filter, so the status
                            // condition is handed to AppendRowFilter together with the current
                            // filter text, and its result becomes the final filter.
                            if (view != null) view.RowFilter = AppendRowFilter(view.RowFilter, "Status=4");
                            if (view != null)
                            {
                                // ToTable copies the filtered rows, with all columns, into a new
                                // table that becomes datasdSet.Tables[0]; all later grouping and
                                // counting work on that copy.
                                datasdSet.Tables.Add(view.ToTable());
                            }
                            // The && stops Tables[0] from being read when the view was dropped,
                            // since no table was added in that case.
                            if (view != null && datasdSet.Tables[0].Rows.Count > 0)
                            {
                                var dt1 = new DataTable(); dt1 = datasdSet.Tables[0];

                                // Rows are grouped by LocFromTo, and each group is ordered by the
                                // raw Booking_Date value; groups keep the order in which their
                                // first row appears.
                                var groupOfParties = dt1.AsEnumerable()
                                 .GroupBy(r => new { Col1 = r["LocFromTo"] })
                                 .Select(g => g.OrderBy(r => r["Booking_Date"])).ToList();

                                if (groupOfParties.Count > 0)
                                {
                                    // PartyCount is the number of filtered rows and PartySize is
                                    // the sum of their Size column. Field<int> needs every Size to
                                    // be a non-null int, or it throws into the catch. Three rows
                                    // of sizes 2, 4 and 1 give PartyCount 3 and PartySize "7".
                                    PartyCount = datasdSet.Tables[0].Rows.Count;
                                    PartySize = dt1.AsEnumerable().Sum(k => k.Field<int>("Size")).ToString();

                                    // The outcome row is read again from the same will-call
                                    // DataSet, which has not been replaced yet, so respcode1
                                    // equals respcode and the check below passes on this path.
                                    string respcode1 = dataSdetForGetAllWillCalls.Tables["Table1"].Rows[rowIndex]["respcode"].ToString();
                                    string description1 = dataSdetForGetAllWillCalls.Tables["Table1"].Rows[rowIndex]["description"].ToString();

                                    response.ResposeCode = respcode1;
                                    response.Description = description1;

                                    // The distinct LocFromTo values, sorted as text, define the
                                    // buckets of the final list. Anonymous objects compare by
                                    // their Name value, so Distinct drops repeated routes, and
                                    // Field<string> yields null for a DBNull route.
                                    var distinctGroups = datasdSet.Tables[0].AsEnumerable().Select(dataRow => new { Name = dataRow.Field<string>("LocFromTo") }).OrderBy(jj => jj.Name).Distinct().ToList();

                                    if (respcode1 == "1")
                                    {
                                        // list collects every converted party across all groups
                                        // and is the source each bucket is filtered from; pm is
                                        // the single PartyAddress returned on this path.
                                        List<Parties> list = new List<Parties>();
                                        PartyAddress pm = new PartyAddress();
                                        List<PartyMessages> _PartyMessageslist = new List<PartyMessages>();


                                            // Groups are walked in first-appearance order and each
                                            // group's rows in Booking_Date order, so list follows
                                            // that order, and filtering keeps it inside each
                                            // bucket.
                                            foreach (var group1 in groupOfParties)
                                            {
                                                foreach (DataRow dr in group1.AsEnumerable())
                                                {

                                                    Parties data = new Parties();

                                                    data.Booking_Date = dr["Booking_Date"].ToString(); data.FirstName = dr["FirstName"].ToString(); data.LastName = dr["LastName"].ToString();
                                                    data.PartyInfo = dr["PartyInfo"].ToString(); data.Code = dr["Code"].ToString(); data.CommonId = dr["CommonId"].ToString();
                                                    data.DriverName = dr["DriverName"].ToString(); data.LOC = dr["LOC"].ToString(); data.PhoneNumber = dr["PhoneNumber"].ToString();
                                                    data.PartyType = dr["PartyType"].ToString(); data.RecordType = dr["RecordType"].ToString(); data.LocTo = dr["LocTo"].ToString();
                                                    data.LocFrom = dr["LocFrom"].ToString(); data.LocFromTo = dr["LocFromTo"].ToString(); data.FromLocationAddress = dr["FromLocationAddress"].ToString();
                                                    data.ToLocationAddress = dr["ToLocationAddress"].ToString(); data.ReserveTime = dr["ReserveTime"].ToString(); data.FromId = Convert.ToInt32(dr["FromId"].ToString());
                                                    // In this branch CommonKeyDriver takes DriverName
                                                    // and CommonKeyTime takes ReserveTime; the
                                                    // ReserveTime branch below fills the same two fields
                                                    // from LocFromTo and DriverName.
                                                    data.ToId = Convert.ToInt32(dr["ToId"].ToString()); data.CommonKeyDriver = dr["DriverName"].ToString(); data.CommonKeyTime = dr["ReserveTime"].ToString();
                                                    data.TripCharge = Convert.ToDouble(dr["TripCharge"]); data.Tax = Convert.ToDouble(dr["Tax"]); data.ServiceFee = Convert.ToDouble(dr["ServiceFee"]);
                                                    data.Gratuiaty = Convert.ToDouble(dr["Gratuiaty"]); data.AddlGratuiaty = Convert.ToDouble(dr["AddlGratuiaty"]); data.TotalCharge = Convert.ToDouble(dr["TotalCharge"]);
                                                    // The total without the additional gratuity is a
                                                    // plain difference of the two columns: TotalCharge
                                                    // 50 and AddlGratuiaty 5 give 45.
                                                    data.TotalChargeWithOutAddlGratuity = (Convert.ToDouble(dr["TotalCharge"])) - (Convert.ToDouble(dr["AddlGratuiaty"]));
                                                    data.Status = Convert.ToInt32(dr["Status"].ToString());
                                                    data.Wait = Convert.ToInt32(dr["Wait"]);
                                                    // An empty QuotedWait is passed as 0, while Wait,
                                                    // PartyTypeId_Fk and TimeWarn must convert to int;
                                                    // Getwaitingcolor produces the colour from these
                                                    // four numbers.
                                                    data.WaitingColor = Getwaitingcolor(Convert.ToInt32(dr["Wait"]), Convert.ToInt32(dr["PartyTypeId_Fk"]), Convert.ToInt32(dr["QuotedWait"].ToString() == "" ? "0" : dr["QuotedWait"].ToString()), Convert.ToInt32(dr["TimeWarn"]));

                                                    // GetMintsToHours receives the raw Wait text, not
                                                    // the converted integer.
                                                    data.WaitHours = GetMintsToHours(dr["Wait"].ToString());

                                                    data.Direction = dr["Direction"].ToString(); data.DriverId = Convert.ToInt32(dr["DriverId_Fk"]);
                                                    // An empty DriverStatus becomes 0 instead of
                                                    // throwing.
                                                    data.DriverStatus = Convert.ToInt32(dr["DriverStatus"].ToString() == "" ? "0" : dr["DriverStatus"].ToString());
                                                    data.PartyId = Convert.ToInt32(dr["PartyId_Pk"]);
                                                    // A stored PaymentOption of 58 is reported as 999;
                                                    // every other value is parsed as it is and must be
                                                    // numeric.
                                                    data.PaymentOption = Convert.ToInt32(dr["PaymentOption"].ToString() == "58" ? "999" : dr["PaymentOption"].ToString());
                                                    data.Size = Convert.ToInt32(dr["Size"]);

                                                    data.ChildCount = Convert.ToInt32(dr["ChildCount"]); data.AdultCount = Convert.ToInt32(dr["AdultCount"]); data.DriverPhone = dr["DriverPhone"].ToString();
                                                    data.Res_Hours = dr["Res_Hours"].ToString(); data.Res_Minutes = dr["Res_Minutes"].ToString(); data.SMSProvider = dr["SMSProvider"].ToString();
                                                    data.PaymentName = dr["Name"].ToString(); data.RoomNumber = dr["RoomNumber"].ToString();
                                                    data.Notes = dr["Notes"].ToString(); data.ExternalNotes = dr["ExternalNotes"].ToString();
                                                    data.PartyTypeId = Convert.ToInt32(dr["PartyTypeId_Fk"]);
                                                    data.AlternatePhone = dr["AlternatePhone"].ToString(); data.PickedupTime = dr["PickedupTime"].ToString();
                                                    // The text "No FlightNumber" is blanked for both
                                                    // arrival and departure flights, which is what the
                                                    // link checks below test.
                                                    data.Reserve_day_format = dr["Reserve_day_format"].ToString(); data.FlightNUmber = dr["FlightNUmber"].ToString() == "No FlightNumber" ? "" : dr["FlightNUmber"].ToString();
                                                    data.Email = dr["Email"].ToString(); data.navurl = dr["navurl"].ToString(); data.navurl2 = dr["navurl2"].ToString(); data.FlightNumberDeparture = dr["FlightNumberDeparture"].ToString() == "No FlightNumber" ? "" : dr["FlightNumberDeparture"].ToString(); 
                                                    if (data.FlightNUmber != "")
                                                    {
                                                        // The pickup link is FlightTrackingUrl, then navurl,
                                                        // a slash, the flight number, and year, month and
                                                        // day query values from Booking_Date. For navurl N
                                                        // and flight F it reads FlightTrackingUrl +
                                                        // "N/F?year=...&month=...&date=...", with a
                                                        // two-digit month and day. Convert.ToDateTime parses
                                                        // with the current culture and throws into the catch
                                                        // on text it cannot read.
                                                        data.PickupAirlineUrl = FlightTrackingUrl + data.navurl + "/" + data.FlightNUmber + "?year=" + Convert.ToDateTime(data.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(data.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(data.Booking_Date).ToString("dd");
                                                    }
                                                    else
                                                    {
                                                        data.PickupAirlineUrl = "";
                                                    }
                                                    if (data.FlightNumberDeparture != "")
                                                    {
                                                        // The departure link follows the same pattern with
                                                        // navurl2 and FlightNumberDeparture, still dated
                                                        // from Booking_Date.
                                                        data.DropoffAirlineUrl = FlightTrackingUrl + data.navurl2 + "/" + data.FlightNumberDeparture + "?year=" + Convert.ToDateTime(data.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(data.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(data.Booking_Date).ToString("dd");
                                                    }
                                                    else
                                                    {
                                                        data.DropoffAirlineUrl = "";
                                                    }
                                                    data.CreatedBy = dr["CreatedBy"].ToString(); data.VIP = dr["VIP"].ToString();
                                                    data.WheelChair = dr["WheelChair"].ToString(); data.BabySeat = dr["BabySeat"].ToString(); data.Pet = dr["Pet"].ToString();
                                                    // ParkingType is true for any non-empty ParkingType
                                                    // text and false for an empty one; the text itself
                                                    // goes to ParkingTypeName below.
                                                    data.ParkingType = Convert.ToBoolean(dr["ParkingType"].ToString() == "" ? 0 : 1);

                                                    data.FromLocLat = dr["FromLocLat"].ToString(); data.FromLocLong = dr["FromLocLong"].ToString(); data.ToLocLat = dr["ToLocLat"].ToString();
                                                    data.ToLocLong = dr["ToLocLong"].ToString(); data.ToLocName = dr["ToLocName"].ToString(); data.FromLocName = dr["FromLocName"].ToString(); data.FromLocPhone = dr["FromLocPhone"].ToString();
                                                    data.ToLocPhone = dr["ToLocPhone"].ToString(); data.FromLocUrl = dr["FromLocUrl"].ToString(); data.ToLocUrl = dr["ToLocUrl"].ToString(); data.FromPickupNote = dr["FromPickupNote"].ToString();
                                                    data.FromDropOffNote = dr["FromDropOffNote"].ToString(); data.ToPickupNote = dr["ToPickupNote"].ToString(); data.ToDropOffNote = dr["ToDropOffNote"].ToString();
                                                    data.ParkingTypeName = dr["ParkingType"].ToString();
                                                    List<IconList> _IconList = new List<IconList>();

                                                    // The icon path is the IconListPath app setting with
                                                    // the Image value appended directly, with no
                                                    // separator added: "icons/" and "a.png" give
                                                    // "icons/a.png".
                                                    string IconListImagePath = WebConfigurationManager.AppSettings["IconListPath"];
                                                    // One icon query runs per party row, keyed by
                                                    // PartyId_Pk.
                                                    DataSet dt2 = dal.GetPartyIconList(Convert.ToInt32(dr["PartyId_Pk"]));

                                                    // IconList is assigned only when the party has
                                                    // icons; with none, the field keeps whatever the
                                                    // Parties object was created with.
                                                    if (dt2.Tables[0].Rows.Count > 0)
                                                    {
                                                        foreach (DataRow dr1 in dt2.Tables[0].Rows)
                                                        {
                                                            IconList _IconModel = new IconList();
                                                            _IconModel.IconList_PK = Convert.ToInt32(dr1["IconList_PK"].ToString());
                                                            _IconModel.IconName = dr1["Name"].ToString();
                                                            _IconModel.Image = IconListImagePath + dr1["Image"].ToString();
                                                            _IconList.Add(_IconModel);
                                                            // The same list instance is assigned on every pass,
                                                            // so after the loop IconList holds all of this
                                                            // party's icons.
                                                            data.IconList = _IconList;
                                                        }
                                                    }

                                                    // PartySMS must convert to a Boolean. A party joins
                                                    // list only after every field above converted
                                                    // without error.
                                                    data.PartySMS = Convert.ToBoolean(dr["PartySMS"]);
                                                    list.Add(data);

                                                    // After each party is added, the whole bucket list
                                                    // is rebuilt from list and pm.LocFromTo is replaced,
                                                    // so only the rebuild after the final row holds
                                                    // every party. For rows on routes A then B, the
                                                    // first pass gives A:[row1] and B:[] and the second
                                                    // gives A:[row1] and B:[row2].
                                                    List<Parties> _Parties = new List<Parties>();
                                                    List<LocationFrom> _List = new List<LocationFrom>();
                                                    string strfromtodate = string.Empty;

                                                    foreach (var ds3 in distinctGroups)
                                                    {

                                                        var _datalocation = new LocationFrom();
                                                        _datalocation.LocFromTo = ds3.Name;

                                                        // A party joins a bucket only on an exact,
                                                        // case-sensitive match between its LocFromTo and the
                                                        // bucket name.
                                                        _Parties = list.Where(j => j.LocFromTo == _datalocation.LocFromTo).ToList();

                                                        AllSize = _Parties.Count();
                                                        AllSizeCount = _Parties.Sum(kk => kk.Size).ToString();
                                                        _datalocation.PartiesList = _Parties;
                                                        _List.Add(_datalocation);

                                                    }
                                                    pm.LocFromTo = _List;

                                                } // End of for loop
                                            }//End of grouping foreach loop


                                        // This call reuses the will-call DataSet variable, so the
                                        // party rows and Table1 are no longer reachable
                                        // afterwards; every read of the outcome row happens before
                                        // this point. The company id and fixed arguments are
                                        // passed, and each row of "table" becomes one
                                        // PartyMessages.
                                        dataSdetForGetAllWillCalls = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                                        foreach (DataRow dr in dataSdetForGetAllWillCalls.Tables["table"].Rows)
                                       {
                                            PartyMessages partyMessage = new PartyMessages();
                                            partyMessage.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                            partyMessage.Message = dr["Message"].ToString();
                                            partyMessage.Code = dr["Code"].ToString();
                                            partyMessage.MessageType = dr["MessageType"].ToString();
                                            partyMessage.Status = dr["Status"].ToString();
                                            partyMessage.ButtonText = dr["ButtonText"].ToString();
                                            partyMessage.TypeId = dr["TypeId"].ToString();
                                            _PartyMessageslist.Add(partyMessage);
                                       }
                                        pm.PartyMessageslist = _PartyMessageslist;

                                        // Counts come from a separate query for this company and
                                        // user. Each row yields three "count(size)" strings, so a
                                        // drop-off count of 3 with size 5 gives MyDropOff "3(5)";
                                        // the pickup size column is read as "mypickupfsize".
                                        ptsms = dal.GetPickupAndDropoffCounts(id, userId);
                                        foreach (DataRow dr in ptsms.Tables["table"].Rows)
                                        {
                                            PartysCounts pc = new PartysCounts();
                                            pc.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"].ToString() + ")";
                                            pc.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                                            pc.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                                            pickupAndDropoffCounts.Add(pc);
                                        }
                                        pm.PickupAndDropoffCounts = pickupAndDropoffCounts;
                                        // PartyAllcounts uses the same "count(size)" form, such as
                                        // "3(7)"; PartySize was set above, so no empty-string
                                        // guard is used here.
                                        pm.PartyAllcounts = PartyCount.ToString() + "(" + PartySize + ")";
                                        response.data = pm;
                                    }
                                }
                                else
                                {
                                    // This 117 reply, like the other empty-result replies, carries
                                    // messages and counts but never sets LocFromTo, so callers get
                                    // no party buckets.
                                    response.ResposeCode = "117"; response.Description = "No WillCall party(s)";
                                    PartyAddress pm1 = new PartyAddress();
                                    List<PartyMessages> _PartyMessageslist = new List<PartyMessages>();
                                    dataSdetForGetAllWillCalls = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                                    foreach (DataRow dr in dataSdetForGetAllWillCalls.Tables["table"].Rows)
                                    {
                                        PartyMessages partyMessage = new PartyMessages();
                                        partyMessage.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                        partyMessage.Message = dr["Message"].ToString();
                                        partyMessage.Code = dr["Code"].ToString();
                                        partyMessage.MessageType = dr["MessageType"].ToString();
                                        partyMessage.Status = dr["Status"].ToString();
                                        partyMessage.ButtonText = dr["ButtonText"].ToString();
                                        partyMessage.TypeId = dr["TypeId"].ToString();
                                        _PartyMessageslist.Add(partyMessage);
                                    }
                                    pm1.PartyMessageslist = _PartyMessageslist;
                                    ptsms = dal.GetPickupAndDropoffCounts(id, userId);
                                    foreach (DataRow dr in ptsms.Tables["table"].Rows)
                                    {
                                        PartysCounts pc = new PartysCounts();
                                        pc.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"].ToString() + ")";
                                        pc.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                                        pc.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                                        pickupAndDropoffCounts.Add(pc);
                                    }
                                    pm1.PickupAndDropoffCounts = pickupAndDropoffCounts;

                                    // PartyCount and PartySize are still at their starting values
                                    // here, so the guard turns the empty PartySize into "0" and
                                    // the text reads "0(0)".
                                    pm1.PartyAllcounts = PartyCount.ToString() + "(" + (PartySize.ToString() == "" ? "0" : PartySize) + ")";
                                    response.data = pm1;
                                }
                            }
                            else
                            {
                                // Reached when the view was dropped because no visibility flag is
                                // set, or when no row passes the combined status and driver
                                // filter.
                                response.ResposeCode = "117"; response.Description = "No WillCall party(s)";
                                PartyAddress pm2 = new PartyAddress();
                                List<PartyMessages> _PartyMessageslist = new List<PartyMessages>();
                                dataSdetForGetAllWillCalls = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                                foreach (DataRow dr in dataSdetForGetAllWillCalls.Tables["table"].Rows)
                                {
                                    PartyMessages partyMessage = new PartyMessages();
                                    partyMessage.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                    partyMessage.Message = dr["Message"].ToString();
                                    partyMessage.Code = dr["Code"].ToString();
                                    partyMessage.MessageType = dr["MessageType"].ToString();
                                    partyMessage.Status = dr["Status"].ToString();
                                    partyMessage.ButtonText = dr["ButtonText"].ToString();
                                    partyMessage.TypeId = dr["TypeId"].ToString();
                                    _PartyMessageslist.Add(partyMessage);
                                }
                                pm2.PartyMessageslist = _PartyMessageslist;
                                ptsms = dal.GetPickupAndDropoffCounts(id, userId);
                                foreach (DataRow dr in ptsms.Tables["table"].Rows)
                                {
                                    PartysCounts pc = new PartysCounts();
                                    pc.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"].ToString() + ")";
                                    pc.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                                    pc.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                                    pickupAndDropoffCounts.Add(pc);
                                }
                                pm2.PickupAndDropoffCounts = pickupAndDropoffCounts;
                                pm2.PartyAllcounts = PartyCount.ToString() + "(" + (PartySize.ToString() == "" ? "0" : PartySize) + ")";
                                response.data = pm2;
                            }

                        }
                        else
                        {
                            // Reached when the will-call query returned no party rows at all; the
                            // company query is skipped on this path.
                            response.ResposeCode = "117"; response.Description = "No WillCall party(s)";
                            PartyAddress pm3 = new PartyAddress();
                            List<PartyMessages> _PartyMessageslist = new List<PartyMessages>();
                            dataSdetForGetAllWillCalls = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                            foreach (DataRow dr in dataSdetForGetAllWillCalls.Tables["table"].Rows)
                            {
                                PartyMessages partyMessage = new PartyMessages();
                                partyMessage.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                partyMessage.Message = dr["Message"].ToString();
                                partyMessage.Code = dr["Code"].ToString();
                                partyMessage.MessageType = dr["MessageType"].ToString();
                                partyMessage.Status = dr["Status"].ToString();
                                partyMessage.ButtonText = dr["ButtonText"].ToString();
                                partyMessage.TypeId = dr["TypeId"].ToString();
                                _PartyMessageslist.Add(partyMessage);
                            }
                            pm3.PartyMessageslist = _PartyMessageslist;
                            ptsms = dal.GetPickupAndDropoffCounts(id, userId);
                            foreach (DataRow dr in ptsms.Tables["table"].Rows)
                            {
                                PartysCounts pc = new PartysCounts();
                                pc.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"].ToString() + ")";
                                pc.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                                pc.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                                pickupAndDropoffCounts.Add(pc);
                            }
                            pm3.PickupAndDropoffCounts = pickupAndDropoffCounts;
                            pm3.PartyAllcounts = PartyCount.ToString() + "(" + (PartySize.ToString() == "" ? "0" : PartySize) + ")";
                            response.data = pm3;
                        }
                    }
                    else
                    {
                        // ReserveTime grouping: the filtering matches the location branch, but
                        // buckets are keyed by the ReserveTime text instead of LocFromTo.
                        if (dataSdetForGetAllWillCalls.Tables[0].Rows.Count > 0)
                        {
                            // As above, the company query must return at least one row or Rows[0]
                            // throws into the catch.
                            var getcompanymaster = dal.GetCompanymaster(id);

                            var dt = new DataTable(); dt = getcompanymaster.Tables[0];

                            var gmapsetting = dt.Rows[0]["GMapSetting"];

                            DataView view = dataSdetForGetAllWillCalls.Tables[0].DefaultView;
                            if (view != null) view.RowFilter = "Status=4";


                            // This flag-to-filter mapping duplicates the one in the location
                            // branch, so both copies must change together for the two settings to
                            // return the same parties.
                            if (_seeAssigned == false && _seeUnassigned == false && _seeOthers == false)//Nothing Checked
                            {
                                view = null;
                            }
                            else if (_seeAssigned == false && _seeUnassigned == false && _seeOthers == true)//Only SeeOtherDriverParties Checked
                            {
                                view.RowFilter = "DriverId_Fk<>" + userId + " and DriverId_Fk<>-1";
                            }
                            else if (_seeAssigned == false && _seeUnassigned == true && _seeOthers == false)//Only SeeUnassignedParties Checked
                            {
                                view.RowFilter = "DriverId_Fk=-1";
                            }
                            else if (_seeAssigned == false && _seeUnassigned == true && _seeOthers == true)//Only SeeUnassignedParties and SeeOtherDriverParties Checked
                            {
                                view.RowFilter = "DriverId_Fk<>" + userId;
                            }
                            else if (_seeAssigned == true && _seeUnassigned == false && _seeOthers == false)//Only SeeAssignedParties Checked
                            {
                                view.RowFilter = "DriverId_Fk=" + userId;
                            }
                            else if (_seeAssigned == true && _seeUnassigned == false && _seeOthers == true)//Only SeeAssignedParties and SeeOtherDriverParties Checked
                            {
                                view.RowFilter = "DriverId_Fk<>-1";
                            }
                            else if (_seeAssigned == true && _seeUnassigned == true && _seeOthers == false)//Only SeeAssignedParties and SeeUnassignedParties Checked
                            {
                                view.RowFilter = "DriverId_Fk=" + userId + " or DriverId_Fk=" + -1;
                            }
                            // As in the location branch, the driver condition and Status=4 are
                            // combined through AppendRowFilter before the rows are copied out.
                            if (view != null) view.RowFilter = AppendRowFilter(view.RowFilter, "Status=4");
                            if (view != null)
                            {
                                datasdSet.Tables.Add(view.ToTable());
                            }
                            if (view != null && datasdSet.Tables[0].Rows.Count > 0)
                            {
                                var dt1 = new DataTable(); dt1 = datasdSet.Tables[0];

                                // Rows are grouped by ReserveTime and each group is ordered by the
                                // raw Booking_Date value; groups keep first-appearance order.
                                var groupOfParties = dt1.AsEnumerable()
                                .GroupBy(r => new { Col1 = r["ReserveTime"] })
                                .Select(g => g.OrderBy(r => r["Booking_Date"])).ToList();

                                if (groupOfParties.Count > 0)
                                {
                                    // PartyCount and PartySize are computed as in the location
                                    // branch, with the same need for a non-null int Size in every
                                    // row.
                                    PartyCount = datasdSet.Tables[0].Rows.Count;
                                    PartySize = dt1.AsEnumerable().Sum(k => k.Field<int>("Size")).ToString();

                                    string respcode1 = dataSdetForGetAllWillCalls.Tables["Table1"].Rows[rowIndex]["respcode"].ToString();
                                    string description1 = dataSdetForGetAllWillCalls.Tables["Table1"].Rows[rowIndex]["description"].ToString();

                                    response.ResposeCode = respcode1;
                                    response.Description = description1;

                                    // Buckets are the distinct ReserveTime strings sorted as text,
                                    // not as times, so "10:00" sorts before "9:00" unless the
                                    // stored format makes the two orders agree.
                                    var distinctGroups = datasdSet.Tables[0].AsEnumerable().Select(dataRow => new { Time = dataRow.Field<string>("ReserveTime") }).OrderBy(jj => jj.Time).Distinct().ToList();


                                    if (respcode1 == "1")
                                    {
                                        // The conversion below mirrors the location branch field
                                        // for field, apart from the two common keys.
                                        List<Parties> list = new List<Parties>();
                                        PartyAddress pm = new PartyAddress();
                                        List<PartyMessages> _PartyMessageslist = new List<PartyMessages>();


                                            foreach (var group1 in groupOfParties)
                                            {
                                                foreach (DataRow dr in group1.AsEnumerable())
                                                {

                                                    Parties data = new Parties();

                                                    data.Booking_Date = dr["Booking_Date"].ToString(); data.FirstName = dr["FirstName"].ToString(); data.LastName = dr["LastName"].ToString();
                                                    data.PartyInfo = dr["PartyInfo"].ToString(); data.Code = dr["Code"].ToString(); data.CommonId = dr["CommonId"].ToString();
                                                    data.DriverName = dr["DriverName"].ToString(); data.LOC = dr["LOC"].ToString(); data.PhoneNumber = dr["PhoneNumber"].ToString();
                                                    data.PartyType = dr["PartyType"].ToString(); data.RecordType = dr["RecordType"].ToString(); data.LocTo = dr["LocTo"].ToString();
                                                    data.LocFrom = dr["LocFrom"].ToString(); data.LocFromTo = dr["LocFromTo"].ToString(); data.FromLocationAddress = dr["FromLocationAddress"].ToString();
                                                    data.ToLocationAddress = dr["ToLocationAddress"].ToString(); data.ReserveTime = dr["ReserveTime"].ToString(); data.FromId = Convert.ToInt32(dr["FromId"].ToString());
                                                    // Here CommonKeyDriver receives LocFromTo and
                                                    // CommonKeyTime receives DriverName, unlike the
                                                    // location branch.
                                                    data.ToId = Convert.ToInt32(dr["ToId"].ToString()); data.CommonKeyDriver = dr["LocFromTo"].ToString(); data.CommonKeyTime = dr["DriverName"].ToString();
                                                    data.TripCharge = Convert.ToDouble(dr["TripCharge"]); data.Tax = Convert.ToDouble(dr["Tax"]); data.ServiceFee = Convert.ToDouble(dr["ServiceFee"]);
                                                    data.Gratuiaty = Convert.ToDouble(dr["Gratuiaty"]); data.AddlGratuiaty = Convert.ToDouble(dr["AddlGratuiaty"]); data.TotalCharge = Convert.ToDouble(dr["TotalCharge"]);
                                                    data.TotalChargeWithOutAddlGratuity = (Convert.ToDouble(dr["TotalCharge"])) - (Convert.ToDouble(dr["AddlGratuiaty"]));
                                                    data.Status = Convert.ToInt32(dr["Status"].ToString());
                                                    data.Wait = Convert.ToInt32(dr["Wait"]);
                                                    // The waiting colour uses the same inputs as the
                                                    // location branch, with an empty QuotedWait passed
                                                    // as 0.
                                                    data.WaitingColor = Getwaitingcolor(Convert.ToInt32(dr["Wait"]), Convert.ToInt32(dr["PartyTypeId_Fk"]), Convert.ToInt32(dr["QuotedWait"].ToString() == "" ? "0" : dr["QuotedWait"].ToString()), Convert.ToInt32(dr["TimeWarn"]));

                                                    data.WaitHours = GetMintsToHours(dr["Wait"].ToString());

                                                    data.Direction = dr["Direction"].ToString(); data.DriverId = Convert.ToInt32(dr["DriverId_Fk"]);
                                                    data.DriverStatus = Convert.ToInt32(dr["DriverStatus"].ToString() == "" ? "0" : dr["DriverStatus"].ToString());
                                                    data.PartyId = Convert.ToInt32(dr["PartyId_Pk"]);
                                                    // The 58-to-999 remapping of PaymentOption applies
                                                    // here too.
                                                    data.PaymentOption = Convert.ToInt32(dr["PaymentOption"].ToString() == "58" ? "999" : dr["PaymentOption"].ToString());
                                                    data.Size = Convert.ToInt32(dr["Size"]);
                                                    data.ChildCount = Convert.ToInt32(dr["ChildCount"]); data.AdultCount = Convert.ToInt32(dr["AdultCount"]); data.DriverPhone = dr["DriverPhone"].ToString();
                                                    data.Res_Hours = dr["Res_Hours"].ToString(); data.Res_Minutes = dr["Res_Minutes"].ToString(); data.SMSProvider = dr["SMSProvider"].ToString();
                                                    data.PaymentName = dr["Name"].ToString(); data.RoomNumber = dr["RoomNumber"].ToString();
                                                    data.Notes = dr["Notes"].ToString(); data.ExternalNotes = dr["ExternalNotes"].ToString(); data.PartyTypeId = Convert.ToInt32(dr["PartyTypeId_Fk"]);
                                                    data.AlternatePhone = dr["AlternatePhone"].ToString(); data.PickedupTime = dr["PickedupTime"].ToString();
                                                    data.Reserve_day_format = dr["Reserve_day_format"].ToString(); data.FlightNUmber = dr["FlightNUmber"].ToString() == "No FlightNumber" ? "" : dr["FlightNUmber"].ToString();
                                                    data.Email = dr["Email"].ToString(); data.navurl = dr["navurl"].ToString(); data.navurl2 = dr["navurl2"].ToString(); data.FlightNumberDeparture = dr["FlightNumberDeparture"].ToString() == "No FlightNumber" ? "" : dr["FlightNumberDeparture"].ToString(); 
                                                    if (data.FlightNUmber != "")
                                                    {
                                                        // Flight links are built exactly as in the location
                                                        // branch, from navurl or navurl2 and the
                                                        // Booking_Date parts.
                                                        data.PickupAirlineUrl = FlightTrackingUrl + data.navurl + "/" + data.FlightNUmber + "?year=" + Convert.ToDateTime(data.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(data.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(data.Booking_Date).ToString("dd");
                                                    }
                                                    else
                                                    {
                                                        data.PickupAirlineUrl = "";
                                                    }
                                                    if (data.FlightNumberDeparture != "")
                                                    {
                                                        data.DropoffAirlineUrl = FlightTrackingUrl + data.navurl2 + "/" + data.FlightNumberDeparture + "?year=" + Convert.ToDateTime(data.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(data.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(data.Booking_Date).ToString("dd");
                                                    }
                                                    else
                                                    {
                                                        data.DropoffAirlineUrl = "";
                                                    }
                                                    data.CreatedBy = dr["CreatedBy"].ToString(); data.VIP = dr["VIP"].ToString();
                                                    data.WheelChair = dr["WheelChair"].ToString(); data.BabySeat = dr["BabySeat"].ToString(); data.Pet = dr["Pet"].ToString();
                                                    data.ParkingType = Convert.ToBoolean(dr["ParkingType"].ToString() == "" ? 0 : 1);

                                                    data.FromLocLat = dr["FromLocLat"].ToString(); data.FromLocLong = dr["FromLocLong"].ToString(); data.ToLocLat = dr["ToLocLat"].ToString();
                                                    data.ToLocLong = dr["ToLocLong"].ToString(); data.ToLocName = dr["ToLocName"].ToString(); data.FromLocName = dr["FromLocName"].ToString(); data.FromLocPhone = dr["FromLocPhone"].ToString();
                                                    data.ToLocPhone = dr["ToLocPhone"].ToString(); data.FromLocUrl = dr["FromLocUrl"].ToString(); data.ToLocUrl = dr["ToLocUrl"].ToString(); data.FromPickupNote = dr["FromPickupNote"].ToString();
                                                    data.FromDropOffNote = dr["FromDropOffNote"].ToString(); data.ToPickupNote = dr["ToPickupNote"].ToString(); data.ToDropOffNote = dr["ToDropOffNote"].ToString();
                                                    data.ParkingTypeName = dr["ParkingType"].ToString();

                                                    List<IconList> _IconList = new List<IconList>();

                                                    string IconListImagePath = WebConfigurationManager.AppSettings["IconListPath"];
                                                    // Icons load with one query per party, and the
                                                    // IconListPath setting is prefixed to each image.
                                                    DataSet dt2 = dal.GetPartyIconList(Convert.ToInt32(dr["PartyId_Pk"]));

                                                    if (dt2.Tables[0].Rows.Count > 0)
                                                    {
                                                        foreach (DataRow dr1 in dt2.Tables[0].Rows)
                                                        {
                                                            IconList _IconModel = new IconList();
                                                            _IconModel.IconList_PK = Convert.ToInt32(dr1["IconList_PK"].ToString());
                                                            _IconModel.IconName = dr1["Name"].ToString();
                                                            _IconModel.Image = IconListImagePath + dr1["Image"].ToString();
                                                            _IconList.Add(_IconModel);
                                                            data.IconList = _IconList;
                                                        }
                                                    }
                                                    data.PartySMS = Convert.ToBoolean(dr["PartySMS"]);
                                                    list.Add(data);

                                                    // The bucket list is rebuilt after each party as in
                                                    // the location branch; the bucket's LocFromTo
                                                    // property carries the ReserveTime value in this
                                                    // branch.
                                                    List<Parties> _Parties = new List<Parties>();
                                                    List<LocationFrom> _List = new List<LocationFrom>();
                                                    string strfromtodate = string.Empty;

                                                    foreach (var ds in distinctGroups)
                                                    {

                                                        var _datalocation = new LocationFrom();
                                                        _datalocation.LocFromTo = ds.Time;

                                                        // A party joins a bucket when its ReserveTime string
                                                        // exactly equals the bucket's time.
                                                        _Parties = list.Where(j => j.ReserveTime == _datalocation.LocFromTo).ToList();

                                                        AllSize = _Parties.Count();
                                                        AllSizeCount = _Parties.Sum(kk => kk.Size).ToString();
                                                        _datalocation.PartiesList = _Parties;
                                                        _List.Add(_datalocation);

                                                    }
                                                    pm.LocFromTo = _List;

                                                }
                                            }// End of for loop

                                        // Messages and counts are loaded after all parties,
                                        // overwriting the will-call DataSet variable as in the
                                        // location branch.
                                        dataSdetForGetAllWillCalls = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                                        foreach (DataRow dr in dataSdetForGetAllWillCalls.Tables["table"].Rows)
                                        {
                                            PartyMessages partyMessage = new PartyMessages();
                                            partyMessage.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                            partyMessage.Message = dr["Message"].ToString();
                                            partyMessage.Code = dr["Code"].ToString();
                                            partyMessage.MessageType = dr["MessageType"].ToString();
                                            partyMessage.Status = dr["Status"].ToString();
                                            partyMessage.ButtonText = dr["ButtonText"].ToString();
                                            partyMessage.TypeId = dr["TypeId"].ToString();
                                            _PartyMessageslist.Add(partyMessage);
                                        }
                                       
                                        pm.PartyMessageslist = _PartyMessageslist;

                                        ptsms = dal.GetPickupAndDropoffCounts(id, userId);
                                        foreach (DataRow dr in ptsms.Tables["table"].Rows)
                                        {
                                            PartysCounts pc = new PartysCounts();
                                            pc.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"].ToString() + ")";
                                            pc.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                                            pc.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                                            pickupAndDropoffCounts.Add(pc);
                                        }
                                        pm.PickupAndDropoffCounts = pickupAndDropoffCounts;
                                        // The filtered totals are reported as "count(size)", for
                                        // example "4(9)" for four parties totalling size 9.
                                        pm.PartyAllcounts = PartyCount.ToString() + "(" + PartySize + ")";
                                        response.data = pm;
                                    }
                                }
                                else
                                {
                                    // The empty-result replies in this branch are built the same
                                    // way as those in the location branch.
                                    response.ResposeCode = "117"; response.Description = "No WillCall party(s)";
                                    PartyAddress pm1 = new PartyAddress();
                                    List<PartyMessages> _PartyMessageslist = new List<PartyMessages>();
                                    dataSdetForGetAllWillCalls = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                                    foreach (DataRow dr in dataSdetForGetAllWillCalls.Tables["table"].Rows)
                                    {
                                        PartyMessages partyMessage = new PartyMessages();
                                        partyMessage.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                        partyMessage.Message = dr["Message"].ToString();
                                        partyMessage.Code = dr["Code"].ToString();
                                        partyMessage.MessageType = dr["MessageType"].ToString();
                                        partyMessage.Status = dr["Status"].ToString();
                                        partyMessage.ButtonText = dr["ButtonText"].ToString();
                                        partyMessage.TypeId = dr["TypeId"].ToString();
                                        _PartyMessageslist.Add(partyMessage);
                                    }
                                    pm1.PartyMessageslist = _PartyMessageslist;
                                    ptsms = dal.GetPickupAndDropoffCounts(id, userId);
                                    foreach (DataRow dr in ptsms.Tables["table"].Rows)
                                    {
                                        PartysCounts pc = new PartysCounts();
                                        pc.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"].ToString() + ")";
                                        pc.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                                        pc.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                                        pickupAndDropoffCounts.Add(pc);
                                    }
                                    pm1.PickupAndDropoffCounts = pickupAndDropoffCounts;
                                    pm1.PartyAllcounts = PartyCount.ToString() + "(" + (PartySize.ToString() == "" ? "0" : PartySize) + ")";
                                    response.data = pm1;
                                }
                            }
                            else
                            {
                                // Reached when no flag allows any party or when the filters leave
                                // no rows.
                                response.ResposeCode = "117"; response.Description = "No WillCall party(s)";
                                PartyAddress pm2 = new PartyAddress();
                                List<PartyMessages> _PartyMessageslist = new List<PartyMessages>();
                                dataSdetForGetAllWillCalls = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                                foreach (DataRow dr in dataSdetForGetAllWillCalls.Tables["table"].Rows)
                                {
                                    PartyMessages partyMessage = new PartyMessages();
                                    partyMessage.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                    partyMessage.Message = dr["Message"].ToString();
                                    partyMessage.Code = dr["Code"].ToString();
                                    partyMessage.MessageType = dr["MessageType"].ToString();
                                    partyMessage.Status = dr["Status"].ToString();
                                    partyMessage.ButtonText = dr["ButtonText"].ToString();
                                    partyMessage.TypeId = dr["TypeId"].ToString();
                                    _PartyMessageslist.Add(partyMessage);
                                }
                                pm2.PartyMessageslist = _PartyMessageslist;
                                ptsms = dal.GetPickupAndDropoffCounts(id, userId);
                                foreach (DataRow dr in ptsms.Tables["table"].Rows)
                                {
                                    PartysCounts pc = new PartysCounts();
                                    pc.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"].ToString() + ")";
                                    pc.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                                    pc.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                                    pickupAndDropoffCounts.Add(pc);
                                }
                                pm2.PickupAndDropoffCounts = pickupAndDropoffCounts;
                                 pm2.PartyAllcounts = PartyCount.ToString() + "(" + (PartySize.ToString() == "" ? "0" : PartySize) + ")";
                                response.data = pm2;
                            }
                        }
                        else
                        {
                            // Reached when the will-call query returned no party rows.
                            response.ResposeCode = "117"; response.Description = "No WillCall party(s)";
                            PartyAddress pm3 = new PartyAddress();
                            List<PartyMessages> _PartyMessageslist = new List<PartyMessages>();
                            dataSdetForGetAllWillCalls = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                            foreach (DataRow dr in dataSdetForGetAllWillCalls.Tables["table"].Rows)
                            {
                                PartyMessages partyMessage = new PartyMessages();
                                partyMessage.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                partyMessage.Message = dr["Message"].ToString();
                                partyMessage.Code = dr["Code"].ToString();
                                partyMessage.MessageType = dr["MessageType"].ToString();
                                partyMessage.Status = dr["Status"].ToString();
                                partyMessage.ButtonText = dr["ButtonText"].ToString();
                                partyMessage.TypeId = dr["TypeId"].ToString();
                                _PartyMessageslist.Add(partyMessage);
                            }
                            pm3.PartyMessageslist = _PartyMessageslist;
                            ptsms = dal.GetPickupAndDropoffCounts(id, userId);
                            foreach (DataRow dr in ptsms.Tables["table"].Rows)
                            {
                                PartysCounts pc = new PartysCounts();
                                pc.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"].ToString() + ")";
                                pc.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                                pc.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                                pickupAndDropoffCounts.Add(pc);
                            }
                            pm3.PickupAndDropoffCounts = pickupAndDropoffCounts;
                            pm3.PartyAllcounts = PartyCount.ToString() + "(" + (PartySize.ToString() == "" ? "0" : PartySize) + ")";
                            response.data = pm3;
                        }
                    }

                }
                else
                {
                    // An outcome other than "1" is passed through unchanged, with no data,
                    // messages or counts attached.
                    response.ResposeCode = respcode; response.Description = description;
                }

            }
            catch (Exception ex)
            {
                // An exception from parsing, conversion or any data-layer call is logged with the
                // method and class name. The error XML goes only into Exp, and the response is
                // returned with whatever fields were set before the failure.
                ExceptionBAL.Exception(ex, StrMethodName, ClassName); Exp = Helper.ErrorXml(ex.Message, ClassName);
            }
            return response;
        }





    }
}

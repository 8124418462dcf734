/*
 * Builds the list of completed trips for one company, one day and one user. It reads the user's
 * rule flags, loads that day's pickups, keeps the status 6 rows whose driver the flags allow, and
 * turns each row into a Parties record. Rows are grouped by ReserveTime for per-time count and
 * size labels, and are also regrouped by the ReserveTime and LocFromTo pair into LocationsFroms
 * entries. Every path past the response-code check attaches the company's button messages and the
 * user's pickup, drop-off and map counts, and returns code 117 when no rows are left. A response
 * code other than 1 is passed through, and any exception gives an empty PartiesResults.
 */
using ShuttleQDAL;
using ShuttleQEntities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Data;
using System.Web.Configuration;

namespace DalsaNo
{
    public partial class GetAllAssignmentsBal
    {

        /// <summary>
        /// The id selects the company and feeds every data call. The date is used as both the start
        /// and the end of the pickup query, and key is passed through to that query. The deviceType
        /// and setting parameters are not read in this body.
        /// </summary>
        public PartiesResults MyCompletedPartiesByTimeOne(int id, string userId, string date, string deviceType, string setting, string key)
        {
            // methodName and className are only used when the catch block logs an exception.
            var methodName = MethodBase.GetCurrentMethod().Name.Trim();
            var className = this.ToString();
            var msg = this.ToString();
            var desc = this.ToString();
            var strData = string.Empty;
            // AllCounts and Allsize hold the totals over all filtered rows and stay 0 and empty on
            // the no-data paths. That is why those paths turn an empty Allsize into "0".
            var counts = 0;
            var AllCounts = 0;
            var size = string.Empty;
            var Allsize = string.Empty;

            DataSet ds = new DataSet();
            DataSet dsC = new DataSet();
            DataSet dsC1 = new DataSet();
            DataSet dsu = new DataSet();
            DataSet dscounts = new DataSet();
            // Declared once at method level. Whichever branch runs appends the count rows here and
            // attaches the list to the response.
            List<PartysCounts> PartyCounts = new List<PartysCounts>();
            PartiesResults response = new PartiesResults();
            int index = 0;
            string cmtime = "";
            // Each flag stays false unless the user's rule rows grant it. So a user with no rule
            // rows sees nothing, and the response takes the code 117 path.
            bool seeAssigned = false;
            bool seeUnassigned = false;
            bool seeOthers = false;
            bool isDirectDropOff = false;
            bool remove = false;
            bool edit = false;

            try
            {
                // Convert.ToInt32 throws on a userId that is not numeric, and the catch then
                // returns an empty response.
                dsu = Userdal.GetUserRuleAccess(Convert.ToInt32(userId));
                if (dsu != null)
                {
                    // The rules are matched one row at a time. If the same rule appears twice, the
                    // later row wins. Rule ids that match none of the six branches are ignored.
                    foreach (DataRow dr in dsu.Tables[0].Rows)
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
                        else if (Convert.ToInt32(dr["RuleId_Fk"]) == (int)UserRules.IsDirectDropOff) //Direct Dropoff
                        {
                            isDirectDropOff = Convert.ToBoolean(dr["Access"]);
                        }
                        else if (Convert.ToInt32(dr["RuleId_Fk"]) == (int)UserRules.Remove)
                        {
                            remove = Convert.ToBoolean(dr["Access"]);
                        }
                        else if (Convert.ToInt32(dr["RuleId_Fk"]) == (int)UserRules.Edit)
                        {
                            edit = Convert.ToBoolean(dr["Access"]);
                        }
                    }
                }

                // The same date is passed as both bounds, so the query covers a single day. Table1
                // carries the status row, and Tables[0] carries the pickups.
                ds = dal.CompletedCancelAllPickupsBetweenDates(id, date, date, key);
                // Reads the first row of Table1. If that table or row is absent, the lookup throws
                // and the method returns the empty response from the catch.
                var respcode = ds.Tables["Table1"].Rows[index]["respcode"].ToString();
                var description = ds.Tables["Table1"].Rows[index]["description"].ToString();
                if (respcode == "1")
                {
                    // Reads the first row of the company master table. A company with no row makes
                    // Rows[0] throw, which ends in the catch.
                    DataSet dscompany = dal.GetCompanymaster(id);
                    DataTable dt = new DataTable();
                    dt = dscompany.Tables[0];
                    var GMapSetting = dt.Rows[0]["GMapSetting"];
                    // An empty pickup table skips all filtering and goes to the code 117 branch at
                    // the end.
                    if (ds.Tables[0].Rows.Count > 0)
                    {

                        //filter data 
                        DataView view_1 = ds.Tables[0].DefaultView;
                        if (view_1 != null)
                            view_1.RowFilter = "Status=6"; //only completed parties

                        // Each branch below replaces the Status=6 filter with a driver filter.
                        // DriverId_Fk -1 stands for unassigned trips, and userId is the current
                        // driver. For example, userId 42 with only seeOthers set gives
                        // "DriverId_Fk<>42 and DriverId_Fk<>-1". With all three flags false the
                        // view is dropped, so the code 117 branch runs.
                        if (!seeAssigned && !seeUnassigned && !seeOthers)
                        {
                            // Setting the view to null short-circuits the checks at the later null
                            // tests, so nothing is copied into dsC1 and dsC1.Tables[0] is never
                            // read.
                            view_1 = null;
                        }
                        else if (!seeAssigned && !seeUnassigned && seeOthers)
                        {
                            view_1.RowFilter = "DriverId_Fk<>" + userId + " and DriverId_Fk<>-1";
                        }
                        else if (!seeAssigned && seeUnassigned && !seeOthers)
                        {
                            view_1.RowFilter = "DriverId_Fk=-1";
                        }
                        else if (!seeAssigned && seeUnassigned && seeOthers)
                        {
                            view_1.RowFilter = "DriverId_Fk<>" + userId;
                        }
                        else if (seeAssigned && !seeUnassigned && !seeOthers)
                        {
                            view_1.RowFilter = "DriverId_Fk=" + userId;
                        }
                        else if (seeAssigned && !seeUnassigned && seeOthers)
                        {
                            view_1.RowFilter = "DriverId_Fk<>-1";
                        }
                        else if (seeAssigned && seeUnassigned && !seeOthers)
                        {
                            // The -1 is concatenated as text. For example, userId 42 gives
                            // "DriverId_Fk=42 or DriverId_Fk=-1".
                            view_1.RowFilter = "DriverId_Fk=" + userId + " or DriverId_Fk=" + -1;
                        }
                        // The driver filters above overwrote Status=6, so the completed-status
                        // condition is added back here. When all three flags are true, no branch
                        // ran, and the filter going in is still "Status=6".
                        if (view_1 != null) view_1.RowFilter = AppendRowFilter(view_1.RowFilter, "Status=6");
                        if (view_1 != null)
                        {
                            // Sorting before ToTable fixes the row order of dsC1. The later
                            // groups, and the first-seen order of LocList, follow Booking_Date
                            // ascending.
                            view_1.Sort = "Booking_Date ASC";
                            // ToTable copies only the filtered and sorted rows, and this is the
                            // only table added to dsC1. That is why later code reads
                            // dsC1.Tables[0].
                            dsC1.Tables.Add(view_1.ToTable());
                        }
                        if (view_1 != null && dsC1.Tables[0].Rows.Count > 0)
                        {
                            DataTable dtt = new DataTable();
                            dtt = dsC1.Tables[0];
                            // Groups the rows by their ReserveTime value and orders each group by
                            // Booking_Date. Each group later yields one shared Counts label for
                            // all of its parties.
                            var rdata = dtt.AsEnumerable().GroupBy(r => new { Col1 = r["ReserveTime"] }).Select(g => g.OrderBy(r => r["Booking_Date"])).ToList();
                            if (rdata.Count() > 0)
                            {
                                AllCounts = dsC1.Tables[0].Rows.Count;
                                // Field<int> throws on a DBNull Size. The catch below then returns
                                // an empty response.
                                Allsize = dtt.AsEnumerable().Sum(k => k.Field<int>("Size")).ToString();

                                // Reads the same Table1 row as respcode above, so on this path the
                                // value is "1" and the inner check passes.
                                var resposecode = ds.Tables["Table1"].Rows[index]["respcode"].ToString();
                                var description1 = ds.Tables["Table1"].Rows[index]["description"].ToString();
                                response.ResposeCode = resposecode;
                                response.Description = description1;

                                // Lists the distinct ReserveTime and LocFromTo pairs in first-seen
                                // order. Anonymous types compare by value, so Distinct removes
                                // repeated pairs.
                                var LocList = dsC1.Tables[0].AsEnumerable().Select(dataRow => new { Time = dataRow.Field<string>("ReserveTime"), Name = dataRow.Field<string>("LocFromTo") }).Distinct().ToList();


                                if (resposecode == "1")
                                {
                                    List<Parties> listparties = new List<Parties>();
                                    FinalData mainpartydata = new FinalData();
                                    List<PartyMessages> lstMsgs = new List<PartyMessages>();
                                    // Outer loop is one ReserveTime group, inner loop is one row
                                    // of that group. listparties collects every party across all
                                    // groups.
                                    foreach (var list in rdata)
                                    {
                                        // size1 and count describe the whole group, not one row.
                                        // They feed the Counts label that every party of the group
                                        // shares.
                                        var size1 = list.AsEnumerable().Sum(r => r.Field<int>("Size"));
                                        var count = list.AsEnumerable().Count();
                                        foreach (var item in list.AsEnumerable())
                                        {
                                            Parties party = new Parties();
                                            var iconList = new List<IconList>();
                                            party.Booking_Date = item["Booking_Date"].ToString();
                                            party.FirstName = item["FirstName"].ToString();
                                            party.LastName = item["LastName"].ToString();
                                            party.PartyInfo = item["PartyInfo"].ToString();
                                            party.Code = item["Code"].ToString();
                                            party.DriverName = item["DriverName"].ToString();
                                            // For example, a group at "10:00" with 3 rows whose
                                            // sizes add up to 7 gives "10:00 3(7)".
                                            party.Counts = item["ReserveTime"].ToString() + " " + count.ToString() + "(" + size1.ToString() + ")";
                                            party.CommonKeyDriver = item["LocFromTo"].ToString();
                                            party.CommonKeyTime = item["DriverName"].ToString();
                                            party.LOC = item["LOC"].ToString();
                                            party.PhoneNumber = item["PhoneNumber"].ToString();
                                            party.PartyType = item["PartyType"].ToString();
                                            party.RecordType = item["RecordType"].ToString();
                                            party.RecordType = item["RecordType"].ToString();
                                            party.LocTo = item["LocTo"].ToString();
                                            party.LocFrom = item["LocFrom"].ToString();
                                            party.LocFromTo = item["LocFromTo"].ToString();
                                            party.FromLocationAddress = item["FromLocationAddress"].ToString();
                                            party.ToLocationAddress = item["ToLocationAddress"].ToString();
                                            party.ReserveTime = item["ReserveTime"].ToString();
                                            // These conversions have no empty guard. A DBNull in
                                            // TripCharge, Tax, ServiceFee, Gratuiaty or
                                            // TotalCharge throws, and the method falls into the
                                            // catch.
                                            party.TripCharge = Convert.ToDouble(item["TripCharge"]);
                                            party.Tax = Convert.ToDouble(item["Tax"]);
                                            party.ServiceFee = Convert.ToDouble(item["ServiceFee"]);
                                            party.Gratuiaty = Convert.ToDouble(item["Gratuiaty"]);
                                            // DBNull renders as an empty string, so this guard
                                            // maps both a missing and an empty additional gratuity
                                            // to 0.
                                            party.AddlGratuiaty = Convert.ToDouble(item["AddlGratuiaty"].ToString() == "" ? "0" : item["AddlGratuiaty"].ToString());
                                            party.TotalCharge = Convert.ToDouble(item["TotalCharge"]);
                                            // This uses the AddlGratuiaty value read with the
                                            // empty-string guard above. For
                                            // example, TotalCharge 50 and AddlGratuiaty 5 give 45.
                                            party.TotalChargeWithOutAddlGratuity = party.TotalCharge - party.AddlGratuiaty;
                                            party.Status = Convert.ToInt32(item["Status"].ToString());
                                            party.Wait = Convert.ToInt32(item["Wait"]);
                                            // QuotedWait gets the same empty-to-0 guard. Wait,
                                            // PartyTypeId_Fk and TimeWarn must hold numbers, or
                                            // Convert.ToInt32 throws.
                                            party.WaitingColor = Getwaitingcolor(Convert.ToInt32(item["Wait"]), Convert.ToInt32(item["PartyTypeId_Fk"]), Convert.ToInt32(item["QuotedWait"].ToString() == "" ? "0" : item["QuotedWait"].ToString()), Convert.ToInt32(item["TimeWarn"]));
                                            party.WaitHours = GetMintsToHours(item["Wait"].ToString());
                                            party.Direction = item["Direction"].ToString();
                                            party.DriverId = Convert.ToInt32(item["DriverId_Fk"]);
                                            // A missing driver status becomes 0 instead of
                                            // throwing.
                                            party.DriverStatus = Convert.ToInt32(item["DriverStatus"].ToString() == "" ? "0" : item["DriverStatus"].ToString());
                                            party.PartyId = Convert.ToInt32(item["PartyId_Pk"]);
                                            party.PaymentOption = Convert.ToInt32(item["PaymentOption"]);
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
                                            // The text "No FlightNumber" is turned into an empty
                                            // string. The URL blocks below then treat it the same
                                            // as no flight.
                                            party.FlightNUmber = item["FlightNUmber"].ToString() == "No FlightNumber" ? "" : item["FlightNUmber"].ToString();
                                            party.Email = item["Email"].ToString();
                                            party.navurl = item["navurl"].ToString();
                                            party.navurl2 = item["navurl2"].ToString();
                                            party.FlightNumberDeparture = item["FlightNumberDeparture"].ToString() == "No FlightNumber" ? "" : item["FlightNumberDeparture"].ToString();

                                            // The tracking link adds the year as four digits and
                                            // the month and day as two digits each, all taken from
                                            // Booking_Date. Convert.ToDateTime parses with the
                                            // current culture, so a Booking_Date that does not
                                            // parse throws and lands in the catch.
                                            if (party.FlightNUmber != "")
                                            {
                                                party.PickupAirlineUrl = FlightTrackingUrl + party.navurl + "/" + party.FlightNUmber
                                                    + "?year=" + Convert.ToDateTime(party.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(party.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(party.Booking_Date).ToString("dd");
                                            }
                                            else { party.PickupAirlineUrl = ""; }

                                            // Built the same way as the pickup link, but with
                                            // navurl2 and the departure flight number. The date
                                            // still comes from Booking_Date.
                                            if (party.FlightNumberDeparture != "")
                                            {
                                                party.DropoffAirlineUrl = FlightTrackingUrl + party.navurl2 + "/" + party.FlightNumberDeparture
                                                    + "?year=" + Convert.ToDateTime(party.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(party.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(party.Booking_Date).ToString("dd");
                                            }
                                            else { party.DropoffAirlineUrl = ""; }

                                            party.VIP = item["VIP"].ToString();
                                            party.WheelChair = item["WheelChair"].ToString();
                                            party.BabySeat = item["BabySeat"].ToString();
                                            party.Pet = item["Pet"].ToString();
                                            party.CreatedBy = item["CreatedBy"].ToString();
                                            // True whenever ParkingType has any text, including
                                            // DBNull rendered as an empty string, which gives
                                            // false. The raw text is also kept in ParkingTypeName.
                                            party.ParkingType = (item["ParkingType"].ToString() == "" ? false : true);
                                            party.ParkingTypeName = item["ParkingType"].ToString();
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
                                            // The configured path is put in front of each icon's
                                            // Image value to form its full image path.
                                            var IconListPath = WebConfigurationManager.AppSettings["IconListPath"];
                                            // One icon query runs per party. When the query
                                            // returns no rows, party.IconList is not assigned
                                            // here.
                                            var DSIcon = dal.GetPartyIconList(Convert.ToInt32(item["PartyId_Pk"]));
                                            if (DSIcon.Tables[0].Rows.Count > 0)
                                            {
                                                foreach (DataRow dr in DSIcon.Tables[0].Rows)
                                                {
                                                    IconList iconList1 = new IconList();
                                                    iconList1.IconList_PK = Convert.ToInt32(dr["IconList_PK"].ToString());
                                                    iconList1.IconName = dr["Name"].ToString();
                                                    iconList1.Image = IconListPath + dr["Image"].ToString();
                                                    iconList.Add(iconList1);
                                                    // The same list is assigned on every pass, so after
                                                    // the loop the party holds all of its icons.
                                                    party.IconList = iconList;
                                                }
                                            }
                                            party.PartySMS = Convert.ToBoolean(item["PartySMS"]);
                                            listparties.Add(party);



                                            //LOcation from List

                                            List<Parties> datalist = new List<Parties>();
                                            List<LocationsFroms> lofrom = new List<LocationsFroms>();
                                            var str = string.Empty;
                                            foreach (var item11 in LocList)
                                            {
                                                LocationsFroms _datalocation = new LocationsFroms();
                                                _datalocation.ReservedTime = item11.Time;
                                                _datalocation.LocFromTo = item11.Name;
                                                // Finds the parties collected so far that share this
                                                // pair's ReserveTime and LocFromTo.
                                                datalist = listparties.Where(j => j.ReserveTime == _datalocation.ReservedTime && j.LocFromTo == _datalocation.LocFromTo).ToList();
                                                counts = datalist.Count();
                                                size = datalist.Sum(kk => kk.Size).ToString();
                                                var TotalRecords = datalist.Count;
                                                var msgcount = "";
                                                foreach (Parties data in datalist)
                                                {
                                                    // Every pass sets the same list and the same header.
                                                    // The header counts people as AdultCount plus
                                                    // ChildCount, not Size. For example, two parties
                                                    // with 2 adults and 1 child, and 1 adult, give "A-B
                                                    // 2(4)".
                                                    List<Parties> _PartiesList = datalist;
                                                    _datalocation.PartiesList = _PartiesList;
                                                    _datalocation.LocFromTo = _PartiesList.First().LocFromTo + " " + _PartiesList.Count().ToString() + "(" + _PartiesList.Sum(jj => jj.AdultCount + jj.ChildCount).ToString() + ")";
                                                    _datalocation.LocFromToheader = _PartiesList.First().LocFromTo + " " + _PartiesList.Count().ToString() + "(" + _PartiesList.Sum(jj => jj.AdultCount + jj.ChildCount).ToString() + ")";
                                                    // cmtime keeps the last shown Counts label across
                                                    // pairs and across rebuilds. Every party of a pair
                                                    // belongs to the same ReserveTime group and so has
                                                    // the same label. A pair whose label equals cmtime
                                                    // on entry, and that does not have exactly 3
                                                    // parties, gets a blank ReservedCount. Any other
                                                    // pair shows its label, and TotalRecords becomes 3
                                                    // so the rest of its parties keep it. For example,
                                                    // two pairs at "10:00" handled one after the other:
                                                    // the second one, with 2 parties, shows blank.
                                                    _datalocation.ReservedCount = data.Counts;
                                                    if (TotalRecords > 1 && msgcount != "")
                                                    {
                                                        cmtime = data.Counts;
                                                        TotalRecords = 1;
                                                        _datalocation.ReservedCount = data.Counts;
                                                        msgcount = data.LocFromTo;
                                                    }
                                                    else if (cmtime != data.Counts || TotalRecords == 3)
                                                    {
                                                        cmtime = data.Counts;
                                                        TotalRecords = 3;
                                                        _datalocation.ReservedCount = data.Counts;
                                                    }
                                                    else
                                                    {
                                                        _datalocation.ReservedCount = "";
                                                    }
                                                }

                                                // Each pair in LocList adds exactly one entry,
                                                // whether or not any parties matched it.
                                                lofrom.Add(_datalocation);

                                            }

                                            mainpartydata.LocFromTo = lofrom;

                                        }

                                    }
                                    // The company's button messages are loaded in the same way on
                                    // every branch that builds data, so the client gets them even
                                    // when there are no trips.
                                    dsC = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                                    foreach (DataRow dr in dsC.Tables["table"].Rows)
                                    {
                                        PartyMessages partyMessages = new PartyMessages();
                                        partyMessages.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                        partyMessages.Message = dr["Message"].ToString();
                                        partyMessages.Code = dr["Code"].ToString();
                                        partyMessages.MessageType = dr["MessageType"].ToString();
                                        partyMessages.Status = dr["Status"].ToString();
                                        partyMessages.ButtonText = dr["ButtonText"].ToString();
                                        partyMessages.TypeId = dr["TypeId"].ToString();
                                        lstMsgs.Add(partyMessages);
                                    }

                                    mainpartydata.PartyMessageslist = lstMsgs;

                                    // Each count field is formatted as "count(size)". For example,
                                    // 4 drop-offs with total size 9 give "4(9)".
                                    dscounts = dal.GetPickupAndDropoffCounts(id, userId);
                                    foreach (DataRow dr in dscounts.Tables["table"].Rows)
                                    {
                                        PartysCounts partycounts = new PartysCounts();
                                        partycounts.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"].ToString() + ")";
                                        partycounts.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                                        partycounts.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                                        PartyCounts.Add(partycounts);
                                    }

                                    mainpartydata.PickupAndDropoffCounts = PartyCounts;
                                    // For example, 12 filtered rows with a total size of 30 give
                                    // "12(30)".
                                    mainpartydata.PartyAllcounts = AllCounts + "(" + Allsize + ")";
                                    response.data = mainpartydata;
                                }
                            }
                            else
                            {
                                // This branch runs when the filtered table yielded no ReserveTime
                                // groups. The totals were never set, so PartyAllcounts comes out
                                // as "0(0)".
                                response.ResposeCode = "117";
                                response.Description = "No assignments found";
                                FinalData finaldata = new FinalData();
                                List<PartyMessages> lstMsgs = new List<PartyMessages>();
                                dsC = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                                foreach (DataRow dr in dsC.Tables["table"].Rows)
                                {
                                    PartyMessages partyMessages = new PartyMessages();
                                    partyMessages.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                    partyMessages.Message = dr["Message"].ToString();
                                    partyMessages.Code = dr["Code"].ToString();
                                    partyMessages.MessageType = dr["MessageType"].ToString();
                                    partyMessages.Status = dr["Status"].ToString();
                                    partyMessages.ButtonText = dr["ButtonText"].ToString();
                                    partyMessages.TypeId = dr["TypeId"].ToString();
                                    lstMsgs.Add(partyMessages);
                                }

                                finaldata.PartyMessageslist = lstMsgs;

                                dscounts = dal.GetPickupAndDropoffCounts(id, userId);
                                foreach (DataRow dr in dscounts.Tables["table"].Rows)
                                {
                                    PartysCounts partycounts = new PartysCounts();
                                    partycounts.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"].ToString() + ")";
                                    partycounts.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                                    partycounts.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                                    PartyCounts.Add(partycounts);
                                }

                                finaldata.PickupAndDropoffCounts = PartyCounts;
                                // Allsize is still empty here, so it is replaced by "0" to keep
                                // the "count(size)" form.
                                finaldata.PartyAllcounts = AllCounts + "(" + (Allsize.ToString() == "" ? "0" : Allsize) + ")";
                                response.data = finaldata;
                            }
                        }
                        else
                        {
                            // This branch runs when all three visibility flags were false, or when
                            // the status and driver filters left no rows.
                            response.ResposeCode = "117";
                            response.Description = "No assignments found";
                            FinalData finaldata = new FinalData();
                            List<PartyMessages> lstMsgs = new List<PartyMessages>();
                            dsC = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                            foreach (DataRow dr in dsC.Tables["table"].Rows)
                            {
                                PartyMessages partyMessages = new PartyMessages();
                                partyMessages.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                partyMessages.Message = dr["Message"].ToString();
                                partyMessages.Code = dr["Code"].ToString();
                                partyMessages.MessageType = dr["MessageType"].ToString();
                                partyMessages.Status = dr["Status"].ToString();
                                partyMessages.ButtonText = dr["ButtonText"].ToString();
                                partyMessages.TypeId = dr["TypeId"].ToString();
                                lstMsgs.Add(partyMessages);
                            }

                            finaldata.PartyMessageslist = lstMsgs;

                            dscounts = dal.GetPickupAndDropoffCounts(id, userId);
                            foreach (DataRow dr in dscounts.Tables["table"].Rows)
                            {
                                PartysCounts partycounts = new PartysCounts();
                                partycounts.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"].ToString() + ")";
                                partycounts.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                                partycounts.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                                PartyCounts.Add(partycounts);
                            }

                            finaldata.PickupAndDropoffCounts = PartyCounts;
                            finaldata.PartyAllcounts = AllCounts + "(" + (Allsize.ToString() == "" ? "0" : Allsize) + ")";
                            response.data = finaldata;
                        }
                    }
                    else
                    {
                        // This branch runs when the query returned the status row but no pickup
                        // rows.
                        response.ResposeCode = "117";
                        response.Description = "No assignments found";
                        FinalData finaldata = new FinalData();
                        List<PartyMessages> lstMsgs = new List<PartyMessages>();
                        dsC = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                        foreach (DataRow dr in dsC.Tables["table"].Rows)
                        {
                            PartyMessages partyMessages = new PartyMessages();
                            partyMessages.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                            partyMessages.Message = dr["Message"].ToString();
                            partyMessages.Code = dr["Code"].ToString();
                            partyMessages.MessageType = dr["MessageType"].ToString();
                            partyMessages.Status = dr["Status"].ToString();
                            partyMessages.ButtonText = dr["ButtonText"].ToString();
                            partyMessages.TypeId = dr["TypeId"].ToString();
                            lstMsgs.Add(partyMessages);
                        }

                        finaldata.PartyMessageslist = lstMsgs;

                        dscounts = dal.GetPickupAndDropoffCounts(id, userId);
                        foreach (DataRow dr in dscounts.Tables["table"].Rows)
                        {
                            PartysCounts partycounts = new PartysCounts();
                            partycounts.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"].ToString() + ")";
                            partycounts.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                            partycounts.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                            PartyCounts.Add(partycounts);
                        }

                        finaldata.PickupAndDropoffCounts = PartyCounts;
                        finaldata.PartyAllcounts = AllCounts + "(" + (Allsize.ToString() == "" ? "0" : Allsize) + ")";
                        response.data = finaldata;
                    }
                }
                else
                {
                    // A non-1 code from the pickup query is returned as is with its description.
                    // Data, messages and counts are left unset.
                    response.ResposeCode = respcode;
                    response.Description = description;
                }
            }
            catch (Exception ex)
            {
                // After logging, the method returns an empty response, with no code and no data,
                // so no success code goes out with partial data.
                ExceptionBAL.Exception(ex, methodName, className);
                response = new PartiesResults();
                // strData receives the error markup, but response stays the empty object and is
                // what gets returned.
                strData = Helper.ErrorXml(ex.Message, className);
            }
            // Every path returns the same response object. It is either filled by one of the
            // branches, or replaced with an empty one when an exception occurs.
            return response;
        }
    }
}

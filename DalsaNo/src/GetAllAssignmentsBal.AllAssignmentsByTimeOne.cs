/*
 * Builds the list of ride assignments a user may see for one company, grouped by reservation time
 * and by from–to route, and packs it with button messages and pickup/dropoff counters into one
 * PartiesResults. The user's rule-access rows set three visibility flags, and these choose a
 * DataView row filter over the company's assignment rows. That filter is joined with a
 * map-visibility filter built from the company's GMapSetting. The filtered rows, sorted by
 * Booking_Date, become Parties objects, and these are regrouped into LocationsFroms entries. Every
 * path that finds no visible rows still returns code 117 with messages and counters, and any
 * exception is logged and the partly filled result is returned.
 */
namespace DalsaNo
{
    using ShuttleQDAL;
    using ShuttleQEntities;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Web.Configuration;

    public partial class GetAllAssignmentsBal
    {

        /// <summary>
        /// it return  all Assignments
        /// </summary>
        /// <param name="id">Company id</param>
        /// <returns>it return all the Assignments</returns>
        public PartiesResults GetAllAssignmentsByTimeOne(
                    int id,
                    string Userid,
                    string DeviceType,
                    string setting,
                    string Key)
        {
            // The method name and cmd are passed to the exception logger in the catch block at the
            // end.
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name.Trim();
            string javaScriptSerializer = this.ToString();
            string xml = this.ToString();
            // cmd holds this object's ToString() text and goes with the method name to
            // ExceptionBAL and Helper.ErrorXml when an exception is caught.
            string cmd = this.ToString();
            string outputXml = string.Empty;
            int PartyCount = 0;
            int PartyAllCount = 0;
            string PartyAllSize = string.Empty;
            string tSize = string.Empty;
            DataSet ds = new DataSet();
            DataSet ds1 = new DataSet();
            DataSet ds2 = new DataSet();
            DataSet ds4 = new DataSet();
            DataSet ds5 = new DataSet();
            // Filled by whichever branch runs last, from the pickup/dropoff counter query, and
            // then stored on FinalData.
            List<PartysCounts> countslist = new List<PartysCounts>();
            PartiesResults _partiesResults = new PartiesResults();
            int ResposeCode = 0;
            // prevCounts is shared by every route pair and every party iteration below, so the
            // ReservedCount of one pair depends on the pairs handled before it.
            string prevCounts = "";
            string CommonKey = "";
            int Pickupct = 0;
            int Dropoffct = 0;
            int Gmapct = 0;
            int DirectDropoffct = 0;
            // Every flag starts false, so a user with no matching rule rows gets no visibility,
            // and the view is dropped.
            bool _seeAssigned = false;
            bool _seeUnassigned = false;
            bool _seeOthers = false;
            bool _isDirectDropOff = false;
            bool _remove = false;
            bool _edit = false;
            try
            {
                // Userid must parse as an integer. A non-numeric value throws here, and the caller
                // gets an empty result from the catch block.
                ds4 = Userdal.GetUserRuleAccess(Convert.ToInt32(Userid));
                if (ds4 != null)
                {
                    // Each row pairs a rule id with an Access flag. If a rule id appears twice,
                    // the later row wins because it overwrites the flag.
                    foreach (DataRow row in ds4.Tables[0].Rows)
                    {
                        if (Convert.ToInt32(row["RuleId_Fk"]) == (int)UserRules.SeeAssigned)
                        {
                            _seeAssigned = Convert.ToBoolean(row["Access"]);
                        }
                        else if (Convert.ToInt32(row["RuleId_Fk"]) == (int)UserRules.SeeUnassigned)
                        {
                            _seeUnassigned = Convert.ToBoolean(row["Access"]);
                        }
                        else if (Convert.ToInt32(row["RuleId_Fk"]) == (int)UserRules.SeeOthers)
                        {
                            _seeOthers = Convert.ToBoolean(row["Access"]);
                        }
                        else if (Convert.ToInt32(row["RuleId_Fk"]) == (int)UserRules.IsDirectDropOff)
                        {
                            _isDirectDropOff = Convert.ToBoolean(row["Access"]);
                        }
                        else if (Convert.ToInt32(row["RuleId_Fk"]) == (int)UserRules.Remove)
                        {
                            _remove = Convert.ToBoolean(row["Access"]);
                        }
                        else if (Convert.ToInt32(row["RuleId_Fk"]) == (int)UserRules.Edit)
                        {
                            _edit = Convert.ToBoolean(row["Access"]);
                        }
                    }
                }
                // The result set carries the assignment rows in table 0 and a status row in
                // "Table1". Table1 must have at least one row, or the indexer throws and control
                // goes to the catch block.
                ds = dal.AllAssignments(id, Key);
                string RespCode = ds.Tables["Table1"].Rows[0]["respcode"].ToString();
                string descrip = ds.Tables["Table1"].Rows[0]["description"].ToString();
                // Only respcode "1" builds data. Any other code is copied to the result as it
                // stands, with data left unset.
                if (RespCode == "1")
                {
                    DataSet ds12 = dal.GetCompanymaster(id);
                    DataTable table = new DataTable();
                    table = ds12.Tables[0];
                    // GMapSetting is read from the first company row and pasted as text into the
                    // filter string, so it must be valid DataView filter syntax, such as a number.
                    var Gmapsetting = table.Rows[0]["GMapSetting"];
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        DataView dv = ds.Tables[0].DefaultView;
                        // This filter applies to every combination of visibility rights. Every
                        // other combination below assigns its own RowFilter, which is then joined
                        // with this one, and the no-rights case discards the view.
                        string gmapFilter = "Status<>24 or timeDisappearfromGmap is null or timeDisappearfromGmap < " + Gmapsetting.ToString();
                        if (dv!=null) dv.RowFilter = gmapFilter;
                        // With no visibility right at all, the view is discarded, and the else
                        // branch further down returns code 117.
                        if (!_seeAssigned && !_seeUnassigned && !_seeOthers)
                        {
                            dv = null;
                        }
                        else if (!_seeAssigned && !_seeUnassigned && _seeOthers)
                        {
                            // With Userid "7" this gives "DriverId_Fk<>7 and DriverId_Fk<>-1":
                            // rows assigned to some driver other than the caller.
                            dv.RowFilter = "DriverId_Fk<>" + Userid + " and DriverId_Fk<>-1";

                        }
                        else if (!_seeAssigned && _seeUnassigned && !_seeOthers)
                        {
                            // Only rows whose DriverId_Fk is -1, the value every unassigned filter
                            // here tests for.
                            dv.RowFilter = "DriverId_Fk=-1";
                        }
                        else if (!_seeAssigned && _seeUnassigned && _seeOthers)
                        {
                            // Every row not assigned to the caller, which takes in the rows with
                            // -1.
                            dv.RowFilter = "DriverId_Fk<>" + Userid;
                        }
                        else if (_seeAssigned && !_seeUnassigned && !_seeOthers)
                        {
                            // Only the caller's own rows.
                            dv.RowFilter = "DriverId_Fk=" + Userid;
                        }
                        else if (_seeAssigned && !_seeUnassigned && _seeOthers)
                        {
                            // Every row assigned to any driver, the caller's included.
                            dv.RowFilter = "DriverId_Fk<>-1";
                        }
                        else if (_seeAssigned && _seeUnassigned && !_seeOthers)
                        {
                            // With Userid "7" the concatenation of -1 gives "DriverId_Fk=7 or
                            // DriverId_Fk=-1".
                            dv.RowFilter = "DriverId_Fk=" + Userid + " or DriverId_Fk=" + -1 + "";
                        }
                        // A visibility filter has replaced the map filter, so the two are joined
                        // through AppendRowFilter. When all three rights are set, no branch above
                        // runs, the filter still equals gmapFilter, and nothing is appended.
                        if (dv!=null && dv.RowFilter != gmapFilter) dv.RowFilter = AppendRowFilter(dv.RowFilter, gmapFilter);
                        if (dv!=null) dv.Sort = "Booking_Date ASC";
                        // ToTable copies only the rows that pass the filter, already in
                        // Booking_Date order, into a new table. Every later step reads this copy.
                        if (dv!=null) ds1.Tables.Add(dv.ToTable());
                        if (dv!=null && ds1.Tables[0].Rows.Count > 0)
                        {
                            DataTable dt= new DataTable();
                            dt = ds1.Tables[0];
                            // GroupBy lists the groups in the order their ReserveTime first
                            // appears in the sorted table, and each group is sorted again by
                            // Booking_Date.
                            var persons = dt.AsEnumerable()
                                             .GroupBy(r => new { ReserveTime = r["ReserveTime"] })
                                             .Select(g => g.OrderBy(r => r["Booking_Date"]))
                                             .ToList();

                            // ds1 has at least one row here, so there is at least one group.
                            if (persons.Count() > 0)
                            {
                                PartyAllCount = ds1.Tables[0].Rows.Count;
                                // Field<int> requires every Size to be a non-null int. With sizes
                                // 2, 1 and 4, PartyAllSize becomes "7".
                                PartyAllSize = dt.AsEnumerable().Sum(k => k.Field<int>("Size")).ToString();

                                // This reads the same Table1 row as RespCode above, so the check
                                // below sees "1" again.
                                string responcecode = ds.Tables["Table1"].Rows[0]["respcode"].ToString();
                                string description = ds.Tables["Table1"].Rows[0]["description"].ToString();
                                _partiesResults.ResposeCode = responcecode;
                                _partiesResults.Description = description;
                                // Anonymous types compare by value, so Distinct keeps one entry
                                // for each (ReserveTime, LocFromTo) pair across all visible rows.
                                var commonkeylist = ds1.Tables[0].AsEnumerable().Select(dataRow => new { Time = dataRow.Field<string>("ReserveTime"), Name = dataRow.Field<string>("LocFromTo") }).Distinct().ToList();
                                if (responcecode == "1")
                                {
                                    List<Parties> _partieslist = new List<Parties>();
                                    FinalData _FinalData = new FinalData();
                                    ResCountsTime ResCountsTime = new ResCountsTime();
                                    List<ResCountsTime> ResCountsTimelist = new List<ResCountsTime>();
                                    List<PartyMessages> PartyMessageslist = new List<PartyMessages>();

                                    foreach (var countRow in persons)
                                    {
                                        // Totals for the current reservation-time group, used in
                                        // each row's Counts label.
                                        var FullSize = countRow.AsEnumerable().Sum(r => r.Field<int>("Size"));
                                        var fullCount = countRow.AsEnumerable().Count();
                                        foreach (DataRow dataRow1 in countRow.AsEnumerable())
                                        {
                                            Parties p = new Parties();
                                            List<IconList> icon = new List<IconList>();
                                            p.Booking_Date = dataRow1["Booking_Date"].ToString();
                                            p.FirstName = dataRow1["FirstName"].ToString();
                                            p.LastName = dataRow1["LastName"].ToString();
                                            p.PartyInfo = dataRow1["PartyInfo"].ToString();
                                            p.Code = dataRow1["Code"].ToString();
                                            // For a ReserveTime of "10:30" in a group of three
                                            // rows with sizes 2, 1 and 4, this gives "10:30 3(7)".
                                            // All rows of one group share this label.
                                            p.Counts = dataRow1["ReserveTime"] + " " + fullCount + "(" + FullSize + ")";
                                            p.DriverName = dataRow1["DriverName"].ToString();
                                            CommonKey = "2";
                                            // The two CommonKey fields take LocFromTo and
                                            // DriverName, in that order, just as written.
                                            p.CommonKeyDriver = dataRow1["LocFromTo"].ToString();
                                            p.CommonKeyTime = dataRow1["DriverName"].ToString();
                                            p.LOC = dataRow1["LOC"].ToString();
                                            p.PhoneNumber = dataRow1["PhoneNumber"].ToString();
                                            p.PartyType = dataRow1["PartyType"].ToString();
                                            p.RecordType = dataRow1["RecordType"].ToString();
                                            p.RecordType = dataRow1["RecordType"].ToString();
                                            p.LocTo = dataRow1["LocTo"].ToString();
                                            p.LocFrom = dataRow1["LocFrom"].ToString();
                                            p.LocFromTo = dataRow1["LocFromTo"].ToString();
                                            p.FromLocationAddress = dataRow1["FromLocationAddress"].ToString();
                                            p.ToLocationAddress = dataRow1["ToLocationAddress"].ToString();
                                            p.ReserveTime = dataRow1["ReserveTime"].ToString();
                                            p.TripCharge = Convert.ToDouble(dataRow1["TripCharge"]);
                                            p.Tax = Convert.ToDouble(dataRow1["Tax"]);
                                            p.ServiceFee = Convert.ToDouble(dataRow1["ServiceFee"]);
                                            p.Gratuiaty = Convert.ToDouble(dataRow1["Gratuiaty"]);
                                            // An empty additional gratuity, which is also what
                                            // DBNull gives through ToString(), is treated as 0.
                                            p.AddlGratuiaty = Convert.ToDouble(dataRow1["AddlGratuiaty"].ToString() == "" ? "0" : dataRow1["AddlGratuiaty"].ToString());
                                            p.TotalCharge = Convert.ToDouble(dataRow1["TotalCharge"]);
                                            // A TotalCharge of 50 with an AddlGratuiaty of 5 gives
                                            // 45. With an empty gratuity it gives 50.
                                            p.TotalChargeWithOutAddlGratuity = Convert.ToDouble(dataRow1["TotalCharge"]) - Convert.ToDouble(dataRow1["AddlGratuiaty"].ToString() == "" ? "0" : dataRow1["AddlGratuiaty"].ToString());
                                            p.Status = Convert.ToInt32(dataRow1["Status"].ToString());
                                            p.Wait = Convert.ToInt32(dataRow1["Wait"]);
                                            // The colour comes from Getwaitingcolor, using wait,
                                            // party type, quoted wait (empty becomes 0) and
                                            // TimeWarn.
                                            p.WaitingColor = Getwaitingcolor(Convert.ToInt32(dataRow1["Wait"]), Convert.ToInt32(dataRow1["PartyTypeId_Fk"]), Convert.ToInt32(dataRow1["QuotedWait"].ToString() == "" ? "0" : dataRow1["QuotedWait"].ToString()), Convert.ToInt32(dataRow1["TimeWarn"]));
                                            p.WaitHours = GetMintsToHours(dataRow1["Wait"].ToString());
                                            p.Direction = dataRow1["Direction"].ToString();
                                            p.DriverId = Convert.ToInt32(dataRow1["DriverId_Fk"]);
                                            // An empty driver status becomes 0 before it is
                                            // parsed.
                                            p.DriverStatus = Convert.ToInt32(dataRow1["DriverStatus"].ToString() == "" ? "0" : dataRow1["DriverStatus"].ToString());
                                            p.PartyId = Convert.ToInt32(dataRow1["PartyId_Pk"]);
                                            p.PaymentOption = Convert.ToInt32(dataRow1["PaymentOption"]);
                                            p.Size = Convert.ToInt32(dataRow1["Size"]);
                                            p.ChildCount = Convert.ToInt32(dataRow1["ChildCount"]);
                                            p.AdultCount = Convert.ToInt32(dataRow1["AdultCount"]);
                                            p.DriverPhone = dataRow1["DriverPhone"].ToString();
                                            p.Res_Hours = dataRow1["Res_Hours"].ToString();
                                            p.Res_Minutes = dataRow1["Res_Minutes"].ToString();
                                            p.SMSProvider = dataRow1["SMSProvider"].ToString();
                                            p.PaymentName = dataRow1["Name"].ToString();
                                            p.RoomNumber = dataRow1["RoomNumber"].ToString();
                                            p.Notes = dataRow1["Notes"].ToString();
                                            p.ExternalNotes = dataRow1["ExternalNotes"].ToString();
                                            p.PartyTypeId = Convert.ToInt32(dataRow1["PartyTypeId_Fk"]);
                                            p.AlternatePhone = dataRow1["AlternatePhone"].ToString();
                                            p.PickedupTime = dataRow1["PickedupTime"].ToString();
                                            p.Reserve_day_format = dataRow1["Reserve_day_format"].ToString();
                                            // The placeholder text "No FlightNumber" becomes an
                                            // empty string, which then means no tracking link.
                                            p.FlightNUmber = dataRow1["FlightNUmber"].ToString() == "No FlightNumber" ? "" : dataRow1["FlightNUmber"].ToString();
                                            p.Email = dataRow1["Email"].ToString();
                                            p.navurl = dataRow1["navurl"].ToString();
                                            p.navurl2 = dataRow1["navurl2"].ToString();
                                            p.FlightNumberDeparture = dataRow1["FlightNumberDeparture"].ToString() == "No FlightNumber" ? "" : dataRow1["FlightNumberDeparture"].ToString();
                                            if (p.FlightNUmber != "")
                                            {
                                                // The link joins FlightTrackingUrl, navurl, "/", the
                                                // flight number and then query values for year,
                                                // month and day, taken from Booking_Date as four,
                                                // two and two digits. Booking_Date must parse as a
                                                // date, or the call ends in the catch block.
                                                p.PickupAirlineUrl = FlightTrackingUrl + p.navurl + "/" + p.FlightNUmber + "?year=" + Convert.ToDateTime(p.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(p.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(p.Booking_Date).ToString("dd");

                                            }
                                            else
                                            {
                                                p.PickupAirlineUrl = "";
                                            }
                                            if (p.FlightNumberDeparture != "")
                                            {
                                                // Built the same way as the pickup link, using
                                                // navurl2 and the departure flight number.
                                                p.DropoffAirlineUrl = FlightTrackingUrl + p.navurl2 + "/" + p.FlightNumberDeparture + "?year=" + Convert.ToDateTime(p.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(p.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(p.Booking_Date).ToString("dd");

                                            }
                                            else
                                            {
                                                p.DropoffAirlineUrl = "";
                                            }
                                            p.VIP = dataRow1["VIP"].ToString();
                                            p.WheelChair = dataRow1["WheelChair"].ToString();
                                            p.BabySeat = dataRow1["BabySeat"].ToString();
                                            p.Pet = dataRow1["Pet"].ToString();
                                            p.CreatedBy = dataRow1["CreatedBy"].ToString();
                                            // Any non-empty parking type sets the flag to true,
                                            // and the text itself is kept in ParkingTypeName.
                                            p.ParkingType = dataRow1["ParkingType"].ToString() == "" ? false : true;
                                            p.ParkingTypeName = dataRow1["ParkingType"].ToString();
                                            p.FromLocLat = dataRow1["FromLocLat"].ToString();
                                            p.FromLocLong = dataRow1["FromLocLong"].ToString();
                                            p.ToLocLat = dataRow1["ToLocLat"].ToString();
                                            p.ToLocLong = dataRow1["ToLocLong"].ToString();
                                            p.ToLocName = dataRow1["ToLocName"].ToString();
                                            p.FromLocName = dataRow1["FromLocName"].ToString();
                                            p.FromLocPhone = dataRow1["FromLocPhone"].ToString();
                                            p.ToLocPhone = dataRow1["ToLocPhone"].ToString();
                                            p.FromLocUrl = dataRow1["FromLocUrl"].ToString();
                                            p.ToLocUrl = dataRow1["ToLocUrl"].ToString();
                                            p.FromPickupNote = dataRow1["FromPickupNote"].ToString();
                                            p.FromDropOffNote = dataRow1["FromDropOffNote"].ToString();
                                            p.ToPickupNote = dataRow1["ToPickupNote"].ToString();
                                            p.ToDropOffNote = dataRow1["ToDropOffNote"].ToString();

                                            // The icon path from the app settings is put in front
                                            // of each icon image name.
                                            var iconpath = WebConfigurationManager.AppSettings["IconListPath"];
                                            // This runs one icon query for each visible party.
                                            ds5 = dal.GetPartyIconList(Convert.ToInt32(dataRow1["PartyId_Pk"]));
                                            if (ds5.Tables[0].Rows.Count > 0)
                                            {
                                                foreach (DataRow iconrow in ds5.Tables[0].Rows)
                                                {
                                                    IconList _datacount = new IconList();
                                                    _datacount.IconList_PK = Convert.ToInt32(iconrow["IconList_PK"].ToString());
                                                    _datacount.IconName = iconrow["Name"].ToString();
                                                    _datacount.Image = iconpath + iconrow["Image"];
                                                    icon.Add(_datacount);
                                                    // IconList is set only when the party has icon rows.
                                                    // Otherwise the property keeps whatever value
                                                    // Parties gives it.
                                                    p.IconList = icon;
                                                }
                                            }
                                            p.PartySMS = Convert.ToBoolean(dataRow1["PartySMS"]);

                                            // The route grouping below is rebuilt from scratch
                                            // after each party is added. Only the last rebuild
                                            // survives in _FinalData.LocFromTo, and by then every
                                            // party is in _partieslist, so each distinct pair ends
                                            // with its full party list.
                                            _partieslist.Add(p);
                                            List<Parties> _TimeFilter = new List<Parties>();
                                            List<LocationsFroms> _TimeFilterforlocFromlist = new List<LocationsFroms>();
                                            foreach (var dataRow in commonkeylist)
                                            {
                                                LocationsFroms _datalocation = new LocationsFroms();
                                                _datalocation.ReservedTime = dataRow.Time;
                                                _datalocation.LocFromTo = dataRow.Name;
                                                // Takes the parties collected so far that share this
                                                // pair's reservation time and route. Every row in
                                                // this list has the same Counts label.
                                                _TimeFilter = _partieslist.Where(j => j.ReserveTime == _datalocation.ReservedTime && j.LocFromTo == _datalocation.LocFromTo).ToList();
                                                var AdulytCounts = _partieslist.AsEnumerable().Sum(r => r.AdultCount);
                                                PartyCount = _TimeFilter.Count();
                                                tSize = _partieslist.Where(j => j.ReserveTime == _datalocation.ReservedTime && j.LocFromTo == _datalocation.LocFromTo).Sum(kk => kk.Size).ToString();
                                                int pcount = _TimeFilter.Count;
                                                string prev1 = "";
                                                foreach (Parties row in _TimeFilter)
                                                {
                                                    _datalocation.PartiesList = _TimeFilter;
                                                    // The header shows the route, the number of parties
                                                    // and the sum of adults plus children. Two parties
                                                    // with 2+1 and 1+1 on route "A-B" give "A-B 2(5)".
                                                    _datalocation.LocFromTo = _TimeFilter.First().LocFromTo + " " + _TimeFilter.Count() + "(" + _TimeFilter.Sum(jj => jj.AdultCount + jj.ChildCount) + ")";
                                                    _datalocation.LocFromToheader = _TimeFilter.First().LocFromTo + " " + _TimeFilter.Count() + "(" + _TimeFilter.Sum(jj => jj.AdultCount + jj.ChildCount) + ")";
                                                    // The label starts as this row's Counts. The
                                                    // branches below may blank it, depending on
                                                    // prevCounts from earlier pairs.
                                                    _datalocation.ReservedCount = row.Counts;
                                                   if (pcount > 1 && prev1 != "")
                                                    {
                                                        prevCounts = row.Counts;
                                                        pcount = 1;
                                                        _datalocation.ReservedCount = row.Counts;
                                                        prev1 = row.LocFromTo;
                                                    }
                                                    else if (prevCounts != row.Counts || pcount == 3)
                                                    {
                                                        prevCounts = row.Counts;
                                                        pcount = 3;
                                                        _datalocation.ReservedCount = row.Counts;

                                                    }
                                                    else
                                                    {
                                                        _datalocation.ReservedCount = "";

                                                    }
                                                }
                                                // Each distinct pair adds one entry, and that entry
                                                // holds the results of the loop that just ran.
                                                _TimeFilterforlocFromlist.Add(_datalocation);
                                                _FinalData.LocFromTo = _TimeFilterforlocFromlist;
                                            }
                                        }
                                    }
                                    // Loads the company's "BUTTON" messages with fixed arguments.
                                    // The result must contain a table named "table".
                                    ds2 = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                                    foreach (DataRow dataRow in ds2.Tables["table"].Rows)
                                    {
                                        PartyMessages p = new PartyMessages();
                                        p.ButtonMessageId = dataRow["ButtonMessageId_Pk"].ToString();
                                        p.Message = dataRow["Message"].ToString();
                                        p.Code = dataRow["Code"].ToString();
                                        p.MessageType = dataRow["MessageType"].ToString();
                                        p.Status = dataRow["Status"].ToString();
                                        p.ButtonText = dataRow["ButtonText"].ToString();
                                        p.TypeId = dataRow["TypeId"].ToString();
                                        PartyMessageslist.Add(p);
                                    }
                                    _FinalData.PartyMessageslist = PartyMessageslist;
                                    // ds1 is reused here: the filtered assignment table has
                                    // already been read, and it is replaced by the per-user
                                    // counter query.
                                    ds1 = dal.GetPickupAndDropoffCounts(id, Userid);
                                    foreach (DataRow dataRow1 in ds1.Tables["table"].Rows)
                                    {
                                        PartysCounts _datacount = new PartysCounts();
                                        // Each counter joins a count and a size, such as "3(7)".
                                        _datacount.MyDropOff = dataRow1["mydropoffcounts"].ToString() + "(" + dataRow1["mydropoffsize"].ToString() + ")";
                                        _datacount.MyPickUp = dataRow1["mypickupcounts"].ToString() + "(" + dataRow1["mypickupfsize"].ToString() + ")";
                                        _datacount.Gmap = dataRow1["mygmapcounts"].ToString() + "(" + dataRow1["mygmapsize"].ToString() + ")";
                                        countslist.Add(_datacount);
                                    }
                                    _FinalData.PickupAndDropoffCounts = countslist;
                                    // For 4 visible rows with a total size of 9, this gives
                                    // "4(9)".
                                    _FinalData.PartyAllcounts = PartyAllCount.ToString() + "(" + PartyAllSize + ")";
                                    _partiesResults.data = _FinalData;
                                }
                            }
                            else
                            {
                                // Same 117 response as the branches below, with messages and
                                // counters still filled in.
                                _partiesResults.ResposeCode = "117";
                                _partiesResults.Description = "No assignments found";
                                FinalData _FinalData = new FinalData();
                                List<PartyMessages> PartyMessageslist = new List<PartyMessages>();
                                ds2 = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                                foreach (DataRow dataRow in ds2.Tables["table"].Rows)
                                {
                                    PartyMessages p = new PartyMessages();
                                    p.ButtonMessageId = dataRow["ButtonMessageId_Pk"].ToString();
                                    p.Message = dataRow["Message"].ToString();
                                    p.Code = dataRow["Code"].ToString();
                                    p.MessageType = dataRow["MessageType"].ToString();
                                    p.Status = dataRow["Status"].ToString();
                                    p.ButtonText = dataRow["ButtonText"].ToString();
                                    p.TypeId = dataRow["TypeId"].ToString();
                                    PartyMessageslist.Add(p);
                                }

                                _FinalData.PartyMessageslist = PartyMessageslist;
                                ds1 = dal.GetPickupAndDropoffCounts(id, Userid);
                                foreach (DataRow dataRow1 in ds1.Tables["table"].Rows)
                                {
                                    PartysCounts _datacount = new PartysCounts();
                                    _datacount.MyDropOff = dataRow1["mydropoffcounts"].ToString() + "(" + dataRow1["mydropoffsize"].ToString() + ")";
                                    _datacount.MyPickUp = dataRow1["mypickupcounts"].ToString() + "(" + dataRow1["mypickupfsize"].ToString() + ")";
                                    _datacount.Gmap = dataRow1["mygmapcounts"].ToString() + "(" + dataRow1["mygmapsize"].ToString() + ")";
                                    countslist.Add(_datacount);
                                }
                                _FinalData.PickupAndDropoffCounts = countslist;
                                // With no visible rows, PartyAllSize is still empty, so the total
                                // comes out as "0(0)".
                                _FinalData.PartyAllcounts = PartyAllCount.ToString() + "(" + (PartyAllSize.ToString() == "" ? "0" : PartyAllSize) + ")";
                                _partiesResults.data = _FinalData;
                            }
                        }
                        else
                        {
                            // Reached when the user has no visibility right, or when the filters
                            // leave no rows. The response still carries the messages and the
                            // caller's counters.
                            _partiesResults.ResposeCode = "117";
                            _partiesResults.Description = "No assignments found";
                            FinalData _FinalData = new FinalData();
                            List<PartyMessages> PartyMessageslist = new List<PartyMessages>();
                            ds2 = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                            foreach (DataRow dataRow in ds2.Tables["table"].Rows)
                            {
                                PartyMessages p = new PartyMessages();
                                p.ButtonMessageId = dataRow["ButtonMessageId_Pk"].ToString();
                                p.Message = dataRow["Message"].ToString();
                                p.Code = dataRow["Code"].ToString();
                                p.MessageType = dataRow["MessageType"].ToString();
                                p.Status = dataRow["Status"].ToString();
                                p.ButtonText = dataRow["ButtonText"].ToString();
                                p.TypeId = dataRow["TypeId"].ToString();
                                PartyMessageslist.Add(p);
                            }

                            _FinalData.PartyMessageslist = PartyMessageslist;
                            ds1 = dal.GetPickupAndDropoffCounts(id, Userid);
                            foreach (DataRow dataRow1 in ds1.Tables["table"].Rows)
                            {
                                PartysCounts _datacount = new PartysCounts();
                                _datacount.MyDropOff = dataRow1["mydropoffcounts"].ToString() + "(" + dataRow1["mydropoffsize"].ToString() + ")";
                                _datacount.MyPickUp = dataRow1["mypickupcounts"].ToString() + "(" + dataRow1["mypickupfsize"].ToString() + ")";
                                _datacount.Gmap = dataRow1["mygmapcounts"].ToString() + "(" + dataRow1["mygmapsize"].ToString() + ")";
                                countslist.Add(_datacount);
                            }
                            _FinalData.PickupAndDropoffCounts = countslist;
                            _FinalData.PartyAllcounts = PartyAllCount.ToString() + "(" + (PartyAllSize.ToString() == "" ? "0" : PartyAllSize) + ")";
                            _partiesResults.data = _FinalData;
                        }
                    }

                    else
                    {
                        // Reached when the company has no assignment rows at all.
                        _partiesResults.ResposeCode = "117";
                        _partiesResults.Description = "No assignments found";
                        FinalData _FinalData = new FinalData();
                        List<PartyMessages> PartyMessageslist = new List<PartyMessages>();
                        ds2 = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                        foreach (DataRow dataRow in ds2.Tables["table"].Rows)
                        {
                            PartyMessages p = new PartyMessages();
                            p.ButtonMessageId = dataRow["ButtonMessageId_Pk"].ToString();
                            p.Message = dataRow["Message"].ToString();
                            p.Code = dataRow["Code"].ToString();
                            p.MessageType = dataRow["MessageType"].ToString();
                            p.Status = dataRow["Status"].ToString();
                            p.ButtonText = dataRow["ButtonText"].ToString();
                            p.TypeId = dataRow["TypeId"].ToString();
                            PartyMessageslist.Add(p);
                        }

                        _FinalData.PartyMessageslist = PartyMessageslist;
                        ds1 = dal.GetPickupAndDropoffCounts(id, Userid);
                        foreach (DataRow dataRow1 in ds1.Tables["table"].Rows)
                        {
                            PartysCounts _datacount = new PartysCounts();
                            _datacount.MyDropOff = dataRow1["mydropoffcounts"].ToString() + "(" + dataRow1["mydropoffsize"].ToString() + ")";
                            _datacount.MyPickUp = dataRow1["mypickupcounts"].ToString() + "(" + dataRow1["mypickupfsize"].ToString() + ")";
                            _datacount.Gmap = dataRow1["mygmapcounts"].ToString() + "(" + dataRow1["mygmapsize"].ToString() + ")";
                            countslist.Add(_datacount);
                        }
                        _FinalData.PickupAndDropoffCounts = countslist;
                        _FinalData.PartyAllcounts = PartyAllCount.ToString() + "(" + (PartyAllSize.ToString() == "" ? "0" : PartyAllSize) + ")";
                        _partiesResults.data = _FinalData;
                    }
                }
                else
                {
                    // The stored procedure's own code and description are passed through to the
                    // caller.
                    _partiesResults.ResposeCode = RespCode;
                    _partiesResults.Description = descrip;
                }
            }
            catch (Exception ex)
            {
                // Errors are logged with the method name and cmd. The caller gets only whatever
                // _partiesResults held when the exception was thrown.
                ExceptionBAL.Exception(ex, methodName, cmd);
                outputXml = Helper.ErrorXml(ex.Message, cmd);
            }
            // Every path returns the same object, which may be partly filled when an exception was
            // caught.
            return _partiesResults;
        }
    }
}

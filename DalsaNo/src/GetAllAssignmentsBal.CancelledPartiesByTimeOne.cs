/*
 * Builds a driver's list of status-8 parties for one day from the data layer. It first reads the
 * driver's access rules, then keeps only the rows those rules allow, then shapes them into a
 * PartiesResults grouped by reservation time and by from/to location. The rule flags go both into
 * locals, which choose the row filter, and into instance fields of the partial class. Each kept
 * row becomes a Parties object with charges, flight-tracking links and icons, and location headers
 * are rebuilt from those objects. When no visible rows remain, the result still carries button
 * messages and pickup/drop-off counts under code 117. A data-layer code other than "1" is passed
 * through, and any exception is logged and swallowed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ShuttleQDAL;
using ShuttleQEntities;
using System.Data;
using System.Web.Configuration;
using System.Globalization;
namespace DalsaNo
{
    public partial class GetAllAssignmentsBal
    {
        #region vars
        #endregion

        /// <summary>
        /// Returns a PartiesResults that is never null. Its ResposeCode is "1" with data when
        /// visible rows exist, "117" with messages and counts when none do, or the data layer's own
        /// code and description otherwise. After an exception it holds only what was set before the
        /// throw. The date string is passed as both ends of the range, so one day is queried.
        /// </summary>
        public PartiesResults MyCancelledPartiesByTimeOne(int id, string userId, string date, string deviceType, string setting,string key)
        {
            // Captured up front so the catch block can name the method when it logs.
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name.Trim();
            // Passed to the logger and the error XML helper in the catch block as context.
            string returnXmlForRule = this.ToString();
            var posall = this.ToString();
            var Unassigned = this.ToString();
            var staticerrormsg = string.Empty;
            var mycounts = 0;
            var cnt = 0;
            var sumcounts = string.Empty;
            var waitstatus = string.Empty;
            DataSet ds = new DataSet();
            // Starts with no tables; it receives the filtered, sorted copy of the rows and is
            // later reused to hold the pickup/drop-off counts.
            DataSet empty = new DataSet();
            DataSet getmsg = new DataSet();
            DataSet companyset = new DataSet();
            DataSet getrule = new DataSet();
            List<PartysCounts> countslist = new List<PartysCounts>();

            PartiesResults _cancelled = new PartiesResults();
            // desc lives for the whole call, so the header-label logic below compares against
            // whatever label was last stored, across location pairs and across rebuild passes.
            int res = 0; string desc = "";
            try
            {
                #region Rules


                // A userId that is not numeric throws here, which skips to the catch and returns
                // an empty result.
                int driverId = Convert.ToInt32(userId);
                // The id is formatted with the invariant culture so the RowFilter expression text
                // does not depend on the server's culture.
                string driverFilterId = driverId.ToString(CultureInfo.InvariantCulture);
                bool seeAssigned = false;
                bool seeUnassigned = false;
                bool seeOthers = false;

                // Any rule missing from the returned rows leaves its flag false, so a driver with
                // no rule rows sees nothing.
                getrule = Userdal.GetUserRuleAccess(driverId);

                if (getrule != null)
                {

                    // If several rows carry the same rule id, the last one read decides the flag.
                    foreach (DataRow dr in getrule.Tables[0].Rows)
                    {
                        // The three visibility rules set both a local, used for the filter below,
                        // and an instance field that outlives this call. The other three rules set
                        // only fields.
                        if (Convert.ToInt32(dr["RuleId_Fk"]) == (int)UserRules.SeeAssigned)
                            _seeAssigned = seeAssigned = Convert.ToBoolean(dr["Access"]);
                        else if (Convert.ToInt32(dr["RuleId_Fk"]) == (int)UserRules.SeeUnassigned)
                            _seeUnassigned = seeUnassigned = Convert.ToBoolean(dr["Access"]);
                        else if (Convert.ToInt32(dr["RuleId_Fk"]) == (int)UserRules.SeeOthers)
                            _seeOthers = seeOthers = Convert.ToBoolean(dr["Access"]);

                        else if (Convert.ToInt32(dr["RuleId_Fk"]) == (int)UserRules.IsDirectDropOff)
                            _isDirectDropOff = Convert.ToBoolean(dr["Access"]);
                        else if (Convert.ToInt32(dr["RuleId_Fk"]) == (int)UserRules.Remove)
                            _remove = Convert.ToBoolean(dr["Access"]);
                        else if (Convert.ToInt32(dr["RuleId_Fk"]) == (int)UserRules.Edit)
                            _edit = Convert.ToBoolean(dr["Access"]);
                    }
                }
                #endregion
                // The returned set is read in two parts: Tables[0] holds the party rows and the
                // table named "Table1" holds a single status row with respcode and description.
                ds = dal.CompletedCancelAllPickupsBetweenDates(id, date, date,key);

                // A missing "Table1" or an empty status row throws here and ends in the catch
                // block.
                var response = ds.Tables["Table1"].Rows[0]["respcode"].ToString();
                var msg = ds.Tables["Table1"].Rows[0]["description"].ToString();

                // Only code "1" leads on to filtering. Any other code is copied straight into the
                // result with no data.
                if (response == "1")
                {


                    // The company row is loaded and its GMapSetting read. The first row of its
                    // first table must exist or this throws.
                    DataSet getcompanymaster = dal.GetCompanymaster(id);
                    DataTable getpc = new DataTable();
                    getpc = getcompanymaster.Tables[0];
                    object gmapSetting = getpc.Rows[0]["GMapSetting"];

                    // An empty first table skips all filtering and goes to the "No assignments
                    // found" branch at the end.
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        var dv = ds.Tables[0].DefaultView;
                        // Status 8 is the only status kept. Each access branch below replaces
                        // this filter instead of adding to it, so it is joined back on after them.
                        if (dv != null)
                            dv.RowFilter = "Status=8";

                        // With no visibility rule granted, the view is dropped, which makes every
                        // later step treat the result as having no visible rows.
                        if ((!seeAssigned) && (!seeUnassigned) && (!seeOthers))
                        {
                            dv = null;



                        }
                        else if ((!seeAssigned) && (!seeUnassigned) && (seeOthers))
                        {
                            // Example for driver 42 with only SeeOthers: "DriverId_Fk<>42 and
                            // DriverId_Fk<>-1" keeps rows driven by someone else. -1 marks a row
                            // with no driver.
                            dv.RowFilter = "DriverId_Fk<>" + driverFilterId + " and DriverId_Fk<>-1";

                        }
                        else if ((!seeAssigned) && (seeUnassigned) && (!seeOthers))
                        {
                            // Only rows with no driver (-1).
                            dv.RowFilter = "DriverId_Fk=-1";
                        }

                        else if ((!seeAssigned) && (seeUnassigned) && (seeOthers))
                        {
                            // Rows not driven by this driver, which includes the unassigned -1
                            // rows.
                            dv.RowFilter = "DriverId_Fk<>" + driverFilterId + "";
                        }
                        else if ((seeAssigned) && (!seeUnassigned) && (!seeOthers))
                        {
                            // Only this driver's own rows.
                            dv.RowFilter = "DriverId_Fk=" + driverFilterId + "";
                        }
                        else if ((seeAssigned) && (!seeUnassigned) && (seeOthers))
                        {
                            // Every assigned row, this driver's or anyone else's, but no
                            // unassigned ones.
                            dv.RowFilter = "DriverId_Fk<>-1";
                        }
                        else if ((seeAssigned) && (seeUnassigned) && (!seeOthers))
                        {
                            // Own plus unassigned. With all three flags true, no branch matches.
                            dv.RowFilter = "DriverId_Fk=" + driverFilterId + " or DriverId_Fk=" + (-1) + "";
                        }


                        // AppendRowFilter combines the access filter with "Status=8". When no
                        // branch matched, the view's filter is already "Status=8" and that is what
                        // gets passed in.
                        if (dv != null) dv.RowFilter = AppendRowFilter(dv.RowFilter, "Status=8");
                        if (dv != null)
                        {
                            // Sorting by Booking_Date here is what orders both the groups and the
                            // rows inside them below.
                            dv.Sort = "Booking_Date ASC";

                            // ToTable copies the filtered, sorted rows, so later reads of
                            // empty.Tables[0] see only the visible rows.
                            empty.Tables.Add(dv.ToTable());
                        }



                        // The null test must come first: when dv is null, empty has no table and
                        // Tables[0] would throw.
                        if (dv != null && empty.Tables[0].Rows.Count > 0)

                        {

                            DataTable dt = new DataTable();
                            dt = empty.Tables[0];
                            // LINQ GroupBy keeps groups in order of first appearance, so with the
                            // rows already sorted, groups come out ordered by their earliest
                            // Booking_Date. Each group is again ordered by Booking_Date.
                            var query = dt.AsEnumerable()
                            .GroupBy(r => new { Col1 = r["ReserveTime"] })
                            .Select(g => g.OrderBy(r => r["Booking_Date"])).ToList();

                            if (query.Count() > 0)
                            {


                                // Total visible rows, used with sumcounts for the overall
                                // "count(size)" label.
                                cnt = empty.Tables[0].Rows.Count;

                                // Adds up Size over all visible rows. Field<Int32> needs a
                                // non-null Int32 column, or the cast throws into the catch block.
                                sumcounts = dt.AsEnumerable().Sum(k => k.Field<Int32>("Size")).ToString();
                                var posresponse = ds.Tables["Table1"].Rows[0]["respcode"].ToString();
                                var posdesc = ds.Tables["Table1"].Rows[0]["description"].ToString();

                                // Copies the same status cell read at the start, which was "1" for
                                // this path to be reached.
                                _cancelled.ResposeCode = posresponse;
                                _cancelled.Description = posdesc;

                                // Distinct compares the anonymous (Time, Name) pairs by value.
                                // This yields one entry per reservation time and location
                                // combination, and each entry becomes one header.
                                var locationname = empty.Tables[0].AsEnumerable().Select(dataRow => new { Time = dataRow.Field<string>("ReserveTime"), Name = dataRow.Field<string>("LocFromTo") }).Distinct().ToList();


                                // This tests the same status value already checked above.
                                if (posresponse == "1")
                                {
                                    // _datalist grows by one Parties per row across all groups,
                                    // and the header rebuild below reads it after each addition.
                                    List<Parties> _datalist = new List<Parties>();

                                    FinalData _final = new FinalData();
                                    List<PartyMessages> _datalist1 = new List<PartyMessages>();

                                    // Each item is one ReserveTime group, already in booking
                                    // order.
                                    foreach (IOrderedEnumerable<DataRow> my in query)
                                    {
                                        // sum1 and cnt1 are worked out per group, so every party
                                        // in the same time group gets the same Counts label.
                                        var sum1 = my.AsEnumerable().Sum(r => r.Field<Int32>("Size"));
                                        var cnt1 = my.AsEnumerable().Count();

                                        foreach (DataRow data in my.AsEnumerable())
                                        {
                                            Parties _data = new Parties();

                                            List<IconList> iconlist = new List<IconList>();

                                            _data.Booking_Date = data["Booking_Date"].ToString();
                                            _data.FirstName = data["FirstName"].ToString();
                                            _data.LastName = data["LastName"].ToString();
                                            _data.PartyInfo = data["PartyInfo"].ToString();
                                            _data.Code = data["Code"].ToString();
                                            _data.DriverName = data["DriverName"].ToString();
                                            // Example: a "10:00" group of three parties with sizes
                                            // 2, 1 and 4 gives "10:00 3(7)".
                                            _data.Counts = data["ReserveTime"].ToString() + " " + cnt1.ToString() + "(" + sum1.ToString() + ")";
                                            _data.CommonKeyDriver = data["LocFromTo"].ToString();
                                            _data.CommonKeyTime = data["DriverName"].ToString();
                                            _data.LOC = data["LOC"].ToString();
                                            _data.PhoneNumber = data["PhoneNumber"].ToString();
                                            _data.PartyType = data["PartyType"].ToString();
                                            _data.RecordType = data["RecordType"].ToString();
                                            _data.RecordType = data["RecordType"].ToString();
                                            _data.LocTo = data["LocTo"].ToString();
                                            _data.LocFrom = data["LocFrom"].ToString();
                                            _data.LocFromTo = data["LocFromTo"].ToString();
                                            _data.FromLocationAddress = data["FromLocationAddress"].ToString();
                                            _data.ToLocationAddress = data["ToLocationAddress"].ToString();
                                            _data.ReserveTime = data["ReserveTime"].ToString();
                                            _data.TripCharge = Convert.ToDouble(data["TripCharge"]);
                                            _data.Tax = Convert.ToDouble(data["Tax"]);
                                            _data.ServiceFee = Convert.ToDouble(data["ServiceFee"]);
                                            _data.Gratuiaty = Convert.ToDouble(data["Gratuiaty"]);
                                            // A blank AddlGratuiaty becomes 0, while the other
                                            // charge columns are converted as they stand.
                                            _data.AddlGratuiaty = Convert.ToDouble(data["AddlGratuiaty"].ToString() == "" ? "0" : data["AddlGratuiaty"].ToString());
                                            _data.TotalCharge = Convert.ToDouble(data["TotalCharge"]);
                                            // Example: TotalCharge 50 and AddlGratuiaty 5 give 45.
                                            _data.TotalChargeWithOutAddlGratuity = Convert.ToDouble((data["TotalCharge"])) - _data.AddlGratuiaty;
                                            _data.Status = Convert.ToInt32(data["Status"].ToString());
                                            _data.Wait = Convert.ToInt32(data["Wait"]);
                                            // The colour comes from Getwaitingcolor, fed with the
                                            // wait, party type, quoted wait (blank treated as 0)
                                            // and TimeWarn.
                                            _data.WaitingColor = Getwaitingcolor(Convert.ToInt32(data["Wait"]), Convert.ToInt32(data["PartyTypeId_Fk"]), Convert.ToInt32(data["QuotedWait"].ToString() == "" ? "0" : data["QuotedWait"].ToString()),Convert.ToInt32(data["TimeWarn"]));
                                            _data.WaitHours = GetMintsToHours(data["Wait"].ToString());
                                            _data.Direction = data["Direction"].ToString();
                                            _data.DriverId = Convert.ToInt32(data["DriverId_Fk"]);
                                            _data.DriverStatus = Convert.ToInt32(data["DriverStatus"].ToString() == "" ? "0" : data["DriverStatus"].ToString());
                                            _data.PartyId = Convert.ToInt32(data["PartyId_Pk"]);
                                            _data.PaymentOption = Convert.ToInt32(data["PaymentOption"]);
                                            _data.Size = Convert.ToInt32(data["Size"]);
                                            _data.ChildCount = Convert.ToInt32(data["ChildCount"]);
                                            _data.AdultCount = Convert.ToInt32(data["AdultCount"]);
                                            _data.DriverPhone = data["DriverPhone"].ToString();
                                            _data.Res_Hours = data["Res_Hours"].ToString();
                                            _data.Res_Minutes = data["Res_Minutes"].ToString();
                                            _data.SMSProvider = data["SMSProvider"].ToString();
                                            _data.PaymentName = data["Name"].ToString();
                                            _data.RoomNumber = data["RoomNumber"].ToString();
                                            _data.Notes = data["Notes"].ToString();
                                            _data.ExternalNotes = data["ExternalNotes"].ToString();
                                            _data.PartyTypeId = Convert.ToInt32(data["PartyTypeId_Fk"]);
                                            _data.AlternatePhone = data["AlternatePhone"].ToString();
                                            _data.PickedupTime = data["PickedupTime"].ToString();
                                            _data.Reserve_day_format = data["Reserve_day_format"].ToString();
                                            // The text "No FlightNumber" is stored as an empty
                                            // string, which is what turns the tracking link off
                                            // below.
                                            _data.FlightNUmber = data["FlightNUmber"].ToString() == "No FlightNumber" ? "" : data["FlightNUmber"].ToString();
                                            _data.Email = data["Email"].ToString();
                                            _data.navurl = data["navurl"].ToString(); _data.navurl2 = data["navurl2"].ToString();
                                            _data.FlightNumberDeparture = data["FlightNumberDeparture"].ToString() == "No FlightNumber" ? "" : data["FlightNumberDeparture"].ToString();

                                            if (_data.FlightNUmber != "")
                                            {

                                                // Builds FlightTrackingUrl + navurl + "/" + flight,
                                                // followed by year, month and day query values taken
                                                // from Booking_Date. A Booking_Date that DateTime
                                                // cannot parse throws here.
                                                _data.PickupAirlineUrl = FlightTrackingUrl + _data.navurl + "/" + _data.FlightNUmber + "?year=" + Convert.ToDateTime(_data.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(_data.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(_data.Booking_Date).ToString("dd") + "";
                                            }
                                            else
                                            {
                                                _data.PickupAirlineUrl = "";
                                            }

                                            if (_data.FlightNumberDeparture != "")
                                            {
                                                // Same pattern for the departure flight, using
                                                // navurl2.
                                                _data.DropoffAirlineUrl = FlightTrackingUrl + _data.navurl2 + "/" + _data.FlightNumberDeparture + "?year=" + Convert.ToDateTime(_data.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(_data.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(_data.Booking_Date).ToString("dd") + "";
                                            }
                                            else
                                            {
                                                _data.DropoffAirlineUrl = "";
                                            }
                                            _data.VIP = data["VIP"].ToString();
                                            _data.WheelChair = data["WheelChair"].ToString();
                                            _data.BabySeat = data["BabySeat"].ToString();
                                            _data.Pet = data["Pet"].ToString();
                                            _data.CreatedBy = data["CreatedBy"].ToString();
                                            // True whenever the ParkingType column has any text;
                                            // ParkingTypeName keeps that text.
                                            _data.ParkingType = Convert.ToBoolean(data["ParkingType"].ToString() == "" ? 0 : 1);
                                            _data.ParkingTypeName = data["ParkingType"].ToString();
                                            _data.FromLocLat = data["FromLocLat"].ToString();
                                            _data.FromLocLong = data["FromLocLong"].ToString();
                                            _data.ToLocLat = data["ToLocLat"].ToString();
                                            _data.ToLocLong = data["ToLocLong"].ToString();
                                            _data.ToLocName = data["ToLocName"].ToString();
                                            _data.FromLocName = data["FromLocName"].ToString();
                                            _data.FromLocPhone = data["FromLocPhone"].ToString();
                                            _data.ToLocPhone = data["ToLocPhone"].ToString();
                                            _data.FromLocUrl = data["FromLocUrl"].ToString();
                                            _data.ToLocUrl = data["ToLocUrl"].ToString();
                                            _data.FromPickupNote = data["FromPickupNote"].ToString();
                                            _data.FromDropOffNote = data["FromDropOffNote"].ToString();
                                            _data.ToPickupNote = data["ToPickupNote"].ToString();
                                            _data.ToDropOffNote = data["ToDropOffNote"].ToString();

                                            // The app setting is used as a prefix for each icon's
                                            // Image value.
                                            var iconpath = WebConfigurationManager.AppSettings["IconListPath"];
                                            // Runs one data-layer query per party to fetch its
                                            // icons.
                                            var getpartyicons = dal.GetPartyIconList(Convert.ToInt32(data["PartyId_Pk"]));
                                            if (getpartyicons.Tables[0].Rows.Count > 0)
                                            {
                                                foreach (DataRow dr in getpartyicons.Tables[0].Rows)
                                                {
                                                    IconList _iconlistdata = new IconList();

                                                    _iconlistdata.IconList_PK = Convert.ToInt32(dr["IconList_PK"].ToString());
                                                    _iconlistdata.IconName = dr["Name"].ToString();
                                                    _iconlistdata.Image = iconpath + dr["Image"].ToString();
                                                    iconlist.Add(_iconlistdata);
                                                    // IconList is set only when the party has icons. A
                                                    // party without icons keeps the property's default
                                                    // value.
                                                    _data.IconList = iconlist;
                                                }
                                            }


                                            _data.PartySMS = Convert.ToBoolean(data["PartySMS"]);
                                            // The party must be added before the header rebuild
                                            // below, because that rebuild reads only _datalist.
                                            _datalist.Add(_data);

                                            // bothdata and selectedtype are not read again in this
                                            // method.
                                            List<Parties> bothdata = new List<Parties>();
                                            List<LocationsFroms> locdata = new List<LocationsFroms>();
                                            var selectedtype = string.Empty;


                                            //loop for changing headers
                                            foreach (var name in locationname)
                                            {
                                                // Headers are rebuilt from scratch after every party
                                                // is added, so only the pass after the last party
                                                // reflects all rows. That last pass is what
                                                // _final.LocFromTo keeps.
                                                LocationsFroms _datalocation = new LocationsFroms();
                                                _datalocation.ReservedTime = name.Time;
                                                _datalocation.LocFromTo = name.Name;
                                                // Selects the parties added so far that share this
                                                // header's time and location. During earlier passes
                                                // this can be empty, and the header then keeps its
                                                // bare location name with no party list.
                                                var firstlocationdata = _datalist.Where(j => j.ReserveTime == _datalocation.ReservedTime && j.LocFromTo == _datalocation.LocFromTo).ToList();


                                                // mycounts and waitstatus are overwritten for every
                                                // header and are not read afterwards.
                                                mycounts = firstlocationdata.Count();
                                                waitstatus = firstlocationdata.Sum(kk => kk.Size).ToString();




                                                // c starts as the party count for this header and
                                                // can be reset to 3 in the loop below, which changes
                                                // how later parties in the same header are handled.
                                                var c = firstlocationdata.Count();
                                                //comparision for deciding
                                                var equalvalidator = "";

                                                // Each pass writes the same list and header text
                                                // again; only the ReservedCount result differs
                                                // between parties.
                                                foreach (Parties dd in firstlocationdata)
                                                {

                                                    var firstlocationdata1 = firstlocationdata;
                                                    _datalocation.PartiesList = firstlocationdata1;


                                                    // Example: a header "A-B" with parties of 2 adults
                                                    // and 1 child, and of 1 adult, becomes "A-B 2(4)".
                                                    // The number in brackets counts adults plus
                                                    // children, not Size.
                                                    _datalocation.LocFromTo = firstlocationdata1.First().LocFromTo + " " + firstlocationdata1.Count().ToString() + "(" + firstlocationdata1.Sum(jj => jj.AdultCount + jj.ChildCount).ToString() + ")";
                                                    _datalocation.LocFromToheader = firstlocationdata1.First().LocFromTo + " " + firstlocationdata1.Count().ToString() + "(" + firstlocationdata1.Sum(jj => jj.AdultCount + jj.ChildCount).ToString() + ")";
                                                    // The default is the party's own "time count(size)"
                                                    // label; the branches below keep it or blank it.
                                                    _datalocation.ReservedCount = dd.Counts;


                                                    if (c > 1 && equalvalidator != "")
                                                    {
                                                        //count==1
                                                        desc = dd.Counts;
                                                        c = 1;
                                                        _datalocation.ReservedCount = dd.Counts;
                                                        equalvalidator = dd.LocFromTo;
                                                    }


                                                    else if (desc != dd.Counts || c == 3)
                                                    {
                                                        //count =3
                                                        desc = dd.Counts;
                                                        // Once c is set to 3, every later party under the
                                                        // same header takes this branch and keeps its label.
                                                        c = 3;
                                                        _datalocation.ReservedCount = dd.Counts;
                                                    }
                                                    else
                                                    {
                                                        // A blank ReservedCount tells the client not to
                                                        // repeat the time label for this header.
                                                        _datalocation.ReservedCount = "";
                                                    }


                                                }

                                                // One entry per distinct (time, location) pair,
                                                // added in the order Distinct returned them.
                                                locdata.Add(_datalocation);

                                            }
                                            // Overwritten after each party, so the value from the
                                            // last pass wins.
                                            _final.LocFromTo = locdata;
                                        }


                                    }
                                    //messages

                                    getmsg = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");


                                    // The data layer's table is looked up by the name "table", so
                                    // a result without that table name throws here.
                                    foreach (DataRow dr in getmsg.Tables["table"].Rows)
                                    {
                                        PartyMessages _datamsg = new PartyMessages();
                                        _datamsg.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                        _datamsg.Message = dr["Message"].ToString();
                                        _datamsg.Code = dr["Code"].ToString();
                                        _datamsg.MessageType = dr["MessageType"].ToString();
                                        _datamsg.Status = dr["Status"].ToString();
                                        _datamsg.ButtonText = dr["ButtonText"].ToString();
                                        _datamsg.TypeId = dr["TypeId"].ToString();
                                        _datalist1.Add(_datamsg);


                                    }
                                    _final.PartyMessageslist = _datalist1;

                                    // The variable that held the filtered rows is reused for the
                                    // counts. The filtered copy has already been read into query
                                    // and locationname, so nothing below needs it.
                                    empty = dal.GetPickupAndDropoffCounts(id, userId);
                                    foreach (DataRow dr in empty.Tables["table"].Rows)
                                    {
                                        PartysCounts _datau = new PartysCounts();
                                        // Each value is formatted as "count(size)", for example
                                        // "4(9)".
                                        _datau.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"].ToString() + ")";
                                        _datau.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                                        _datau.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";

                                        countslist.Add(_datau);
                                    }
                                    _final.PickupAndDropoffCounts = countslist;
                                    // Example: 5 visible rows with sizes adding to 12 give
                                    // "5(12)".
                                    _final.PartyAllcounts = cnt.ToString() + "(" + sumcounts + ")";

                                    // Only now does the result get its data. An exception before
                                    // this point leaves data unset.
                                    _cancelled.data = _final;

                                }
                            }
                            else
                            {
                                // Reached when grouping gives nothing. The messages and counts are
                                // still filled in so the client can draw its buttons and totals.
                                _cancelled.ResposeCode = "117";
                                _cancelled.Description = "No assignments found";
                                FinalData _final = new FinalData();
                                List<PartyMessages> _datalist1 = new List<PartyMessages>();

                                getmsg = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");


                                foreach (DataRow dr in getmsg.Tables["table"].Rows)
                                {
                                    PartyMessages _datamsg = new PartyMessages();
                                    _datamsg.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                    _datamsg.Message = dr["Message"].ToString();
                                    _datamsg.Code = dr["Code"].ToString();
                                    _datamsg.MessageType = dr["MessageType"].ToString();
                                    _datamsg.Status = dr["Status"].ToString();
                                    _datamsg.ButtonText = dr["ButtonText"].ToString();
                                    _datamsg.TypeId = dr["TypeId"].ToString();
                                    _datalist1.Add(_datamsg);


                                }
                                _final.PartyMessageslist = _datalist1;

                                empty = dal.GetPickupAndDropoffCounts(id, userId);
                                foreach (DataRow dr in empty.Tables["table"].Rows)
                                {
                                    PartysCounts _datau = new PartysCounts();
                                    _datau.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"].ToString() + ")";
                                    _datau.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                                    _datau.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";

                                    countslist.Add(_datau);
                                }
                                _final.PickupAndDropoffCounts = countslist;
                                // sumcounts is still empty when nothing was summed, so it is shown
                                // as 0, giving for example "0(0)".
                                _final.PartyAllcounts = cnt.ToString() + "(" + (sumcounts.ToString() == "" ? "0" : sumcounts) + ")";

                                _cancelled.data = _final;
                            }
                        }
                        else
                        {
                            // Covers a driver with no visibility rule (dv is null) and a filter
                            // that left no rows. Both return code 117 with messages and counts.
                            _cancelled.ResposeCode = "117";
                            _cancelled.Description = "No assignments found";
                            FinalData _final = new FinalData();
                            List<PartyMessages> _datalist1 = new List<PartyMessages>();

                            getmsg = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");


                            foreach (DataRow dr in getmsg.Tables["table"].Rows)
                            {
                                PartyMessages _datamsg = new PartyMessages();
                                _datamsg.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                _datamsg.Message = dr["Message"].ToString();
                                _datamsg.Code = dr["Code"].ToString();
                                _datamsg.MessageType = dr["MessageType"].ToString();
                                _datamsg.Status = dr["Status"].ToString();
                                _datamsg.ButtonText = dr["ButtonText"].ToString();
                                _datamsg.TypeId = dr["TypeId"].ToString();
                                _datalist1.Add(_datamsg);


                            }
                            _final.PartyMessageslist = _datalist1;

                            empty = dal.GetPickupAndDropoffCounts(id, userId);
                            foreach (DataRow dr in empty.Tables["table"].Rows)
                            {
                                PartysCounts _datau = new PartysCounts();
                                _datau.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"].ToString() + ")";
                                _datau.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                                _datau.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";

                                countslist.Add(_datau);
                            }
                            _final.PickupAndDropoffCounts = countslist;
                            // cnt is still 0 on this path, so the label is always "0(0)".
                            _final.PartyAllcounts = cnt.ToString() + "(" + (sumcounts.ToString() == "" ? "0" : sumcounts) + ")";

                            _cancelled.data = _final;

                        }

                    }
                    else
                    {
                        // The data layer returned no party rows at all. The reply has the same
                        // shape as the other 117 paths.
                        _cancelled.ResposeCode = "117";
                        _cancelled.Description = "No assignments found";
                        FinalData _final = new FinalData();
                        List<PartyMessages> _datalist1 = new List<PartyMessages>();

                        getmsg = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");


                        foreach (DataRow dr in getmsg.Tables["table"].Rows)
                        {
                            PartyMessages _datamsg = new PartyMessages();
                            _datamsg.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                            _datamsg.Message = dr["Message"].ToString();
                            _datamsg.Code = dr["Code"].ToString();
                            _datamsg.MessageType = dr["MessageType"].ToString();
                            _datamsg.Status = dr["Status"].ToString();
                            _datamsg.ButtonText = dr["ButtonText"].ToString();
                            _datamsg.TypeId = dr["TypeId"].ToString();
                            _datalist1.Add(_datamsg);


                        }
                        _final.PartyMessageslist = _datalist1;

                        empty = dal.GetPickupAndDropoffCounts(id, userId);
                        foreach (DataRow dr in empty.Tables["table"].Rows)
                        {
                            PartysCounts _datau = new PartysCounts();
                            _datau.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"].ToString() + ")";
                            _datau.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                            _datau.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";

                            countslist.Add(_datau);
                        }
                        _final.PickupAndDropoffCounts = countslist;
                        _final.PartyAllcounts = cnt.ToString() + "(" + (sumcounts.ToString() == "" ? "0" : sumcounts) + ")";

                        _cancelled.data = _final;

                    }


                }
                else
                {
                    // Passes the data layer's own code and description through without messages,
                    // counts or data.
                    _cancelled.ResposeCode = response;
                    _cancelled.Description = msg;
                }

            }

            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so callers must check ResposeCode
                // rather than expect an exception.
                ExceptionBAL.Exception(ex, methodName, returnXmlForRule);

                // The error XML is stored in a local and does not reach the returned result.
                staticerrormsg = Helper.ErrorXml(ex.Message, returnXmlForRule);
            }

            // After an exception this returns whatever fields were set before the throw.
            return _cancelled;
        }


    }
}

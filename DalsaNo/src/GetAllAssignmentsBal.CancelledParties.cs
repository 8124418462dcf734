/*
 * Returns the cancelled parties a user may see for a company, shaped into a PartiesResult for
 * display. MyCancelledParties first loads the user's rule-access rows into the class's visibility
 * flags. It then fetches party rows plus a status row from the data layer, keeps only rows whose
 * Activity is CANCELLED and whose DriverId_Fk fits those flags, and maps each kept row into a
 * Parties object. The setting argument picks how parties are bucketed: by driver name, by reserve
 * time, or by the LocFromTo column. Results built on a status of "1" also carry button messages
 * and pickup/drop-off counts, and exceptions are logged before the partly filled result is
 * returned.
 */
using ShuttleQDAL;
using ShuttleQEntities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.Configuration;

namespace DalsaNo
{
    public partial class GetAllAssignmentsBal
    {
        /// <summary>
        /// Returns pr on every path. When the status row's respcode is not "1", only ResposeCode
        /// and Description are set. When no cancelled row survives filtering, the code is "117" and
        /// pr.data holds messages and counts but no party buckets. id goes to the company, party,
        /// message and count lookups; date and key go only to the party query. userId must parse as
        /// an int, or the catch takes over.
        /// </summary>
        public PartiesResult MyCancelledParties(int id, string userId, string date, string deviceType, string setting, string key)
        {
            // _function and _filename only label the exception log in the catch block;
            // this.ToString() gives the type name unless the class overrides ToString.
            string _function = System.Reflection.MethodBase.GetCurrentMethod().Name.Trim();
            string _filename = this.ToString();
            string _type = this.ToString();
            string _strErr = string.Empty;
            // Cancelledcount and AllCounts end up in PartyAllcounts as "count(size)". On the
            // no-party paths they are still 0 and empty, which is why those paths swap an empty
            // AllCounts for "0".
            int Cancelledsize = 0;
            int Cancelledcount = 0;
            string Cancelledsizecount = string.Empty;
            string AllCounts = string.Empty;
            // ds holds the party rows in table 0 and the status row in the table named Table1; the
            // other DataSets each hold the result of one lookup.
            DataSet ds = new DataSet();
            DataSet dsCompanyMaster = new DataSet();
            DataSet dsUserRule = new DataSet();
            DataSet dsMessages = new DataSet();
            // GetCounts is reused. First it receives a copy of the filtered cancelled rows so they
            // can be counted and grouped, and later it is replaced by the pickup/drop-off counts
            // query, so all counting from the filtered rows must happen before that replacement.
            DataSet GetCounts = new DataSet();
            // list gathers the pickup/drop-off count rows. Only one branch fills it per call, so
            // it ends up holding just that query's rows.
            List<PartysCounts> list = new List<PartysCounts>();
            // j stays 0, so every read of the status table uses its first row.
            int j = 0;
            // pr is created up front so that a result object exists to return even when an
            // exception cuts the work short.
            PartiesResult pr = new PartiesResult();
            try
            {
                // Convert.ToInt32 throws on a non-numeric userId. The catch then logs it, and the
                // method returns pr with nothing set.
                dsUserRule = Userdal.GetUserRuleAccess(Convert.ToInt32(userId));
                // If the rule lookup returns null, the flags are not touched, and the filter below
                // works from whatever values they already hold.
                if (dsUserRule != null)
                {
                    // Each row maps one rule id to an Access bit, and only the first table of the
                    // DataSet is read. The flags are class fields, not locals: a rule with no row
                    // here keeps the value the field already had on this instance, and when a rule
                    // id repeats, the last row wins.
                    foreach (DataRow dr in dsUserRule.Tables[0].Rows)
                    {
                        // Of the flags set in this loop, the cancelled-row filter below reads only
                        // SeeAssigned, SeeUnassigned and SeeOthers.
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

                // Loads the company's party rows for the given date and key. Everything below
                // depends on this layout: table 0 holds the party rows, and the table named Table1
                // holds a status row with respcode and description. If Table1 is missing or has no
                // rows, the two reads that follow throw and control goes to the catch.
                ds = dal.MyCompletedParties(id, date, key);
                string respcode = ds.Tables["Table1"].Rows[j]["respcode"].ToString();
                string description = ds.Tables["Table1"].Rows[j]["description"].ToString();
                // setting picks the bucket key. "bydriver" groups by the Driver column, "bytime"
                // groups by ReserveTime, and any other value, null included, falls to the final
                // branch keyed on LocFromTo. The comparison is exact and case-sensitive, so
                // "ByDriver" takes the LocFromTo branch.
                if (setting == "bydriver")
                {
                    // Any status other than "1" skips all party work. The status row's code and
                    // description are returned as they are, and pr.data stays unset.
                    if (respcode == "1")
                    {
                        // A status of "1" with no rows in table 0 still produces a result, but
                        // with code "117" and only messages and counts attached.
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            // The company row is read for its GMapSetting column. Rows[0] needs at
                            // least one company row, or the indexer throws and the catch handles
                            // it.
                            dsCompanyMaster = dal.GetCompanymaster(id);
                            var dtCompany = new DataTable();
                            dtCompany = dsCompanyMaster.Tables[0];
                            var GMaPsetting = dtCompany.Rows[0]["GMapSetting"];
                            // DefaultView is the table's own shared view, so setting RowFilter
                            // filters it in place. The ToTable call further down is the step that
                            // copies the surviving rows out.
                            var dv = ds.Tables[0].DefaultView;
                            // The cancelled condition is set first. When all three flags are true,
                            // no branch in the chain below matches, and this filter is what
                            // reaches the append step.
                            if (dv != null) dv.RowFilter = "Activity='CANCELLED'";
                            // The three flags choose a DriverId_Fk condition. -1 marks the rows
                            // that the SeeUnassigned rule selects, and userId marks the caller's
                            // own rows. Each branch replaces the cancelled condition set just
                            // above, and the append step after the chain adds it back.
                            if (_seeAssigned == false && _seeUnassigned == false && _seeOthers == false)
                            {
                                // With no visibility at all the view is dropped. Every later step
                                // checks dv for null first, so the method ends in the "117" branch
                                // without reading any rows.
                                dv = null;
                            }
                            else if (_seeAssigned == false && _seeUnassigned == false && _seeOthers == true)
                            {
                                // Others only: rows assigned to some other driver. For userId
                                // "42", the filter reads DriverId_Fk<>42 and DriverId_Fk<>-1.
                                dv.RowFilter = "DriverId_Fk<>" + userId + " and DriverId_Fk<>-1";
                            }
                            else if (_seeAssigned == false && _seeUnassigned == true && _seeOthers == false)
                            {
                                // Unassigned only: rows whose driver id is -1, whoever the caller
                                // is.
                                dv.RowFilter = "DriverId_Fk=-1";
                            }
                            else if (_seeAssigned == false && _seeUnassigned == true && _seeOthers == true)
                            {
                                // Unassigned plus others: every row not assigned to the caller,
                                // which includes the -1 rows.
                                dv.RowFilter = "DriverId_Fk<>" + userId;
                            }
                            else if (_seeAssigned == true && _seeUnassigned == false && _seeOthers == false)
                            {
                                // Assigned only: the caller's own rows, for example
                                // DriverId_Fk=42.
                                dv.RowFilter = "DriverId_Fk=" + userId;
                            }
                            else if (_seeAssigned == true && _seeUnassigned == false && _seeOthers == true)
                            {
                                // Assigned plus others: every row with a driver id other than -1,
                                // whether it belongs to the caller or not.
                                dv.RowFilter = "DriverId_Fk<>-1";
                            }
                            else if (_seeAssigned == true && _seeUnassigned == true && _seeOthers == false)
                            {
                                // Assigned plus unassigned. The int -1 is concatenated as text, so
                                // userId "42" gives DriverId_Fk=42 or DriverId_Fk=-1.
                                dv.RowFilter = "DriverId_Fk=" + userId + " or DriverId_Fk=" + -1;
                            }
                            // AppendRowFilter receives the driver condition and the cancelled
                            // condition, and its return value becomes the final filter. Without
                            // this step, the branches above would let rows of any activity
                            // through.
                            if (dv != null) dv.RowFilter = AppendRowFilter(dv.RowFilter, "Activity='CANCELLED'");
                            if (dv != null)
                            {
                                // ToTable copies the rows that pass the filter into a new table,
                                // which becomes GetCounts.Tables[0]. Grouping and totals then work
                                // on this copy rather than on ds.
                                GetCounts.Tables.Add(dv.ToTable());
                            }
                            // The null check must come first. When dv was dropped, no table was
                            // added, and GetCounts.Tables[0] would throw. A filtered table with no
                            // rows also leads to the "117" branch.
                            if (dv != null && GetCounts.Tables[0].Rows.Count > 0)
                            {
                                var dtdrv = new DataTable();
                                dtdrv = GetCounts.Tables[0];

                                // Groups the filtered rows by the Driver value and sorts each
                                // group by Booking_Date, compared as the raw column object. Groups
                                // come out in the order their driver first appears, so parties are
                                // collected driver by driver, each driver's parties in
                                // booking-date order.
                                var groupedByDriverParties = GetCounts.Tables[0]
                                    .AsEnumerable()
                                    .GroupBy(r => new
                                    {
                                        Driver = r["Driver"]
                                    })
                                    .Select(g => g.OrderBy(r => r["Booking_Date"])).ToList();

                                if (groupedByDriverParties.Count > 0)
                                {
                                    // Totals come from the filtered copy before GetCounts is
                                    // replaced further down. Field<int> needs every Size to be a
                                    // non-null int, or it throws. With sizes 2, 3 and 4,
                                    // Cancelledcount is 3 and AllCounts is "9".
                                    Cancelledcount = GetCounts.Tables[0].Rows.Count;
                                    AllCounts = dtdrv.AsEnumerable().Sum(k => k.Field<int>("Size")).ToString();
                                    var respcode1 = ds.Tables["Table1"].Rows[j]["respcode"].ToString();
                                    var description1 = ds.Tables["Table1"].Rows[j]["description"].ToString();
                                    // The response code and description come from the same first
                                    // status row that was read at the top.
                                    pr.ResposeCode = respcode1;
                                    pr.Description = description1;
                                    // The distinct Driver names, sorted by name, become the bucket
                                    // labels. Anonymous objects compare by value, so Distinct
                                    // removes repeated names.
                                    var DriverDatalocation = (from dataRow in GetCounts.Tables[0].AsEnumerable()
                                                              select new { Name = dataRow.Field<string>("Driver") } into jj
                                                              orderby jj.Name
                                                              select jj)
                                       .Distinct().ToList();
                                    if (respcode1 == "1")
                                    {
                                        // parties gathers every mapped row across all groups.
                                        // paddress is the payload that ends up in pr.data, and
                                        // messages collects the button messages after the loop.
                                        List<Parties> parties = new List<Parties>();
                                        var paddress = new PartyAddress();
                                        List<PartyMessages> messages = new List<PartyMessages>();
                                        // The outer loop walks the driver groups in
                                        // first-appearance order, and the inner loop walks one
                                        // group's rows in booking-date order.
                                        foreach (var group in groupedByDriverParties)
                                        {
                                            foreach (DataRow co in group.AsEnumerable())
                                            {
                                                var _parties = new Parties();
                                                // Each party gets its own icon list, filled only
                                                // from that party's icon rows.
                                                List<IconList> ListIconList = new List<IconList>();
                                                _parties.Booking_Date = co["Booking_Date"].ToString();
                                                _parties.FirstName = co["FirstName"].ToString();
                                                _parties.LastName = co["LastName"].ToString();
                                                _parties.PartyInfo = co["PartyName"].ToString();
                                                // In this branch CommonKeyDriver carries LocFromTo
                                                // and CommonKeyTime carries ReserveTime. The other
                                                // two branches fill these keys from different
                                                // columns, so what they mean depends on setting.
                                                _parties.CommonKeyDriver = co["LocFromTo"].ToString();
                                                _parties.CommonKeyTime = co["ReserveTime"].ToString();
                                                _parties.Code = co["Code"].ToString();
                                                _parties.CommonId = co["CommonId"].ToString();
                                                _parties.DriverName = co["Driver"].ToString();
                                                _parties.LOC = co["LOC"].ToString();
                                                _parties.PhoneNumber = co["PhoneNumber"].ToString();
                                                _parties.PartyType = co["PartyType"].ToString();
                                                _parties.RecordType = co["RecordType"].ToString();
                                                _parties.LocTo = co["LocTo"].ToString();
                                                _parties.LocFrom = co["LocFrom"].ToString();
                                                _parties.LocFromTo = co["LocFromTo"].ToString();
                                                _parties.FromLocationAddress = co["FromLocationAddress"].ToString();
                                                _parties.ToLocationAddress = co["ToLocationAddress"].ToString();
                                                _parties.ReserveTime = co["ReserveTime"].ToString();
                                                _parties.TripCharge = Convert.ToDouble(co["TripCharge"]);
                                                _parties.Tax = Convert.ToDouble(co["Tax"]);
                                                _parties.ServiceFee = Convert.ToDouble(co["ServiceFee"]);
                                                _parties.Gratuiaty = Convert.ToDouble(co["Gratuiaty"]);
                                                _parties.AddlGratuiaty = Convert.ToDouble(co["AddlGratuiaty"]);
                                                _parties.TotalCharge = Convert.ToDouble(co["TotalCharge"]);
                                                // The total without additional gratuity is
                                                // TotalCharge minus AddlGratuiaty; for example, 50
                                                // and 5 give 45.
                                                _parties.TotalChargeWithOutAddlGratuity = Convert.ToDouble(co["TotalCharge"]) - Convert.ToDouble(co["AddlGratuiaty"]);
                                                _parties.Status = Convert.ToInt32(co["Status"].ToString());
                                                // A database null Wait turns into an empty string
                                                // through ToString and is read as 0, so a party with
                                                // no wait value gets Wait 0 rather than an error.
                                                _parties.Wait =
                                                    Convert.ToInt32(co["Wait"].ToString() == "" ? "0" : co["Wait"].ToString());
                                                // Getwaitingcolor receives the wait, the party type
                                                // id, the quoted wait (empty read as 0) and
                                                // TimeWarn. TimeWarn has no empty-string guard and
                                                // must convert to an int.
                                                _parties.WaitingColor = Getwaitingcolor(Convert.ToInt32(co["Wait"].ToString() == "" ? "0" : co["Wait"].ToString()), Convert.ToInt32(co["PartyTypeId_Fk"]), Convert.ToInt32(co["QuotedWait"].ToString() == "" ? "0" : co["QuotedWait"].ToString()), Convert.ToInt32(co["TimeWarn"]));
                                                // GetMintsToHours receives the wait as text, with an
                                                // empty value passed as "0".
                                                _parties.WaitHours = GetMintsToHours(co["Wait"].ToString() == "" ? "0" : co["Wait"].ToString());
                                                _parties.Direction = co["Direction"].ToString();
                                                _parties.DriverId = Convert.ToInt32(co["DriverId_Fk"]);
                                                // An empty DriverStatus is read as 0, the same way
                                                // as Wait.
                                                _parties.DriverStatus = Convert.ToInt32(co["DriverStatus"].ToString() == "" ? "0" : co["DriverStatus"].ToString());
                                                _parties.PartyId = Convert.ToInt32(co["PartyId_Pk"]);
                                                // PaymentOption, Size, ChildCount and AdultCount go
                                                // straight through Convert.ToInt32 with no empty
                                                // guard.
                                                _parties.PaymentOption = Convert.ToInt32(co["PaymentOption"]);
                                                _parties.Size = Convert.ToInt32(co["Size"]);
                                                _parties.ChildCount = Convert.ToInt32(co["ChildCount"]);
                                                _parties.AdultCount = Convert.ToInt32(co["AdultCount"]);
                                                _parties.DriverPhone = co["DriverPhone"].ToString();
                                                _parties.Res_Hours = co["Res_Hours"].ToString();
                                                _parties.Res_Minutes = co["Res_Minutes"].ToString();
                                                _parties.SMSProvider = co["SMSProvider"].ToString();
                                                // PaymentName comes from the column named Name.
                                                _parties.PaymentName = co["Name"].ToString();
                                                _parties.RoomNumber = co["RoomNumber"].ToString();
                                                _parties.Notes = co["Notes"].ToString();
                                                _parties.ExternalNotes = co["ExternalNotes"].ToString();
                                                _parties.PartyTypeId = Convert.ToInt32(co["PartyTypeId_Fk"]);
                                                _parties.AlternatePhone = co["AlternatePhone"].ToString();
                                                _parties.PickedupTime = co["PickedupTime"].ToString();
                                                _parties.Reserve_day_format = co["Reserve_day_format"].ToString();
                                                // A stored "No FlightNumber" marker is cleared to
                                                // empty, so the link check below treats it the same
                                                // as a blank flight number.
                                                _parties.FlightNUmber = co["FlightNUmber"].ToString() == "No FlightNumber" ? string.Empty : co["FlightNUmber"].ToString();
                                                _parties.Email = co["Email"].ToString();
                                                _parties.navurl = co["navurl"].ToString();
                                                _parties.navurl2 = co["navurl2"].ToString();
                                                _parties.FlightNumberDeparture = co["FlightNumberDeparture"].ToString() == "No FlightNumber" ? string.Empty : co["FlightNumberDeparture"].ToString();
                                                // Only a non-empty arrival flight number produces a
                                                // tracking link; otherwise the link is an empty
                                                // string.
                                                if (_parties.FlightNUmber != "")
                                                {
                                                    // The link is FlightTrackingUrl, then navurl, a
                                                    // slash and the flight number, then year, month and
                                                    // date query values taken from Booking_Date as four,
                                                    // two and two digits. Convert.ToDateTime parses
                                                    // Booking_Date with the current culture and throws
                                                    // if it cannot.
                                                    _parties.PickupAirlineUrl = FlightTrackingUrl + _parties.navurl + "/" + _parties.FlightNUmber + "?year=" + Convert.ToDateTime(_parties.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(_parties.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(_parties.Booking_Date).ToString("dd");
                                                }
                                                else
                                                {
                                                    _parties.PickupAirlineUrl = "";
                                                }
                                                // The departure link follows the same pattern, using
                                                // navurl2 and FlightNumberDeparture.
                                                if (_parties.FlightNumberDeparture != "")
                                                {
                                                    _parties.DropoffAirlineUrl = FlightTrackingUrl + _parties.navurl2 + "/" + _parties.FlightNumberDeparture + "?year=" + Convert.ToDateTime(_parties.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(_parties.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(_parties.Booking_Date).ToString("dd");
                                                }
                                                else
                                                {
                                                    _parties.DropoffAirlineUrl = "";
                                                }
                                                _parties.FromLocLat = co["FromLocLat"].ToString();
                                                _parties.FromLocLong = co["FromLocLong"].ToString();
                                                _parties.ToLocLat = co["ToLocLat"].ToString();
                                                _parties.ToLocLong = co["ToLocLong"].ToString();
                                                _parties.ToLocName = co["ToLocName"].ToString();
                                                _parties.FromLocName = co["FromLocName"].ToString();
                                                _parties.FromLocPhone = co["FromLocPhone"].ToString();
                                                _parties.ToLocPhone = co["ToLocPhone"].ToString();
                                                _parties.FromLocUrl = co["FromLocUrl"].ToString();
                                                _parties.ToLocUrl = co["ToLocUrl"].ToString();
                                                _parties.FromPickupNote = co["FromPickupNote"].ToString();
                                                _parties.FromDropOffNote = co["FromDropOffNote"].ToString();
                                                _parties.ToPickupNote = co["ToPickupNote"].ToString();
                                                _parties.ToDropOffNote = co["ToDropOffNote"].ToString();
                                                _parties.CreatedBy = co["CreatedBy"].ToString();
                                                _parties.VIP = co["VIP"].ToString();
                                                _parties.WheelChair = co["WheelChair"].ToString();
                                                _parties.BabySeat = co["BabySeat"].ToString();
                                                _parties.Pet = co["Pet"].ToString();
                                                // ParkingType is true for any non-empty text. A
                                                // database null becomes "" through ToString and
                                                // gives false, and the raw text goes to
                                                // ParkingTypeName.
                                                _parties.ParkingType = Convert.ToBoolean(co["ParkingType"].ToString() == "" ? 0 : 1);
                                                _parties.ParkingTypeName = co["ParkingType"].ToString();

                                                // The icon base path comes from the IconListPath app
                                                // setting and is placed in front of each icon's
                                                // Image value.
                                                string url = WebConfigurationManager.AppSettings["IconListPath"];
                                                // One icon query runs for each party row, keyed on
                                                // PartyId_Pk.
                                                DataSet ds2 = dal.GetPartyIconList(Convert.ToInt32(co["PartyId_Pk"]));
                                                // When there are no icon rows, IconList is never
                                                // assigned for this party.
                                                if (ds2.Tables[0].Rows.Count > 0)
                                                {
                                                    foreach (DataRow imagelabel2 in ds2.Tables[0].Rows)
                                                    {
                                                        IconList _PartiesIconList = new IconList();
                                                        _PartiesIconList.IconList_PK = Convert.ToInt32(imagelabel2["IconList_PK"].ToString());
                                                        _PartiesIconList.IconName = imagelabel2["Name"].ToString();
                                                        _PartiesIconList.Image = url + imagelabel2["Image"];
                                                        ListIconList.Add(_PartiesIconList);
                                                        // Assigning the same list object on every pass
                                                        // leaves IconList pointing at the full list once the
                                                        // loop ends.
                                                        _parties.IconList = ListIconList;
                                                    }
                                                }
                                                // Convert.ToBoolean throws on a database null in
                                                // PartySMS.
                                                _parties.PartySMS = Convert.ToBoolean(co["PartySMS"]);
                                                // The party is added before the buckets are rebuilt,
                                                // so the rebuild just below already includes this
                                                // row.
                                                parties.Add(_parties);
                                                // After each party is added, the buckets are rebuilt
                                                // from everything collected so far and
                                                // paddress.LocFromTo is replaced. Only the pass
                                                // after the last row sees every party, so that final
                                                // assignment is what the caller receives. Example:
                                                // drivers A and B with one party each; after A's
                                                // row, B's bucket is empty, and after B's row both
                                                // buckets hold one.
                                                List<Parties> _newparties = new List<Parties>();
                                                List<LocationFrom> listlocationfrom = new List<LocationFrom>();
                                                string key_type = string.Empty;
                                                // Each distinct driver name becomes a LocationFrom
                                                // whose LocFromTo field holds that name and whose
                                                // PartiesList holds the parties with a matching
                                                // DriverName.
                                                foreach (var location in DriverDatalocation)
                                                {
                                                    LocationFrom _datalocation = new LocationFrom();
                                                    _datalocation.LocFromTo = location.Name;
                                                    _newparties = parties.Where(p => p.DriverName == _datalocation.LocFromTo).ToList();
                                                    // Cancelledsize and Cancelledsizecount are
                                                    // overwritten for every bucket, so they end with the
                                                    // count and summed Size of the last bucket built.
                                                    Cancelledsize = _newparties.Count();
                                                    Cancelledsizecount = _newparties.Sum(kk => kk.Size).ToString();
                                                    _datalocation.PartiesList = _newparties;
                                                    listlocationfrom.Add(_datalocation);
                                                }
                                                // Assigned inside the row loop, so it always
                                                // reflects the parties gathered up to the current
                                                // row.
                                                paddress.LocFromTo = listlocationfrom;
                                            }
                                        }
                                        // Button messages are fetched with fixed arguments next to
                                        // the company id and read from the result's table named
                                        // "table". The same call appears on every path that builds
                                        // a payload.
                                        dsMessages = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                                        // Each message row is copied field by field as text, so
                                        // database nulls become empty strings instead of failing.
                                        foreach (DataRow dr in dsMessages.Tables["table"].Rows)
                                        {
                                            var pmessage = new PartyMessages();
                                            pmessage.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                            pmessage.Message = dr["Message"].ToString();
                                            pmessage.Code = dr["Code"].ToString();
                                            pmessage.MessageType = dr["MessageType"].ToString();
                                            pmessage.Status = dr["Status"].ToString();
                                            pmessage.ButtonText = dr["ButtonText"].ToString();
                                            pmessage.TypeId = dr["TypeId"].ToString();
                                            messages.Add(pmessage);
                                        }

                                        // Messages are attached before counts. Both are filled on
                                        // each payload-building path, whether or not any party
                                        // bucket exists.
                                        paddress.PartyMessageslist = messages;

                                        // GetCounts is reassigned here, and the filtered-row table
                                        // it held is no longer reached through it. That is why
                                        // Cancelledcount and AllCounts were computed earlier.
                                        GetCounts = dal.GetPickupAndDropoffCounts(id, userId);
                                        // One PartysCounts entry is added per row of the counts
                                        // result.
                                        foreach (DataRow dr in GetCounts.Tables["table"].Rows)
                                        {
                                            var _counts = new PartysCounts();
                                            // Each figure is formatted as "count(size)"; for
                                            // example, 3 drop-offs with a total size of 8 give
                                            // "3(8)". Note the pickup size column is named
                                            // mypickupfsize.
                                            _counts.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"] + ")";
                                            _counts.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"] + ")";
                                            _counts.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"] + ")";
                                            list.Add(_counts);
                                        }
                                        // The counts list is the method-level list, which only
                                        // this path has filled during the call.
                                        paddress.PickupAndDropoffCounts = list;

                                        // The overall figure uses the totals taken before
                                        // GetCounts was replaced; for sizes 2, 3 and 4 it reads
                                        // "3(9)". AllCounts is not empty here, so no "0"
                                        // substitution is needed.
                                        paddress.PartyAllcounts = Cancelledcount + "(" + AllCounts + ")";

                                        // pr.data is set only after buckets, messages and counts
                                        // are all attached. An exception before this line leaves
                                        // data unset.
                                        pr.data = paddress;
                                    }
                                }
                                else
                                {
                                    pr.ResposeCode = "117";
                                    pr.Description = "No cancelled party(s)";
                                    var paddress = new PartyAddress();
                                    List<PartyMessages> messages = new List<PartyMessages>();
                                    dsMessages = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                                    foreach (DataRow dr in dsMessages.Tables["table"].Rows)
                                    {
                                        var pmessage = new PartyMessages();
                                        pmessage.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                        pmessage.Message = dr["Message"].ToString();
                                        pmessage.Code = dr["Code"].ToString();
                                        pmessage.MessageType = dr["MessageType"].ToString();
                                        pmessage.Status = dr["Status"].ToString();
                                        pmessage.ButtonText = dr["ButtonText"].ToString();
                                        pmessage.TypeId = dr["TypeId"].ToString();
                                        messages.Add(pmessage);
                                    }

                                    paddress.PartyMessageslist = messages;

                                    GetCounts = dal.GetPickupAndDropoffCounts(id, userId);
                                    foreach (DataRow dr in GetCounts.Tables["table"].Rows)
                                    {
                                        var _counts = new PartysCounts();
                                        _counts.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"] + ")";
                                        _counts.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"] + ")";
                                        _counts.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"] + ")";
                                        list.Add(_counts);
                                    }
                                    paddress.PickupAndDropoffCounts = list;

                                    paddress.PartyAllcounts = Cancelledcount + "(" + (AllCounts.ToString() == "" ? "0" : AllCounts) + ")";

                                    pr.data = paddress;
                                };
                            }
                            else
                            {
                                // Reached when the flags hid everything or the filter left no
                                // rows. The code is "117", and the payload has messages and counts
                                // but no LocFromTo buckets.
                                pr.ResposeCode = "117";
                                pr.Description = "No cancelled party(s)";
                                var paddress = new PartyAddress();
                                List<PartyMessages> messages = new List<PartyMessages>();
                                // Loads the same button messages as the party path, so the client
                                // still gets its buttons when nothing is listed.
                                dsMessages = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                                foreach (DataRow dr in dsMessages.Tables["table"].Rows)
                                {
                                    var pmessage = new PartyMessages();
                                    pmessage.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                    pmessage.Message = dr["Message"].ToString();
                                    pmessage.Code = dr["Code"].ToString();
                                    pmessage.MessageType = dr["MessageType"].ToString();
                                    pmessage.Status = dr["Status"].ToString();
                                    pmessage.ButtonText = dr["ButtonText"].ToString();
                                    pmessage.TypeId = dr["TypeId"].ToString();
                                    messages.Add(pmessage);
                                }

                                paddress.PartyMessageslist = messages;

                                // The counts query runs here without any filtered rows; the
                                // caller's pickup/drop-off figures do not depend on the cancelled
                                // filter.
                                GetCounts = dal.GetPickupAndDropoffCounts(id, userId);
                                foreach (DataRow dr in GetCounts.Tables["table"].Rows)
                                {
                                    var _counts = new PartysCounts();
                                    _counts.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"] + ")";
                                    _counts.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"] + ")";
                                    _counts.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"] + ")";
                                    list.Add(_counts);
                                }
                                paddress.PickupAndDropoffCounts = list;

                                // AllCounts is still empty on this path, so the empty-to-"0" swap
                                // yields "0(0)".
                                paddress.PartyAllcounts = Cancelledcount + "(" + (AllCounts.ToString() == "" ? "0" : AllCounts) + ")";

                                // The payload is attached even though no party buckets were built.
                                pr.data = paddress;
                            };
                        }
                        else
                        {
                            // Reached when the status is "1" but the query returned no party rows
                            // at all. The company row and the filter are never touched on this
                            // path.
                            pr.ResposeCode = "117";
                            pr.Description = "No cancelled party(s)";
                            var paddress = new PartyAddress();
                            List<PartyMessages> messages = new List<PartyMessages>();
                            // Same message and counts work as the other "117" paths, so the
                            // response shape matches them.
                            dsMessages = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                            foreach (DataRow dr in dsMessages.Tables["table"].Rows)
                            {
                                var pmessage = new PartyMessages();
                                pmessage.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                pmessage.Message = dr["Message"].ToString();
                                pmessage.Code = dr["Code"].ToString();
                                pmessage.MessageType = dr["MessageType"].ToString();
                                pmessage.Status = dr["Status"].ToString();
                                pmessage.ButtonText = dr["ButtonText"].ToString();
                                pmessage.TypeId = dr["TypeId"].ToString();
                                messages.Add(pmessage);
                            }

                            paddress.PartyMessageslist = messages;

                            GetCounts = dal.GetPickupAndDropoffCounts(id, userId);
                            foreach (DataRow dr in GetCounts.Tables["table"].Rows)
                            {
                                var _counts = new PartysCounts();
                                _counts.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"] + ")";
                                _counts.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"] + ")";
                                _counts.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"] + ")";
                                list.Add(_counts);
                            }
                            paddress.PickupAndDropoffCounts = list;

                            // Neither counter was touched on this path, so the figure is "0(0)".
                            paddress.PartyAllcounts = Cancelledcount + "(" + (AllCounts.ToString() == "" ? "0" : AllCounts) + ")";

                            pr.data = paddress;
                        };
                    }
                    else
                    {
                        // For any status other than "1", the code and description pass through
                        // exactly as the data layer reported them, with no payload.
                        pr.ResposeCode = respcode;
                        pr.Description = description;
                    }
                }
                else if (setting == "bytime")
                {
                    // As in the driver branch, a status other than "1" skips all work and returns
                    // the status row as it is.
                    if (respcode == "1")
                    {
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            // The company row must exist here too, or Rows[0] throws into the
                            // catch.
                            dsCompanyMaster = dal.GetCompanymaster(id);
                            var dtCompany = new DataTable();
                            dtCompany = dsCompanyMaster.Tables[0];
                            var GMaPsetting = dtCompany.Rows[0]["GMapSetting"];
                            var dv = ds.Tables[0].DefaultView;
                            // The cancelled condition again comes first, so it survives when all
                            // three flags are true and no branch matches.
                            if (dv != null) dv.RowFilter = "Activity='CANCELLED'";
                            if (_seeAssigned == false && _seeUnassigned == false && _seeOthers == false)
                            {
                                // With no visibility flags, the view is dropped and the method
                                // falls through to the "117" result below.
                                dv = null;
                            }
                            else if (_seeAssigned == false && _seeUnassigned == false && _seeOthers == true)
                            {
                                // For userId "42" this reads DriverId_Fk<>42 and DriverId_Fk<>-1,
                                // the others-only case.
                                dv.RowFilter = "DriverId_Fk<>" + userId + " and DriverId_Fk<>-1";
                            }
                            else if (_seeAssigned == false && _seeUnassigned == true && _seeOthers == false)
                            {
                                dv.RowFilter = "DriverId_Fk=-1";
                            }
                            else if (_seeAssigned == false && _seeUnassigned == true && _seeOthers == true)
                            {
                                dv.RowFilter = "DriverId_Fk<>" + userId;
                            }
                            else if (_seeAssigned == true && _seeUnassigned == false && _seeOthers == false)
                            {
                                dv.RowFilter = "DriverId_Fk=" + userId;
                            }
                            else if (_seeAssigned == true && _seeUnassigned == false && _seeOthers == true)
                            {
                                dv.RowFilter = "DriverId_Fk<>-1";
                            }
                            else if (_seeAssigned == true && _seeUnassigned == true && _seeOthers == false)
                            {
                                // Assigned plus unassigned, written out as, for example,
                                // DriverId_Fk=42 or DriverId_Fk=-1.
                                dv.RowFilter = "DriverId_Fk=" + userId + " or DriverId_Fk=" + -1;
                            }
                            // Restores the cancelled condition that the flag branches replaced,
                            // via AppendRowFilter.
                            if (dv != null) dv.RowFilter = AppendRowFilter(dv.RowFilter, "Activity='CANCELLED'");
                            if (dv != null)
                            {
                                // The filtered rows are copied into GetCounts as its first table
                                // before anything reads GetCounts.Tables[0].
                                GetCounts.Tables.Add(dv.ToTable());
                            }
                            if (dv != null && GetCounts.Tables[0].Rows.Count > 0)
                            {
                                var dtdrv = new DataTable();
                                dtdrv = GetCounts.Tables[0];

                                // Groups by ReserveTime and sorts each group by Booking_Date, so
                                // parties are collected time value by time value, in the order
                                // each value first appears.
                                var groupedByDriverParties = GetCounts.Tables[0]
                                .AsEnumerable()
                                .GroupBy(r => new
                                {
                                    ReserveTime = r["ReserveTime"],
                                })
                                .Select(g => g.OrderBy(r => r["Booking_Date"])).ToList();
                                if (groupedByDriverParties.Count > 0)
                                {
                                    // Count and size total come from the filtered copy, before
                                    // GetCounts is reassigned; sizes 1 and 5 give 2 and "6".
                                    Cancelledcount = GetCounts.Tables[0].Rows.Count;
                                    AllCounts = dtdrv.AsEnumerable().Sum(k => k.Field<int>("Size")).ToString();

                                    var respcode1 = ds.Tables["Table1"].Rows[j]["respcode"].ToString();
                                    var description1 = ds.Tables["Table1"].Rows[j]["description"].ToString();
                                    pr.ResposeCode = respcode1;
                                    pr.Description = description1;
                                    // The distinct ReserveTime values become the bucket labels.
                                    // They are sorted as text, not as times.
                                    var Locationtime = (from dataRow in GetCounts.Tables[0].AsEnumerable()
                                                        select new { Name = dataRow.Field<string>("ReserveTime") } into jj
                                                        orderby jj.Name
                                                        select jj)
                                       .Distinct().ToList();
                                    if (respcode1 == "1")
                                    {
                                        // Same accumulators as the driver branch: every mapped
                                        // party, the payload, and the message list.
                                        List<Parties> parties = new List<Parties>();
                                        var paddress = new PartyAddress();
                                        List<PartyMessages> messages = new List<PartyMessages>();
                                        foreach (var group in groupedByDriverParties)
                                        {
                                            foreach (DataRow co in group.AsEnumerable())
                                            {
                                                var _parties = new Parties();
                                                List<IconList> ListIconList = new List<IconList>();
                                                _parties.Booking_Date = co["Booking_Date"].ToString();
                                                _parties.FirstName = co["FirstName"].ToString();
                                                _parties.LastName = co["LastName"].ToString();
                                                _parties.PartyInfo = co["PartyName"].ToString();
                                                // In this branch CommonKeyDriver carries LocFromTo
                                                // and CommonKeyTime carries the Driver name, the
                                                // reverse of what the time key might suggest.
                                                _parties.CommonKeyDriver = co["LocFromTo"].ToString();
                                                _parties.CommonKeyTime = co["Driver"].ToString();
                                                _parties.Code = co["Code"].ToString();
                                                _parties.CommonId = co["CommonId"].ToString();
                                                _parties.DriverName = co["Driver"].ToString();
                                                _parties.LOC = co["LOC"].ToString();
                                                _parties.PhoneNumber = co["PhoneNumber"].ToString();
                                                _parties.PartyType = co["PartyType"].ToString();
                                                _parties.RecordType = co["RecordType"].ToString();
                                                _parties.LocTo = co["LocTo"].ToString();
                                                _parties.LocFrom = co["LocFrom"].ToString();
                                                _parties.LocFromTo = co["LocFromTo"].ToString();
                                                _parties.FromLocationAddress = co["FromLocationAddress"].ToString();
                                                _parties.ToLocationAddress = co["ToLocationAddress"].ToString();
                                                _parties.ReserveTime = co["ReserveTime"].ToString();
                                                // As above, a database null in any money column
                                                // throws into the catch.
                                                _parties.TripCharge = Convert.ToDouble(co["TripCharge"]);
                                                _parties.Tax = Convert.ToDouble(co["Tax"]);
                                                _parties.ServiceFee = Convert.ToDouble(co["ServiceFee"]);
                                                _parties.Gratuiaty = Convert.ToDouble(co["Gratuiaty"]);
                                                _parties.AddlGratuiaty = Convert.ToDouble(co["AddlGratuiaty"]);
                                                _parties.TotalCharge = Convert.ToDouble(co["TotalCharge"]);
                                                // Example: TotalCharge 80 with AddlGratuiaty 10
                                                // gives 70.
                                                _parties.TotalChargeWithOutAddlGratuity = Convert.ToDouble(co["TotalCharge"]) - Convert.ToDouble(co["AddlGratuiaty"]);
                                                _parties.Status = Convert.ToInt32(co["Status"].ToString());
                                                // Empty Wait, QuotedWait and DriverStatus values are
                                                // read as 0; TimeWarn and the other integer columns
                                                // are converted without that guard.
                                                _parties.Wait =
                                                    Convert.ToInt32(co["Wait"].ToString() == "" ? "0" : co["Wait"].ToString());
                                                _parties.WaitingColor = Getwaitingcolor(Convert.ToInt32(co["Wait"].ToString() == "" ? "0" : co["Wait"].ToString()), Convert.ToInt32(co["PartyTypeId_Fk"]), Convert.ToInt32(co["QuotedWait"].ToString() == "" ? "0" : co["QuotedWait"].ToString()), Convert.ToInt32(co["TimeWarn"]));
                                                _parties.WaitHours = GetMintsToHours(co["Wait"].ToString() == "" ? "0" : co["Wait"].ToString());
                                                _parties.Direction = co["Direction"].ToString();
                                                _parties.DriverId = Convert.ToInt32(co["DriverId_Fk"]);
                                                _parties.DriverStatus = Convert.ToInt32(co["DriverStatus"].ToString() == "" ? "0" : co["DriverStatus"].ToString());
                                                _parties.PartyId = Convert.ToInt32(co["PartyId_Pk"]);
                                                _parties.PaymentOption = Convert.ToInt32(co["PaymentOption"]);
                                                _parties.Size = Convert.ToInt32(co["Size"]);
                                                _parties.ChildCount = Convert.ToInt32(co["ChildCount"]);
                                                _parties.AdultCount = Convert.ToInt32(co["AdultCount"]);
                                                _parties.DriverPhone = co["DriverPhone"].ToString();
                                                _parties.Res_Hours = co["Res_Hours"].ToString();
                                                _parties.Res_Minutes = co["Res_Minutes"].ToString();
                                                _parties.SMSProvider = co["SMSProvider"].ToString();
                                                _parties.PaymentName = co["Name"].ToString();
                                                _parties.RoomNumber = co["RoomNumber"].ToString();
                                                _parties.Notes = co["Notes"].ToString();
                                                _parties.ExternalNotes = co["ExternalNotes"].ToString();
                                                _parties.PartyTypeId = Convert.ToInt32(co["PartyTypeId_Fk"]);
                                                _parties.AlternatePhone = co["AlternatePhone"].ToString();
                                                _parties.PickedupTime = co["PickedupTime"].ToString();
                                                _parties.Reserve_day_format = co["Reserve_day_format"].ToString();
                                                // The "No FlightNumber" marker is cleared here too,
                                                // so no tracking link is built for it.
                                                _parties.FlightNUmber = co["FlightNUmber"].ToString() == "No FlightNumber" ? string.Empty : co["FlightNUmber"].ToString();
                                                _parties.Email = co["Email"].ToString();
                                                _parties.navurl = co["navurl"].ToString();
                                                _parties.navurl2 = co["navurl2"].ToString();
                                                _parties.FlightNumberDeparture = co["FlightNumberDeparture"].ToString() == "No FlightNumber" ? string.Empty : co["FlightNumberDeparture"].ToString();
                                                if (_parties.FlightNUmber != "")
                                                {
                                                    // The pickup link takes its year, month and day from
                                                    // Booking_Date, parsed with the current culture.
                                                    _parties.PickupAirlineUrl = FlightTrackingUrl + _parties.navurl + "/" + _parties.FlightNUmber + "?year=" + Convert.ToDateTime(_parties.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(_parties.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(_parties.Booking_Date).ToString("dd");
                                                }
                                                else
                                                {
                                                    _parties.PickupAirlineUrl = "";
                                                }
                                                if (_parties.FlightNumberDeparture != "")
                                                {
                                                    // The drop-off link uses navurl2 and the departure
                                                    // flight number with the same date parts.
                                                    _parties.DropoffAirlineUrl = FlightTrackingUrl + _parties.navurl2 + "/" + _parties.FlightNumberDeparture + "?year=" + Convert.ToDateTime(_parties.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(_parties.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(_parties.Booking_Date).ToString("dd");
                                                }
                                                else
                                                {
                                                    _parties.DropoffAirlineUrl = "";
                                                }
                                                _parties.FromLocLat = co["FromLocLat"].ToString();
                                                _parties.FromLocLong = co["FromLocLong"].ToString();
                                                _parties.ToLocLat = co["ToLocLat"].ToString();
                                                _parties.ToLocLong = co["ToLocLong"].ToString();
                                                _parties.ToLocName = co["ToLocName"].ToString();
                                                _parties.FromLocName = co["FromLocName"].ToString();
                                                _parties.FromLocPhone = co["FromLocPhone"].ToString();
                                                _parties.ToLocPhone = co["ToLocPhone"].ToString();
                                                _parties.FromLocUrl = co["FromLocUrl"].ToString();
                                                _parties.ToLocUrl = co["ToLocUrl"].ToString();
                                                _parties.FromPickupNote = co["FromPickupNote"].ToString();
                                                _parties.FromDropOffNote = co["FromDropOffNote"].ToString();
                                                _parties.ToPickupNote = co["ToPickupNote"].ToString();
                                                _parties.ToDropOffNote = co["ToDropOffNote"].ToString();
                                                _parties.CreatedBy = co["CreatedBy"].ToString();
                                                _parties.VIP = co["VIP"].ToString();
                                                _parties.WheelChair = co["WheelChair"].ToString();
                                                _parties.BabySeat = co["BabySeat"].ToString();
                                                _parties.Pet = co["Pet"].ToString();
                                                // Any non-empty ParkingType text counts as true.
                                                _parties.ParkingType = Convert.ToBoolean(co["ParkingType"].ToString() == "" ? 0 : 1);
                                                _parties.ParkingTypeName = co["ParkingType"].ToString();
                                                string url = WebConfigurationManager.AppSettings["IconListPath"];
                                                // One icon query per party; IconList stays
                                                // unassigned when it returns no rows.
                                                DataSet ds2 = dal.GetPartyIconList(Convert.ToInt32(co["PartyId_Pk"]));
                                                if (ds2.Tables[0].Rows.Count > 0)
                                                {
                                                    foreach (DataRow imagelabel2 in ds2.Tables[0].Rows)
                                                    {
                                                        IconList _PartiesIconList = new IconList();
                                                        _PartiesIconList.IconList_PK = Convert.ToInt32(imagelabel2["IconList_PK"].ToString());
                                                        _PartiesIconList.IconName = imagelabel2["Name"].ToString();
                                                        _PartiesIconList.Image = url + imagelabel2["Image"];
                                                        ListIconList.Add(_PartiesIconList);
                                                        _parties.IconList = ListIconList;
                                                    }
                                                }
                                                // PartySMS must hold a value Convert.ToBoolean
                                                // accepts.
                                                _parties.PartySMS = Convert.ToBoolean(co["PartySMS"]);
                                                parties.Add(_parties);
                                                // Buckets are rebuilt after every added party, and
                                                // only the rebuild after the last row holds every
                                                // party.
                                                List<Parties> _newparties = new List<Parties>();
                                                List<LocationFrom> listlocationfrom = new List<LocationFrom>();
                                                string key_type = string.Empty;
                                                // Each distinct reserve time becomes a bucket whose
                                                // LocFromTo field holds the time value and whose
                                                // list holds the parties with that ReserveTime.
                                                foreach (var location in Locationtime)
                                                {
                                                    LocationFrom _datalocation = new LocationFrom();
                                                    _datalocation.LocFromTo = location.Name;
                                                    // Matching is exact string equality between
                                                    // ReserveTime text and the label, both read from the
                                                    // same column.
                                                    _newparties = parties.Where(p => p.ReserveTime == _datalocation.LocFromTo).ToList();
                                                    Cancelledsize = _newparties.Count();
                                                    // These two values end with the figures of the last
                                                    // time bucket built.
                                                    Cancelledsizecount = _newparties.Sum(kk => kk.Size).ToString();
                                                    _datalocation.PartiesList = _newparties;
                                                    listlocationfrom.Add(_datalocation);
                                                }
                                                // Replaced on every row; the last replacement is the
                                                // one returned.
                                                paddress.LocFromTo = listlocationfrom;
                                            }
                                        }

                                        // Button messages are loaded once, after all groups are
                                        // mapped.
                                        dsMessages = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                                        foreach (DataRow dr in dsMessages.Tables["table"].Rows)
                                        {
                                            var pmessage = new PartyMessages();
                                            pmessage.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                            pmessage.Message = dr["Message"].ToString();
                                            pmessage.Code = dr["Code"].ToString();
                                            pmessage.MessageType = dr["MessageType"].ToString();
                                            pmessage.Status = dr["Status"].ToString();
                                            pmessage.ButtonText = dr["ButtonText"].ToString();
                                            pmessage.TypeId = dr["TypeId"].ToString();
                                            messages.Add(pmessage);
                                        }

                                        paddress.PartyMessageslist = messages;

                                        // GetCounts is replaced with the counts query here, after
                                        // the filtered totals were already taken.
                                        GetCounts = dal.GetPickupAndDropoffCounts(id, userId);
                                        foreach (DataRow dr in GetCounts.Tables["table"].Rows)
                                        {
                                            var _counts = new PartysCounts();
                                            // Formatted as "count(size)", for example "2(5)".
                                            _counts.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"] + ")";
                                            _counts.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"] + ")";
                                            _counts.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"] + ")";
                                            list.Add(_counts);
                                        }

                                        paddress.PickupAndDropoffCounts = list;

                                        // The overall figure, such as "2(6)" for two parties of
                                        // sizes 1 and 5.
                                        paddress.PartyAllcounts = Cancelledcount + "(" + AllCounts + ")";

                                        // The payload is published only after every part has been
                                        // added.
                                        pr.data = paddress;
                                    }
                                }
                                else
                                {
                                    pr.ResposeCode = "117";
                                    pr.Description = "No cancelled party(s)";
                                    var paddress = new PartyAddress();
                                    List<PartyMessages> messages = new List<PartyMessages>();
                                    dsMessages = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                                    foreach (DataRow dr in dsMessages.Tables["table"].Rows)
                                    {
                                        var pmessage = new PartyMessages();
                                        pmessage.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                        pmessage.Message = dr["Message"].ToString();
                                        pmessage.Code = dr["Code"].ToString();
                                        pmessage.MessageType = dr["MessageType"].ToString();
                                        pmessage.Status = dr["Status"].ToString();
                                        pmessage.ButtonText = dr["ButtonText"].ToString();
                                        pmessage.TypeId = dr["TypeId"].ToString();
                                        messages.Add(pmessage);
                                    }

                                    paddress.PartyMessageslist = messages;

                                    GetCounts = dal.GetPickupAndDropoffCounts(id, userId);
                                    foreach (DataRow dr in GetCounts.Tables["table"].Rows)
                                    {
                                        var _counts = new PartysCounts();
                                        _counts.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"] + ")";
                                        _counts.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"] + ")";
                                        _counts.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"] + ")";
                                        list.Add(_counts);
                                    }
                                    paddress.PickupAndDropoffCounts = list;

                                    paddress.PartyAllcounts = Cancelledcount + "(" + (AllCounts.ToString() == "" ? "0" : AllCounts) + ")";

                                    pr.data = paddress;
                                };
                            }
                            else
                            {
                                // Flags hid everything or no row passed the filter, so the code is
                                // "117" with messages and counts only.
                                pr.ResposeCode = "117";
                                pr.Description = "No cancelled party(s)";
                                var paddress = new PartyAddress();
                                List<PartyMessages> messages = new List<PartyMessages>();
                                // The message list is loaded even though there is nothing to list.
                                dsMessages = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                                foreach (DataRow dr in dsMessages.Tables["table"].Rows)
                                {
                                    var pmessage = new PartyMessages();
                                    pmessage.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                    pmessage.Message = dr["Message"].ToString();
                                    pmessage.Code = dr["Code"].ToString();
                                    pmessage.MessageType = dr["MessageType"].ToString();
                                    pmessage.Status = dr["Status"].ToString();
                                    pmessage.ButtonText = dr["ButtonText"].ToString();
                                    pmessage.TypeId = dr["TypeId"].ToString();
                                    messages.Add(pmessage);
                                }

                                paddress.PartyMessageslist = messages;

                                GetCounts = dal.GetPickupAndDropoffCounts(id, userId);
                                foreach (DataRow dr in GetCounts.Tables["table"].Rows)
                                {
                                    var _counts = new PartysCounts();
                                    _counts.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"] + ")";
                                    _counts.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"] + ")";
                                    _counts.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"] + ")";
                                    list.Add(_counts);
                                }
                                paddress.PickupAndDropoffCounts = list;

                                // AllCounts is empty here, so the figure becomes "0(0)".
                                paddress.PartyAllcounts = Cancelledcount + "(" + (AllCounts.ToString() == "" ? "0" : AllCounts) + ")";

                                pr.data = paddress;
                            };
                        }
                        else
                        {
                            // Status "1" but no party rows came back; code "117" with no filtering
                            // done.
                            pr.ResposeCode = "117";
                            pr.Description = "No cancelled party(s)";
                            var paddress = new PartyAddress();
                            List<PartyMessages> messages = new List<PartyMessages>();
                            dsMessages = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                            foreach (DataRow dr in dsMessages.Tables["table"].Rows)
                            {
                                var pmessage = new PartyMessages();
                                pmessage.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                pmessage.Message = dr["Message"].ToString();
                                pmessage.Code = dr["Code"].ToString();
                                pmessage.MessageType = dr["MessageType"].ToString();
                                pmessage.Status = dr["Status"].ToString();
                                pmessage.ButtonText = dr["ButtonText"].ToString();
                                pmessage.TypeId = dr["TypeId"].ToString();
                                messages.Add(pmessage);
                            }

                            paddress.PartyMessageslist = messages;

                            GetCounts = dal.GetPickupAndDropoffCounts(id, userId);
                            foreach (DataRow dr in GetCounts.Tables["table"].Rows)
                            {
                                var _counts = new PartysCounts();
                                _counts.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"] + ")";
                                _counts.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"] + ")";
                                _counts.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"] + ")";
                                list.Add(_counts);
                            }
                            paddress.PickupAndDropoffCounts = list;

                            // Both counters are untouched on this path, giving "0(0)".
                            paddress.PartyAllcounts = Cancelledcount + "(" + (AllCounts.ToString() == "" ? "0" : AllCounts) + ")";

                            pr.data = paddress;
                        };
                    }
                    else
                    {
                        // A status other than "1" passes through as reported, with no payload.
                        pr.ResposeCode = respcode;
                        pr.Description = description;
                    }
                }
                else
                {
                    // Any other setting, null included, buckets parties by the LocFromTo column.
                    if (respcode == "1")
                    {
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            // The company row is required here as in the other branches.
                            dsCompanyMaster = dal.GetCompanymaster(id);
                            var dtCompany = new DataTable();
                            dtCompany = dsCompanyMaster.Tables[0];
                            var GMaPsetting = dtCompany.Rows[0]["GMapSetting"];
                            var dv = ds.Tables[0].DefaultView;
                            // The cancelled condition comes first so that the all-flags-true case
                            // keeps it.
                            if (dv != null) dv.RowFilter = "Activity='CANCELLED'";
                            if (_seeAssigned == false && _seeUnassigned == false && _seeOthers == false)
                            {
                                // No visibility flags: the view is dropped and the "117" path
                                // follows.
                                dv = null;
                            }
                            else if (_seeAssigned == false && _seeUnassigned == false && _seeOthers == true)
                            {
                                // Others only, for example DriverId_Fk<>42 and DriverId_Fk<>-1.
                                dv.RowFilter = "DriverId_Fk<>" + userId + " and DriverId_Fk<>-1";
                            }
                            else if (_seeAssigned == false && _seeUnassigned == true && _seeOthers == false)
                            {
                                dv.RowFilter = "DriverId_Fk=-1";
                            }
                            else if (_seeAssigned == false && _seeUnassigned == true && _seeOthers == true)
                            {
                                dv.RowFilter = "DriverId_Fk<>" + userId;
                            }
                            else if (_seeAssigned == true && _seeUnassigned == false && _seeOthers == false)
                            {
                                dv.RowFilter = "DriverId_Fk=" + userId;
                            }
                            else if (_seeAssigned == true && _seeUnassigned == false && _seeOthers == true)
                            {
                                dv.RowFilter = "DriverId_Fk<>-1";
                            }
                            else if (_seeAssigned == true && _seeUnassigned == true && _seeOthers == false)
                            {
                                // Assigned plus unassigned, for example DriverId_Fk=42 or
                                // DriverId_Fk=-1.
                                dv.RowFilter = "DriverId_Fk=" + userId + " or DriverId_Fk=" + -1;
                            }
                            // Adds the cancelled condition back onto the driver condition through
                            // AppendRowFilter.
                            if (dv != null) dv.RowFilter = AppendRowFilter(dv.RowFilter, "Activity='CANCELLED'");
                            if (dv != null)
                            {
                                // Copies the surviving rows into GetCounts so they can be grouped
                                // and counted.
                                GetCounts.Tables.Add(dv.ToTable());
                            }
                            if (dv != null && GetCounts.Tables[0].Rows.Count > 0)
                            {
                                var dtdrv = new DataTable();
                                dtdrv = GetCounts.Tables[0];

                                // Groups by LocFromTo and sorts each group by Booking_Date; groups
                                // keep the order in which each LocFromTo value first appears.
                                var groupedByDriverParties = GetCounts.Tables[0]
                                .AsEnumerable()
                                .GroupBy(r => new
                                {
                                    LocFromTo = r["LocFromTo"],
                                })
                                .Select(g => g.OrderBy(r => r["Booking_Date"])).ToList();
                                if (groupedByDriverParties.Count > 0)
                                {
                                    // Taken before GetCounts is reassigned; three parties of size
                                    // 1 give 3 and "3".
                                    Cancelledcount = GetCounts.Tables[0].Rows.Count;
                                    AllCounts = dtdrv.AsEnumerable().Sum(k => k.Field<int>("Size")).ToString();
                                    var respcode1 = ds.Tables["Table1"].Rows[j]["respcode"].ToString();
                                    var description1 = ds.Tables["Table1"].Rows[j]["description"].ToString();
                                    pr.ResposeCode = respcode1;
                                    pr.Description = description1;
                                    // The distinct LocFromTo values, sorted by name, become the
                                    // bucket labels.
                                    var DropOffLocationAddress = (from dataRow in GetCounts.Tables[0].AsEnumerable()
                                                                  select new { Name = dataRow.Field<string>("LocFromTo") } into jj
                                                                  orderby jj.Name
                                                                  select jj)
                                       .Distinct().ToList();
                                    if (respcode1 == "1")
                                    {
                                        // Same accumulators as the other two branches.
                                        List<Parties> parties = new List<Parties>();
                                        var paddress = new PartyAddress();
                                        List<PartyMessages> messages = new List<PartyMessages>();
                                        foreach (var group in groupedByDriverParties)
                                        {
                                            foreach (DataRow co in group.AsEnumerable())
                                            {
                                                var _parties = new Parties();
                                                List<IconList> ListIconList = new List<IconList>();
                                                _parties.Booking_Date = co["Booking_Date"].ToString();
                                                _parties.FirstName = co["FirstName"].ToString();
                                                _parties.LastName = co["LastName"].ToString();
                                                _parties.PartyInfo = co["PartyName"].ToString();
                                                // In this branch CommonKeyDriver carries the Driver
                                                // name and CommonKeyTime carries ReserveTime.
                                                _parties.CommonKeyDriver = co["Driver"].ToString();
                                                _parties.CommonKeyTime = co["ReserveTime"].ToString();
                                                _parties.Code = co["Code"].ToString();
                                                _parties.CommonId = co["CommonId"].ToString();
                                                _parties.DriverName = co["Driver"].ToString();
                                                _parties.LOC = co["LOC"].ToString();
                                                _parties.PhoneNumber = co["PhoneNumber"].ToString();
                                                _parties.PartyType = co["PartyType"].ToString();
                                                _parties.RecordType = co["RecordType"].ToString();
                                                _parties.LocTo = co["LocTo"].ToString();
                                                _parties.LocFrom = co["LocFrom"].ToString();
                                                _parties.LocFromTo = co["LocFromTo"].ToString();
                                                _parties.FromLocationAddress = co["FromLocationAddress"].ToString();
                                                _parties.ToLocationAddress = co["ToLocationAddress"].ToString();
                                                _parties.ReserveTime = co["ReserveTime"].ToString();
                                                // The money columns throw on a database null here as
                                                // well.
                                                _parties.TripCharge = Convert.ToDouble(co["TripCharge"]);
                                                _parties.Tax = Convert.ToDouble(co["Tax"]);
                                                _parties.ServiceFee = Convert.ToDouble(co["ServiceFee"]);
                                                _parties.Gratuiaty = Convert.ToDouble(co["Gratuiaty"]);
                                                _parties.AddlGratuiaty = Convert.ToDouble(co["AddlGratuiaty"]);
                                                _parties.TotalCharge = Convert.ToDouble(co["TotalCharge"]);
                                                // Example: TotalCharge 30 with AddlGratuiaty 0 gives
                                                // 30.
                                                _parties.TotalChargeWithOutAddlGratuity = Convert.ToDouble(co["TotalCharge"]) - Convert.ToDouble(co["AddlGratuiaty"]);
                                                _parties.Status = Convert.ToInt32(co["Status"].ToString());
                                                // An empty Wait is read as 0 before it reaches Wait,
                                                // Getwaitingcolor and GetMintsToHours.
                                                _parties.Wait =
                                                    Convert.ToInt32(co["Wait"].ToString() == "" ? "0" : co["Wait"].ToString());
                                                _parties.WaitingColor = Getwaitingcolor(Convert.ToInt32(co["Wait"].ToString() == "" ? "0" : co["Wait"].ToString()), Convert.ToInt32(co["PartyTypeId_Fk"]), Convert.ToInt32(co["QuotedWait"].ToString() == "" ? "0" : co["QuotedWait"].ToString()), Convert.ToInt32(co["TimeWarn"]));
                                                _parties.WaitHours = GetMintsToHours(co["Wait"].ToString() == "" ? "0" : co["Wait"].ToString());
                                                _parties.Direction = co["Direction"].ToString();
                                                _parties.DriverId = Convert.ToInt32(co["DriverId_Fk"]);
                                                _parties.DriverStatus = Convert.ToInt32(co["DriverStatus"].ToString() == "" ? "0" : co["DriverStatus"].ToString());
                                                _parties.PartyId = Convert.ToInt32(co["PartyId_Pk"]);
                                                _parties.PaymentOption = Convert.ToInt32(co["PaymentOption"]);
                                                _parties.Size = Convert.ToInt32(co["Size"]);
                                                _parties.ChildCount = Convert.ToInt32(co["ChildCount"]);
                                                _parties.AdultCount = Convert.ToInt32(co["AdultCount"]);
                                                _parties.DriverPhone = co["DriverPhone"].ToString();
                                                _parties.Res_Hours = co["Res_Hours"].ToString();
                                                _parties.Res_Minutes = co["Res_Minutes"].ToString();
                                                _parties.SMSProvider = co["SMSProvider"].ToString();
                                                _parties.PaymentName = co["Name"].ToString();
                                                _parties.RoomNumber = co["RoomNumber"].ToString();
                                                _parties.Notes = co["Notes"].ToString();
                                                _parties.ExternalNotes = co["ExternalNotes"].ToString();
                                                _parties.PartyTypeId = Convert.ToInt32(co["PartyTypeId_Fk"]);
                                                _parties.AlternatePhone = co["AlternatePhone"].ToString();
                                                _parties.PickedupTime = co["PickedupTime"].ToString();
                                                _parties.Reserve_day_format = co["Reserve_day_format"].ToString();
                                                // The marker is cleared so that the tracking link
                                                // check below sees an empty value.
                                                _parties.FlightNUmber = co["FlightNUmber"].ToString() == "No FlightNumber" ? string.Empty : co["FlightNUmber"].ToString();
                                                _parties.Email = co["Email"].ToString();
                                                _parties.navurl = co["navurl"].ToString();
                                                _parties.navurl2 = co["navurl2"].ToString();
                                                _parties.FlightNumberDeparture = co["FlightNumberDeparture"].ToString() == "No FlightNumber" ? string.Empty : co["FlightNumberDeparture"].ToString();
                                                if (_parties.FlightNUmber != "")
                                                {
                                                    // Built only for a real arrival flight number, with
                                                    // date parts taken from Booking_Date.
                                                    _parties.PickupAirlineUrl = FlightTrackingUrl + _parties.navurl + "/" + _parties.FlightNUmber + "?year=" + Convert.ToDateTime(_parties.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(_parties.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(_parties.Booking_Date).ToString("dd");
                                                }
                                                else
                                                {
                                                    _parties.PickupAirlineUrl = "";
                                                }
                                                if (_parties.FlightNumberDeparture != "")
                                                {
                                                    _parties.DropoffAirlineUrl = FlightTrackingUrl + _parties.navurl2 + "/" + _parties.FlightNumberDeparture + "?year=" + Convert.ToDateTime(_parties.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(_parties.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(_parties.Booking_Date).ToString("dd");
                                                }
                                                else
                                                {
                                                    _parties.DropoffAirlineUrl = "";
                                                }
                                                _parties.FromLocLat = co["FromLocLat"].ToString();
                                                _parties.FromLocLong = co["FromLocLong"].ToString();
                                                _parties.ToLocLat = co["ToLocLat"].ToString();
                                                _parties.ToLocLong = co["ToLocLong"].ToString();
                                                _parties.ToLocName = co["ToLocName"].ToString();
                                                _parties.FromLocName = co["FromLocName"].ToString();
                                                _parties.FromLocPhone = co["FromLocPhone"].ToString();
                                                _parties.ToLocPhone = co["ToLocPhone"].ToString();
                                                _parties.FromLocUrl = co["FromLocUrl"].ToString();
                                                _parties.ToLocUrl = co["ToLocUrl"].ToString();
                                                _parties.FromPickupNote = co["FromPickupNote"].ToString();
                                                _parties.FromDropOffNote = co["FromDropOffNote"].ToString();
                                                _parties.ToPickupNote = co["ToPickupNote"].ToString();
                                                _parties.ToDropOffNote = co["ToDropOffNote"].ToString();
                                                _parties.CreatedBy = co["CreatedBy"].ToString();
                                                _parties.VIP = co["VIP"].ToString();
                                                _parties.WheelChair = co["WheelChair"].ToString();
                                                _parties.BabySeat = co["BabySeat"].ToString();
                                                _parties.Pet = co["Pet"].ToString();
                                                // Non-empty ParkingType text means true, and the raw
                                                // text is kept as the name.
                                                _parties.ParkingType = Convert.ToBoolean(co["ParkingType"].ToString() == "" ? 0 : 1);
                                                _parties.ParkingTypeName = co["ParkingType"].ToString();
                                                string url = WebConfigurationManager.AppSettings["IconListPath"];
                                                // One icon query per party row.
                                                DataSet ds2 = dal.GetPartyIconList(Convert.ToInt32(co["PartyId_Pk"]));
                                                if (ds2.Tables[0].Rows.Count > 0)
                                                {
                                                    foreach (DataRow imagelabel2 in ds2.Tables[0].Rows)
                                                    {
                                                        IconList _PartiesIconList = new IconList();
                                                        _PartiesIconList.IconList_PK = Convert.ToInt32(imagelabel2["IconList_PK"].ToString());
                                                        _PartiesIconList.IconName = imagelabel2["Name"].ToString();
                                                        _PartiesIconList.Image = url + imagelabel2["Image"];
                                                        ListIconList.Add(_PartiesIconList);
                                                        _parties.IconList = ListIconList;
                                                    }
                                                }
                                                // PartySMS is converted without a null guard.
                                                _parties.PartySMS = Convert.ToBoolean(co["PartySMS"]);
                                                parties.Add(_parties);
                                                // The buckets are rebuilt after each party, as in
                                                // the other branches; the last pass is complete.
                                                List<Parties> _newparties = new List<Parties>();
                                                List<LocationFrom> listlocationfrom = new List<LocationFrom>();
                                                string key_type = string.Empty;
                                                // Each distinct LocFromTo value becomes a bucket
                                                // labelled with that value.
                                                foreach (var location in DropOffLocationAddress)
                                                {
                                                    LocationFrom _datalocation = new LocationFrom();
                                                    _datalocation.LocFromTo = location.Name;
                                                    // Parties join the bucket whose label equals their
                                                    // own LocFromTo text.
                                                    _newparties = parties.Where(p => p.LocFromTo == _datalocation.LocFromTo).ToList();
                                                    Cancelledsize = _newparties.Count;
                                                    // These end with the last bucket's party count and
                                                    // summed size.
                                                    Cancelledsizecount = _newparties.Sum(kk => kk.Size).ToString();
                                                    _datalocation.PartiesList = _newparties;
                                                    listlocationfrom.Add(_datalocation);
                                                }
                                                // Replaced on every row; the caller sees the final
                                                // version.
                                                paddress.LocFromTo = listlocationfrom;
                                            }
                                        }
                                        // Button messages are loaded once, after all rows are
                                        // mapped.
                                        dsMessages = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                                        foreach (DataRow dr in dsMessages.Tables["table"].Rows)
                                        {
                                            var pmessage = new PartyMessages();
                                            pmessage.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                            pmessage.Message = dr["Message"].ToString();
                                            pmessage.Code = dr["Code"].ToString();
                                            pmessage.MessageType = dr["MessageType"].ToString();
                                            pmessage.Status = dr["Status"].ToString();
                                            pmessage.ButtonText = dr["ButtonText"].ToString();
                                            pmessage.TypeId = dr["TypeId"].ToString();
                                            messages.Add(pmessage);
                                        }

                                        paddress.PartyMessageslist = messages;

                                        // GetCounts now switches from the filtered rows to the
                                        // counts query result.
                                        GetCounts = dal.GetPickupAndDropoffCounts(id, userId);
                                        foreach (DataRow dr in GetCounts.Tables["table"].Rows)
                                        {
                                            var _counts = new PartysCounts();
                                            // Each figure becomes "count(size)", for example
                                            // "4(7)".
                                            _counts.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"] + ")";
                                            _counts.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"] + ")";
                                            _counts.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"] + ")";
                                            list.Add(_counts);
                                        }

                                        paddress.PickupAndDropoffCounts = list;

                                        // The overall figure, for example "3(3)" for three parties
                                        // of size 1.
                                        paddress.PartyAllcounts = Cancelledcount + "(" + AllCounts + ")";

                                        // The payload is published last, once it is complete.
                                        pr.data = paddress;
                                    }
                                }
                                else
                                {
                                    pr.ResposeCode = "117";
                                    pr.Description = "No cancelled party(s)";
                                    var paddress = new PartyAddress();
                                    List<PartyMessages> messages = new List<PartyMessages>();
                                    dsMessages = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                                    foreach (DataRow dr in dsMessages.Tables["table"].Rows)
                                    {
                                        var pmessage = new PartyMessages();
                                        pmessage.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                        pmessage.Message = dr["Message"].ToString();
                                        pmessage.Code = dr["Code"].ToString();
                                        pmessage.MessageType = dr["MessageType"].ToString();
                                        pmessage.Status = dr["Status"].ToString();
                                        pmessage.ButtonText = dr["ButtonText"].ToString();
                                        pmessage.TypeId = dr["TypeId"].ToString();
                                        messages.Add(pmessage);
                                    }

                                    paddress.PartyMessageslist = messages;

                                    GetCounts = dal.GetPickupAndDropoffCounts(id, userId);
                                    foreach (DataRow dr in GetCounts.Tables["table"].Rows)
                                    {
                                        var _counts = new PartysCounts();
                                        _counts.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"] + ")";
                                        _counts.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"] + ")";
                                        _counts.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"] + ")";
                                        list.Add(_counts);
                                    }
                                    paddress.PickupAndDropoffCounts = list;

                                    paddress.PartyAllcounts = Cancelledcount + "(" + (AllCounts.ToString() == "" ? "0" : AllCounts) + ")";

                                    pr.data = paddress;
                                };
                            }
                            else
                            {
                                // The flags hid everything or no row passed the filter: code
                                // "117".
                                pr.ResposeCode = "117";
                                pr.Description = "No cancelled party(s)";
                                var paddress = new PartyAddress();
                                List<PartyMessages> messages = new List<PartyMessages>();
                                // Messages are still loaded so that the response shape matches the
                                // party path.
                                dsMessages = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                                foreach (DataRow dr in dsMessages.Tables["table"].Rows)
                                {
                                    var pmessage = new PartyMessages();
                                    pmessage.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                    pmessage.Message = dr["Message"].ToString();
                                    pmessage.Code = dr["Code"].ToString();
                                    pmessage.MessageType = dr["MessageType"].ToString();
                                    pmessage.Status = dr["Status"].ToString();
                                    pmessage.ButtonText = dr["ButtonText"].ToString();
                                    pmessage.TypeId = dr["TypeId"].ToString();
                                    messages.Add(pmessage);
                                }

                                paddress.PartyMessageslist = messages;

                                GetCounts = dal.GetPickupAndDropoffCounts(id, userId);
                                foreach (DataRow dr in GetCounts.Tables["table"].Rows)
                                {
                                    var _counts = new PartysCounts();
                                    _counts.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"] + ")";
                                    _counts.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"] + ")";
                                    _counts.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"] + ")";
                                    list.Add(_counts);
                                }
                                paddress.PickupAndDropoffCounts = list;

                                // AllCounts is empty, so the figure becomes "0(0)".
                                paddress.PartyAllcounts = Cancelledcount + "(" + (AllCounts.ToString() == "" ? "0" : AllCounts) + ")";

                                pr.data = paddress;
                            };
                        }
                        else
                        {
                            // Status "1" but no party rows came back; filtering never ran.
                            pr.ResposeCode = "117";
                            pr.Description = "No cancelled party(s)";
                            var paddress = new PartyAddress();
                            List<PartyMessages> messages = new List<PartyMessages>();
                            dsMessages = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                            foreach (DataRow dr in dsMessages.Tables["table"].Rows)
                            {
                                var pmessage = new PartyMessages();
                                pmessage.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                pmessage.Message = dr["Message"].ToString();
                                pmessage.Code = dr["Code"].ToString();
                                pmessage.MessageType = dr["MessageType"].ToString();
                                pmessage.Status = dr["Status"].ToString();
                                pmessage.ButtonText = dr["ButtonText"].ToString();
                                pmessage.TypeId = dr["TypeId"].ToString();
                                messages.Add(pmessage);
                            }

                            paddress.PartyMessageslist = messages;

                            GetCounts = dal.GetPickupAndDropoffCounts(id, userId);
                            foreach (DataRow dr in GetCounts.Tables["table"].Rows)
                            {
                                var _counts = new PartysCounts();
                                _counts.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"] + ")";
                                _counts.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"] + ")";
                                _counts.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"] + ")";
                                list.Add(_counts);
                            }
                            paddress.PickupAndDropoffCounts = list;

                            // Both counters are untouched on this path, giving "0(0)".
                            paddress.PartyAllcounts = Cancelledcount + "(" + (AllCounts.ToString() == "" ? "0" : AllCounts) + ")";

                            pr.data = paddress;
                        };
                    }
                    else
                    {
                        // A status other than "1" passes through as reported.
                        pr.ResposeCode = respcode;
                        pr.Description = description;
                    }
                }
            }
            catch (Exception err)
            {
                // Any exception is logged with the method and type names: a bad userId, a missing
                // table or row, or a failed conversion or date parse.
                ExceptionBAL.Exception(err, _function, _filename);
                // _strErr receives the formatted error text, and pr is left as it was when the
                // exception was thrown.
                _strErr = Helper.ErrorXml(err.Message, _filename);
            }
            // pr is returned on every path. After a failure it may be partly filled; for example,
            // an exception while loading messages leaves ResposeCode set but data unset.
            return pr;
        }
    }
}

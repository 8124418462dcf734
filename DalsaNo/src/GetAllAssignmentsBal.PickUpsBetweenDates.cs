/*
 * Builds the grouped, permission-filtered pickup list that this method returns for one company id
 * and date range. The rule rows for userId are loaded first into six instance flags, and three of
 * them later pick a DataView row filter over the pickup table. The filtered copy is grouped, and
 * each row becomes a party record with fare figures, flight links and icons, using one icon query
 * per party. The setting argument chooses the grouping column, the text that ties each party back
 * to its group and the two CommonKey fields; the three branches otherwise run the same steps.
 * Messages and the count summary come from two more data calls, made after the parties are built
 * or when nothing is found.
 */
using System.Data;
using System.Linq;

namespace DalsaNo
{
    public partial class GetAllAssignmentsBal
    {
        /// <summary>
        /// Returns the pickups between FromDate and ToDate that this user may see, grouped by
        /// driver ("bydriver"), by reserved time ("bytime") or by route (any other setting,
        /// LocFromTo). Button messages and the user's pickup and drop-off counts are attached both
        /// when rows are found and when none are. Any exception is logged and the method returns
        /// an empty exres, so no success code goes out with partial data.
        /// </summary>
        public ShuttleQEntities.PartiesResult GetAllPickUpsBetweenDates(int id, string userId, string FromDate, string ToDate, string DeviceType, string setting, string Key)
        {
            // The method name is found at run time through reflection. Its only use is to label
            // the log entry written in the catch block.
            string methodname = System.Reflection.MethodBase.GetCurrentMethod().Name.Trim();
            // request holds the text that this instance's ToString returns. The catch block passes
            // it both to the exception log and to Helper.ErrorXml.
            string request = ToString();
            string response = ToString();
            string fmcptoken = ToString();
            string result = string.Empty;

            // count starts at 0 and is used as the row index into "Table1" before any grouping
            // loop runs. The grouping loops overwrite it later, so every read of the response row
            // must come before them.
            int count = 0; int alldata = 0;

            // allsize is kept as text, not as a number, because its only use is to be joined into
            // the PartyAllcounts string.
            string allsize = string.Empty;
            string size = string.Empty;

            System.Data.DataSet dssyssettings = new System.Data.DataSet();
            // ds stays empty until a permission filter yields a view. It then holds exactly one
            // table, the filtered copy, and all later counting, grouping and distinct-name reads
            // use that table.
            System.Data.DataSet ds = new System.Data.DataSet();
            System.Data.DataSet dsuserdetails = new System.Data.DataSet();
            System.Data.DataSet dsuserRuledetails = new System.Data.DataSet();
            // dsMessages is assigned on whichever path runs, so each call of this method makes at
            // most one GetPartyMessages call.
            System.Data.DataSet dsMessages = new System.Data.DataSet();

            // _partysCounts is declared outside the branches and filled by whichever path runs. It
            // gets one entry per row of the counts table and is attached to that path's
            // PartyAddress.
            System.Collections.Generic.List<ShuttleQEntities.PartysCounts> _partysCounts = new System.Collections.Generic.List<ShuttleQEntities.PartysCounts>();

            int totalRows = 0;

            // exres is the only value returned. Each path inside the try sets its code and
            // description, and the success and no-records paths also set data.
            ShuttleQEntities.PartiesResult exres = new ShuttleQEntities.PartiesResult();

            // A failure part-way through loses all work done so far. For example, a bad conversion
            // in the tenth party row throws away the nine parties already mapped, because the
            // catch block replaces exres.
            try
            {
                
                // userId must be numeric. A non-numeric value throws here and lands in the catch
                // block, so the result carries no response code.
                dsuserRuledetails = Userdal.GetUserRuleAccess(System.Convert.ToInt32(userId));
                // The permission fields are only assigned when a matching rule row exists. If a
                // rule is missing, the field keeps the value it already held on this instance.
                if (dsuserRuledetails != null)
                {
                    // Tables[0] must exist whenever the data call returns a DataSet. An empty
                    // table leaves all six flags as they were.
                    foreach (System.Data.DataRow dr in dsuserRuledetails.Tables[0].Rows)
                    {
                        // Each rule row sets at most one flag. Row order matters only if the same
                        // rule appears twice, in which case the last row wins.
                        if (System.Convert.ToInt32(dr["RuleId_Fk"]) == (int)UserRules.SeeAssigned)
                        {
                            // Access must convert to bool. Convert.ToBoolean takes a bool, a
                            // number (where any non-zero value is true) or the text True or False.
                            // It throws on DBNull or on other text such as 1, and the call then
                            // ends in the catch block.
                            _seeAssigned = System.Convert.ToBoolean(dr["Access"]);
                        }
                        else if (System.Convert.ToInt32(dr["RuleId_Fk"]) == (int)UserRules.SeeUnassigned)
                        {
                            // _seeUnassigned decides whether pickups marked -1 in DriverId_Fk can
                            // pass the row filters below.
                            _seeUnassigned = System.Convert.ToBoolean(dr["Access"]);

                        }
                        else if (System.Convert.ToInt32(dr["RuleId_Fk"]) == (int)UserRules.SeeOthers)
                        {
                            // _seeOthers decides whether pickups assigned to a driver id other
                            // than userId can pass the row filters below.
                            _seeOthers = System.Convert.ToBoolean(dr["Access"]);

                        }
                        else if (System.Convert.ToInt32(dr["RuleId_Fk"]) == (int)UserRules.IsDirectDropOff)
                        {
                            _isDirectDropOff = System.Convert.ToBoolean(dr["Access"]);

                        }
                        else if (System.Convert.ToInt32(dr["RuleId_Fk"]) == (int)UserRules.Remove)
                        {
                            _remove = System.Convert.ToBoolean(dr["Access"]);

                        }
                        else if (System.Convert.ToInt32(dr["RuleId_Fk"]) == (int)UserRules.Edit)
                        {
                            // A row whose RuleId_Fk matches none of the six rules falls through
                            // every branch and changes nothing. A DBNull RuleId_Fk throws in
                            // Convert.ToInt32 before any comparison is made.
                            _edit = System.Convert.ToBoolean(dr["Access"]);

                        }

                    }
                }
                

                // The result must hold a "Table1" with at least one row carrying respcode and
                // description. Tables[0] holds the pickups themselves.
                dssyssettings = dal.CompletedCancelAllPickupsBetweenDates(id, FromDate, ToDate, Key);
                // If the result has no table named Table1, Tables returns null and the indexer
                // throws. If Table1 has no rows, Rows[0] throws. Either way the call ends in the
                // catch block with an empty result.
                var respcode = dssyssettings.Tables["Table1"].Rows[count]["respcode"].ToString();
                // description comes from the same response row. It is passed back unchanged on the
                // non-success path and in the route branch.
                var description = dssyssettings.Tables["Table1"].Rows[count]["description"].ToString();

                // When the procedure does not report success, its own code and description are
                // passed straight back and no messages or counts are attached.
                if (respcode == ((int)Enums.ResposeCodes.Success).ToString())
                {

                    // The three setting branches differ only in the grouping column and the
                    // CommonKeyDriver and CommonKeyTime values. A change to shared logic has to be
                    // made in all three.
                    if (setting == "bydriver")
                    {
                        // The setting is compared with ==, which is exact and case-sensitive, so a
                        // value such as ByDriver falls through to the route branch. Rows.Count
                        // here counts every returned pickup before any filtering, so a non-zero
                        // count can still end in No records found once the filters run.
                        if (dssyssettings.Tables[0].Rows.Count > 0)
                        {

                            // The company master must return at least one row, or Rows[0] throws.
                            System.Data.DataSet compmaster = dal.GetCompanymaster(id);
                            System.Data.DataTable dtcompany = new System.Data.DataTable();
                            dtcompany = compmaster.Tables[0];
                            var gmapsetting = dtcompany.Rows[0]["GMapSetting"];


                            // DefaultView belongs to the pickup table, so the filters below change
                            // that table's shared view. ToTable copies only the rows that pass the
                            // filter.
                            System.Data.DataView view = dssyssettings.Tables[0].DefaultView;
                            // Every later RowFilter assignment replaces this whole expression,
                            // Status=5 included, so Status=5 is joined back on after them.
                            if (view != null) view.RowFilter = "Status=5";
                            // A user with none of the three permissions sees nothing. view becomes
                            // null, no table is added and the "No records found" path runs.
                            if (!_seeAssigned && !_seeUnassigned && !_seeOthers)
                            {
                                view = null;
                            }
                            else if (!_seeAssigned && !_seeUnassigned && _seeOthers)
                            {
                                // -1 in DriverId_Fk marks an unassigned pickup. For example,
                                // userId 42 gives "DriverId_Fk<>42 and DriverId_Fk<>-1", which
                                // means other drivers only.
                                view.RowFilter = "DriverId_Fk<>" + userId + " and DriverId_Fk<>" + -1 + "";
                            }
                            else if (!_seeAssigned && _seeUnassigned && !_seeOthers)
                            {
                                // Unassigned pickups only. The user's own rows and other drivers'
                                // rows are both dropped.
                                view.RowFilter = "DriverId_Fk=" + -1 + "";
                            }
                            else if (!_seeAssigned && _seeUnassigned && _seeOthers)
                            {
                                // Excluding only the user's own id keeps both unassigned rows (-1)
                                // and other drivers' rows.
                                view.RowFilter = "DriverId_Fk<>" + userId;
                            }
                            else if (_seeAssigned && !_seeUnassigned && !_seeOthers)
                            {
                                // Only the user's own pickups pass. userId is joined into the
                                // expression as the text the caller passed, which Convert.ToInt32
                                // has already accepted above, so DriverId_Fk is compared with that
                                // number.
                                view.RowFilter = "DriverId_Fk=" + userId;
                            }
                            else if (_seeAssigned && !_seeUnassigned && _seeOthers)
                            {
                                // Own and others' rows without unassigned ones. The filter drops
                                // only -1.
                                view.RowFilter = "DriverId_Fk<>" + (-1) + "";
                            }
                            else if (_seeAssigned && _seeUnassigned && !_seeOthers)
                            {
                                // The user's own rows plus unassigned rows. For userId 42 this is
                                // "DriverId_Fk=42 or DriverId_Fk=-1".
                                view.RowFilter = "DriverId_Fk=" + userId + " or DriverId_Fk=" + (-1) + "";
                            }


                            // AppendRowFilter receives the permission expression and Status=5, and
                            // its result is the expression that ToTable uses. When all three
                            // visibility flags are true, none of the branches above runs, so the
                            // expression passed in is still only Status=5 and no driver condition
                            // applies.
                            if (view != null) view.RowFilter = AppendRowFilter(view.RowFilter, "Status=5");
                            if (view != null)
                            {
                                // ds.Tables[0] exists only when this runs. The check below tests
                                // view first so Tables[0] is never read when no table was added.
                                ds.Tables.Add(view.ToTable());
                            }


                            if (view != null && ds.Tables[0].Rows.Count > 0)
                            {
                                // _dtResults ends up as the same table object as ds.Tables[0], so
                                // the grouping, the row count and the Size sum below all read the
                                // filtered rows.
                                System.Data.DataTable _dtResults = new System.Data.DataTable();
                                _dtResults = ds.Tables[0];

                                // Each group is one driver name with its rows ordered by
                                // Booking_Date. Groups come out in the order each name first
                                // appears in the filtered rows.
                                System.Collections.Generic.List<System.Linq.IOrderedEnumerable<System.Data.DataRow>> _partiesLoc =
                                            System.Linq.Enumerable.ToList(_dtResults.AsEnumerable().GroupBy(r => new
                                            {
                                                Dept = r["DriverName"]
                                            }).Select(g => g.OrderBy(r => r["Booking_Date"])));

                                // The grouping key is an anonymous object that holds the boxed
                                // cell, so equal values group together and DBNull cells form a
                                // group of their own. OrderBy compares the boxed Booking_Date
                                // values, so they must share one comparable type. The ordering
                                // runs lazily when each group is iterated in the mapping loop, so
                                // a comparison failure shows up there, not at this line.
                                if (_partiesLoc.Count > 0)
                                {
                                    
                                    // alldata is the number of rows left after the permission and
                                    // status filters, not the number the data call returned.
                                    alldata = ds.Tables[0].Rows.Count;
                                    // Field<int> requires Size to be a non-null Int32 column. A
                                    // null or other type throws and ends in the catch block.
                                    allsize = _dtResults.AsEnumerable().Sum(k => k.Field<int>("Size")).ToString();

                                    // count is still 0 here, so this reads the same response row
                                    // as respcode above.
                                    var respcode1 = dssyssettings.Tables["Table1"].Rows[count]["respcode"].ToString();
                                    var description1 = dssyssettings.Tables["Table1"].Rows[count]["description"].ToString();
                                    // From here on exres carries the success code, even before any
                                    // party is mapped. If mapping throws later, the catch block
                                    // replaces exres, so that code does not survive.
                                    exres.ResposeCode = respcode1;
                                    exres.Description = description1;

                                    //location

                                    var _dts = (from dataRow in ds.Tables[0].AsEnumerable()
                                                select new { Name = dataRow.Field<string>("DriverName") }).OrderBy(jj => jj.Name).Distinct().ToList();
                                    // _dts is the distinct driver names in alphabetical order. It
                                    // fixes the order of the LocFromTo groups in the result.
                                    if (respcode1 == ((int)Enums.ResposeCodes.Success).ToString())
                                    {
                                        // _loc, _partyaddress and _lstpartymessages are created
                                        // once for the whole success path. _partyaddress is the
                                        // object that finally goes into exres.data.
                                        System.Collections.Generic.List<ShuttleQEntities.Parties> _loc = new System.Collections.Generic.List<ShuttleQEntities.Parties>();
                                        ShuttleQEntities.PartyAddress _partyaddress = new ShuttleQEntities.PartyAddress();
                                        System.Collections.Generic.List<ShuttleQEntities.PartyMessages> _lstpartymessages = new System.Collections.Generic.List<ShuttleQEntities.PartyMessages>();
                                        // _loc grows by one party per row across all groups.
                                        foreach (System.Linq.IOrderedEnumerable<System.Data.DataRow> p in _partiesLoc)
                                        {
                                            // Rows come out of each group in Booking_Date order,
                                            // so _loc keeps one driver's rows together. For
                                            // example, with driver rows B1, A1, B2 in table order,
                                            // _partiesLoc is the B group and then the A group, and
                                            // _loc becomes B1 and B2 in date order, followed by
                                            // A1.
                                            foreach (System.Data.DataRow row in System.Linq.Enumerable.AsEnumerable(p))
                                            {
                                                // Each row gets a new party and a new icon list, so
                                                // no two parties share an icon list.
                                                ShuttleQEntities.Parties _data = new ShuttleQEntities.Parties();
                                                System.Collections.Generic.List<ShuttleQEntities.IconList> _lstIconlist = new System.Collections.Generic.List<ShuttleQEntities.IconList>();

                                                // Booking_Date is kept as text and later parsed with
                                                // Convert.ToDateTime for the flight URLs. That parse
                                                // uses the server culture.
                                                _data.Booking_Date = row["Booking_Date"].ToString();
                                                // Text columns are copied with ToString, so a DBNull
                                                // becomes an empty string and does not throw. The
                                                // numeric columns further down go through Convert
                                                // and do throw on DBNull or empty text.
                                                _data.FirstName = row["FirstName"].ToString();
                                                _data.LastName = row["LastName"].ToString();
                                                _data.PartyInfo = row["PartyInfo"].ToString();
                                                _data.Code = row["Code"].ToString();
                                                _data.CommonId = row["CommonId"].ToString();
                                                _data.DriverName = row["DriverName"].ToString();
                                                _data.LOC = row["LOC"].ToString();
                                                _data.PhoneNumber = row["PhoneNumber"].ToString();
                                                _data.PartyType = row["PartyType"].ToString();
                                                _data.RecordType = row["RecordType"].ToString();
                                                _data.LocTo = row["LocTo"].ToString();
                                                _data.LocFrom = row["LocFrom"].ToString();
                                                // LocFromTo is the route text. In this branch it
                                                // also feeds CommonKeyDriver below, and in the route
                                                // branch it is the grouping key.
                                                _data.LocFromTo = row["LocFromTo"].ToString();
                                                _data.FromLocationAddress = row["FromLocationAddress"].ToString();
                                                _data.ToLocationAddress = row["ToLocationAddress"].ToString();
                                                // ReserveTime is kept as text. In the by-time branch
                                                // the same text is both the grouping key and the
                                                // match key.
                                                _data.ReserveTime = row["ReserveTime"].ToString();
                                                // FromId and ToId must be numeric text. An empty or
                                                // null value throws.
                                                _data.FromId = System.Convert.ToInt32(row["FromId"].ToString());
                                                _data.ToId = System.Convert.ToInt32(row["ToId"].ToString());
                                                // In this by-driver branch CommonKeyDriver takes
                                                // LocFromTo and CommonKeyTime takes ReserveTime. The
                                                // other two branches fill these keys differently.
                                                _data.CommonKeyDriver = row["LocFromTo"].ToString();
                                                _data.CommonKeyTime = row["ReserveTime"].ToString();
                                                _data.TripCharge = System.Convert.ToDouble(row["TripCharge"]);
                                                _data.Tax = System.Convert.ToDouble(row["Tax"]);
                                                _data.ServiceFee = System.Convert.ToDouble(row["ServiceFee"]);
                                                _data.Gratuiaty = System.Convert.ToDouble(row["Gratuiaty"]);
                                                _data.AddlGratuiaty = System.Convert.ToDouble(row["AddlGratuiaty"]);
                                                _data.TotalCharge = System.Convert.ToDouble(row["TotalCharge"]);
                                                // This is the total less the additional gratuity.
                                                // For example, TotalCharge 50 and AddlGratuiaty 5
                                                // give 45.
                                                _data.TotalChargeWithOutAddlGratuity = System.Convert.ToDouble(row["TotalCharge"]) - System.Convert.ToDouble(row["AddlGratuiaty"]);

                                                // Status is converted through its text form. A
                                                // DBNull therefore becomes an empty string, and
                                                // Convert.ToInt32 rejects that with a
                                                // FormatException.
                                                _data.Status = System.Convert.ToInt32(row["Status"].ToString());
                                                // The Wait column feeds three fields: the raw
                                                // number, the colour from Getwaitingcolor and the
                                                // text from GetMintsToHours. Each of them reads the
                                                // same cell.
                                                _data.Wait = System.Convert.ToInt32(row["Wait"]);
                                                // An empty or null QuotedWait is passed as 0. Wait,
                                                // PartyTypeId_Fk and TimeWarn must convert without
                                                // that fallback.
                                                _data.WaitingColor = Getwaitingcolor(System.Convert.ToInt32(row["Wait"]), System.Convert.ToInt32(row["PartyTypeId_Fk"]), System.Convert.ToInt32(row["QuotedWait"].ToString() == "" ? "0" : row["QuotedWait"].ToString()), System.Convert.ToInt32(row["TimeWarn"]));
                                                // GetMintsToHours receives the Wait cell as text,
                                                // not the converted number stored in _data.Wait.
                                                _data.WaitHours = GetMintsToHours(row["Wait"].ToString());

                                                _data.Direction = row["Direction"].ToString();
                                                // DriverId keeps -1 for an unassigned pickup, which
                                                // is the same marker the row filters test.
                                                _data.DriverId = System.Convert.ToInt32(row["DriverId_Fk"]);
                                                // An empty or null DriverStatus becomes 0 instead of
                                                // throwing.
                                                _data.DriverStatus = System.Convert.ToInt32(row["DriverStatus"].ToString() == "" ? "0" : row["DriverStatus"].ToString());
                                                // PartyId_Pk is also the key for the icon lookup
                                                // below. It is converted again there, not taken from
                                                // _data.PartyId.
                                                _data.PartyId = System.Convert.ToInt32(row["PartyId_Pk"]);
                                                _data.PaymentOption = System.Convert.ToInt32(row["PaymentOption"]);// 0-Cash or Check, 1-Credit Card
                                                // Size is the value the group loop below sums. The
                                                // earlier allsize total reads the same column with
                                                // Field<int>.
                                                _data.Size = System.Convert.ToInt32(row["Size"]);//Passengers
                                                _data.ChildCount = System.Convert.ToInt32(row["ChildCount"]);
                                                _data.AdultCount = System.Convert.ToInt32(row["AdultCount"]);
                                                _data.DriverPhone = row["DriverPhone"].ToString();
                                                _data.Res_Hours = row["Res_Hours"].ToString();//Resevredtime
                                                _data.Res_Minutes = row["Res_Minutes"].ToString();//Resevredtime
                                                _data.SMSProvider = row["SMSProvider"].ToString();

                                                // PaymentName is filled from the column named Name.
                                                _data.PaymentName = row["Name"].ToString();
                                                _data.RoomNumber = row["RoomNumber"].ToString();
                                                _data.Notes = row["Notes"].ToString();
                                                _data.ExternalNotes = row["ExternalNotes"].ToString();
                                                _data.PartyTypeId = System.Convert.ToInt32(row["PartyTypeId_Fk"]);
                                                _data.AlternatePhone = row["AlternatePhone"].ToString();
                                                _data.PickedupTime = row["PickedupTime"].ToString();
                                                _data.Reserve_day_format = row["Reserve_day_format"].ToString();
                                                // The placeholder "No FlightNumber" is normalised to
                                                // an empty string, so the URL check below treats it
                                                // as no flight.
                                                _data.FlightNUmber = row["FlightNUmber"].ToString() == "No FlightNumber" ? "" : row["FlightNUmber"].ToString();
                                                _data.Email = row["Email"].ToString();
                                                // navurl and navurl2 are the path parts placed
                                                // between FlightTrackingUrl and the flight number in
                                                // the arrival link and the departure link.
                                                _data.navurl = row["navurl"].ToString();
                                                _data.navurl2 = row["navurl2"].ToString();
                                                // The departure number gets the same placeholder
                                                // check as the pickup number, so either link can be
                                                // empty on its own.
                                                _data.FlightNumberDeparture = row["FlightNumberDeparture"].ToString() == "No FlightNumber" ? "" : row["FlightNumberDeparture"].ToString();

                                                // Only an empty flight number skips the link. Any
                                                // other text, including plain spaces, builds a link
                                                // and requires Booking_Date to parse as a date.
                                                if (_data.FlightNUmber != "")
                                                {
                                                    // The link is FlightTrackingUrl + navurl + "/" +
                                                    // flight number, followed by the year, two-digit
                                                    // month and two-digit day taken from Booking_Date.
                                                    _data.PickupAirlineUrl = FlightTrackingUrl + _data.navurl + "/" + _data.FlightNUmber + "?year=" + System.Convert.ToDateTime(_data.Booking_Date).ToString("yyyy") + "&month=" + System.Convert.ToDateTime(_data.Booking_Date).ToString("MM") + "&date=" + System.Convert.ToDateTime(_data.Booking_Date).ToString("dd");
                                                }
                                                else
                                                {
                                                    // An empty string, not null, marks a party with no
                                                    // arrival flight.
                                                    _data.PickupAirlineUrl = "";
                                                }

                                                // The departure link uses navurl2 and
                                                // FlightNumberDeparture but the same Booking_Date as
                                                // the pickup link.
                                                if (_data.FlightNumberDeparture != "")
                                                {
                                                    _data.DropoffAirlineUrl = FlightTrackingUrl + _data.navurl2 + "/" + _data.FlightNumberDeparture + "?year=" + System.Convert.ToDateTime(_data.Booking_Date).ToString("yyyy") + "&month=" + System.Convert.ToDateTime(_data.Booking_Date).ToString("MM") + "&date=" + System.Convert.ToDateTime(_data.Booking_Date).ToString("dd");
                                                }
                                                else
                                                {
                                                    _data.DropoffAirlineUrl = "";
                                                }

                                                _data.CreatedBy = row["CreatedBy"].ToString();
                                                // VIP, WheelChair, BabySeat and Pet are passed
                                                // through as text, with a DBNull becoming an empty
                                                // string.
                                                _data.VIP = row["VIP"].ToString();
                                                _data.WheelChair = row["WheelChair"].ToString();
                                                _data.BabySeat = row["BabySeat"].ToString();
                                                _data.Pet = row["Pet"].ToString();
                                                // ParkingType is true whenever the column holds any
                                                // non-empty text and false when it is empty or null.
                                                // The text itself is kept in ParkingTypeName.
                                                _data.ParkingType = System.Convert.ToBoolean(row["ParkingType"].ToString() == "" ? 0 : 1);//0-Valet,1-Self

                                                // Coordinates are kept as text exactly as stored.
                                                // Nothing here parses or checks them.
                                                _data.FromLocLat = row["FromLocLat"].ToString();
                                                _data.FromLocLong = row["FromLocLong"].ToString();
                                                _data.ToLocLat = row["ToLocLat"].ToString();
                                                _data.ToLocLong = row["ToLocLong"].ToString();

                                                _data.ToLocName = row["ToLocName"].ToString();
                                                _data.FromLocName = row["FromLocName"].ToString();
                                                _data.FromLocPhone = row["FromLocPhone"].ToString();
                                                _data.ToLocPhone = row["ToLocPhone"].ToString();
                                                // The location URL columns are copied as text and
                                                // are separate from the flight links built above.
                                                _data.FromLocUrl = row["FromLocUrl"].ToString();
                                                _data.ToLocUrl = row["ToLocUrl"].ToString();

                                                _data.FromPickupNote = row["FromPickupNote"].ToString();
                                                _data.FromDropOffNote = row["FromDropOffNote"].ToString();
                                                _data.ToPickupNote = row["ToPickupNote"].ToString();
                                                _data.ToDropOffNote = row["ToDropOffNote"].ToString();
                                                _data.ParkingTypeName = row["ParkingType"].ToString();
                                                // The IconListPath app setting is prefixed to each
                                                // icon image name. If the setting is absent, the
                                                // prefix is empty.
                                                var IconPath = System.Web.Configuration.WebConfigurationManager.AppSettings["IconListPath"];
                                                // This is one data call per pickup row, so the
                                                // number of calls grows with the rows returned.
                                                var ds1 = dal.GetPartyIconList(System.Convert.ToInt32(row["PartyId_Pk"]));
                                                // ds1.Tables[0] must exist. A result with no icon
                                                // rows skips the loop, and the party is still added
                                                // to _loc below.
                                                if (ds1.Tables[0].Rows.Count > 0)
                                                {
                                                    foreach (System.Data.DataRow dr in ds1.Tables[0].Rows)
                                                    {
                                                        ShuttleQEntities.IconList _datalist = new ShuttleQEntities.IconList();
                                                        // IconList_PK goes through its text form, so a
                                                        // DBNull there throws a FormatException.
                                                        _datalist.IconList_PK = System.Convert.ToInt32(dr["IconList_PK"].ToString());
                                                        _datalist.IconName = dr["Name"].ToString();
                                                        // The setting value and the stored image name are
                                                        // joined with no separator. IconListPath must
                                                        // therefore end with whatever separator the stored
                                                        // names need.
                                                        _datalist.Image = IconPath + dr["Image"].ToString();
                                                        _lstIconlist.Add(_datalist);

                                                        // IconList is only assigned when the party has icon
                                                        // rows. Otherwise it keeps the default value from
                                                        // Parties.
                                                        _data.IconList = _lstIconlist;
                                                    }
                                                }

                                                // PartySMS converts the boxed value. It accepts a
                                                // bool, a number or the text True or False, and it
                                                // throws on DBNull.
                                                _data.PartySMS = System.Convert.ToBoolean(row["PartySMS"]);
                                                // The party joins _loc before the group list is
                                                // rebuilt, so the rebuild in this same pass already
                                                // includes it.
                                                _loc.Add(_data);

                                                // The group list is rebuilt from all of _loc after
                                                // every row. Only the pass after the last row holds
                                                // complete groups, and that pass is what leaves
                                                // _partyaddress.LocFromTo final.
                                                System.Collections.Generic.List<ShuttleQEntities.Parties> _locList = new System.Collections.Generic.List<ShuttleQEntities.Parties>();
                                                System.Collections.Generic.List<ShuttleQEntities.LocationFrom> _lstDataLocations = new System.Collections.Generic.List<ShuttleQEntities.LocationFrom>();


                                                string cols = string.Empty;
                                                // Example with three rows in _loc order A1, A2 and
                                                // B1. Pass one gives A:1 and B:0, pass two gives A:2
                                                // and B:0, and pass three gives A:2 and B:1, which
                                                // is the list that remains. Groups follow the sorted
                                                // _dts, not the order in _loc, and the work grows
                                                // with rows times group names.
                                                foreach (var i in _dts)
                                                {

                                                    ShuttleQEntities.LocationFrom _datalocation = new ShuttleQEntities.LocationFrom();
                                                    // The driver name is stored in a property called
                                                    // LocFromTo. All three branches use this result
                                                    // shape, so this property holds whichever key the
                                                    // branch groups on.
                                                    _datalocation.LocFromTo = i.Name;
                                                    // Parties are matched to a group by exact DriverName
                                                    // text.
                                                    _locList = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Where(_loc, j => j.DriverName == _datalocation.LocFromTo));

                                                    // count and size hold only the last group's values.
                                                    // Nothing after the loops reads them back into the
                                                    // result.
                                                    count = _locList.Count();
                                                    size = _locList.Sum(kk => kk.Size).ToString();

                                                    // PartiesList keeps _loc order, so the parties
                                                    // within each group stay in Booking_Date order.
                                                    _datalocation.PartiesList = _locList;
                                                    _lstDataLocations.Add(_datalocation);

                                                }
                                                // This is assigned on every row. After the loops it
                                                // holds the list built in the last pass.
                                                _partyaddress.LocFromTo = _lstDataLocations;
                                            }
                                        }

                                        // The same four arguments are passed on every path. The
                                        // result must contain a table named "table".
                                        dsMessages = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");

                                        // If the table is missing, Tables returns null and this
                                        // foreach throws. The name lookup also matches a table
                                        // named Table when there is no exact match. An empty table
                                        // gives an empty message list, not null.
                                        foreach (System.Data.DataRow dr in dsMessages.Tables["table"].Rows)
                                        {
                                            ShuttleQEntities.PartyMessages _datamessage = new ShuttleQEntities.PartyMessages();
                                            // Each message field is copied as text, so DBNull
                                            // values become empty strings.
                                            _datamessage.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                            _datamessage.Message = dr["Message"].ToString();
                                            _datamessage.Code = dr["Code"].ToString();
                                            _datamessage.MessageType = dr["MessageType"].ToString();
                                            _datamessage.Status = dr["Status"].ToString();
                                            _datamessage.ButtonText = dr["ButtonText"].ToString();
                                            _datamessage.TypeId = dr["TypeId"].ToString();

                                            _lstpartymessages.Add(_datamessage);
                                        }

                                        // The message list is attached before the counts are
                                        // fetched. Neither depends on the grouped parties.
                                        _partyaddress.PartyMessageslist = _lstpartymessages;
                                        // The result must contain a table named "table" with the
                                        // six count and size columns read below.
                                        System.Data.DataSet dsdrivercounts = dal.GetPickupAndDropoffCounts(id, userId);
                                        // Each row of the counts table adds one entry. An empty
                                        // table leaves PickupAndDropoffCounts as an empty list.
                                        foreach (System.Data.DataRow dr in dsdrivercounts.Tables["table"].Rows)
                                        {
                                            ShuttleQEntities.PartysCounts _partycount = new ShuttleQEntities.PartysCounts();
                                            // Each value is formatted as "count(size)". For
                                            // example, 3 drop-offs carrying 7 passengers give
                                            // "3(7)".
                                            _partycount.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"].ToString() + ")";
                                            // The pickup size column is read as mypickupfsize,
                                            // unlike the other two size columns, and that exact
                                            // name must exist in the result.
                                            _partycount.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                                            // The Gmap entry uses the same count(size) text format
                                            // as the two entries above it.
                                            _partycount.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                                            _partysCounts.Add(_partycount);
                                        }
                                        _partyaddress.PickupAndDropoffCounts = _partysCounts;
                                        // This is the total rows and passengers after the
                                        // permission filter. For example, 12 rows with Size
                                        // summing to 30 give "12(30)".
                                        _partyaddress.PartyAllcounts = alldata + "(" + allsize + ")";
                                        // This is the only place on the success path that sets
                                        // data. The code and description were already set near the
                                        // start of this branch.
                                        exres.data = _partyaddress;
                                    }

                                }
                                else
                                {
                                    // 117 with "No records found" is returned when grouping
                                    // produced no groups. Messages and counts are still attached.
                                    exres.ResposeCode = "117";
                                    exres.Description = "No records found";

                                    // A new, empty PartyAddress is used here, so LocFromTo keeps
                                    // its default and only the messages and counts are filled.
                                    ShuttleQEntities.PartyAddress _partyaddress = new ShuttleQEntities.PartyAddress { };
                                    System.Collections.Generic.List<ShuttleQEntities.PartyMessages> _lstpartymessages = new System.Collections.Generic.List<ShuttleQEntities.PartyMessages>();
                                    dsMessages = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");

                                    foreach (System.Data.DataRow dr in dsMessages.Tables["table"].Rows)
                                    {
                                        ShuttleQEntities.PartyMessages _datamessage = new ShuttleQEntities.PartyMessages();
                                        _datamessage.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                        _datamessage.Message = dr["Message"].ToString();
                                        _datamessage.Code = dr["Code"].ToString();
                                        _datamessage.MessageType = dr["MessageType"].ToString();
                                        _datamessage.Status = dr["Status"].ToString();
                                        _datamessage.ButtonText = dr["ButtonText"].ToString();
                                        _datamessage.TypeId = dr["TypeId"].ToString();

                                        _lstpartymessages.Add(_datamessage);
                                    }

                                    _partyaddress.PartyMessageslist = _lstpartymessages;


                                    // The counts call runs even when nothing is shown, so the
                                    // user's own counts do not depend on the permission filter.
                                    System.Data.DataSet dsdrivercounts = dal.GetPickupAndDropoffCounts(id, userId);
                                    foreach (System.Data.DataRow dr in dsdrivercounts.Tables["table"].Rows)
                                    {
                                        ShuttleQEntities.PartysCounts _partycount = new ShuttleQEntities.PartysCounts();
                                        _partycount.MyDropOff = dr["mydropoffcounts"].ToString() + "("
                                                                + dr["mydropoffsize"].ToString() + ")";
                                        _partycount.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                                        _partycount.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                                        _partysCounts.Add(_partycount);
                                    }
                                    _partyaddress.PickupAndDropoffCounts = _partysCounts;
                                    // allsize is empty on every no-records path, so it is shown as
                                    // 0. alldata is still 0, which gives "0(0)".
                                    _partyaddress.PartyAllcounts = alldata + "(" + (allsize.ToString() == "" ? "0" : allsize) + ")";
                                    exres.data = _partyaddress;
                                }

                            }
                            else
                            {
                                // This path covers both "no permissions" (view is null) and
                                // "filter matched no rows".
                                exres.ResposeCode = "117";
                                exres.Description = "No records found";

                                ShuttleQEntities.PartyAddress _partyaddress = new ShuttleQEntities.PartyAddress { };
                                System.Collections.Generic.List<ShuttleQEntities.PartyMessages> _lstpartymessages = new System.Collections.Generic.List<ShuttleQEntities.PartyMessages>();
                                // Messages are fetched even for a user with no visibility rights
                                // at all, so the caller still gets the message list.
                                dsMessages = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");

                                foreach (System.Data.DataRow dr in dsMessages.Tables["table"].Rows)
                                {
                                    ShuttleQEntities.PartyMessages _datamessage = new ShuttleQEntities.PartyMessages();
                                    _datamessage.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                    _datamessage.Message = dr["Message"].ToString();
                                    _datamessage.Code = dr["Code"].ToString();
                                    _datamessage.MessageType = dr["MessageType"].ToString();
                                    _datamessage.Status = dr["Status"].ToString();
                                    _datamessage.ButtonText = dr["ButtonText"].ToString();
                                    _datamessage.TypeId = dr["TypeId"].ToString();

                                    _lstpartymessages.Add(_datamessage);
                                }

                                _partyaddress.PartyMessageslist = _lstpartymessages;


                                // The counts call receives userId as the original string, not the
                                // parsed number.
                                System.Data.DataSet dsdrivercounts = dal.GetPickupAndDropoffCounts(id, userId);
                                foreach (System.Data.DataRow dr in dsdrivercounts.Tables["table"].Rows)
                                {
                                    ShuttleQEntities.PartysCounts _partycount = new ShuttleQEntities.PartysCounts();
                                    _partycount.MyDropOff = dr["mydropoffcounts"].ToString() + "("
                                                            + dr["mydropoffsize"].ToString() + ")";
                                    _partycount.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                                    _partycount.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                                    _partysCounts.Add(_partycount);
                                }
                                _partyaddress.PickupAndDropoffCounts = _partysCounts;
                                // Neither total was computed on this path, so the text is fixed at
                                // 0(0) whatever the data call returned.
                                _partyaddress.PartyAllcounts = alldata + "(" + (allsize.ToString() == "" ? "0" : allsize) + ")";
                                exres.data = _partyaddress;
                            }

                        }
                        else
                        {
                            // This path runs when the procedure reported success but returned no
                            // pickup rows at all.
                            exres.ResposeCode = "117";
                            exres.Description = "No records found";

                            // No company master call happens on this path, because that lookup
                            // sits inside the row-count check.
                            ShuttleQEntities.PartyAddress _partyaddress = new ShuttleQEntities.PartyAddress { };
                            System.Collections.Generic.List<ShuttleQEntities.PartyMessages> _lstpartymessages = new System.Collections.Generic.List<ShuttleQEntities.PartyMessages>();
                            dsMessages = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");

                            foreach (System.Data.DataRow dr in dsMessages.Tables["table"].Rows)
                            {
                                ShuttleQEntities.PartyMessages _datamessage = new ShuttleQEntities.PartyMessages();
                                _datamessage.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                _datamessage.Message = dr["Message"].ToString();
                                _datamessage.Code = dr["Code"].ToString();
                                _datamessage.MessageType = dr["MessageType"].ToString();
                                _datamessage.Status = dr["Status"].ToString();
                                _datamessage.ButtonText = dr["ButtonText"].ToString();
                                _datamessage.TypeId = dr["TypeId"].ToString();

                                _lstpartymessages.Add(_datamessage);
                            }

                            _partyaddress.PartyMessageslist = _lstpartymessages;


                            // The counts are fetched the same way as on the other paths, so an
                            // empty pickup result still reports the user's counts.
                            System.Data.DataSet dsdrivercounts = dal.GetPickupAndDropoffCounts(id, userId);
                            foreach (System.Data.DataRow dr in dsdrivercounts.Tables["table"].Rows)
                            {
                                ShuttleQEntities.PartysCounts _partycount = new ShuttleQEntities.PartysCounts();
                                _partycount.MyDropOff = dr["mydropoffcounts"].ToString() + "("
                                                        + dr["mydropoffsize"].ToString() + ")";
                                _partycount.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                                _partycount.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                                _partysCounts.Add(_partycount);
                            }
                            _partyaddress.PickupAndDropoffCounts = _partysCounts;
                            _partyaddress.PartyAllcounts = alldata + "(" + (allsize.ToString() == "" ? "0" : allsize) + ")";
                            exres.data = _partyaddress;
                        }
                    }
                    else if (setting == "bytime")
                    {
                        // The by-time branch repeats the by-driver logic, but groups and matches
                        // on ReserveTime.
                        if (dssyssettings.Tables[0].Rows.Count > 0)
                        {

                            System.Data.DataSet compmaster = dal.GetCompanymaster(id);
                            System.Data.DataTable dtcompany = new System.Data.DataTable();
                            dtcompany = compmaster.Tables[0];
                            var gmapsetting = dtcompany.Rows[0]["GMapSetting"];


                            // DefaultView is the pickup table's shared view, so setting RowFilter
                            // here does the same thing as in the by-driver branch. Only one branch
                            // runs per call, so the filters never stack across branches.
                            System.Data.DataView view = dssyssettings.Tables[0].DefaultView;
                            if (view != null) view.RowFilter = "Status=5";
                            if (!_seeAssigned && !_seeUnassigned && !_seeOthers)
                            {
                                view = null;
                            }
                            else if (!_seeAssigned && !_seeUnassigned && _seeOthers)
                            {
                                // Other drivers only, so both the user's id and the -1 marker are
                                // excluded. For userId 7 the expression is DriverId_Fk<>7 and
                                // DriverId_Fk<>-1.
                                view.RowFilter = "DriverId_Fk<>" + userId + " and DriverId_Fk<>" + -1 + "";
                            }
                            else if (!_seeAssigned && _seeUnassigned && !_seeOthers)
                            {
                                // Unassigned pickups only. -1 in DriverId_Fk marks a pickup with
                                // no driver.
                                view.RowFilter = "DriverId_Fk=" + -1 + "";
                            }
                            else if (!_seeAssigned && _seeUnassigned && _seeOthers)
                            {
                                // Everyone but the user, so unassigned pickups and other drivers'
                                // pickups both pass.
                                view.RowFilter = "DriverId_Fk<>" + userId;
                            }
                            else if (_seeAssigned && !_seeUnassigned && !_seeOthers)
                            {
                                // Only rows whose DriverId_Fk equals the parsed userId pass.
                                view.RowFilter = "DriverId_Fk=" + userId;
                            }
                            else if (_seeAssigned && !_seeUnassigned && _seeOthers)
                            {
                                // Any assigned pickup passes, the user's own included. Only the -1
                                // rows are removed.
                                view.RowFilter = "DriverId_Fk<>" + (-1) + "";
                            }
                            else if (_seeAssigned && _seeUnassigned && !_seeOthers)
                            {
                                // The user's own pickups and unassigned pickups pass, and other
                                // drivers' pickups do not.
                                view.RowFilter = "DriverId_Fk=" + userId + " or DriverId_Fk=" + (-1) + "";
                            }


                            // As in the other branches, Status=5 is put back through
                            // AppendRowFilter after the permission filter replaced it.
                            if (view != null) view.RowFilter = AppendRowFilter(view.RowFilter, "Status=5");
                            if (view != null)
                            {
                                // ToTable copies the matching rows into a new table. Later reads
                                // of ds.Tables[0] use that copy, not the pickup table's view.
                                ds.Tables.Add(view.ToTable());
                            }


                            // view is tested first, so ds.Tables[0] is not read when no table was
                            // added for a user without visibility rights.
                            if (view != null && ds.Tables[0].Rows.Count > 0)
                            {
                                System.Data.DataTable _dtResults = new System.Data.DataTable();
                                _dtResults = ds.Tables[0];

                                // Each group is one ReserveTime value with its rows ordered by
                                // Booking_Date.
                                System.Collections.Generic.List<System.Linq.IOrderedEnumerable<System.Data.DataRow>> _partiesLoc =
                                            System.Linq.Enumerable.ToList(_dtResults.AsEnumerable().GroupBy(r => new
                                            {
                                                Dept = r["ReserveTime"]
                                            }).Select(g => g.OrderBy(r => r["Booking_Date"])));

                                if (_partiesLoc.Count > 0)
                                {
                                    
                                    // alldata and allsize are the totals over all ReserveTime
                                    // groups together, not per time slot.
                                    alldata = ds.Tables[0].Rows.Count;
                                    allsize = _dtResults.AsEnumerable().Sum(k => k.Field<int>("Size")).ToString();

                                    var respcode1 = dssyssettings.Tables["Table1"].Rows[count]["respcode"].ToString();
                                    var description1 = dssyssettings.Tables["Table1"].Rows[count]["description"].ToString();

                                    exres.ResposeCode = respcode1;
                                    exres.Description = description1;

                                    //location

                                    var _dts = (from dataRow in ds.Tables[0].AsEnumerable()
                                                select new { Name = dataRow.Field<string>("ReserveTime") }).OrderBy(jj => jj.Name).Distinct().ToList();
                                    // respcode1 came from the same row that passed the success
                                    // check at the start, so this condition holds on this path.
                                    if (respcode1 == ((int)Enums.ResposeCodes.Success).ToString())
                                    {
                                        System.Collections.Generic.List<ShuttleQEntities.Parties> _loc = new System.Collections.Generic.List<ShuttleQEntities.Parties>();
                                        ShuttleQEntities.PartyAddress _partyaddress = new ShuttleQEntities.PartyAddress();
                                        System.Collections.Generic.List<ShuttleQEntities.PartyMessages> _lstpartymessages = new System.Collections.Generic.List<ShuttleQEntities.PartyMessages>();
                                        // Group order here is the order in which each ReserveTime
                                        // first appears. The order of the final list comes from
                                        // the sorted _dts instead.
                                        foreach (System.Linq.IOrderedEnumerable<System.Data.DataRow> p in _partiesLoc)
                                        {
                                            foreach (System.Data.DataRow row in System.Linq.Enumerable.AsEnumerable(p))
                                            {
                                                ShuttleQEntities.Parties _data = new ShuttleQEntities.Parties();
                                                System.Collections.Generic.List<ShuttleQEntities.IconList> _lstIconlist = new System.Collections.Generic.List<ShuttleQEntities.IconList>();

                                                // Booking_Date orders the rows within each time
                                                // group and is also the date parsed for the flight
                                                // links.
                                                _data.Booking_Date = row["Booking_Date"].ToString();
                                                _data.FirstName = row["FirstName"].ToString();
                                                _data.LastName = row["LastName"].ToString();
                                                _data.PartyInfo = row["PartyInfo"].ToString();
                                                _data.Code = row["Code"].ToString();
                                                _data.CommonId = row["CommonId"].ToString();
                                                _data.DriverName = row["DriverName"].ToString();
                                                _data.LOC = row["LOC"].ToString();
                                                _data.PhoneNumber = row["PhoneNumber"].ToString();
                                                _data.PartyType = row["PartyType"].ToString();
                                                _data.RecordType = row["RecordType"].ToString();
                                                _data.LocTo = row["LocTo"].ToString();
                                                _data.LocFrom = row["LocFrom"].ToString();
                                                _data.LocFromTo = row["LocFromTo"].ToString();
                                                _data.FromLocationAddress = row["FromLocationAddress"].ToString();
                                                _data.ToLocationAddress = row["ToLocationAddress"].ToString();
                                                // ReserveTime is both this branch's grouping value
                                                // and the text compared with each _dts name when the
                                                // groups are rebuilt.
                                                _data.ReserveTime = row["ReserveTime"].ToString();
                                                _data.FromId = System.Convert.ToInt32(row["FromId"].ToString());
                                                _data.ToId = System.Convert.ToInt32(row["ToId"].ToString());
                                                // In this by-time branch CommonKeyDriver takes
                                                // DriverName and CommonKeyTime takes LocFromTo.
                                                _data.CommonKeyDriver = row["DriverName"].ToString();
                                                _data.CommonKeyTime = row["LocFromTo"].ToString();
                                                _data.TripCharge = System.Convert.ToDouble(row["TripCharge"]);
                                                _data.Tax = System.Convert.ToDouble(row["Tax"]);
                                                _data.ServiceFee = System.Convert.ToDouble(row["ServiceFee"]);
                                                _data.Gratuiaty = System.Convert.ToDouble(row["Gratuiaty"]);
                                                _data.AddlGratuiaty = System.Convert.ToDouble(row["AddlGratuiaty"]);
                                                _data.TotalCharge = System.Convert.ToDouble(row["TotalCharge"]);
                                                // This uses the same derivation as the other
                                                // branches: TotalCharge minus AddlGratuiaty, so 80
                                                // and 10 give 70.
                                                _data.TotalChargeWithOutAddlGratuity = System.Convert.ToDouble(row["TotalCharge"]) - System.Convert.ToDouble(row["AddlGratuiaty"]);
                                                _data.Status = System.Convert.ToInt32(row["Status"].ToString());
                                                _data.Wait = System.Convert.ToInt32(row["Wait"]);
                                                // The fallback to 0 applies only to an empty
                                                // QuotedWait. Text made only of spaces still throws
                                                // in Convert.ToInt32.
                                                _data.WaitingColor = Getwaitingcolor(System.Convert.ToInt32(row["Wait"]), System.Convert.ToInt32(row["PartyTypeId_Fk"]), System.Convert.ToInt32(row["QuotedWait"].ToString() == "" ? "0" : row["QuotedWait"].ToString()), System.Convert.ToInt32(row["TimeWarn"]));
                                                _data.WaitHours = GetMintsToHours(row["Wait"].ToString());

                                                _data.Direction = row["Direction"].ToString();
                                                _data.DriverId = System.Convert.ToInt32(row["DriverId_Fk"]);
                                                // DriverStatus uses the same empty-to-0 fallback as
                                                // QuotedWait.
                                                _data.DriverStatus = System.Convert.ToInt32(row["DriverStatus"].ToString() == "" ? "0" : row["DriverStatus"].ToString());
                                                _data.PartyId = System.Convert.ToInt32(row["PartyId_Pk"]);
                                                _data.PaymentOption = System.Convert.ToInt32(row["PaymentOption"]);// 0-Cash or Check, 1-Credit Card
                                                _data.Size = System.Convert.ToInt32(row["Size"]);//Passengers
                                                _data.ChildCount = System.Convert.ToInt32(row["ChildCount"]);
                                                _data.AdultCount = System.Convert.ToInt32(row["AdultCount"]);
                                                _data.DriverPhone = row["DriverPhone"].ToString();
                                                _data.Res_Hours = row["Res_Hours"].ToString();//Resevredtime
                                                _data.Res_Minutes = row["Res_Minutes"].ToString();//Resevredtime
                                                _data.SMSProvider = row["SMSProvider"].ToString();

                                                _data.PaymentName = row["Name"].ToString();
                                                _data.RoomNumber = row["RoomNumber"].ToString();
                                                _data.Notes = row["Notes"].ToString();
                                                _data.ExternalNotes = row["ExternalNotes"].ToString();
                                                _data.PartyTypeId = System.Convert.ToInt32(row["PartyTypeId_Fk"]);
                                                _data.AlternatePhone = row["AlternatePhone"].ToString();
                                                _data.PickedupTime = row["PickedupTime"].ToString();
                                                _data.Reserve_day_format = row["Reserve_day_format"].ToString();
                                                // A flight number equal to the placeholder text,
                                                // compared exactly and case-sensitively, becomes
                                                // empty. Any other spelling keeps its text and
                                                // produces a link.
                                                _data.FlightNUmber = row["FlightNUmber"].ToString() == "No FlightNumber" ? "" : row["FlightNUmber"].ToString();
                                                _data.Email = row["Email"].ToString();
                                                _data.navurl = row["navurl"].ToString();
                                                _data.navurl2 = row["navurl2"].ToString();
                                                _data.FlightNumberDeparture = row["FlightNumberDeparture"].ToString() == "No FlightNumber" ? "" : row["FlightNumberDeparture"].ToString();

                                                if (_data.FlightNUmber != "")
                                                {
                                                    // The year, month and day come from three separate
                                                    // parses of Booking_Date. A value that does not
                                                    // parse as a date throws and ends the whole call in
                                                    // the catch block.
                                                    _data.PickupAirlineUrl = FlightTrackingUrl + _data.navurl + "/" + _data.FlightNUmber + "?year=" + System.Convert.ToDateTime(_data.Booking_Date).ToString("yyyy") + "&month=" + System.Convert.ToDateTime(_data.Booking_Date).ToString("MM") + "&date=" + System.Convert.ToDateTime(_data.Booking_Date).ToString("dd");
                                                }
                                                else
                                                {
                                                    _data.PickupAirlineUrl = "";
                                                }

                                                if (_data.FlightNumberDeparture != "")
                                                {
                                                    _data.DropoffAirlineUrl = FlightTrackingUrl + _data.navurl2 + "/" + _data.FlightNumberDeparture + "?year=" + System.Convert.ToDateTime(_data.Booking_Date).ToString("yyyy") + "&month=" + System.Convert.ToDateTime(_data.Booking_Date).ToString("MM") + "&date=" + System.Convert.ToDateTime(_data.Booking_Date).ToString("dd");
                                                }
                                                else
                                                {
                                                    _data.DropoffAirlineUrl = "";
                                                }

                                                _data.CreatedBy = row["CreatedBy"].ToString();
                                                _data.VIP = row["VIP"].ToString();
                                                _data.WheelChair = row["WheelChair"].ToString();
                                                _data.BabySeat = row["BabySeat"].ToString();
                                                _data.Pet = row["Pet"].ToString();
                                                _data.ParkingType = System.Convert.ToBoolean(row["ParkingType"].ToString() == "" ? 0 : 1);//0-Valet,1-Self

                                                _data.FromLocLat = row["FromLocLat"].ToString();
                                                _data.FromLocLong = row["FromLocLong"].ToString();
                                                _data.ToLocLat = row["ToLocLat"].ToString();
                                                _data.ToLocLong = row["ToLocLong"].ToString();

                                                _data.ToLocName = row["ToLocName"].ToString();
                                                _data.FromLocName = row["FromLocName"].ToString();
                                                _data.FromLocPhone = row["FromLocPhone"].ToString();
                                                _data.ToLocPhone = row["ToLocPhone"].ToString();
                                                _data.FromLocUrl = row["FromLocUrl"].ToString();
                                                _data.ToLocUrl = row["ToLocUrl"].ToString();

                                                _data.FromPickupNote = row["FromPickupNote"].ToString();
                                                _data.FromDropOffNote = row["FromDropOffNote"].ToString();
                                                _data.ToPickupNote = row["ToPickupNote"].ToString();
                                                _data.ToDropOffNote = row["ToDropOffNote"].ToString();
                                                _data.ParkingTypeName = row["ParkingType"].ToString();
                                                var IconPath = System.Web.Configuration.WebConfigurationManager.AppSettings["IconListPath"];
                                                // The party id passed to the icon query is converted
                                                // from PartyId_Pk again. This gives the same number
                                                // as _data.PartyId.
                                                var ds1 = dal.GetPartyIconList(System.Convert.ToInt32(row["PartyId_Pk"]));
                                                if (ds1.Tables[0].Rows.Count > 0)
                                                {
                                                    foreach (System.Data.DataRow dr in ds1.Tables[0].Rows)
                                                    {
                                                        ShuttleQEntities.IconList _datalist = new ShuttleQEntities.IconList();
                                                        _datalist.IconList_PK = System.Convert.ToInt32(dr["IconList_PK"].ToString());
                                                        _datalist.IconName = dr["Name"].ToString();
                                                        // Image paths are built the same way as in the other
                                                        // branches, with the setting text first and the
                                                        // stored name second.
                                                        _datalist.Image = IconPath + dr["Image"].ToString();
                                                        _lstIconlist.Add(_datalist);

                                                        _data.IconList = _lstIconlist;
                                                    }
                                                }

                                                _data.PartySMS = System.Convert.ToBoolean(row["PartySMS"]);
                                                _loc.Add(_data);

                                                System.Collections.Generic.List<ShuttleQEntities.Parties> _locList = new System.Collections.Generic.List<ShuttleQEntities.Parties>();
                                                System.Collections.Generic.List<ShuttleQEntities.LocationFrom> _lstDataLocations = new System.Collections.Generic.List<ShuttleQEntities.LocationFrom>();


                                                string cols = string.Empty;
                                                // _dts here is the distinct ReserveTime texts,
                                                // sorted as strings. For times stored as text such
                                                // as 9:30 and 10:00, 10:00 sorts first, so group
                                                // order can differ from clock order.
                                                foreach (var i in _dts)
                                                {

                                                    ShuttleQEntities.LocationFrom _datalocation = new ShuttleQEntities.LocationFrom();
                                                    // The ReserveTime text goes into the LocFromTo
                                                    // property, which is the shared slot for each
                                                    // branch's group key.
                                                    _datalocation.LocFromTo = i.Name;
                                                    // Parties are matched to a group by exact
                                                    // ReserveTime text.
                                                    _locList = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Where(_loc, j => j.ReserveTime == _datalocation.LocFromTo));

                                                    count = _locList.Count();
                                                    size = _locList.Sum(kk => kk.Size).ToString();

                                                    _datalocation.PartiesList = _locList;
                                                    _lstDataLocations.Add(_datalocation);

                                                }
                                                _partyaddress.LocFromTo = _lstDataLocations;
                                            }
                                        }

                                        // The message call sits after the mapping loops, so it
                                        // runs once per call no matter how many rows were mapped.
                                        dsMessages = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");

                                        foreach (System.Data.DataRow dr in dsMessages.Tables["table"].Rows)
                                        {
                                            ShuttleQEntities.PartyMessages _datamessage = new ShuttleQEntities.PartyMessages();
                                            _datamessage.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                            _datamessage.Message = dr["Message"].ToString();
                                            _datamessage.Code = dr["Code"].ToString();
                                            _datamessage.MessageType = dr["MessageType"].ToString();
                                            _datamessage.Status = dr["Status"].ToString();
                                            _datamessage.ButtonText = dr["ButtonText"].ToString();
                                            _datamessage.TypeId = dr["TypeId"].ToString();

                                            _lstpartymessages.Add(_datamessage);
                                        }

                                        _partyaddress.PartyMessageslist = _lstpartymessages;

                                        // userId is passed to the counts call as the original
                                        // string.
                                        System.Data.DataSet dsdrivercounts = dal.GetPickupAndDropoffCounts(id, userId);
                                        foreach (System.Data.DataRow dr in dsdrivercounts.Tables["table"].Rows)
                                        {
                                            ShuttleQEntities.PartysCounts _partycount = new ShuttleQEntities.PartysCounts();
                                            _partycount.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"].ToString() + ")";
                                            _partycount.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                                            _partycount.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                                            _partysCounts.Add(_partycount);
                                        }
                                        _partyaddress.PickupAndDropoffCounts = _partysCounts;
                                        // Unlike the no-records paths, allsize is not checked for
                                        // emptiness here, because on this path it already holds
                                        // the summed number.
                                        _partyaddress.PartyAllcounts = alldata + "(" + allsize + ")";
                                        exres.data = _partyaddress;
                                    }

                                }
                                else
                                {
                                    // In the by-time branch, code 117 is returned here when the
                                    // time grouping produced no groups. The PartyAddress carries
                                    // messages and counts but has no groups assigned.
                                    exres.ResposeCode = "117";
                                    exres.Description = "No records found";

                                    ShuttleQEntities.PartyAddress _partyaddress = new ShuttleQEntities.PartyAddress { };
                                    System.Collections.Generic.List<ShuttleQEntities.PartyMessages> _lstpartymessages = new System.Collections.Generic.List<ShuttleQEntities.PartyMessages>();
                                    dsMessages = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");

                                    foreach (System.Data.DataRow dr in dsMessages.Tables["table"].Rows)
                                    {
                                        ShuttleQEntities.PartyMessages _datamessage = new ShuttleQEntities.PartyMessages();
                                        _datamessage.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                        _datamessage.Message = dr["Message"].ToString();
                                        _datamessage.Code = dr["Code"].ToString();
                                        _datamessage.MessageType = dr["MessageType"].ToString();
                                        _datamessage.Status = dr["Status"].ToString();
                                        _datamessage.ButtonText = dr["ButtonText"].ToString();
                                        _datamessage.TypeId = dr["TypeId"].ToString();

                                        _lstpartymessages.Add(_datamessage);
                                    }

                                    _partyaddress.PartyMessageslist = _lstpartymessages;


                                    // The counts lookup matches the other paths, so the count
                                    // summary is present even without groups.
                                    System.Data.DataSet dsdrivercounts = dal.GetPickupAndDropoffCounts(id, userId);
                                    foreach (System.Data.DataRow dr in dsdrivercounts.Tables["table"].Rows)
                                    {
                                        ShuttleQEntities.PartysCounts _partycount = new ShuttleQEntities.PartysCounts();
                                        _partycount.MyDropOff = dr["mydropoffcounts"].ToString() + "("
                                                                + dr["mydropoffsize"].ToString() + ")";
                                        _partycount.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                                        _partycount.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                                        _partysCounts.Add(_partycount);
                                    }
                                    _partyaddress.PickupAndDropoffCounts = _partysCounts;
                                    _partyaddress.PartyAllcounts = alldata + "(" + (allsize.ToString() == "" ? "0" : allsize) + ")";
                                    exres.data = _partyaddress;
                                }

                            }
                            else
                            {
                                // In the by-time branch this path covers both a user without
                                // visibility rights and a filter that left no rows. Both return
                                // 117, and no group list is assigned.
                                exres.ResposeCode = "117";
                                exres.Description = "No records found";

                                ShuttleQEntities.PartyAddress _partyaddress = new ShuttleQEntities.PartyAddress { };
                                System.Collections.Generic.List<ShuttleQEntities.PartyMessages> _lstpartymessages = new System.Collections.Generic.List<ShuttleQEntities.PartyMessages>();
                                dsMessages = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");

                                foreach (System.Data.DataRow dr in dsMessages.Tables["table"].Rows)
                                {
                                    ShuttleQEntities.PartyMessages _datamessage = new ShuttleQEntities.PartyMessages();
                                    _datamessage.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                    _datamessage.Message = dr["Message"].ToString();
                                    _datamessage.Code = dr["Code"].ToString();
                                    _datamessage.MessageType = dr["MessageType"].ToString();
                                    _datamessage.Status = dr["Status"].ToString();
                                    _datamessage.ButtonText = dr["ButtonText"].ToString();
                                    _datamessage.TypeId = dr["TypeId"].ToString();

                                    _lstpartymessages.Add(_datamessage);
                                }

                                _partyaddress.PartyMessageslist = _lstpartymessages;


                                System.Data.DataSet dsdrivercounts = dal.GetPickupAndDropoffCounts(id, userId);
                                foreach (System.Data.DataRow dr in dsdrivercounts.Tables["table"].Rows)
                                {
                                    ShuttleQEntities.PartysCounts _partycount = new ShuttleQEntities.PartysCounts();
                                    _partycount.MyDropOff = dr["mydropoffcounts"].ToString() + "("
                                                            + dr["mydropoffsize"].ToString() + ")";
                                    _partycount.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                                    _partycount.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                                    _partysCounts.Add(_partycount);
                                }
                                _partyaddress.PickupAndDropoffCounts = _partysCounts;
                                _partyaddress.PartyAllcounts = alldata + "(" + (allsize.ToString() == "" ? "0" : allsize) + ")";
                                exres.data = _partyaddress;
                            }
                        }
                        else
                        {
                            // This runs in the by-time branch when the data call itself returned
                            // no pickup rows. No filter and no company lookup runs.
                            exres.ResposeCode = "117";
                            exres.Description = "No records found";

                            ShuttleQEntities.PartyAddress _partyaddress = new ShuttleQEntities.PartyAddress { };
                            System.Collections.Generic.List<ShuttleQEntities.PartyMessages> _lstpartymessages = new System.Collections.Generic.List<ShuttleQEntities.PartyMessages>();
                            dsMessages = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");

                            foreach (System.Data.DataRow dr in dsMessages.Tables["table"].Rows)
                            {
                                ShuttleQEntities.PartyMessages _datamessage = new ShuttleQEntities.PartyMessages();
                                _datamessage.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                _datamessage.Message = dr["Message"].ToString();
                                _datamessage.Code = dr["Code"].ToString();
                                _datamessage.MessageType = dr["MessageType"].ToString();
                                _datamessage.Status = dr["Status"].ToString();
                                _datamessage.ButtonText = dr["ButtonText"].ToString();
                                _datamessage.TypeId = dr["TypeId"].ToString();

                                _lstpartymessages.Add(_datamessage);
                            }

                            _partyaddress.PartyMessageslist = _lstpartymessages;


                            System.Data.DataSet dsdrivercounts = dal.GetPickupAndDropoffCounts(id, userId);
                            foreach (System.Data.DataRow dr in dsdrivercounts.Tables["table"].Rows)
                            {
                                ShuttleQEntities.PartysCounts _partycount = new ShuttleQEntities.PartysCounts();
                                _partycount.MyDropOff = dr["mydropoffcounts"].ToString() + "("
                                                        + dr["mydropoffsize"].ToString() + ")";
                                _partycount.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                                _partycount.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                                _partysCounts.Add(_partycount);
                            }
                            _partyaddress.PickupAndDropoffCounts = _partysCounts;
                            _partyaddress.PartyAllcounts = alldata + "(" + (allsize.ToString() == "" ? "0" : allsize) + ")";
                            exres.data = _partyaddress;
                        }
                    }
                    else
                    {
                        // Any setting other than "bydriver" or "bytime" groups by route
                        // (LocFromTo).
                        if (dssyssettings.Tables[0].Rows.Count > 0)
                        {

                            System.Data.DataSet compmaster = dal.GetCompanymaster(id);
                            System.Data.DataTable dtcompany = new System.Data.DataTable();
                            dtcompany = compmaster.Tables[0];
                            var gmapsetting = dtcompany.Rows[0]["GMapSetting"];


                            System.Data.DataView view = dssyssettings.Tables[0].DefaultView;
                            if (view != null) view.RowFilter = "Status=5";
                            if (!_seeAssigned && !_seeUnassigned && !_seeOthers)
                            {
                                view = null;
                            }
                            else if (!_seeAssigned && !_seeUnassigned && _seeOthers)
                            {
                                view.RowFilter = "DriverId_Fk<>" + userId + " and DriverId_Fk<>" + -1 + "";
                            }
                            else if (!_seeAssigned && _seeUnassigned && !_seeOthers)
                            {
                                view.RowFilter = "DriverId_Fk=" + -1 + "";
                            }
                            else if (!_seeAssigned && _seeUnassigned && _seeOthers)
                            {
                                view.RowFilter = "DriverId_Fk<>" + userId;
                            }
                            else if (_seeAssigned && !_seeUnassigned && !_seeOthers)
                            {
                                view.RowFilter = "DriverId_Fk=" + userId;
                            }
                            else if (_seeAssigned && !_seeUnassigned && _seeOthers)
                            {
                                view.RowFilter = "DriverId_Fk<>" + (-1) + "";
                            }
                            else if (_seeAssigned && _seeUnassigned && !_seeOthers)
                            {
                                view.RowFilter = "DriverId_Fk=" + userId + " or DriverId_Fk=" + (-1) + "";
                            }


                            if (view != null) view.RowFilter = AppendRowFilter(view.RowFilter, "Status=5");
                            if (view != null)
                            {
                                // The filtered copy becomes the only table in ds, and the route
                                // grouping below reads from it.
                                ds.Tables.Add(view.ToTable());
                            }


                            if (view != null && ds.Tables[0].Rows.Count > 0)
                            {
                                System.Data.DataTable _dtResults = new System.Data.DataTable();
                                _dtResults = ds.Tables[0];

                                // Each group is one LocFromTo value with its rows ordered by
                                // Booking_Date.
                                System.Collections.Generic.List<System.Linq.IOrderedEnumerable<System.Data.DataRow>> _partiesLoc =
                                            System.Linq.Enumerable.ToList(_dtResults.AsEnumerable().GroupBy(r => new
                                            {
                                                Dept = r["LocFromTo"]
                                            }).Select(g => g.OrderBy(r => r["Booking_Date"])));

                                if (_partiesLoc.Count > 0)
                                {

                                    alldata = ds.Tables[0].Rows.Count;
                                    allsize = _dtResults.AsEnumerable().Sum(k => k.Field<int>("Size")).ToString();

                                    // This branch reuses respcode and description read at the
                                    // start. They come from the same response row as the re-reads
                                    // in the other branches.
                                    exres.ResposeCode = respcode;
                                    exres.Description = description;

                                    //location

                                    var _dts = (from dataRow in ds.Tables[0].AsEnumerable()
                                                select new { Name = dataRow.Field<string>("LocFromTo") }).OrderBy(jj => jj.Name).Distinct().ToList();
                                    if (respcode == ((int)Enums.ResposeCodes.Success).ToString())
                                    {
                                        System.Collections.Generic.List<ShuttleQEntities.Parties> _loc = new System.Collections.Generic.List<ShuttleQEntities.Parties>();
                                        ShuttleQEntities.PartyAddress _partyaddress = new ShuttleQEntities.PartyAddress();
                                        System.Collections.Generic.List<ShuttleQEntities.PartyMessages> _lstpartymessages = new System.Collections.Generic.List<ShuttleQEntities.PartyMessages>();
                                        // _loc fills route by route, in the order each route first
                                        // appears in the filtered rows.
                                        foreach (System.Linq.IOrderedEnumerable<System.Data.DataRow>  p  in _partiesLoc)
                                        {
                                            foreach (System.Data.DataRow row in System.Linq.Enumerable.AsEnumerable(p))
                                            {
                                                ShuttleQEntities.Parties _data = new ShuttleQEntities.Parties();
                                                System.Collections.Generic.List<ShuttleQEntities.IconList> _lstIconlist = new System.Collections.Generic.List<ShuttleQEntities.IconList>();

                                                _data.Booking_Date = row["Booking_Date"].ToString();
                                                _data.FirstName = row["FirstName"].ToString();
                                                _data.LastName = row["LastName"].ToString();
                                                _data.PartyInfo = row["PartyInfo"].ToString();
                                                _data.Code = row["Code"].ToString();
                                                _data.CommonId = row["CommonId"].ToString();
                                                _data.DriverName = row["DriverName"].ToString();
                                                _data.LOC = row["LOC"].ToString();
                                                _data.PhoneNumber = row["PhoneNumber"].ToString();
                                                _data.PartyType = row["PartyType"].ToString();
                                                _data.RecordType = row["RecordType"].ToString();
                                                _data.LocTo = row["LocTo"].ToString();
                                                _data.LocFrom = row["LocFrom"].ToString();
                                                // LocFromTo is this branch's group key and is
                                                // compared as exact text. Routes that differ only in
                                                // case or spacing form separate groups.
                                                _data.LocFromTo = row["LocFromTo"].ToString();
                                                _data.FromLocationAddress = row["FromLocationAddress"].ToString();
                                                _data.ToLocationAddress = row["ToLocationAddress"].ToString();
                                                _data.ReserveTime = row["ReserveTime"].ToString();
                                                // FromId and ToId must be numeric text here as well.
                                                // They are kept next to the route text but play no
                                                // part in grouping.
                                                _data.FromId = System.Convert.ToInt32(row["FromId"].ToString());
                                                _data.ToId = System.Convert.ToInt32(row["ToId"].ToString());
                                                // In the route branch CommonKeyDriver takes
                                                // DriverName and CommonKeyTime takes ReserveTime.
                                                _data.CommonKeyDriver = row["DriverName"].ToString();
                                                _data.CommonKeyTime = row["ReserveTime"].ToString();
                                                // The fare values are copied without rounding. The
                                                // derived total is a plain double subtraction, so
                                                // 0.3 minus 0.1 gives 0.19999999999999998.
                                                _data.TripCharge = System.Convert.ToDouble(row["TripCharge"]);
                                                _data.Tax = System.Convert.ToDouble(row["Tax"]);
                                                _data.ServiceFee = System.Convert.ToDouble(row["ServiceFee"]);
                                                _data.Gratuiaty = System.Convert.ToDouble(row["Gratuiaty"]);
                                                _data.AddlGratuiaty = System.Convert.ToDouble(row["AddlGratuiaty"]);
                                                _data.TotalCharge = System.Convert.ToDouble(row["TotalCharge"]);
                                                _data.TotalChargeWithOutAddlGratuity = System.Convert.ToDouble(row["TotalCharge"]) - System.Convert.ToDouble(row["AddlGratuiaty"]);
                                                _data.Status = System.Convert.ToInt32(row["Status"].ToString());
                                                _data.Wait = System.Convert.ToInt32(row["Wait"]);
                                                _data.WaitingColor = Getwaitingcolor(System.Convert.ToInt32(row["Wait"]), System.Convert.ToInt32(row["PartyTypeId_Fk"]), System.Convert.ToInt32(row["QuotedWait"].ToString() == "" ? "0" : row["QuotedWait"].ToString()), System.Convert.ToInt32(row["TimeWarn"]));
                                                _data.WaitHours = GetMintsToHours(row["Wait"].ToString());

                                                // Direction is copied as text and plays no part in
                                                // filtering or grouping.
                                                _data.Direction = row["Direction"].ToString();
                                                // DriverId is the same column that the row filters
                                                // compared with userId and -1.
                                                _data.DriverId = System.Convert.ToInt32(row["DriverId_Fk"]);
                                                _data.DriverStatus = System.Convert.ToInt32(row["DriverStatus"].ToString() == "" ? "0" : row["DriverStatus"].ToString());
                                                _data.PartyId = System.Convert.ToInt32(row["PartyId_Pk"]);
                                                _data.PaymentOption = System.Convert.ToInt32(row["PaymentOption"]);// 0-Cash or Check, 1-Credit Card
                                                _data.Size = System.Convert.ToInt32(row["Size"]);//Passengers
                                                _data.ChildCount = System.Convert.ToInt32(row["ChildCount"]);
                                                _data.AdultCount = System.Convert.ToInt32(row["AdultCount"]);
                                                _data.DriverPhone = row["DriverPhone"].ToString();
                                                _data.Res_Hours = row["Res_Hours"].ToString();//Resevredtime
                                                _data.Res_Minutes = row["Res_Minutes"].ToString();//Resevredtime
                                                _data.SMSProvider = row["SMSProvider"].ToString();

                                                _data.PaymentName = row["Name"].ToString();
                                                _data.RoomNumber = row["RoomNumber"].ToString();
                                                _data.Notes = row["Notes"].ToString();
                                                _data.ExternalNotes = row["ExternalNotes"].ToString();
                                                _data.PartyTypeId = System.Convert.ToInt32(row["PartyTypeId_Fk"]);
                                                _data.AlternatePhone = row["AlternatePhone"].ToString();
                                                _data.PickedupTime = row["PickedupTime"].ToString();
                                                _data.Reserve_day_format = row["Reserve_day_format"].ToString();
                                                _data.FlightNUmber = row["FlightNUmber"].ToString() == "No FlightNumber" ? "" : row["FlightNUmber"].ToString();
                                                _data.Email = row["Email"].ToString();
                                                // navurl and navurl2 are copied even when there is
                                                // no flight number. They only matter when a link is
                                                // built.
                                                _data.navurl = row["navurl"].ToString();
                                                _data.navurl2 = row["navurl2"].ToString();
                                                _data.FlightNumberDeparture = row["FlightNumberDeparture"].ToString() == "No FlightNumber" ? "" : row["FlightNumberDeparture"].ToString();

                                                if (_data.FlightNUmber != "")
                                                {
                                                    _data.PickupAirlineUrl = FlightTrackingUrl + _data.navurl + "/" + _data.FlightNUmber + "?year=" + System.Convert.ToDateTime(_data.Booking_Date).ToString("yyyy") + "&month=" + System.Convert.ToDateTime(_data.Booking_Date).ToString("MM") + "&date=" + System.Convert.ToDateTime(_data.Booking_Date).ToString("dd");
                                                }
                                                else
                                                {
                                                    _data.PickupAirlineUrl = "";
                                                }

                                                if (_data.FlightNumberDeparture != "")
                                                {
                                                    _data.DropoffAirlineUrl = FlightTrackingUrl + _data.navurl2 + "/" + _data.FlightNumberDeparture + "?year=" + System.Convert.ToDateTime(_data.Booking_Date).ToString("yyyy") + "&month=" + System.Convert.ToDateTime(_data.Booking_Date).ToString("MM") + "&date=" + System.Convert.ToDateTime(_data.Booking_Date).ToString("dd");
                                                }
                                                else
                                                {
                                                    _data.DropoffAirlineUrl = "";
                                                }
                                                _data.CreatedBy = row["CreatedBy"].ToString();
                                                _data.VIP = row["VIP"].ToString();
                                                _data.WheelChair = row["WheelChair"].ToString();
                                                _data.BabySeat = row["BabySeat"].ToString();
                                                _data.Pet = row["Pet"].ToString();
                                                _data.ParkingType = System.Convert.ToBoolean(row["ParkingType"].ToString() == "" ? 0 : 1);//0-Valet,1-Self

                                                _data.FromLocLat = row["FromLocLat"].ToString();
                                                _data.FromLocLong = row["FromLocLong"].ToString();
                                                _data.ToLocLat = row["ToLocLat"].ToString();
                                                _data.ToLocLong = row["ToLocLong"].ToString();

                                                _data.ToLocName = row["ToLocName"].ToString();
                                                _data.FromLocName = row["FromLocName"].ToString();
                                                _data.FromLocPhone = row["FromLocPhone"].ToString();
                                                _data.ToLocPhone = row["ToLocPhone"].ToString();
                                                _data.FromLocUrl = row["FromLocUrl"].ToString();
                                                _data.ToLocUrl = row["ToLocUrl"].ToString();

                                                _data.FromPickupNote = row["FromPickupNote"].ToString();
                                                _data.FromDropOffNote = row["FromDropOffNote"].ToString();
                                                _data.ToPickupNote = row["ToPickupNote"].ToString();
                                                _data.ToDropOffNote = row["ToDropOffNote"].ToString();
                                                _data.ParkingTypeName = row["ParkingType"].ToString();

                                                // IconListPath is the prefix for each image and is
                                                // read from web configuration inside the row loop.
                                                var IconPath = System.Web.Configuration.WebConfigurationManager.AppSettings["IconListPath"];
                                                var ds1 = dal.GetPartyIconList(System.Convert.ToInt32(row["PartyId_Pk"]));
                                                if (ds1.Tables[0].Rows.Count > 0)
                                                {
                                                    // Each icon row adds one entry. The list reference
                                                    // is set on the party for every icon, so it ends up
                                                    // holding all of them.
                                                    foreach (System.Data.DataRow dr in ds1.Tables[0].Rows)
                                                    {
                                                        ShuttleQEntities.IconList _datalist = new ShuttleQEntities.IconList();
                                                        _datalist.IconList_PK = System.Convert.ToInt32(dr["IconList_PK"].ToString());
                                                        _datalist.IconName = dr["Name"].ToString();
                                                        _datalist.Image = IconPath + dr["Image"].ToString();
                                                        _lstIconlist.Add(_datalist);

                                                        _data.IconList = _lstIconlist;
                                                    }
                                                }

                                                _data.PartySMS = System.Convert.ToBoolean(row["PartySMS"]);
                                                _loc.Add(_data);

                                                System.Collections.Generic.List<ShuttleQEntities.Parties> _locList = new System.Collections.Generic.List<ShuttleQEntities.Parties>();
                                                System.Collections.Generic.List<ShuttleQEntities.LocationFrom> _lstDataLocations = new System.Collections.Generic.List<ShuttleQEntities.LocationFrom>();


                                                string cols = string.Empty;
                                                // _dts is the sorted list of distinct routes. Each
                                                // pass creates one LocationFrom per route, so the
                                                // final list has one entry per distinct route text.
                                                foreach (var i in _dts)
                                                {

                                                    ShuttleQEntities.LocationFrom _datalocation = new ShuttleQEntities.LocationFrom();
                                                    _datalocation.LocFromTo = i.Name;
                                                    // Parties are matched to a group by exact LocFromTo
                                                    // text.
                                                    _locList = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Where(_loc, j => j.LocFromTo == _datalocation.LocFromTo));

                                                    count = _locList.Count();
                                                    size = _locList.Sum(kk => kk.Size).ToString();

                                                    // PartiesList is the filtered copy of _loc for this
                                                    // route, in _loc order.
                                                    _datalocation.PartiesList = _locList;
                                                    _lstDataLocations.Add(_datalocation);

                                                }
                                                _partyaddress.LocFromTo = _lstDataLocations;
                                            }
                                        }

                                        dsMessages = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");

                                        foreach (System.Data.DataRow dr in dsMessages.Tables["table"].Rows)
                                        {
                                            ShuttleQEntities.PartyMessages _datamessage = new ShuttleQEntities.PartyMessages();
                                            _datamessage.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                            _datamessage.Message = dr["Message"].ToString();
                                            _datamessage.Code = dr["Code"].ToString();
                                            _datamessage.MessageType = dr["MessageType"].ToString();
                                            _datamessage.Status = dr["Status"].ToString();
                                            _datamessage.ButtonText = dr["ButtonText"].ToString();
                                            _datamessage.TypeId = dr["TypeId"].ToString();

                                            _lstpartymessages.Add(_datamessage);
                                        }

                                        _partyaddress.PartyMessageslist = _lstpartymessages;

                                        System.Data.DataSet dsdrivercounts = dal.GetPickupAndDropoffCounts(id, userId);
                                        foreach (System.Data.DataRow dr in dsdrivercounts.Tables["table"].Rows)
                                        {
                                            ShuttleQEntities.PartysCounts _partycount = new ShuttleQEntities.PartysCounts();
                                            _partycount.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"].ToString() + ")";
                                            _partycount.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                                            _partycount.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                                            _partysCounts.Add(_partycount);
                                        }
                                        _partyaddress.PickupAndDropoffCounts = _partysCounts;
                                        // For example, 5 mapped rows with sizes 1, 2, 2, 3 and 4
                                        // give PartyAllcounts 5(12).
                                        _partyaddress.PartyAllcounts = alldata + "(" + allsize + ")";
                                        exres.data = _partyaddress;
                                    }

                                }
                                else
                                {
                                    // In the route branch, code 117 is returned here when the
                                    // route grouping produced no groups, with messages and counts
                                    // still attached.
                                    exres.ResposeCode = "117";
                                    exres.Description = "No records found";

                                    ShuttleQEntities.PartyAddress _partyaddress = new ShuttleQEntities.PartyAddress { };
                                    System.Collections.Generic.List<ShuttleQEntities.PartyMessages> _lstpartymessages = new System.Collections.Generic.List<ShuttleQEntities.PartyMessages>();
                                    dsMessages = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");

                                    foreach (System.Data.DataRow dr in dsMessages.Tables["table"].Rows)
                                    {
                                        ShuttleQEntities.PartyMessages _datamessage = new ShuttleQEntities.PartyMessages();
                                        _datamessage.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                        _datamessage.Message = dr["Message"].ToString();
                                        _datamessage.Code = dr["Code"].ToString();
                                        _datamessage.MessageType = dr["MessageType"].ToString();
                                        _datamessage.Status = dr["Status"].ToString();
                                        _datamessage.ButtonText = dr["ButtonText"].ToString();
                                        _datamessage.TypeId = dr["TypeId"].ToString();

                                        _lstpartymessages.Add(_datamessage);
                                    }

                                    _partyaddress.PartyMessageslist = _lstpartymessages;


                                    System.Data.DataSet dsdrivercounts = dal.GetPickupAndDropoffCounts(id, userId);
                                    foreach (System.Data.DataRow dr in dsdrivercounts.Tables["table"].Rows)
                                    {
                                        ShuttleQEntities.PartysCounts _partycount = new ShuttleQEntities.PartysCounts();
                                        _partycount.MyDropOff = dr["mydropoffcounts"].ToString() + "("
                                                                + dr["mydropoffsize"].ToString() + ")";
                                        _partycount.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                                        _partycount.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                                        _partysCounts.Add(_partycount);
                                    }
                                    _partyaddress.PickupAndDropoffCounts = _partysCounts;
                                    _partyaddress.PartyAllcounts = alldata + "(" + (allsize.ToString() == "" ? "0" : allsize) + ")";
                                    exres.data = _partyaddress;
                                }

                            }
                            else
                            {
                                // In the route branch this path covers a user without visibility
                                // rights and a filter that matched no rows.
                                exres.ResposeCode = "117";
                                exres.Description = "No records found";

                                ShuttleQEntities.PartyAddress _partyaddress = new ShuttleQEntities.PartyAddress { };
                                System.Collections.Generic.List<ShuttleQEntities.PartyMessages> _lstpartymessages = new System.Collections.Generic.List<ShuttleQEntities.PartyMessages>();
                                dsMessages = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");

                                foreach (System.Data.DataRow dr in dsMessages.Tables["table"].Rows)
                                {
                                    ShuttleQEntities.PartyMessages _datamessage = new ShuttleQEntities.PartyMessages();
                                    _datamessage.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                    _datamessage.Message = dr["Message"].ToString();
                                    _datamessage.Code = dr["Code"].ToString();
                                    _datamessage.MessageType = dr["MessageType"].ToString();
                                    _datamessage.Status = dr["Status"].ToString();
                                    _datamessage.ButtonText = dr["ButtonText"].ToString();
                                    _datamessage.TypeId = dr["TypeId"].ToString();

                                    _lstpartymessages.Add(_datamessage);
                                }

                                _partyaddress.PartyMessageslist = _lstpartymessages;


                                System.Data.DataSet dsdrivercounts = dal.GetPickupAndDropoffCounts(id, userId);
                                foreach (System.Data.DataRow dr in dsdrivercounts.Tables["table"].Rows)
                                {
                                    ShuttleQEntities.PartysCounts _partycount = new ShuttleQEntities.PartysCounts();
                                    _partycount.MyDropOff = dr["mydropoffcounts"].ToString() + "("
                                                            + dr["mydropoffsize"].ToString() + ")";
                                    _partycount.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                                    _partycount.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                                    _partysCounts.Add(_partycount);
                                }
                                _partyaddress.PickupAndDropoffCounts = _partysCounts;
                                _partyaddress.PartyAllcounts = alldata + "(" + (allsize.ToString() == "" ? "0" : allsize) + ")";
                                exres.data = _partyaddress;
                            }

                        }
                        else
                        {
                            // This runs in the route branch when the data call returned no pickup
                            // rows at all, so the filters and the company lookup are skipped.
                            exres.ResposeCode = "117";
                            exres.Description = "No records found";

                            ShuttleQEntities.PartyAddress _partyaddress = new ShuttleQEntities.PartyAddress { };
                            System.Collections.Generic.List<ShuttleQEntities.PartyMessages> _lstpartymessages = new System.Collections.Generic.List<ShuttleQEntities.PartyMessages>();
                            dsMessages = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");

                            foreach (System.Data.DataRow dr in dsMessages.Tables["table"].Rows)
                            {
                                ShuttleQEntities.PartyMessages _datamessage = new ShuttleQEntities.PartyMessages();
                                _datamessage.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                _datamessage.Message = dr["Message"].ToString();
                                _datamessage.Code = dr["Code"].ToString();
                                _datamessage.MessageType = dr["MessageType"].ToString();
                                _datamessage.Status = dr["Status"].ToString();
                                _datamessage.ButtonText = dr["ButtonText"].ToString();
                                _datamessage.TypeId = dr["TypeId"].ToString();

                                _lstpartymessages.Add(_datamessage);
                            }

                            _partyaddress.PartyMessageslist = _lstpartymessages;


                            System.Data.DataSet dsdrivercounts = dal.GetPickupAndDropoffCounts(id, userId);
                            foreach (System.Data.DataRow dr in dsdrivercounts.Tables["table"].Rows)
                            {
                                ShuttleQEntities.PartysCounts _partycount = new ShuttleQEntities.PartysCounts();
                                _partycount.MyDropOff = dr["mydropoffcounts"].ToString() + "("
                                                        + dr["mydropoffsize"].ToString() + ")";
                                _partycount.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                                _partycount.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                                _partysCounts.Add(_partycount);
                            }
                            _partyaddress.PickupAndDropoffCounts = _partysCounts;
                            _partyaddress.PartyAllcounts = alldata + "(" + (allsize.ToString() == "" ? "0" : allsize) + ")";
                            exres.data = _partyaddress;
                        }

                    }
                }
                else
                {
                    // Non-success codes from the procedure are returned as they are, with
                    // exres.data left unset.
                    exres.ResposeCode = respcode;
                    exres.Description = description;
                }

            }
            catch (System.Exception e)
            {
                // The exception is logged with the method name. result is built but not returned,
                // so the caller sees only exres, emptied here.
                ExceptionBAL.Exception(e, methodname, request);
                exres = new ShuttleQEntities.PartiesResult();
                result = Helper.ErrorXml(e.Message, request);
            }
            // There is a single return, and every path, the catch block included, ends here.
            return exres;
        }
    }
}

/*
 * Builds the response for an assignments screen. It loads the user's visibility rules, then
 * fetches assignment rows and a status row for a company id. It filters the rows through a
 * DataView according to those rules and maps each remaining row to a Parties object listed under
 * grouping headers. The setting argument picks the grouping: "bydriver" groups by DriverName,
 * "bytime" sorts by Booking_Date and groups by ReserveTime, and any other value groups by
 * LocFromTo. When the status code is "1", each outcome also attaches button messages and
 * pickup/drop-off counts from two further dal calls. Any exception is logged, and the partly
 * filled result is still returned.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Web.Configuration;
using ShuttleQEntities;

namespace DalsaNo
{

    #region Get Pickups And Dropoffs
    public partial class GetAllAssignmentsBal
    {
        /// <summary>
        /// Returns a PartiesResult whose ResposeCode and Description come from the status row, or
        /// "117" with "No assignments found" when nothing survives filtering. Userid must be
        /// numeric text, because it is converted with Convert.ToInt32 for the rule lookup and also
        /// pasted as text into DataView filter expressions. Key is passed only to
        /// dal.AllAssignments. The setting value chooses which of the three grouping branches
        /// builds the headers.
        /// </summary>
        public PartiesResult GetAllAssignments(int id, string Userid, string DeviceType, string setting, string Key)
        {
            // Captured before the try so that the catch can pass the method name and this
            // instance's ToString text to ExceptionBAL.Exception and Helper.ErrorXml.
            var methodName = MethodBase.GetCurrentMethod().Name.Trim();
            var className = ToString();
            // Filled only inside the catch block, from Helper.ErrorXml.
            var errors = string.Empty;
            // _TotalCount and _totalsize stay 0 and empty unless filtered rows are mapped. The
            // no-assignment branches turn an empty _totalsize into "0", so their PartyAllcounts
            // reads "0(0)".
            var _TotalCount = 0;
            // _locsessize and _locsize are reused by every header built in the grouping loops.
            // Each header overwrites them, so afterward they hold only the last header's count and
            // size.
            int _locsessize = 0;
            var _locsize = string.Empty;
            var _totalsize = string.Empty;
            // _dss holds the assignment rows in Tables[0] and the status row in the table named
            // Table1. _dss2 starts empty and receives at most one table, the filtered copy of the
            // view, because only one branch runs per call.
            DataSet _dss = new DataSet();
            DataSet _dss2 = new DataSet();
            DataSet _ds1 = new DataSet();
            DataSet ds2 = new DataSet();
            DataSet _dsspecialmessage = new DataSet();
            // One list shared by all paths. Each path that reads the pickup/drop-off counts
            // appends one PartysCounts per count row, and the list is then attached to the
            // response as it is.
            List<PartysCounts> _PartysCounts = new List<PartysCounts>();

            // The status fields are always read from the first row of Table1. An empty Table1
            // throws, and control goes to the catch.
            int rowIndex = 0;
            // Created before the try so the method can return it even after an exception. Fields
            // assigned before a failure stay set, and the others keep their defaults.
            PartiesResult obj = new PartiesResult();





            // Everything from the rule lookup to the final mapping runs inside this try. Any
            // failure, such as a missing column, a DBNull passed to Convert, or a bad filter
            // expression, skips straight to the catch.
            try
            {
                // Userid is parsed here first, so non-numeric text throws FormatException before
                // any assignment data is read, and the catch returns the still-empty result. A
                // null Userid string converts to 0.
                ds2 = Userdal.GetUserRuleAccess(Convert.ToInt32(Userid));
                // A null DataSet skips rule loading and leaves the visibility flags with their
                // earlier values. A non-null DataSet that has no tables would throw on Tables[0].
                if (ds2 != null)
                {

                    // Each row pairs a rule id in RuleId_Fk with an Access value. Rows for other
                    // rule ids fall through every test and are ignored. If the same rule appears
                    // twice, the later row wins, because each match simply overwrites its field.
                    foreach (DataRow dr in ds2.Tables[0].Rows)
                    {
                        // Rule ids are compared with the UserRules enum values cast to int. The
                        // Convert.ToInt32 call is repeated for each test, so a RuleId_Fk that
                        // cannot convert throws on the first comparison.
                        if (Convert.ToInt32(dr["RuleId_Fk"]) == (int)UserRules.SeeAssigned)
                        {
                            // The three see flags set here and in the next two branches decide the
                            // DriverId_Fk filter later. They are class members, not locals of this
                            // method, so a rule missing from the rows leaves its flag as it was
                            // before this call.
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
                            // Convert.ToBoolean on the Access cell accepts a bool or a number,
                            // where non-zero means true. A DBNull Access throws
                            // InvalidCastException, and the whole call ends in the catch.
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
                // Loads the assignment rows for company id filtered by Key. The rest of the method
                // expects rows in the table at index 0 and a table named Table1 holding respcode
                // and description.
                _dss = dal.AllAssignments(id, Key);
                // A missing Table1 or respcode column throws here. ToString turns a DBNull cell
                // into an empty string, which then fails the "1" test below.
                var status1 = _dss.Tables["Table1"].Rows[rowIndex]["respcode"].ToString();
                var status2 = _dss.Tables["Table1"].Rows[rowIndex]["description"].ToString();
                // Only the exact string "1" leads into filtering. Any other code, an empty one
                // included, is copied back unchanged by the final else.
                if (status1 == "1")
                {
                    // Company settings are read only on this path. The GMapSetting value from the
                    // first company row becomes the upper bound in the Status/time filter
                    // expression. An empty company table throws on Rows[0].
                    var _result5 = dal.GetCompanymaster(id);
                    DataTable _tableCompany = new DataTable();
                    _tableCompany = _result5.Tables[0];
                    object _time;
                    // The value is kept as an object and turned into text only when it is pasted
                    // into the filter. With GMapSetting 30, the expression ends in
                    // "timeDisappearfromGmap < 30". A DBNull value gives an empty string, so the
                    // expression ends in "<", and the view rejects it with an exception.
                    _time = _tableCompany.Rows[0]["GMapSetting"];

                    // The comparison is ordinal and case sensitive, so "ByDriver" or null falls
                    // through to the final else, which groups by LocFromTo.
                    if (setting == "bydriver")
                    {

                        // An empty source table skips filtering and goes straight to the "117"
                        // response, which still carries messages and counts.
                        if (_dss.Tables[0].Rows.Count > 0)
                        {
                            // DefaultView belongs to the source table, so the filters set here
                            // change that table's shared view. The visible rows are copied out
                            // later with ToTable.
                            var dv = _dss.Tables[0].DefaultView;
                            // This first filter keeps rows whose Status is not 24, or whose
                            // timeDisappearfromGmap is null or below the company setting. Every
                            // rule combination except the one with all three flags granted
                            // replaces it in the chain below.
                            if (dv != null)
                                dv.RowFilter = "Status<>24 or timeDisappearfromGmap is null or timeDisappearfromGmap < " + _time.ToString();
                            // The three see flags give eight combinations. All false drops the
                            // view, and six others each get their own DriverId_Fk filter, where -1
                            // is the value the unassigned rule selects. With all three true no
                            // branch matches, so the first filter stays in place.
                            if (!_seeAssigned && !_seeUnassigned && !_seeOthers)
                            {
                                // Dropping the view makes each later step skip through its null
                                // test. No table is added to _dss2, and the short-circuit test
                                // below sends the call to the "117" response.
                                dv = null;
                            }
                            else if (!_seeAssigned && !_seeUnassigned && _seeOthers)
                            {
                                // For Userid 42 the filter becomes "DriverId_Fk<>42 and
                                // DriverId_Fk<>-1". Only other drivers' rows pass, so neither the
                                // user's own rows nor the -1 rows are shown.
                                dv.RowFilter = "DriverId_Fk<>" + Userid + " and DriverId_Fk<>-1";
                            }
                            else if (!_seeAssigned && _seeUnassigned && !_seeOthers)
                            {
                                // Only rows whose DriverId_Fk is -1 pass. The user's id plays no
                                // part in this filter.
                                dv.RowFilter = "DriverId_Fk=-1";
                            }
                            else if (!_seeAssigned && _seeUnassigned && _seeOthers)
                            {
                                // Everything except the user's own rows passes, so both the -1
                                // rows and other drivers' rows are shown.
                                dv.RowFilter = "DriverId_Fk<>" + Userid;
                            }
                            else if (_seeAssigned && !_seeUnassigned && !_seeOthers)
                            {
                                // Only the user's own rows pass. For Userid 42 the filter is
                                // "DriverId_Fk=42".
                                dv.RowFilter = "DriverId_Fk=" + Userid;
                            }
                            else if (_seeAssigned && !_seeUnassigned && _seeOthers)
                            {
                                // The user's own rows and other drivers' rows pass, and only rows
                                // at -1 are excluded.
                                dv.RowFilter = "DriverId_Fk<>-1";
                            }
                            else if (_seeAssigned && _seeUnassigned && !_seeOthers)
                            {
                                // Concatenating -1 yields the text "-1", so for Userid 42 the
                                // filter reads "DriverId_Fk=42 or DriverId_Fk=-1".
                                dv.RowFilter = "DriverId_Fk=" + Userid + " or DriverId_Fk=" + -1;
                            }
                            // The current DriverId_Fk filter and the Status/time expression are
                            // passed to AppendRowFilter, and its result becomes the filter. This
                            // pairs the rule filters, which replaced the first assignment, with
                            // the time condition again. In the all-true case the current filter
                            // already is that expression, and it is passed in a second time.
                            if (dv != null) dv.RowFilter = AppendRowFilter(dv.RowFilter, "Status<>24 or timeDisappearfromGmap is null or timeDisappearfromGmap < " + _time.ToString());
                            // ToTable copies the rows visible through the filter into a new table,
                            // which becomes _dss2.Tables[0]. _dss2 is created fresh on each call,
                            // so that index always refers to this copy.
                            if (dv != null) _dss2.Tables.Add(dv.ToTable());
                            // The && short-circuit keeps _dss2.Tables[0] from being read when the
                            // view was dropped and no table exists. A filter that leaves no rows
                            // also lands in the "117" else.
                            if (dv != null && _dss2.Tables[0].Rows.Count > 0)
                            {
                                // _table is simply the filtered copy. The DataTable created on the
                                // line before is discarded.
                                DataTable _table = new DataTable();
                                _table = _dss2.Tables[0];

                                // Groups the filtered rows by DriverName and orders each group by
                                // Booking_Date. Groups come out in the order each driver name
                                // first appears, so lstparty is filled driver by driver. The key
                                // wraps the raw cell object, so every DBNull name shares one
                                // group.
                                List<IOrderedEnumerable<DataRow>> _partydata = (from r in _table.AsEnumerable()
                                                                                group r by new { date = r["DriverName"] }
                                    into g
                                                                                select g.OrderBy(r => r["Booking_Date"])).ToList();

                                // _TotalCount and _totalsize are assigned only inside this block,
                                // so every else path keeps them at 0 and empty.
                                if (_partydata.Count > 0)
                                {
                                    // Counted from the filtered copy, not the source table, so
                                    // PartyAllcounts reflects only the visible rows.
                                    _TotalCount = _dss2.Tables[0].Rows.Count;
                                    // Field<int> requires a non-null Int32 Size in every row. For
                                    // sizes 2, 4 and 1 the total text is "7". A null or
                                    // differently typed Size throws, and the catch returns the
                                    // result as built so far.
                                    _totalsize = _table.AsEnumerable().Sum(k => k.Field<int>("Size")).ToString();

                                    // These read the same first Table1 row as status1 and status2,
                                    // so the code copied into the response is the one that already
                                    // passed the "1" test.
                                    var _datastate0 = _dss.Tables["Table1"].Rows[rowIndex]["respcode"].ToString();
                                    var _datastate1 = _dss.Tables["Table1"].Rows[rowIndex]["description"].ToString();

                                    // Set before the mapping loop, so an exception during mapping
                                    // still leaves this code and description in the returned
                                    // object.
                                    obj.ResposeCode = _datastate0;
                                    obj.Description = _datastate1;


                                    // Builds the distinct driver names used for the headers.
                                    // Field<string> yields null for a DBNull name and throws if
                                    // DriverName is not a string column. Distinct compares the
                                    // anonymous objects by value, so each name produces one
                                    // header.
                                    var lstKeys3 = (from dataRow in _dss2.Tables[0].AsEnumerable() select new { Name = dataRow.Field<string>("DriverName") }).OrderBy(jj => jj.Name).Distinct().ToList();

                                    // At this point _datastate0 equals status1, which passed the
                                    // "1" test, so the body runs. obj.data is assigned only inside
                                    // this body.
                                    if (_datastate0 == "1")
                                    {
                                        // lstparty collects every mapped party across all groups,
                                        // and the header lists built further down are filtered
                                        // from it. _dataaddresspartyparties becomes obj.data at
                                        // the end of the block.
                                        List<Parties> lstparty = new List<Parties>();
                                        PartyAddress _dataaddresspartyparties = new PartyAddress();
                                        List<PartyMessages> partymessages = new List<PartyMessages>();

                                        // The outer loop walks the driver groups in
                                        // first-appearance order, and the inner loop walks each
                                        // group's rows in Booking_Date order. A new Parties object
                                        // and a new icon list are created for each row.
                                        foreach (IOrderedEnumerable<DataRow> item in _partydata)
                                        {
                                            foreach (DataRow dataRow in item.AsEnumerable())
                                            {
                                                Parties _dataparty = new Parties();
                                                List<IconList> _IconList = new List<IconList>();
                                                // Most text fields go through ToString, so DBNull
                                                // cells become empty strings rather than null.
                                                _dataparty.Booking_Date = dataRow["Booking_Date"].ToString();
                                                _dataparty.FirstName = dataRow["FirstName"].ToString();
                                                _dataparty.LastName = dataRow["LastName"].ToString();
                                                _dataparty.PartyInfo = dataRow["PartyInfo"].ToString();
                                                _dataparty.Code = dataRow["Code"].ToString();
                                                _dataparty.DriverName = dataRow["DriverName"].ToString();
                                                _dataparty.CommonId = dataRow["CommonId"].ToString();
                                                // In this branch CommonKeyDriver takes LocFromTo and
                                                // CommonKeyTime takes ReserveTime. The other two
                                                // settings fill these two keys from different
                                                // columns.
                                                _dataparty.CommonKeyDriver = dataRow["LocFromTo"].ToString();
                                                _dataparty.CommonKeyTime = dataRow["ReserveTime"].ToString();
                                                _dataparty.LOC = dataRow["LOC"].ToString();
                                                _dataparty.PhoneNumber = dataRow["PhoneNumber"].ToString();
                                                _dataparty.PartyType = dataRow["PartyType"].ToString();
                                                _dataparty.RecordType = dataRow["RecordType"].ToString();
                                                _dataparty.LocTo = dataRow["LocTo"].ToString();
                                                _dataparty.LocFrom = dataRow["LocFrom"].ToString();
                                                _dataparty.LocFromTo = dataRow["LocFromTo"].ToString();
                                                _dataparty.FromLocationAddress = dataRow["FromLocationAddress"].ToString();
                                                _dataparty.ToLocationAddress = dataRow["ToLocationAddress"].ToString();
                                                _dataparty.ReserveTime = dataRow["ReserveTime"].ToString();
                                                _dataparty.TripCharge = Convert.ToDouble(dataRow["TripCharge"]);
                                                _dataparty.Tax = Convert.ToDouble(dataRow["Tax"]);
                                                _dataparty.ServiceFee = Convert.ToDouble(dataRow["ServiceFee"]);
                                                _dataparty.Gratuiaty = Convert.ToDouble(dataRow["Gratuiaty"]);
                                                _dataparty.AddlGratuiaty = Convert.ToDouble(dataRow["AddlGratuiaty"].ToString() == "" ? "0" : dataRow["AddlGratuiaty"].ToString());
                                                _dataparty.TotalCharge = Convert.ToDouble(dataRow["TotalCharge"]);
                                                // This is the total charge less the added gratuity.
                                                // For example, 50.00 - 5.00 = 45.00. This line
                                                // uses the AddlGratuiaty value read above, where an
                                                // empty value already reads as zero.
                                                _dataparty.TotalChargeWithOutAddlGratuity = (Convert.ToDouble(dataRow["TotalCharge"]) - _dataparty.AddlGratuiaty);
                                                // Status goes through ToString before
                                                // Convert.ToInt32, so a DBNull Status becomes "" and
                                                // throws FormatException.
                                                _dataparty.Status = Convert.ToInt32(dataRow["Status"].ToString());
                                                _dataparty.Wait = Convert.ToInt32(dataRow["Wait"]);
                                                // Getwaitingcolor receives Wait, PartyTypeId_Fk,
                                                // QuotedWait and TimeWarn as ints. Only QuotedWait
                                                // is guarded, with empty or DBNull becoming 0; the
                                                // other three must convert or the call throws.
                                                _dataparty.WaitingColor = Getwaitingcolor((Convert.ToInt32(dataRow["Wait"])), (Convert.ToInt32(dataRow["PartyTypeId_Fk"])), Convert.ToInt32(dataRow["QuotedWait"].ToString() == "" ? "0" : dataRow["QuotedWait"].ToString()), Convert.ToInt32(dataRow["TimeWarn"]));
                                                // GetMintsToHours gets the Wait cell as text, not
                                                // the int converted on the line above.
                                                _dataparty.WaitHours = GetMintsToHours(dataRow["Wait"].ToString());
                                                _dataparty.Direction = dataRow["Direction"].ToString();
                                                // DriverId_Fk is read without an empty guard, so it
                                                // must hold a number. The filters above compare this
                                                // same column with -1 and with the user's id.
                                                _dataparty.DriverId = Convert.ToInt32(dataRow["DriverId_Fk"]);
                                                // Like QuotedWait, DriverStatus maps an empty or
                                                // DBNull cell to 0 before converting.
                                                _dataparty.DriverStatus = Convert.ToInt32(dataRow["DriverStatus"].ToString() == "" ? "0" : dataRow["DriverStatus"].ToString());
                                                _dataparty.PartyId = Convert.ToInt32(dataRow["PartyId_Pk"]);
                                                _dataparty.PaymentOption = Convert.ToInt32(dataRow["PaymentOption"]);
                                                // Size is converted again for each party. These
                                                // values are summed into each header's bracketed
                                                // total.
                                                _dataparty.Size = Convert.ToInt32(dataRow["Size"]);
                                                _dataparty.ChildCount = Convert.ToInt32(dataRow["ChildCount"]);
                                                _dataparty.AdultCount = Convert.ToInt32(dataRow["AdultCount"]);
                                                _dataparty.DriverPhone = dataRow["DriverPhone"].ToString();
                                                _dataparty.Res_Hours = dataRow["Res_Hours"].ToString();
                                                _dataparty.Res_Minutes = dataRow["Res_Minutes"].ToString();
                                                _dataparty.SMSProvider = dataRow["SMSProvider"].ToString();
                                                // PaymentName is filled from the column named Name;
                                                // there is no PaymentName column in this mapping.
                                                _dataparty.PaymentName = dataRow["Name"].ToString();
                                                _dataparty.RoomNumber = dataRow["RoomNumber"].ToString();
                                                _dataparty.Notes = dataRow["Notes"].ToString();
                                                _dataparty.ExternalNotes = dataRow["ExternalNotes"].ToString();
                                                _dataparty.PartyTypeId = Convert.ToInt32(dataRow["PartyTypeId_Fk"]);
                                                _dataparty.AlternatePhone = dataRow["AlternatePhone"].ToString();

                                                _dataparty.PickedupTime = dataRow["PickedupTime"].ToString();
                                                _dataparty.Reserve_day_format = dataRow["Reserve_day_format"].ToString();
                                                // The text "No FlightNumber" is replaced by an empty
                                                // string, and that empty value is what the link test
                                                // below checks.
                                                _dataparty.FlightNUmber = dataRow["FlightNUmber"].ToString() == "No FlightNumber" ? "" : dataRow["FlightNUmber"].ToString();
                                                _dataparty.Email = dataRow["Email"].ToString();
                                                _dataparty.navurl = dataRow["navurl"].ToString();
                                                _dataparty.navurl2 = dataRow["navurl2"].ToString();
                                                _dataparty.FlightNumberDeparture = dataRow["FlightNumberDeparture"].ToString() == "No FlightNumber" ? "" : dataRow["FlightNumberDeparture"].ToString();
                                                // A pickup link is built only when a flight number
                                                // remains after that replacement. Otherwise an empty
                                                // string is stored.
                                                if (_dataparty.FlightNUmber != "")
                                                {
                                                    // The link is FlightTrackingUrl, navurl, a slash and
                                                    // the flight number, then year, month and day from
                                                    // Booking_Date as yyyy, MM and dd, so day 7 is
                                                    // written as 07. Booking_Date is parsed with
                                                    // Convert.ToDateTime in the current culture, and
                                                    // text it cannot parse throws into the catch.
                                                    _dataparty.PickupAirlineUrl = FlightTrackingUrl + _dataparty.navurl + "/" + _dataparty.FlightNUmber + "?year=" + Convert.ToDateTime(_dataparty.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(_dataparty.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(_dataparty.Booking_Date).ToString("dd");
                                                }
                                                else
                                                {
                                                    _dataparty.PickupAirlineUrl = "";
                                                }
                                                if (_dataparty.FlightNumberDeparture != "")
                                                {
                                                    // The departure link has the same shape but uses
                                                    // navurl2 and FlightNumberDeparture. The date parts
                                                    // still come from Booking_Date.
                                                    _dataparty.DropoffAirlineUrl = FlightTrackingUrl + _dataparty.navurl2 + "/" + _dataparty.FlightNumberDeparture + "?year=" + Convert.ToDateTime(_dataparty.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(_dataparty.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(_dataparty.Booking_Date).ToString("dd");
                                                }
                                                else
                                                {
                                                    _dataparty.DropoffAirlineUrl = "";
                                                }

                                                _dataparty.FromLocLat = dataRow["FromLocLat"].ToString();
                                                _dataparty.FromLocLong = dataRow["FromLocLong"].ToString();
                                                _dataparty.ToLocLat = dataRow["ToLocLat"].ToString();
                                                _dataparty.ToLocLong = dataRow["ToLocLong"].ToString();
                                                _dataparty.ToLocName = dataRow["ToLocName"].ToString();
                                                _dataparty.FromLocName = dataRow["FromLocName"].ToString();
                                                _dataparty.FromLocPhone = dataRow["FromLocPhone"].ToString();
                                                _dataparty.ToLocPhone = dataRow["ToLocPhone"].ToString();
                                                _dataparty.FromLocUrl = dataRow["FromLocUrl"].ToString();
                                                _dataparty.ToLocUrl = dataRow["ToLocUrl"].ToString();
                                                _dataparty.FromPickupNote = dataRow["FromPickupNote"].ToString();
                                                _dataparty.FromDropOffNote = dataRow["FromDropOffNote"].ToString();
                                                _dataparty.ToPickupNote = dataRow["ToPickupNote"].ToString();
                                                _dataparty.ToDropOffNote = dataRow["ToDropOffNote"].ToString();
                                                _dataparty.VIP = dataRow["VIP"].ToString();
                                                _dataparty.WheelChair = dataRow["WheelChair"].ToString();
                                                _dataparty.BabySeat = dataRow["BabySeat"].ToString();
                                                _dataparty.Pet = dataRow["Pet"].ToString();
                                                _dataparty.CreatedBy = dataRow["CreatedBy"].ToString();
                                                // Any non-empty ParkingType text, "0" included,
                                                // makes ParkingType true, and an empty or DBNull
                                                // cell makes it false. The raw text is kept in
                                                // ParkingTypeName.
                                                _dataparty.ParkingType = Convert.ToBoolean((dataRow["ParkingType"].ToString() == "" ? 0 : 1) == 1);
                                                _dataparty.ParkingTypeName = dataRow["ParkingType"].ToString();
                                                // Read from the web.config appSettings for every
                                                // row. A missing key gives null, and string
                                                // concatenation then leaves each Image value without
                                                // a prefix.
                                                var IconListPath = WebConfigurationManager.AppSettings["IconListPath"];
                                                // One dal call per party row fetches that party's
                                                // icons, keyed by PartyId_Pk.
                                                var _result6 = dal.GetPartyIconList(Convert.ToInt32(dataRow["PartyId_Pk"]));
                                                // With no icon rows, IconList is never assigned here
                                                // and keeps whatever value the Parties object starts
                                                // with.
                                                if (_result6.Tables[0].Rows.Count > 0)
                                                {
                                                    foreach (DataRow item5 in _result6.Tables[0].Rows)
                                                    {
                                                        IconList _iconlist = new IconList();
                                                        _iconlist.IconList_PK = Convert.ToInt32(item5["IconList_PK"].ToString());
                                                        _iconlist.IconName = item5["Name"].ToString();
                                                         // Each icon's Image is the configured path prefix
                                                         // followed by the stored image value.
                                                         _iconlist.Image = IconListPath +  item5["Image"].ToString();
                                                        _IconList.Add(_iconlist);
                                                        // Assigning inside the loop sets the same list
                                                        // reference each time. After the loop the list holds
                                                        // every icon row in result order.
                                                        _dataparty.IconList = _IconList;
                                                    }
                                                }
                                                // PartySMS must be convertible to a boolean. A
                                                // DBNull cell throws InvalidCastException.
                                                _dataparty.PartySMS = Convert.ToBoolean(dataRow["PartySMS"]);
                                                // The party joins lstparty before the headers are
                                                // rebuilt, so the rebuild below already includes it.
                                                lstparty.Add(_dataparty);

                                                // After every row, the whole header list is rebuilt
                                                // from lstparty. Only the list made after the last
                                                // row stays on LocFromTo, and by then it covers
                                                // every party.
                                                List<Parties> _partylocfromto = new List<Parties>();
                                                List<LocationFrom> _datalocations = new List<LocationFrom>();

                                                string _pmsgs = string.Empty;

                                                // One LocationFrom is built per distinct driver
                                                // name. In this branch its LocFromTo field holds the
                                                // driver name, not a location.
                                                foreach (var items in lstKeys3)
                                                {
                                                    LocationFrom _datalocation = new LocationFrom();
                                                    _datalocation.LocFromTo = items.Name;

                                                    // A null key, which comes from a DBNull DriverName,
                                                    // is turned into "" so that it matches parties whose
                                                    // DriverName ToString gave an empty string.
                                                    _partylocfromto = (lstparty.Where(j => j.DriverName == (_datalocation.LocFromTo ?? ""))).ToList();
                                                    _locsessize = _partylocfromto.Count();
                                                    _locsize = _partylocfromto.Sum(kk => kk.Size).ToString();

                                                    // The header is the name, a space, the party count,
                                                    // then the total size in brackets. Two parties of
                                                    // sizes 3 and 1 under driver D give "D 2(4)". A name
                                                    // whose parties are not mapped yet reads "D 0(0)"
                                                    // during earlier passes.
                                                    _datalocation.LocFromToheader = items.Name + " " + _locsessize + "(" + _locsize + ")";
                                                    _datalocation.PartiesList = _partylocfromto;

                                                    _datalocations.Add(_datalocation);

                                                }
                                                _dataaddresspartyparties.LocFromTo = _datalocations;
                                            }
                                        }
                                        // Button messages are loaded for the company with fixed
                                        // arguments other than id. Every outcome on the success
                                        // path repeats this same call.
                                        _ds1 = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                                        // DataSet lookup by name falls back to a case-insensitive
                                        // match, so "table" also finds a table whose name differs
                                        // only in case. If no table matches, the indexer returns
                                        // null and reading Rows throws.
                                        foreach (DataRow item3 in _ds1.Tables["table"].Rows)
                                        {
                                            // All message fields are copied as text through
                                            // ToString, so missing values arrive as empty strings.
                                            PartyMessages _partymsg = new PartyMessages();
                                            _partymsg.ButtonMessageId = item3["ButtonMessageId_Pk"].ToString();
                                            _partymsg.Message = item3["Message"].ToString();
                                            _partymsg.Code = item3["Code"].ToString();
                                            _partymsg.MessageType = item3["MessageType"].ToString();
                                            _partymsg.Status = item3["Status"].ToString();
                                            _partymsg.ButtonText = item3["ButtonText"].ToString();
                                            _partymsg.TypeId = item3["TypeId"].ToString();
                                            partymessages.Add(_partymsg);
                                        }
                                        _dataaddresspartyparties.PartyMessageslist = partymessages;
                                        // Counts are requested with the company id and the raw
                                        // Userid string, not the parsed int.
                                        _dsspecialmessage = dal.GetPickupAndDropoffCounts(id,Userid);
                                        foreach (DataRow m3 in _dsspecialmessage.Tables["table"].Rows)
                                        {
                                            PartysCounts partycnt = new PartysCounts();
                                            // Each pair becomes "count(size)", so 4 drop-offs with
                                            // a total size of 9 give "4(9)". The pickup size is
                                            // read from the column mypickupfsize.
                                            partycnt.MyDropOff = m3["mydropoffcounts"].ToString() + "(" + m3["mydropoffsize"].ToString() + ")";
                                            partycnt.MyPickUp = m3["mypickupcounts"].ToString() + "(" + m3["mypickupfsize"].ToString() + ")";
                                            partycnt.Gmap = m3["mygmapcounts"].ToString() + "(" + m3["mygmapsize"].ToString() + ")";
                                            _PartysCounts.Add(partycnt);
                                        }
                                        _dataaddresspartyparties.PickupAndDropoffCounts = _PartysCounts;
                                        // With 3 rows of sizes 2, 4 and 1 this reads "3(7)".
                                        // _totalsize is already set on this path, so no empty
                                        // check is needed.
                                        _dataaddresspartyparties.PartyAllcounts = _TotalCount.ToString() + "(" + _totalsize + ")";
                                        // obj.data is set only here in this branch's success path.
                                        // Until this line the response carries just the code and
                                        // description.
                                        obj.data = _dataaddresspartyparties;
                                    }
                                }
                                else
                                {
                                    // Reached when the filtered table has rows but produced no
                                    // groups. The code "117" and its text replace whatever the
                                    // status row held.
                                    obj.ResposeCode = "117";
                                    obj.Description = "No assignments found";
                                    PartyAddress _dataaddresspartyparties = new PartyAddress();
                                    List<PartyMessages> partymessages = new List<PartyMessages>();
                                    _ds1 = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                                    foreach (DataRow item3 in _ds1.Tables["table"].Rows)
                                    {
                                        PartyMessages _partymsg = new PartyMessages();
                                        _partymsg.ButtonMessageId = item3["ButtonMessageId_Pk"].ToString();
                                        _partymsg.Message = item3["Message"].ToString();
                                        _partymsg.Code = item3["Code"].ToString();
                                        _partymsg.MessageType = item3["MessageType"].ToString();
                                        _partymsg.Status = item3["Status"].ToString();
                                        _partymsg.ButtonText = item3["ButtonText"].ToString();
                                        _partymsg.TypeId = item3["TypeId"].ToString();
                                        partymessages.Add(_partymsg);
                                    }
                                    _dataaddresspartyparties.PartyMessageslist = partymessages;
                                    _dsspecialmessage = dal.GetPickupAndDropoffCounts(id,Userid);
                                    foreach (DataRow m3 in _dsspecialmessage.Tables["table"].Rows)
                                    {
                                        PartysCounts partycnt = new PartysCounts();
                                        partycnt.MyDropOff = m3["mydropoffcounts"].ToString() + "(" + m3["mydropoffsize"].ToString() + ")";
                                        partycnt.MyPickUp = m3["mypickupcounts"].ToString() + "(" + m3["mypickupfsize"].ToString() + ")";
                                        partycnt.Gmap = m3["mygmapcounts"].ToString() + "(" + m3["mygmapsize"].ToString() + ")";
                                        _PartysCounts.Add(partycnt);
                                    }
                                    _dataaddresspartyparties.PickupAndDropoffCounts = _PartysCounts;
                                    // _totalsize is still empty on this path, so the size shows as
                                    // "0" and PartyAllcounts reads "0(0)".
                                    _dataaddresspartyparties.PartyAllcounts = _TotalCount.ToString() + "(" + (_totalsize.ToString() == "" ? "0" : _totalsize) + ")";
                                    obj.data = _dataaddresspartyparties;
                                }
                            }
                            else
                            {
                                // Reached when the view was dropped for lack of rights or the
                                // filter left no rows. Messages and counts are still returned,
                                // with code "117".
                                obj.ResposeCode = "117";
                                obj.Description = "No assignments found";
                                PartyAddress _dataaddresspartyparties = new PartyAddress();
                                List<PartyMessages> partymessages = new List<PartyMessages>();

                                _ds1 = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                                foreach (DataRow item3 in _ds1.Tables["table"].Rows)
                                {
                                    PartyMessages _partymsg = new PartyMessages();
                                    _partymsg.ButtonMessageId = item3["ButtonMessageId_Pk"].ToString();
                                    _partymsg.Message = item3["Message"].ToString();
                                    _partymsg.Code = item3["Code"].ToString();
                                    _partymsg.MessageType = item3["MessageType"].ToString();
                                    _partymsg.Status = item3["Status"].ToString();
                                    _partymsg.ButtonText = item3["ButtonText"].ToString();
                                    _partymsg.TypeId = item3["TypeId"].ToString();
                                    partymessages.Add(_partymsg);
                                }
                                _dataaddresspartyparties.PartyMessageslist = partymessages;
                                _dsspecialmessage = dal.GetPickupAndDropoffCounts(id,Userid);
                                foreach (DataRow m3 in _dsspecialmessage.Tables["table"].Rows)
                                {
                                    PartysCounts partycnt = new PartysCounts();
                                    partycnt.MyDropOff = m3["mydropoffcounts"].ToString() + "(" + m3["mydropoffsize"].ToString() + ")";
                                    partycnt.MyPickUp = m3["mypickupcounts"].ToString() + "(" + m3["mypickupfsize"].ToString() + ")";
                                    partycnt.Gmap = m3["mygmapcounts"].ToString() + "(" + m3["mygmapsize"].ToString() + ")";
                                    _PartysCounts.Add(partycnt);
                                }
                                _dataaddresspartyparties.PickupAndDropoffCounts = _PartysCounts;
                                // _TotalCount was never set on this path, so the total is "0(0)".
                                _dataaddresspartyparties.PartyAllcounts = _TotalCount.ToString() + "(" + (_totalsize.ToString() == "" ? "0" : _totalsize) + ")";
                                obj.data = _dataaddresspartyparties;
                            }
                        }
                        else
                        {
                            // Reached when the assignment table itself is empty, before any
                            // filtering.
                            obj.ResposeCode = "117";
                            obj.Description = "No assignments found";
                            PartyAddress _dataaddresspartyparties = new PartyAddress();
                            List<PartyMessages> partymessages = new List<PartyMessages>();

                            _ds1 = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                            foreach (DataRow item3 in _ds1.Tables["table"].Rows)
                            {
                                PartyMessages _partymsg = new PartyMessages();
                                _partymsg.ButtonMessageId = item3["ButtonMessageId_Pk"].ToString();
                                _partymsg.Message = item3["Message"].ToString();
                                _partymsg.Code = item3["Code"].ToString();
                                _partymsg.MessageType = item3["MessageType"].ToString();
                                _partymsg.Status = item3["Status"].ToString();
                                _partymsg.ButtonText = item3["ButtonText"].ToString();
                                _partymsg.TypeId = item3["TypeId"].ToString();
                                partymessages.Add(_partymsg);
                            }
                            _dataaddresspartyparties.PartyMessageslist = partymessages;
                            _dsspecialmessage = dal.GetPickupAndDropoffCounts(id,Userid);
                            foreach (DataRow m3 in _dsspecialmessage.Tables["table"].Rows)
                            {
                                PartysCounts partycnt = new PartysCounts();
                                partycnt.MyDropOff = m3["mydropoffcounts"].ToString() + "(" + m3["mydropoffsize"].ToString() + ")";
                                partycnt.MyPickUp = m3["mypickupcounts"].ToString() + "(" + m3["mypickupfsize"].ToString() + ")";
                                partycnt.Gmap = m3["mygmapcounts"].ToString() + "(" + m3["mygmapsize"].ToString() + ")";
                                _PartysCounts.Add(partycnt);
                            }
                            _dataaddresspartyparties.PickupAndDropoffCounts = _PartysCounts;
                            _dataaddresspartyparties.PartyAllcounts = _TotalCount.ToString() + "(" + (_totalsize.ToString() == "" ? "0" : _totalsize) + ")";
                            obj.data = _dataaddresspartyparties;
                        }
                    }
                    else if (setting == "bytime")
                    {
                        // The time branch repeats the rights filtering of the driver branch. It
                        // differs in the Booking_Date sort on the view, the grouping by
                        // ReserveTime, and how the common keys are filled.
                        if (_dss.Tables[0].Rows.Count > 0)
                        {
                            // The same shared DefaultView of the source table, so any filter or
                            // sort set here stays on that view.
                            var dv = _dss.Tables[0].DefaultView;
                            if (dv != null)
                                dv.RowFilter = "Status<>24 or timeDisappearfromGmap is null or timeDisappearfromGmap < " + _time.ToString();
                            // The same eight-way rule table as the driver branch applies, and all
                            // three flags false drops the view.
                            if (!_seeAssigned && !_seeUnassigned && !_seeOthers)
                            {
                                dv = null;
                            }
                            else if (!_seeAssigned && !_seeUnassigned && _seeOthers)
                            {
                                // For Userid 7 this reads "DriverId_Fk<>7 and DriverId_Fk<>-1".
                                dv.RowFilter = "DriverId_Fk<>" + Userid + " and DriverId_Fk<>-1";
                            }
                            else if (!_seeAssigned && _seeUnassigned && !_seeOthers)
                            {
                                dv.RowFilter = "DriverId_Fk=-1";
                            }
                            else if (!_seeAssigned && _seeUnassigned && _seeOthers)
                            {
                                dv.RowFilter = "DriverId_Fk<>" + Userid;
                            }
                            else if (_seeAssigned && !_seeUnassigned && !_seeOthers)
                            {
                                dv.RowFilter = "DriverId_Fk=" + Userid;
                            }
                            else if (_seeAssigned && !_seeUnassigned && _seeOthers)
                            {
                                dv.RowFilter = "DriverId_Fk<>-1";
                            }
                            else if (_seeAssigned && _seeUnassigned && !_seeOthers)
                            {
                                // For Userid 7 this reads "DriverId_Fk=7 or DriverId_Fk=-1".
                                dv.RowFilter = "DriverId_Fk=" + Userid + " or DriverId_Fk=" + -1;
                            }
                            // As in the driver branch, the Status/time condition is combined back
                            // through AppendRowFilter after the rule filter replaced the first
                            // one.
                            if (dv != null) dv.RowFilter = AppendRowFilter(dv.RowFilter, "Status<>24 or timeDisappearfromGmap is null or timeDisappearfromGmap < " + _time.ToString());
                            // Sorting the view before ToTable makes the copied table, and so the
                            // order in which ReserveTime values first appear, follow ascending
                            // Booking_Date.
                            if (dv != null) dv.Sort = "Booking_Date ASC";
                            if (dv != null) _dss2.Tables.Add(dv.ToTable());
                            if (dv != null && _dss2.Tables[0].Rows.Count > 0)
                            {
                                DataTable _table = new DataTable();
                                _table = _dss2.Tables[0];

                                // Groups by ReserveTime in first-appearance order, which after the
                                // sort is the order of each time's earliest Booking_Date. Each
                                // group is again ordered by Booking_Date.
                                List<IOrderedEnumerable<DataRow>> _partydata = (from r in _table.AsEnumerable()
                                                                                group r by new { date = r["ReserveTime"] }
                                    into g
                                                                                select g.OrderBy(r => r["Booking_Date"])).ToList();

                                if (_partydata.Count > 0)
                                {
                                    _TotalCount = _dss2.Tables[0].Rows.Count;
                                    // Size is under the same Int32, non-null requirement as in the
                                    // driver branch.
                                    _totalsize = _table.AsEnumerable().Sum(k => k.Field<int>("Size")).ToString();

                                    var _datastate0 = _dss.Tables["Table1"].Rows[rowIndex]["respcode"].ToString();
                                    var _datastate1 = _dss.Tables["Table1"].Rows[rowIndex]["description"].ToString();

                                    obj.ResposeCode = _datastate0;
                                    obj.Description = _datastate1;

                                    // Distinct ReserveTime values become the header keys. Unlike
                                    // the other two branches, no OrderBy is applied. Field<string>
                                    // requires ReserveTime to be a string column.
                                    var lstKeys3 = (from dataRow in _dss2.Tables[0].AsEnumerable() select new { Time = dataRow.Field<string>("ReserveTime") }).Distinct().ToList();

                                    if (_datastate0 == "1")
                                    {
                                        List<Parties> lstparty = new List<Parties>();
                                        PartyAddress _dataaddresspartyparties = new PartyAddress();
                                        List<PartyMessages> partymessages = new List<PartyMessages>();

                                        foreach (IOrderedEnumerable<DataRow> item in _partydata)
                                        {
                                            foreach (DataRow dataRow in item.AsEnumerable())
                                            {
                                                Parties _dataparty = new Parties();
                                                List<IconList> _IconList = new List<IconList>();
                                                _dataparty.Booking_Date = dataRow["Booking_Date"].ToString();
                                                _dataparty.FirstName = dataRow["FirstName"].ToString();
                                                _dataparty.LastName = dataRow["LastName"].ToString();
                                                _dataparty.PartyInfo = dataRow["PartyInfo"].ToString();
                                                _dataparty.Code = dataRow["Code"].ToString();
                                                _dataparty.CommonId = dataRow["CommonId"].ToString();
                                                _dataparty.DriverName = dataRow["DriverName"].ToString();
                                                // Here CommonKeyDriver takes LocFromTo and
                                                // CommonKeyTime takes DriverName, where the driver
                                                // branch used ReserveTime.
                                                _dataparty.CommonKeyDriver = dataRow["LocFromTo"].ToString();
                                                _dataparty.CommonKeyTime = dataRow["DriverName"].ToString();
                                                _dataparty.LOC = dataRow["LOC"].ToString();
                                                _dataparty.PhoneNumber = dataRow["PhoneNumber"].ToString();
                                                _dataparty.PartyType = dataRow["PartyType"].ToString();
                                                _dataparty.RecordType = dataRow["RecordType"].ToString();
                                                _dataparty.RecordType = dataRow["RecordType"].ToString();
                                                _dataparty.LocTo = dataRow["LocTo"].ToString();
                                                _dataparty.LocFrom = dataRow["LocFrom"].ToString();
                                                _dataparty.LocFromTo = dataRow["LocFromTo"].ToString();
                                                _dataparty.FromLocationAddress = dataRow["FromLocationAddress"].ToString();
                                                _dataparty.ToLocationAddress = dataRow["ToLocationAddress"].ToString();
                                                _dataparty.ReserveTime = dataRow["ReserveTime"].ToString();
                                                _dataparty.TripCharge = Convert.ToDouble(dataRow["TripCharge"]);
                                                _dataparty.Tax = Convert.ToDouble(dataRow["Tax"]);
                                                _dataparty.ServiceFee = Convert.ToDouble(dataRow["ServiceFee"]);
                                                _dataparty.Gratuiaty = Convert.ToDouble(dataRow["Gratuiaty"]);
                                                // An empty AddlGratuiaty counts as 0, so the charge
                                                // without it equals TotalCharge. For TotalCharge 30
                                                // and AddlGratuiaty 2.5 it is 27.5.
                                                _dataparty.AddlGratuiaty = Convert.ToDouble(dataRow["AddlGratuiaty"].ToString() == "" ? "0" : dataRow["AddlGratuiaty"].ToString());
                                                _dataparty.TotalCharge = Convert.ToDouble(dataRow["TotalCharge"]);
                                                _dataparty.TotalChargeWithOutAddlGratuity = (Convert.ToDouble(dataRow["TotalCharge"]) - _dataparty.AddlGratuiaty);
                                                _dataparty.Status = Convert.ToInt32(dataRow["Status"].ToString());
                                                _dataparty.Wait = Convert.ToInt32(dataRow["Wait"]);
                                                // Getwaitingcolor gets the same inputs as in the
                                                // driver branch, with QuotedWait again defaulting to
                                                // 0 when empty.
                                                _dataparty.WaitingColor = Getwaitingcolor((Convert.ToInt32(dataRow["Wait"])), (Convert.ToInt32(dataRow["PartyTypeId_Fk"])), Convert.ToInt32(dataRow["QuotedWait"].ToString() == "" ? "0" : dataRow["QuotedWait"].ToString()), Convert.ToInt32(dataRow["TimeWarn"]));
                                                _dataparty.WaitHours = GetMintsToHours(dataRow["Wait"].ToString());
                                                _dataparty.Direction = dataRow["Direction"].ToString();
                                                _dataparty.DriverId = Convert.ToInt32(dataRow["DriverId_Fk"]);
                                                _dataparty.DriverStatus = Convert.ToInt32(dataRow["DriverStatus"].ToString() == "" ? "0" : dataRow["DriverStatus"].ToString());
                                                _dataparty.PartyId = Convert.ToInt32(dataRow["PartyId_Pk"]);
                                                _dataparty.PaymentOption = Convert.ToInt32(dataRow["PaymentOption"]);
                                                _dataparty.Size = Convert.ToInt32(dataRow["Size"]);
                                                _dataparty.ChildCount = Convert.ToInt32(dataRow["ChildCount"]);
                                                _dataparty.AdultCount = Convert.ToInt32(dataRow["AdultCount"]);
                                                _dataparty.DriverPhone = dataRow["DriverPhone"].ToString();
                                                _dataparty.Res_Hours = dataRow["Res_Hours"].ToString();
                                                _dataparty.Res_Minutes = dataRow["Res_Minutes"].ToString();
                                                _dataparty.SMSProvider = dataRow["SMSProvider"].ToString();
                                                _dataparty.PaymentName = dataRow["Name"].ToString();
                                                _dataparty.RoomNumber = dataRow["RoomNumber"].ToString();
                                                _dataparty.Notes = dataRow["Notes"].ToString();
                                                _dataparty.ExternalNotes = dataRow["ExternalNotes"].ToString();
                                                _dataparty.PartyTypeId = Convert.ToInt32(dataRow["PartyTypeId_Fk"]);
                                                _dataparty.AlternatePhone = dataRow["AlternatePhone"].ToString();
                                                _dataparty.PickedupTime = dataRow["PickedupTime"].ToString();
                                                _dataparty.Reserve_day_format = dataRow["Reserve_day_format"].ToString();
                                                _dataparty.FlightNUmber = dataRow["FlightNUmber"].ToString() == "No FlightNumber" ? "" : dataRow["FlightNUmber"].ToString();
                                                _dataparty.Email = dataRow["Email"].ToString();
                                                _dataparty.navurl = dataRow["navurl"].ToString();
                                                _dataparty.navurl2 = dataRow["navurl2"].ToString();
                                                // Both flight fields go through the "No
                                                // FlightNumber" replacement before the link tests
                                                // below.
                                                _dataparty.FlightNumberDeparture = dataRow["FlightNumberDeparture"].ToString() == "No FlightNumber" ? "" : dataRow["FlightNumberDeparture"].ToString();
                                                if (_dataparty.FlightNUmber != "")
                                                {
                                                    // The pickup link is built from FlightTrackingUrl,
                                                    // navurl and the flight number, with Booking_Date
                                                    // split into yyyy, MM and dd query values.
                                                    _dataparty.PickupAirlineUrl = FlightTrackingUrl + _dataparty.navurl + "/" + _dataparty.FlightNUmber + "?year=" + Convert.ToDateTime(_dataparty.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(_dataparty.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(_dataparty.Booking_Date).ToString("dd");
                                                }
                                                else
                                                {
                                                    _dataparty.PickupAirlineUrl = "";
                                                }
                                                if (_dataparty.FlightNumberDeparture != "")
                                                {
                                                    _dataparty.DropoffAirlineUrl = FlightTrackingUrl + _dataparty.navurl2 + "/" + _dataparty.FlightNumberDeparture + "?year=" + Convert.ToDateTime(_dataparty.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(_dataparty.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(_dataparty.Booking_Date).ToString("dd");
                                                }
                                                else
                                                {
                                                    _dataparty.DropoffAirlineUrl = "";
                                                }
                                                _dataparty.VIP = dataRow["VIP"].ToString();
                                                _dataparty.WheelChair = dataRow["WheelChair"].ToString();
                                                _dataparty.BabySeat = dataRow["BabySeat"].ToString();
                                                _dataparty.Pet = dataRow["Pet"].ToString();
                                                _dataparty.CreatedBy = dataRow["CreatedBy"].ToString();
                                                // Non-empty ParkingType text means true, and the
                                                // text itself goes to ParkingTypeName.
                                                _dataparty.ParkingType = Convert.ToBoolean((dataRow["ParkingType"].ToString() == "" ? 0 : 1) == 1);
                                                _dataparty.ParkingTypeName = dataRow["ParkingType"].ToString();
                                                _dataparty.FromLocLat = dataRow["FromLocLat"].ToString();
                                                _dataparty.FromLocLong = dataRow["FromLocLong"].ToString();
                                                _dataparty.ToLocLat = dataRow["ToLocLat"].ToString();
                                                _dataparty.ToLocLong = dataRow["ToLocLong"].ToString();
                                                _dataparty.ToLocName = dataRow["ToLocName"].ToString();
                                                _dataparty.FromLocName = dataRow["FromLocName"].ToString();
                                                _dataparty.FromLocPhone = dataRow["FromLocPhone"].ToString();
                                                _dataparty.ToLocPhone = dataRow["ToLocPhone"].ToString();
                                                _dataparty.FromLocUrl = dataRow["FromLocUrl"].ToString();
                                                _dataparty.ToLocUrl = dataRow["ToLocUrl"].ToString();
                                                _dataparty.FromPickupNote = dataRow["FromPickupNote"].ToString();
                                                _dataparty.FromDropOffNote = dataRow["FromDropOffNote"].ToString();
                                                _dataparty.ToPickupNote = dataRow["ToPickupNote"].ToString();
                                                _dataparty.ToDropOffNote = dataRow["ToDropOffNote"].ToString();
                                                // The icon prefix is read for every row, then one
                                                // icon query runs per party, as in the driver
                                                // branch.
                                                var IconListPath = WebConfigurationManager.AppSettings["IconListPath"];
                                                var _result6 = dal.GetPartyIconList(Convert.ToInt32(dataRow["PartyId_Pk"]));
                                                if (_result6.Tables[0].Rows.Count > 0)
                                                {
                                                    foreach (DataRow item5 in _result6.Tables[0].Rows)
                                                    {
                                                        IconList _iconlist = new IconList();
                                                        _iconlist.IconList_PK = Convert.ToInt32(item5["IconList_PK"].ToString());
                                                        _iconlist.IconName = item5["Name"].ToString();
                                                        _iconlist.Image = IconListPath + item5["Image"].ToString();
                                                        _IconList.Add(_iconlist);
                                                        _dataparty.IconList = _IconList;
                                                    }
                                                }
                                                _dataparty.PartySMS = Convert.ToBoolean(dataRow["PartySMS"]);
                                                lstparty.Add(_dataparty);

                                                List<Parties> _partylocfromto = new List<Parties>();
                                                List<LocationFrom> _datalocations = new List<LocationFrom>();

                                                string _pmsgs = string.Empty;

                                                // One header is built per distinct ReserveTime, and
                                                // the header's LocFromTo field holds the time text.
                                                foreach (var items in lstKeys3)
                                                {
                                                    LocationFrom _datalocation = new LocationFrom();
                                                    _datalocation.LocFromTo = items.Time;

                                                    // There is no null guard here. A null key from a
                                                    // DBNull ReserveTime matches no party, because party
                                                    // times come from ToString and are "" rather than
                                                    // null. That header then reads " 0(0)", since a null
                                                    // string concatenates as empty.
                                                    _partylocfromto = (lstparty.Where(j => j.ReserveTime == _datalocation.LocFromTo)).ToList();
                                                    _locsessize = _partylocfromto.Count();
                                                    _locsize = _partylocfromto.Sum(kk => kk.Size).ToString();

                                                    // The header reads time, space, count, then size in
                                                    // brackets. Three parties of sizes 2, 2 and 1 at one
                                                    // time give that time followed by " 3(5)".
                                                    _datalocation.LocFromToheader = items.Time + " " + _locsessize + "(" + _locsize + ")";
                                                    _datalocation.PartiesList = _partylocfromto;

                                                    _datalocations.Add(_datalocation);

                                                }
                                                // Rebuilt after each row as in the driver branch, so
                                                // the last rebuild holds every party.
                                                _dataaddresspartyparties.LocFromTo = _datalocations;
                                            }
                                        }
                                        // The same button-message query as in the other branches,
                                        // with the same fixed arguments.
                                        _ds1 = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                                        foreach (DataRow item3 in _ds1.Tables["table"].Rows)
                                        {
                                            PartyMessages _partymsg = new PartyMessages();
                                            _partymsg.ButtonMessageId = item3["ButtonMessageId_Pk"].ToString();
                                            _partymsg.Message = item3["Message"].ToString();
                                            _partymsg.Code = item3["Code"].ToString();
                                            _partymsg.MessageType = item3["MessageType"].ToString();
                                            _partymsg.Status = item3["Status"].ToString();
                                            _partymsg.ButtonText = item3["ButtonText"].ToString();
                                            _partymsg.TypeId = item3["TypeId"].ToString();
                                            partymessages.Add(_partymsg);
                                        }
                                        _dataaddresspartyparties.PartyMessageslist = partymessages;
                                        // Counts are fetched for the company id and Userid, and
                                        // each is formatted as count(size).
                                        _dsspecialmessage = dal.GetPickupAndDropoffCounts(id,Userid);
                                        foreach (DataRow m3 in _dsspecialmessage.Tables["table"].Rows)
                                        {
                                            PartysCounts partycnt = new PartysCounts();
                                            partycnt.MyDropOff = m3["mydropoffcounts"].ToString() + "(" + m3["mydropoffsize"].ToString() + ")";
                                            partycnt.MyPickUp = m3["mypickupcounts"].ToString() + "(" + m3["mypickupfsize"].ToString() + ")";
                                            partycnt.Gmap = m3["mygmapcounts"].ToString() + "(" + m3["mygmapsize"].ToString() + ")";
                                            _PartysCounts.Add(partycnt);
                                        }
                                        _dataaddresspartyparties.PickupAndDropoffCounts = _PartysCounts;
                                        // Total rows and total size, for example "5(12)" for five
                                        // rows whose sizes add up to 12.
                                        _dataaddresspartyparties.PartyAllcounts = _TotalCount.ToString() + "(" + _totalsize + ")";
                                        obj.data = _dataaddresspartyparties;
                                    }
                                }
                                else
                                {
                                    // Fallback when no groups came out of the sorted table. Code
                                    // "117" replaces the status row's code.
                                    obj.ResposeCode = "117";
                                    obj.Description = "No assignments found";
                                    PartyAddress _dataaddresspartyparties = new PartyAddress();
                                    List<PartyMessages> partymessages = new List<PartyMessages>();
                                    _ds1 = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                                    foreach (DataRow item3 in _ds1.Tables["table"].Rows)
                                    {
                                        PartyMessages _partymsg = new PartyMessages();
                                        _partymsg.ButtonMessageId = item3["ButtonMessageId_Pk"].ToString();
                                        _partymsg.Message = item3["Message"].ToString();
                                        _partymsg.Code = item3["Code"].ToString();
                                        _partymsg.MessageType = item3["MessageType"].ToString();
                                        _partymsg.Status = item3["Status"].ToString();
                                        _partymsg.ButtonText = item3["ButtonText"].ToString();
                                        _partymsg.TypeId = item3["TypeId"].ToString();
                                        partymessages.Add(_partymsg);
                                    }
                                    _dataaddresspartyparties.PartyMessageslist = partymessages;
                                    _dsspecialmessage = dal.GetPickupAndDropoffCounts(id,Userid);
                                    foreach (DataRow m3 in _dsspecialmessage.Tables["table"].Rows)
                                    {
                                        PartysCounts partycnt = new PartysCounts();
                                        partycnt.MyDropOff = m3["mydropoffcounts"].ToString() + "(" + m3["mydropoffsize"].ToString() + ")";
                                        partycnt.MyPickUp = m3["mypickupcounts"].ToString() + "(" + m3["mypickupfsize"].ToString() + ")";
                                        partycnt.Gmap = m3["mygmapcounts"].ToString() + "(" + m3["mygmapsize"].ToString() + ")";
                                        _PartysCounts.Add(partycnt);
                                    }
                                    _dataaddresspartyparties.PickupAndDropoffCounts = _PartysCounts;
                                    // _totalsize is empty here, so the total shows "0(0)".
                                    _dataaddresspartyparties.PartyAllcounts = _TotalCount.ToString() + "(" + (_totalsize.ToString() == "" ? "0" : _totalsize) + ")";
                                    obj.data = _dataaddresspartyparties;
                                }
                            }
                            else
                            {
                                // Reached when no rights were granted or no rows passed the
                                // sorted, filtered view.
                                obj.ResposeCode = "117";
                                obj.Description = "No assignments found";
                                PartyAddress _dataaddresspartyparties = new PartyAddress();
                                List<PartyMessages> partymessages = new List<PartyMessages>();

                                _ds1 = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                                foreach (DataRow item3 in _ds1.Tables["table"].Rows)
                                {
                                    PartyMessages _partymsg = new PartyMessages();
                                    _partymsg.ButtonMessageId = item3["ButtonMessageId_Pk"].ToString();
                                    _partymsg.Message = item3["Message"].ToString();
                                    _partymsg.Code = item3["Code"].ToString();
                                    _partymsg.MessageType = item3["MessageType"].ToString();
                                    _partymsg.Status = item3["Status"].ToString();
                                    _partymsg.ButtonText = item3["ButtonText"].ToString();
                                    _partymsg.TypeId = item3["TypeId"].ToString();
                                    partymessages.Add(_partymsg);
                                }
                                _dataaddresspartyparties.PartyMessageslist = partymessages;
                                _dsspecialmessage = dal.GetPickupAndDropoffCounts(id,Userid);
                                foreach (DataRow m3 in _dsspecialmessage.Tables["table"].Rows)
                                {
                                    PartysCounts partycnt = new PartysCounts();
                                    partycnt.MyDropOff = m3["mydropoffcounts"].ToString() + "(" + m3["mydropoffsize"].ToString() + ")";
                                    partycnt.MyPickUp = m3["mypickupcounts"].ToString() + "(" + m3["mypickupfsize"].ToString() + ")";
                                    partycnt.Gmap = m3["mygmapcounts"].ToString() + "(" + m3["mygmapsize"].ToString() + ")";
                                    _PartysCounts.Add(partycnt);
                                }
                                _dataaddresspartyparties.PickupAndDropoffCounts = _PartysCounts;
                                _dataaddresspartyparties.PartyAllcounts = _TotalCount.ToString() + "(" + (_totalsize.ToString() == "" ? "0" : _totalsize) + ")";
                                obj.data = _dataaddresspartyparties;
                            }
                        }
                        else
                        {
                            // Reached when the source table is empty in the time branch.
                            obj.ResposeCode = "117";
                            obj.Description = "No assignments found";
                            PartyAddress _dataaddresspartyparties = new PartyAddress();
                            List<PartyMessages> partymessages = new List<PartyMessages>();

                            _ds1 = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                            foreach (DataRow item3 in _ds1.Tables["table"].Rows)
                            {
                                PartyMessages _partymsg = new PartyMessages();
                                _partymsg.ButtonMessageId = item3["ButtonMessageId_Pk"].ToString();
                                _partymsg.Message = item3["Message"].ToString();
                                _partymsg.Code = item3["Code"].ToString();
                                _partymsg.MessageType = item3["MessageType"].ToString();
                                _partymsg.Status = item3["Status"].ToString();
                                _partymsg.ButtonText = item3["ButtonText"].ToString();
                                _partymsg.TypeId = item3["TypeId"].ToString();
                                partymessages.Add(_partymsg);
                            }
                            _dataaddresspartyparties.PartyMessageslist = partymessages;
                            _dsspecialmessage = dal.GetPickupAndDropoffCounts(id,Userid);
                            foreach (DataRow m3 in _dsspecialmessage.Tables["table"].Rows)
                            {
                                PartysCounts partycnt = new PartysCounts();
                                partycnt.MyDropOff = m3["mydropoffcounts"].ToString() + "(" + m3["mydropoffsize"].ToString() + ")";
                                partycnt.MyPickUp = m3["mypickupcounts"].ToString() + "(" + m3["mypickupfsize"].ToString() + ")";
                                partycnt.Gmap = m3["mygmapcounts"].ToString() + "(" + m3["mygmapsize"].ToString() + ")";
                                _PartysCounts.Add(partycnt);
                            }
                            _dataaddresspartyparties.PickupAndDropoffCounts = _PartysCounts;
                            _dataaddresspartyparties.PartyAllcounts = _TotalCount.ToString() + "(" + (_totalsize.ToString() == "" ? "0" : _totalsize) + ")";
                            obj.data = _dataaddresspartyparties;
                        }
                    }
                    else
                    {
                        // Any setting other than "bydriver" or "bytime", null included, groups by
                        // LocFromTo. The rights filtering is the same as in the other branches.
                        if (_dss.Tables[0].Rows.Count > 0)
                        {
                            var dv = _dss.Tables[0].DefaultView;
                            if (dv != null)
                                dv.RowFilter = "Status<>24 or timeDisappearfromGmap is null or timeDisappearfromGmap < " + _time.ToString();
                            // All three see flags false drops the view, and the remaining six
                            // explicit combinations mirror the other branches.
                            if (!_seeAssigned && !_seeUnassigned && !_seeOthers)
                            {
                                dv = null;
                            }
                            else if (!_seeAssigned && !_seeUnassigned && _seeOthers)
                            {
                                dv.RowFilter = "DriverId_Fk<>" + Userid + " and DriverId_Fk<>-1";
                            }
                            else if (!_seeAssigned && _seeUnassigned && !_seeOthers)
                            {
                                dv.RowFilter = "DriverId_Fk=-1";
                            }
                            else if (!_seeAssigned && _seeUnassigned && _seeOthers)
                            {
                                dv.RowFilter = "DriverId_Fk<>" + Userid;
                            }
                            else if (_seeAssigned && !_seeUnassigned && !_seeOthers)
                            {
                                dv.RowFilter = "DriverId_Fk=" + Userid;
                            }
                            else if (_seeAssigned && !_seeUnassigned && _seeOthers)
                            {
                                dv.RowFilter = "DriverId_Fk<>-1";
                            }
                            else if (_seeAssigned && _seeUnassigned && !_seeOthers)
                            {
                                dv.RowFilter = "DriverId_Fk=" + Userid + " or DriverId_Fk=" + -1;
                            }
                            // The time condition is combined back through AppendRowFilter. No sort
                            // is set in this branch, so the copied rows follow the view's unsorted
                            // order.
                            if (dv != null) dv.RowFilter = AppendRowFilter(dv.RowFilter, "Status<>24 or timeDisappearfromGmap is null or timeDisappearfromGmap < " + _time.ToString());
                            if (dv != null) _dss2.Tables.Add(dv.ToTable());
                            if (dv != null && _dss2.Tables[0].Rows.Count > 0)
                            {
                                DataTable _table = new DataTable();
                                _table = _dss2.Tables[0];

                                // Groups by the LocFromTo cell in first-appearance order, with
                                // each group ordered by Booking_Date.
                                List<IOrderedEnumerable<DataRow>> _partydata = (from r in _table.AsEnumerable()
                                                                                group r by new { date = r["LocFromTo"] }
                                    into g
                                                                                select g.OrderBy(r => r["Booking_Date"])).ToList();

                                if (_partydata.Count > 0)
                                {
                                    _TotalCount = _dss2.Tables[0].Rows.Count;
                                    _totalsize = _table.AsEnumerable().Sum(k => k.Field<int>("Size")).ToString();

                                    var _datastate0 = _dss.Tables["Table1"].Rows[rowIndex]["respcode"].ToString();
                                    var _datastate1 = _dss.Tables["Table1"].Rows[rowIndex]["description"].ToString();

                                    obj.ResposeCode = _datastate0;
                                    obj.Description = _datastate1;

                                    // Distinct LocFromTo values, ordered by name, become the
                                    // header keys. A DBNull LocFromTo becomes a null name.
                                    var lstKeys3 = (from dataRow in _dss2.Tables[0].AsEnumerable() select new { Name = dataRow.Field<string>("LocFromTo") }).OrderBy(jj => jj.Name).Distinct().ToList();

                                    if (_datastate0 == "1")
                                    {
                                        List<Parties> lstparty = new List<Parties>();
                                        PartyAddress _dataaddresspartyparties = new PartyAddress();
                                        List<PartyMessages> partymessages = new List<PartyMessages>();

                                        foreach (IOrderedEnumerable<DataRow> item in _partydata)
                                        {
                                            foreach (DataRow dataRow in item.AsEnumerable())
                                            {
                                                Parties _dataparty = new Parties();
                                                List<IconList> _IconList = new List<IconList>();

                                                _dataparty.Booking_Date = dataRow["Booking_Date"].ToString();
                                                _dataparty.FirstName = dataRow["FirstName"].ToString();
                                                _dataparty.LastName = dataRow["LastName"].ToString();
                                                _dataparty.PartyInfo = dataRow["PartyInfo"].ToString();
                                                _dataparty.Code = dataRow["Code"].ToString();
                                                _dataparty.CommonId = dataRow["CommonId"].ToString();
                                                _dataparty.DriverName = dataRow["DriverName"].ToString();
                                                // In this branch CommonKeyDriver takes DriverName,
                                                // where the driver branch put LocFromTo.
                                                // CommonKeyTime is ReserveTime.
                                                _dataparty.CommonKeyDriver = dataRow["DriverName"].ToString();
                                                _dataparty.CommonKeyTime = dataRow["ReserveTime"].ToString();

                                                _dataparty.LOC = dataRow["LOC"].ToString();
                                                _dataparty.PhoneNumber = dataRow["PhoneNumber"].ToString();
                                                _dataparty.PartyType = dataRow["PartyType"].ToString();
                                                _dataparty.RecordType = dataRow["RecordType"].ToString();
                                                _dataparty.LocTo = dataRow["LocTo"].ToString();
                                                _dataparty.LocFrom = dataRow["LocFrom"].ToString();
                                                _dataparty.LocFromTo = dataRow["LocFromTo"].ToString();
                                                _dataparty.FromLocationAddress = dataRow["FromLocationAddress"].ToString();
                                                _dataparty.ToLocationAddress = dataRow["ToLocationAddress"].ToString();
                                                _dataparty.ReserveTime = dataRow["ReserveTime"].ToString();
                                                _dataparty.TripCharge = Convert.ToDouble(dataRow["TripCharge"]);
                                                _dataparty.Tax = Convert.ToDouble(dataRow["Tax"]);
                                                _dataparty.ServiceFee = Convert.ToDouble(dataRow["ServiceFee"]);
                                                _dataparty.Gratuiaty = Convert.ToDouble(dataRow["Gratuiaty"]);
                                                _dataparty.AddlGratuiaty = Convert.ToDouble(dataRow["AddlGratuiaty"].ToString() == "" ? "0" : dataRow["AddlGratuiaty"].ToString());
                                                _dataparty.TotalCharge = Convert.ToDouble(dataRow["TotalCharge"]);
                                                _dataparty.TotalChargeWithOutAddlGratuity = (Convert.ToDouble(dataRow["TotalCharge"]) - _dataparty.AddlGratuiaty);
                                                _dataparty.Status = Convert.ToInt32(dataRow["Status"].ToString());
                                                _dataparty.Wait = Convert.ToInt32(dataRow["Wait"]);
                                                // QuotedWait defaults to 0 when empty, the same as
                                                // in the other branches.
                                                _dataparty.WaitingColor = Getwaitingcolor((Convert.ToInt32(dataRow["Wait"])), (Convert.ToInt32(dataRow["PartyTypeId_Fk"])), (Convert.ToInt32(dataRow["QuotedWait"].ToString() == "" ? "0" : dataRow["QuotedWait"].ToString())), Convert.ToInt32(dataRow["TimeWarn"]));
                                                _dataparty.WaitHours = GetMintsToHours(dataRow["Wait"].ToString());
                                                _dataparty.Direction = dataRow["Direction"].ToString();
                                                _dataparty.DriverId = Convert.ToInt32(dataRow["DriverId_Fk"]);
                                                _dataparty.DriverStatus = Convert.ToInt32(dataRow["DriverStatus"].ToString() == "" ? "0" : dataRow["DriverStatus"].ToString());
                                                _dataparty.PartyId = Convert.ToInt32(dataRow["PartyId_Pk"]);
                                                _dataparty.PaymentOption = Convert.ToInt32(dataRow["PaymentOption"]);
                                                _dataparty.Size = Convert.ToInt32(dataRow["Size"]);
                                                _dataparty.ChildCount = Convert.ToInt32(dataRow["ChildCount"]);
                                                _dataparty.AdultCount = Convert.ToInt32(dataRow["AdultCount"]);
                                                _dataparty.DriverPhone = dataRow["DriverPhone"].ToString();
                                                _dataparty.Res_Hours = dataRow["Res_Hours"].ToString();
                                                _dataparty.Res_Minutes = dataRow["Res_Minutes"].ToString();
                                                _dataparty.SMSProvider = dataRow["SMSProvider"].ToString();
                                                _dataparty.PaymentName = dataRow["Name"].ToString();
                                                _dataparty.RoomNumber = dataRow["RoomNumber"].ToString();
                                                _dataparty.Notes = dataRow["Notes"].ToString();
                                                _dataparty.ExternalNotes = dataRow["ExternalNotes"].ToString();
                                                _dataparty.PartyTypeId = Convert.ToInt32(dataRow["PartyTypeId_Fk"]);
                                                _dataparty.AlternatePhone = dataRow["AlternatePhone"].ToString();
                                                _dataparty.PickedupTime = dataRow["PickedupTime"].ToString();
                                                _dataparty.Reserve_day_format = dataRow["Reserve_day_format"].ToString();
                                                _dataparty.FlightNUmber = dataRow["FlightNUmber"].ToString() == "No FlightNumber" ? "" : dataRow["FlightNUmber"].ToString();
                                                _dataparty.Email = dataRow["Email"].ToString();
                                                _dataparty.navurl = dataRow["navurl"].ToString();
                                                _dataparty.navurl2 = dataRow["navurl2"].ToString();
                                                _dataparty.FlightNumberDeparture = dataRow["FlightNumberDeparture"].ToString() == "No FlightNumber" ? "" : dataRow["FlightNumberDeparture"].ToString();
                                                if (_dataparty.FlightNUmber != "")
                                                {
                                                    // Same link format as the other branches, with date
                                                    // parts taken from Booking_Date.
                                                    _dataparty.PickupAirlineUrl = FlightTrackingUrl + _dataparty.navurl + "/" + _dataparty.FlightNUmber + "?year=" + Convert.ToDateTime(_dataparty.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(_dataparty.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(_dataparty.Booking_Date).ToString("dd");
                                                }
                                                else
                                                {
                                                    _dataparty.PickupAirlineUrl = "";
                                                }
                                                if (_dataparty.FlightNumberDeparture != "")
                                                {
                                                    _dataparty.DropoffAirlineUrl = FlightTrackingUrl + _dataparty.navurl2 + "/" + _dataparty.FlightNumberDeparture + "?year=" + Convert.ToDateTime(_dataparty.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(_dataparty.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(_dataparty.Booking_Date).ToString("dd");
                                                }
                                                else
                                                {
                                                    _dataparty.DropoffAirlineUrl = "";
                                                }
                                                _dataparty.FromLocLat = dataRow["FromLocLat"].ToString();
                                                _dataparty.FromLocLong = dataRow["FromLocLong"].ToString();
                                                _dataparty.ToLocLat = dataRow["ToLocLat"].ToString();
                                                _dataparty.ToLocLong = dataRow["ToLocLong"].ToString();
                                                _dataparty.ToLocName = dataRow["ToLocName"].ToString();
                                                _dataparty.FromLocName = dataRow["FromLocName"].ToString();
                                                _dataparty.FromLocPhone = dataRow["FromLocPhone"].ToString();
                                                _dataparty.ToLocPhone = dataRow["ToLocPhone"].ToString();
                                                _dataparty.FromLocUrl = dataRow["FromLocUrl"].ToString();
                                                _dataparty.ToLocUrl = dataRow["ToLocUrl"].ToString();
                                                _dataparty.FromPickupNote = dataRow["FromPickupNote"].ToString();
                                                _dataparty.FromDropOffNote = dataRow["FromDropOffNote"].ToString();
                                                _dataparty.ToPickupNote = dataRow["ToPickupNote"].ToString();
                                                _dataparty.ToDropOffNote = dataRow["ToDropOffNote"].ToString();
                                                _dataparty.VIP = dataRow["VIP"].ToString();
                                                _dataparty.WheelChair = dataRow["WheelChair"].ToString();
                                                _dataparty.BabySeat = dataRow["BabySeat"].ToString();
                                                _dataparty.Pet = dataRow["Pet"].ToString();

                                                _dataparty.CreatedBy = dataRow["CreatedBy"].ToString();

                                                // An empty ParkingType is false and any other text
                                                // is true. The text is kept alongside in
                                                // ParkingTypeName.
                                                _dataparty.ParkingType = Convert.ToBoolean((dataRow["ParkingType"].ToString() == "" ? 0 : 1) == 1);
                                                _dataparty.ParkingTypeName = dataRow["ParkingType"].ToString();
                                                var IconListPath = WebConfigurationManager.AppSettings["IconListPath"];
                                                // One icon query per party, keyed by PartyId_Pk,
                                                // with the image values prefixed by IconListPath.
                                                var _result6 = dal.GetPartyIconList(Convert.ToInt32(dataRow["PartyId_Pk"]));
                                                if (_result6.Tables[0].Rows.Count > 0)
                                                {
                                                    foreach (DataRow item5 in _result6.Tables[0].Rows)
                                                    {
                                                        IconList _iconlist = new IconList();
                                                        _iconlist.IconList_PK = Convert.ToInt32(item5["IconList_PK"].ToString());
                                                        _iconlist.IconName = item5["Name"].ToString();
                                                        _iconlist.Image = IconListPath + item5["Image"].ToString();
                                                        _IconList.Add(_iconlist);
                                                        _dataparty.IconList = _IconList;
                                                    }
                                                }
                                                _dataparty.PartySMS = Convert.ToBoolean(dataRow["PartySMS"]);
                                                lstparty.Add(_dataparty);

                                                List<Parties> _partylocfromto = new List<Parties>();
                                                List<LocationFrom> _datalocations = new List<LocationFrom>();

                                                string _pmsgs = string.Empty;

                                                // One header is built per distinct LocFromTo, and
                                                // parties are matched by their own LocFromTo text.
                                                foreach (var items in lstKeys3)
                                                {
                                                    LocationFrom _datalocation = new LocationFrom();
                                                    _datalocation.LocFromTo = items.Name;

                                                    // Without a null guard, a null key from a DBNull
                                                    // LocFromTo matches no party, and its header is "
                                                    // 0(0)".
                                                    _partylocfromto = (lstparty.Where(j => j.LocFromTo == _datalocation.LocFromTo)).ToList();
                                                    _locsessize = _partylocfromto.Count();
                                                    _locsize = _partylocfromto.Sum(kk => kk.Size).ToString();

                                                    // For example, two parties of sizes 1 and 3 on one
                                                    // LocFromTo key give that key followed by " 2(4)".
                                                    _datalocation.LocFromToheader = items.Name + " " + _locsessize + "(" + _locsize + ")";
                                                    _datalocation.PartiesList = _partylocfromto;

                                                    _datalocations.Add(_datalocation);

                                                }
                                                // The rebuild made after the final row is the one
                                                // kept.
                                                _dataaddresspartyparties.LocFromTo = _datalocations;
                                            }
                                        }
                                        // Button messages are loaded again with the same fixed
                                        // arguments.
                                        _ds1 = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                                        foreach (DataRow item3 in _ds1.Tables["table"].Rows)
                                        {
                                            PartyMessages _partymsg = new PartyMessages();
                                            _partymsg.ButtonMessageId = item3["ButtonMessageId_Pk"].ToString();
                                            _partymsg.Message = item3["Message"].ToString();
                                            _partymsg.Code = item3["Code"].ToString();
                                            _partymsg.MessageType = item3["MessageType"].ToString();
                                            _partymsg.Status = item3["Status"].ToString();
                                            _partymsg.ButtonText = item3["ButtonText"].ToString();
                                            _partymsg.TypeId = item3["TypeId"].ToString();
                                            partymessages.Add(_partymsg);
                                        }
                                        _dataaddresspartyparties.PartyMessageslist = partymessages;
                                        // Pickup and drop-off counts for the company id and the
                                        // raw Userid.
                                        _dsspecialmessage = dal.GetPickupAndDropoffCounts(id,Userid);
                                        foreach (DataRow m3 in _dsspecialmessage.Tables["table"].Rows)
                                        {
                                            PartysCounts partycnt = new PartysCounts();
                                            partycnt.MyDropOff = m3["mydropoffcounts"].ToString() + "(" + m3["mydropoffsize"].ToString() + ")";
                                            partycnt.MyPickUp = m3["mypickupcounts"].ToString() + "(" + m3["mypickupfsize"].ToString() + ")";
                                            partycnt.Gmap = m3["mygmapcounts"].ToString() + "(" + m3["mygmapsize"].ToString() + ")";
                                            _PartysCounts.Add(partycnt);
                                        }
                                        _dataaddresspartyparties.PickupAndDropoffCounts = _PartysCounts;
                                        // The row count with the total size, as in the other two
                                        // branches.
                                        _dataaddresspartyparties.PartyAllcounts = _TotalCount.ToString() + "(" + _totalsize + ")";
                                        obj.data = _dataaddresspartyparties;
                                    }
                                }
                                else
                                {
                                    // Code "117" is returned with messages and counts when no
                                    // groups were produced.
                                    obj.ResposeCode = "117";
                                    obj.Description = "No assignments found";
                                    PartyAddress _dataaddresspartyparties = new PartyAddress();
                                    List<PartyMessages> partymessages = new List<PartyMessages>();
                                    _ds1 = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                                    foreach (DataRow item3 in _ds1.Tables["table"].Rows)
                                    {
                                        PartyMessages _partymsg = new PartyMessages();
                                        _partymsg.ButtonMessageId = item3["ButtonMessageId_Pk"].ToString();
                                        _partymsg.Message = item3["Message"].ToString();
                                        _partymsg.Code = item3["Code"].ToString();
                                        _partymsg.MessageType = item3["MessageType"].ToString();
                                        _partymsg.Status = item3["Status"].ToString();
                                        _partymsg.ButtonText = item3["ButtonText"].ToString();
                                        _partymsg.TypeId = item3["TypeId"].ToString();
                                        partymessages.Add(_partymsg);
                                    }
                                    _dataaddresspartyparties.PartyMessageslist = partymessages;
                                    _dsspecialmessage = dal.GetPickupAndDropoffCounts(id,Userid);
                                    foreach (DataRow m3 in _dsspecialmessage.Tables["table"].Rows)
                                    {
                                        PartysCounts partycnt = new PartysCounts();
                                        partycnt.MyDropOff = m3["mydropoffcounts"].ToString() + "(" + m3["mydropoffsize"].ToString() + ")";
                                        partycnt.MyPickUp = m3["mypickupcounts"].ToString() + "(" + m3["mypickupfsize"].ToString() + ")";
                                        partycnt.Gmap = m3["mygmapcounts"].ToString() + "(" + m3["mygmapsize"].ToString() + ")";
                                        _PartysCounts.Add(partycnt);
                                    }
                                    _dataaddresspartyparties.PickupAndDropoffCounts = _PartysCounts;
                                    // The empty _totalsize is shown as 0.
                                    _dataaddresspartyparties.PartyAllcounts = _TotalCount.ToString() + "(" + (_totalsize.ToString() == "" ? "0" : _totalsize) + ")";
                                    obj.data = _dataaddresspartyparties;
                                }
                            }
                            else
                            {
                                // Reached when there is no view or no filtered rows in the
                                // location branch.
                                obj.ResposeCode = "117";
                                obj.Description = "No assignments found";
                                PartyAddress _dataaddresspartyparties = new PartyAddress();
                                List<PartyMessages> partymessages = new List<PartyMessages>();

                                _ds1 = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                                foreach (DataRow item3 in _ds1.Tables["table"].Rows)
                                {
                                    PartyMessages _partymsg = new PartyMessages();
                                    _partymsg.ButtonMessageId = item3["ButtonMessageId_Pk"].ToString();
                                    _partymsg.Message = item3["Message"].ToString();
                                    _partymsg.Code = item3["Code"].ToString();
                                    _partymsg.MessageType = item3["MessageType"].ToString();
                                    _partymsg.Status = item3["Status"].ToString();
                                    _partymsg.ButtonText = item3["ButtonText"].ToString();
                                    _partymsg.TypeId = item3["TypeId"].ToString();
                                    partymessages.Add(_partymsg);
                                }
                                _dataaddresspartyparties.PartyMessageslist = partymessages;
                                _dsspecialmessage = dal.GetPickupAndDropoffCounts(id,Userid);
                                foreach (DataRow m3 in _dsspecialmessage.Tables["table"].Rows)
                                {
                                    PartysCounts partycnt = new PartysCounts();
                                    partycnt.MyDropOff = m3["mydropoffcounts"].ToString() + "(" + m3["mydropoffsize"].ToString() + ")";
                                    partycnt.MyPickUp = m3["mypickupcounts"].ToString() + "(" + m3["mypickupfsize"].ToString() + ")";
                                    partycnt.Gmap = m3["mygmapcounts"].ToString() + "(" + m3["mygmapsize"].ToString() + ")";
                                    _PartysCounts.Add(partycnt);
                                }
                                _dataaddresspartyparties.PickupAndDropoffCounts = _PartysCounts;
                                _dataaddresspartyparties.PartyAllcounts = _TotalCount.ToString() + "(" + (_totalsize.ToString() == "" ? "0" : _totalsize) + ")";
                                obj.data = _dataaddresspartyparties;
                            }
                        }
                        else
                        {
                            // Reached when the source table is empty in the location branch.
                            obj.ResposeCode = "117";
                            obj.Description = "No assignments found";
                            PartyAddress _dataaddresspartyparties = new PartyAddress();
                            List<PartyMessages> partymessages = new List<PartyMessages>();

                            _ds1 = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                            foreach (DataRow item3 in _ds1.Tables["table"].Rows)
                            {
                                PartyMessages _partymsg = new PartyMessages();
                                _partymsg.ButtonMessageId = item3["ButtonMessageId_Pk"].ToString();
                                _partymsg.Message = item3["Message"].ToString();
                                _partymsg.Code = item3["Code"].ToString();
                                _partymsg.MessageType = item3["MessageType"].ToString();
                                _partymsg.Status = item3["Status"].ToString();
                                _partymsg.ButtonText = item3["ButtonText"].ToString();
                                _partymsg.TypeId = item3["TypeId"].ToString();
                                partymessages.Add(_partymsg);
                            }
                            _dataaddresspartyparties.PartyMessageslist = partymessages;
                            _dsspecialmessage = dal.GetPickupAndDropoffCounts(id,Userid);
                            foreach (DataRow m3 in _dsspecialmessage.Tables["table"].Rows)
                            {
                                PartysCounts partycnt = new PartysCounts();
                                partycnt.MyDropOff = m3["mydropoffcounts"].ToString() + "(" + m3["mydropoffsize"].ToString() + ")";
                                partycnt.MyPickUp = m3["mypickupcounts"].ToString() + "(" + m3["mypickupfsize"].ToString() + ")";
                                partycnt.Gmap = m3["mygmapcounts"].ToString() + "(" + m3["mygmapsize"].ToString() + ")";
                                _PartysCounts.Add(partycnt);
                            }
                            _dataaddresspartyparties.PickupAndDropoffCounts = _PartysCounts;
                            _dataaddresspartyparties.PartyAllcounts = _TotalCount.ToString() + "(" + (_totalsize.ToString() == "" ? "0" : _totalsize) + ")";
                            // obj.data gets the messages and counts even though no party headers
                            // were built, so LocFromTo keeps the PartyAddress default.
                            obj.data = _dataaddresspartyparties;
                        }
                    }
                }
                else
                {
                    // Any respcode other than "1" is passed back with its description, and
                    // obj.data is left unset.
                    obj.ResposeCode = status1;
                    obj.Description = status2;
                }
            }
            catch (Exception ex)
            {
                // The exception is logged with the captured method and class names. The response
                // is then returned with whatever was set before the failure, so its code and data
                // may still be unset.
                ExceptionBAL.Exception(ex, methodName, className);
                errors = Helper.ErrorXml(ex.Message, className);
            }
            // The same object is returned on every path, including after an exception.
            return obj;
        }


    }
    #endregion Get Pickups And Dropoffs
}

/*
 * Builds the completed-parties response for one date. It loads the caller's visibility rules,
 * fetches that day's pickups through dal, keeps only rows with Status 6 that the rules let the
 * user see, and converts each remaining row into a Parties object. The setting argument picks the
 * grouping key: "bydriver" groups by DriverName, "bytime" by ReserveTime, and any other value by
 * LocFromTo. Parties are then bucketed under each distinct key value in one PartyAddress, together
 * with button messages and pickup/drop-off counts, which are loaded on both the filled and the
 * empty paths. The permission flags are instance fields, so the rule loop must run before the
 * filter branches read them. Any exception is logged and the partly filled result object is
 * returned instead of being rethrown.
 */
using ShuttleQEntities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Configuration;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace DalsaNo
{
    public partial class GetAllAssignmentsBal
    {
        /// <summary>
        /// Returns a PartiesResult. On success its ResposeCode and Description come from the first
        /// row of the "Table1" status table returned by the pickup query. When nothing is left to
        /// show, they are "117" and "No completed party(s)". id is passed unchanged to the pickup,
        /// company, message and count queries. userId must parse as an int for the rule lookup, and
        /// its text is also spliced into the row filters. date is used as both ends of the range,
        /// and key goes only to the pickup query. When the catch runs, the caller gets whatever had
        /// been set before the throw.
        /// </summary>
        public PartiesResult MyCompletedParties(int id, string userId, string date, string deviceType, string setting, string key)
        {
            // The method name and this object's ToString text are captured before the try. That
            // way the catch block can hand them to ExceptionBAL.Exception and the error helper
            // even when the very first call inside the try fails.
            string MethodName = System.Reflection.MethodBase.GetCurrentMethod().Name.Trim();
            string Parameters = this.ToString();
            String _errorMessage = String.Empty;
            // _numberOfCounts and _totalCount hold the party count and the size sum of the bucket
            // built most recently inside the bucket loops. Each pass over a key overwrites both,
            // so after a loop finishes they describe only the last key in sorted order.
            int _numberOfCounts = 0;
            // _numberOfLocfrom and _totalSize stay at 0 and empty text unless a branch finds
            // filtered rows to group. Every empty-result path formats them into PartyAllcounts
            // through a guard that swaps the empty size for "0".
            int _numberOfLocfrom = 0;
            String _totalCount = String.Empty;
            DataSet _dataResult = new DataSet();
            DataSet _dataResult2 = new DataSet();
            DataSet _dataTable = new DataSet();
            DataSet _driverDataTable = new DataSet();
            DataSet pickUpDropOffDataTable = new DataSet();
            // Used by whichever branch runs. Each row returned by GetPickupAndDropoffCounts is
            // appended here, and the list is then assigned to PartyAddress.PickupAndDropoffCounts.
            // Only one of the nested branches runs per call, so the list is filled once per call
            // and needs no clearing.
            List<PartysCounts> _datacount = new List<PartysCounts>();
            // Row index for every read of the "Table1" status row. Nothing in the method assigns
            // it again, so respcode and description are always taken from the first row of that
            // table.
            int _vlaueCheck = 0;
            string _totalSize = string.Empty;

            // Created before the try, so the method never returns null, even after an exception is
            // caught. Properties that the path taken does not set keep whatever a new
            // PartiesResult holds by default.
            PartiesResult _objPartiesResult = new PartiesResult();
            try
            {
                // Filled from the pickup query's status row. Only the text "1" leads into party
                // building. Any other value is copied straight into the result with its
                // description, and no data, messages or counts are attached.
                String respcode_id1 = "";
                String description_id1 = "";
                // Checking user Access rules

                DataSet dsGetUserRuleAccess = Userdal.GetUserRuleAccess(Convert.ToInt32(userId));

                // Convert.ToInt32 above throws FormatException for a non-numeric userId, and the
                // catch then returns an empty result. When the rule query returns null, the loop
                // is skipped and the six flags keep the values they already held on this instance
                // from earlier use.
                if (dsGetUserRuleAccess != null)
                {
                    // Only Tables[0] of the rule result is read. Each row maps one RuleId_Fk to
                    // one instance flag. A rule id that matches none of the six UserRules cases is
                    // ignored. If the same rule id appears twice, the later row wins because its
                    // assignment runs last.
                    foreach (System.Data.DataRow dr in dsGetUserRuleAccess.Tables[0].Rows)
                    {
                        // The rule id is converted again for each comparison. Convert.ToBoolean on
                        // the Access column accepts a bool, a number (any non-zero value is true)
                        // or the text "True"/"False". A DBNull Access value throws
                        // InvalidCastException, which ends the whole call in the catch.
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
                            // The row filters further down are driven only by _seeAssigned,
                            // _seeUnassigned and _seeOthers. The drop-off, remove and edit flags
                            // are stored on the instance here and do not affect which completed
                            // rows are returned.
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

                // The same date value is passed as both the start and the end of the range, so the
                // query covers one day. The returned DataSet is expected to hold the party rows in
                // Tables[0] and a status row in a table named "Table1". If "Table1" is missing,
                // the name lookup yields null and the next line throws into the catch.
                _dataResult = dal.CompletedCancelAllPickupsBetweenDates(id, date, date, key);

                  // Read once here for all three setting branches. With _vlaueCheck at 0 this is
                  // the first status row. An empty "Table1" makes Rows[0] throw
                  // IndexOutOfRangeException, which the catch logs before the still-empty result
                  // is returned.
                  respcode_id1 = _dataResult.Tables["Table1"].Rows[_vlaueCheck]["respcode"].ToString();
                 description_id1 = _dataResult.Tables["Table1"].Rows[_vlaueCheck]["description"].ToString();


                // setting is compared with ==, which is ordinal and case-sensitive. Only the exact
                // text "bydriver" picks this branch and only "bytime" picks the next one.
                // "ByDriver", null or any other value falls through to the final branch, which
                // groups by LocFromTo.
                if (setting == "bydriver")
                {
                    // A respcode other than "1" skips all party building and reaches the else at
                    // the end of this branch. That else copies the code and description unchanged
                    // and leaves data unset.
                    if (respcode_id1 == "1")
                    {
                        // The row count is taken before any filtering. A table whose rows are all
                        // later removed by the Status and driver filters therefore still enters
                        // this block, and its empty result is produced by the else blocks further
                        // down.
                        if (_dataResult.Tables[0].Rows.Count > 0)
                        {
                            // GetCompanymaster must return at least one row in its first table,
                            // and that row must have a GMapSetting column. Otherwise Rows[0] or
                            // the column lookup throws and the whole call ends in the catch with
                            // no data. The value read is held in mapSetting.
                            DataSet dsGetCompanymaster = dal.GetCompanymaster(id);
                            DataTable dt = new DataTable();
                            dt = dsGetCompanymaster.Tables[0];

                            var mapSetting = dt.Rows[0]["GMapSetting"];

                            // DefaultView is the table's own shared view. Assigning RowFilter
                            // replaces the current filter rather than adding to it, so the Status=6
                            // condition is joined back on after the permission branches below.
                            var dataView = _dataResult.Tables[0].DefaultView;
                            if (dataView != null)
                                dataView.RowFilter = "Status=6";

                            // Assigned party default view filter codio

                            if (!_seeAssigned && !_seeUnassigned && !_seeOthers)
                            {
                                // With no see-flag set, dataView becomes null. The append and
                                // ToTable steps below are then skipped, and because the && further
                                // down short-circuits before touching _dataResult2.Tables[0], the
                                // call returns code "117" with messages and counts but no parties.
                                dataView = null;
                            }
                            else if (!_seeAssigned && !_seeUnassigned && _seeOthers)//allowed assigned party only
                            {
                                // userId is concatenated into the filter expression as text. For
                                // userId "12" this reads DriverId_Fk<>12 and DriverId_Fk<>-1,
                                // which keeps rows with any driver id other than the caller's and
                                // other than -1. The value -1 is what the unassigned branches
                                // below match on.
                                dataView.RowFilter = "DriverId_Fk<>" + userId + " and DriverId_Fk<>-1";

                            }
                            else if (!_seeAssigned && _seeUnassigned && !_seeOthers)//allowed unassigned party only
                            {
                                // Matches only rows whose DriverId_Fk is exactly -1, whatever
                                // userId holds, so the caller's own rows and other drivers' rows
                                // are all dropped.
                                dataView.RowFilter = "DriverId_Fk=-1";
                            }
                            else if (!_seeAssigned && _seeUnassigned && _seeOthers)//allowed unassigned party & others only
                            {

                                // Keeps every row whose driver id differs from the caller's, so
                                // rows marked -1 pass as well as other drivers' rows. For userId
                                // 12 the expression is DriverId_Fk<>12.
                                dataView.RowFilter = "DriverId_Fk<>" + userId;

                            }

                            else if (_seeAssigned && !_seeUnassigned && !_seeOthers)//allowed my party only
                            {
                                // For userId 12 the expression is DriverId_Fk=12, so only rows
                                // carrying the caller's own id survive. Rows marked -1 and other
                                // drivers' rows are dropped.
                                dataView.RowFilter = "DriverId_Fk=" + userId;

                            }
                            else if (_seeAssigned && !_seeUnassigned && _seeOthers)//allowed my & others party only
                            {
                                // Drops only the rows marked -1, so both the caller's rows and
                                // every other driver's rows pass. userId is not used in this
                                // expression.
                                dataView.RowFilter = "DriverId_Fk<>-1";

                            }
                            else if (_seeAssigned && _seeUnassigned && !_seeOthers)//allowed my & unassigned only
                            {
                                // The -1 is an int concatenated into the string, so for userId 12
                                // the expression reads DriverId_Fk=12 or DriverId_Fk=-1. The
                                // trailing empty string adds nothing. When all three flags are
                                // true, none of these branches match and no driver condition is
                                // added: the view keeps only the Status=6 filter set earlier when
                                // the append step runs.
                                dataView.RowFilter = "DriverId_Fk=" + userId + " or DriverId_Fk=" + -1 + "";

                            }


                            // Runs only while dataView still refers to the table's view. In the
                            // no-flag case, where dataView is null, both this step and the copy
                            // below are skipped.
                            if (dataView != null) dataView.RowFilter = AppendRowFilter(dataView.RowFilter, "Status=6");
                            if (dataView != null)
                            {
                                // ToTable copies the rows that pass the current filter into a new
                                // DataTable, and that copy becomes _dataResult2's first and only
                                // table. All counting, grouping and conversion below read this
                                // copy, not the original table.
                                _dataResult2.Tables.Add(dataView.ToTable()); //add datatable to dataset
                            }

                            // Assigned party default view filter code

                            if (dataView != null && _dataResult2.Tables[0].Rows.Count > 0)
                            {
                                // The freshly created DataTable is replaced at once by a reference
                                // to the filtered copy. filteredTable and _dataResult2.Tables[0]
                                // are therefore the same table.
                                DataTable filteredTable = new DataTable();
                                filteredTable = _dataResult2.Tables[0];
                                // filter by driver name
                                var groupedParties = (from r in filteredTable.AsEnumerable()
                                                        group r by new
                                                        {
                                                            // The group key is an anonymous type whose one
                                                            // member is the DriverName cell. Anonymous types
                                                            // compare by value, so rows with equal names share a
                                                            // group. Groups come out in the order their first
                                                            // row appears in the filtered copy, and the rows
                                                            // inside each group are ordered by Booking_Date
                                                            // using the default comparer for that cell's type.
                                                            Column1 = r["DriverName"],

                                                        } into g
                                                        select g.OrderBy(r => r["Booking_Date"])).ToList();

                                if (groupedParties.Count > 0)
                                {
                                    // Counts rows in the filtered copy, not groups. For example,
                                    // three completed rows split between two drivers give 3 here.
                                    _numberOfLocfrom = _dataResult2.Tables[0].Rows.Count;
                                    // Field<int> expects Size to be a non-null int column, and a
                                    // DBNull or differently typed cell throws. Sizes 2, 4 and 1
                                    // sum to 7, stored as the text "7", so PartyAllcounts later
                                    // reads "3(7)".
                                    _totalSize = ((from k in filteredTable.AsEnumerable()
                                                           select k.Field<int>("Size"))).Sum().ToString();
                                    // Reads the same "Table1" cell as respcode_id1 above. This
                                    // path is only reached once that value has been found to be
                                    // "1", so the check below takes the same outcome.
                                    String respcode_id = _dataResult.Tables["Table1"].Rows[_vlaueCheck]["respcode"].ToString();
                                    String description_id = _dataResult.Tables["Table1"].Rows[_vlaueCheck]["description"].ToString();

                                    // The success code and description are set before any party is
                                    // converted. If a row conversion throws later, the caller
                                    // still receives this code, but with data left unset, because
                                    // data is assigned only at the very end of the success path.
                                    _objPartiesResult.ResposeCode = respcode_id;
                                    _objPartiesResult.Description = description_id;



                                    // The distinct DriverName values, sorted by name, become the
                                    // bucket keys. Field<string> yields null for a DBNull name,
                                    // and null sorts ahead of every string. Distinct compares the
                                    // anonymous objects by value, so each name appears once.
                                    var _datalocationfrom = _dataResult2.Tables[0]
                                        .AsEnumerable().Select(dataRow => new
                                        {
                                            Name = dataRow.Field<string>("DriverName"),

                                        }).OrderBy(jj => jj.Name).Distinct().ToList();

                                    if (respcode_id == "1")
                                    {
                                        // _datalist collects every converted party across all
                                        // groups. _datalocation is the single PartyAddress that is
                                        // finally returned as data. _msgdata collects the button
                                        // messages loaded after the loops.
                                        List<Parties> _datalist = new List<Parties>();
                                        PartyAddress _datalocation = new PartyAddress();
                                        List<PartyMessages> _msgdata = new List<PartyMessages>();

                                        

                                        // Groups are walked in first-appearance order and the rows
                                        // inside each group in Booking_Date order. _datalist
                                        // therefore ends up clustered by driver rather than in the
                                        // order the filtered table holds.
                                        foreach (var newgroup in groupedParties)
                                        {

                                            // The cast exposes the ordered group as a sequence of
                                            // DataRow. Calling AsEnumerable on an IEnumerable
                                            // hands back the same sequence, so each iteration is
                                            // one party row.
                                            foreach (var newcol in ((IEnumerable<System.Data.DataRow>)newgroup).AsEnumerable())
                                            {
                                                /// Assigned PicupParty Values
                                                Parties _data = new Parties();

                                                List<IconList> _iconList = new List<IconList>();

                                                // Most text fields are copied with ToString on the
                                                // cell. This turns a DBNull value into an empty
                                                // string rather than null, so string comparisons
                                                // such as the flight-number checks below see "".
                                                _data.Booking_Date = newcol["Booking_Date"].ToString();
                                                _data.FirstName = newcol["FirstName"].ToString();
                                                _data.LastName = newcol["LastName"].ToString();
                                                _data.PartyInfo = newcol["PartyInfo"].ToString();
                                                _data.Code = newcol["Code"].ToString();
                                                _data.CommonId = newcol["CommonId"].ToString();
                                                _data.DriverName = newcol["DriverName"].ToString();
                                                _data.LOC = newcol["LOC"].ToString();
                                                // The two CommonKey fields receive the two columns
                                                // among DriverName, ReserveTime and LocFromTo that
                                                // are not this branch's grouping key. Here they are
                                                // LocFromTo and ReserveTime.
                                                _data.CommonKeyDriver = newcol["LocFromTo"].ToString();
                                                _data.CommonKeyTime = newcol["ReserveTime"].ToString();
                                                _data.PhoneNumber = newcol["PhoneNumber"].ToString();
                                                _data.PartyType = newcol["PartyType"].ToString();
                                                _data.RecordType = newcol["RecordType"].ToString();
                                                _data.LocTo = newcol["LocTo"].ToString();
                                                _data.LocFrom = newcol["LocFrom"].ToString();
                                                _data.LocFromTo = newcol["LocFromTo"].ToString();
                                                _data.FromLocationAddress = newcol["FromLocationAddress"].ToString();
                                                _data.ToLocationAddress = newcol["ToLocationAddress"].ToString();
                                                _data.ReserveTime = newcol["ReserveTime"].ToString();
                                                _data.TripCharge = Convert.ToDouble(newcol["TotalCharge"]);
                                                _data.Tax = Convert.ToDouble(newcol["Tax"]);
                                                _data.ServiceFee = Convert.ToDouble(newcol["ServiceFee"]);
                                                _data.Gratuiaty = Convert.ToDouble(newcol["Gratuiaty"]);
                                                _data.AddlGratuiaty = Convert.ToDouble(newcol["AddlGratuiaty"]);
                                                _data.TotalCharge = Convert.ToDouble(newcol["TotalCharge"]);
                                                // Subtracts the additional gratuity from the total.
                                                // For example, TotalCharge 50.0 and AddlGratuiaty
                                                // 5.0 give 45.0.
                                                _data.TotalChargeWithOutAddlGratuity = (Convert.ToDouble(newcol["TotalCharge"]) - Convert.ToDouble(newcol["AddlGratuiaty"]));
                                                _data.Status = Convert.ToInt32(newcol["Status"].ToString());
                                                // An empty Wait cell, which includes DBNull because
                                                // its text is empty, is turned into "0" before
                                                // parsing, so Wait becomes 0. Any other non-numeric
                                                // text throws FormatException. The same guard is
                                                // repeated for each use of Wait and for QuotedWait
                                                // below.
                                                _data.Wait = Convert.ToInt32(newcol["Wait"].ToString() == "" ? "0" : newcol["Wait"].ToString());
                                                // Getwaitingcolor receives, in order: the wait
                                                // parsed with the same empty-to-0 guard, the
                                                // PartyTypeId_Fk value, QuotedWait with the same
                                                // guard, and TimeWarn. TimeWarn has no empty guard,
                                                // so a DBNull there throws.
                                                _data.WaitingColor = Getwaitingcolor(Convert.ToInt32(newcol["Wait"].ToString() == "" ? "0" : newcol["Wait"].ToString()), Convert.ToInt32(newcol["PartyTypeId_Fk"]), Convert.ToInt32(newcol["QuotedWait"].ToString() == "" ? "0" : newcol["QuotedWait"].ToString()), Convert.ToInt32(newcol["TimeWarn"]));
                                                // GetMintsToHours takes the string form of the wait,
                                                // so it receives "0" rather than an empty string
                                                // when the cell is empty or DBNull.
                                                _data.WaitHours = GetMintsToHours(newcol["Wait"].ToString() == "" ? "0" : newcol["Wait"].ToString());
                                                _data.Direction = newcol["Direction"].ToString();
                                                _data.DriverId = Convert.ToInt32(newcol["DriverId_Fk"]);
                                                // DriverStatus gets the same empty-to-0 default as
                                                // Wait. DriverId_Fk, PartyId_Pk, PaymentOption, Size
                                                // and the child and adult counts around it are
                                                // converted directly and must not be DBNull.
                                                _data.DriverStatus = Convert.ToInt32(newcol["DriverStatus"].ToString() == "" ? "0" : newcol["DriverStatus"].ToString());
                                                _data.PartyId = Convert.ToInt32(newcol["PartyId_Pk"]);
                                                _data.PaymentOption = Convert.ToInt32(newcol["PaymentOption"]);
                                                _data.Size = Convert.ToInt32(newcol["Size"]);
                                                _data.ChildCount = Convert.ToInt32(newcol["ChildCount"]);
                                                _data.AdultCount = Convert.ToInt32(newcol["AdultCount"]);
                                                _data.DriverPhone = newcol["DriverPhone"].ToString();
                                                _data.Res_Hours = newcol["Res_Hours"].ToString();
                                                _data.Res_Minutes = newcol["Res_Minutes"].ToString();
                                                _data.SMSProvider = newcol["SMSProvider"].ToString();
                                                // PaymentName is read from the column called Name in
                                                // the party row.
                                                _data.PaymentName = newcol["Name"].ToString();
                                                _data.RoomNumber = newcol["RoomNumber"].ToString();
                                                _data.Notes = newcol["Notes"].ToString();
                                                _data.ExternalNotes = newcol["ExternalNotes"].ToString();
                                                _data.PartyTypeId = Convert.ToInt32(newcol["PartyTypeId_Fk"]);
                                                _data.AlternatePhone = newcol["AlternatePhone"].ToString();
                                                _data.PickedupTime = newcol["PickedupTime"].ToString();
                                                _data.Reserve_day_format = newcol["Reserve_day_format"].ToString();
                                                // The text "No FlightNumber" is normalized to an
                                                // empty string. The link blocks below test for an
                                                // empty string to decide whether to build a tracking
                                                // link, so rows carrying that text get no link.
                                                _data.FlightNUmber = newcol["FlightNUmber"].ToString() == "No FlightNumber" ? "" : newcol["FlightNUmber"].ToString();
                                                _data.Email = newcol["Email"].ToString();
                                                _data.navurl = newcol["navurl"].ToString();
                                                _data.navurl2 = newcol["navurl2"].ToString();
                                                _data.FlightNumberDeparture = newcol["FlightNumberDeparture"].ToString() == "No FlightNumber" ? "" : newcol["FlightNumberDeparture"].ToString();
                                                // The link is FlightTrackingUrl, then navurl, a
                                                // slash, the flight number, and year, month and day
                                                // query values taken from Booking_Date. For navurl
                                                // "XY" and flight "123" it reads FlightTrackingUrl +
                                                // "XY/123?year=", then four year digits, then
                                                // "&month=" and "&date=" with two-digit, zero-padded
                                                // values. Booking_Date is parsed with the current
                                                // culture three times, and unparsable text throws
                                                // into the catch.
                                                if (_data.FlightNUmber != "")
                                                {
                                                    _data.PickupAirlineUrl = FlightTrackingUrl + _data.navurl + "/" + _data.FlightNUmber + "?year=" + Convert.ToDateTime(_data.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(_data.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(_data.Booking_Date).ToString("dd");
                                                }
                                                else
                                                {
                                                    _data.PickupAirlineUrl = "";
                                                }
                                                // The departure link is built from navurl2 and
                                                // FlightNumberDeparture, but still takes its year,
                                                // month and day from Booking_Date. Both links are
                                                // independent, so a party can have either, both or
                                                // neither.
                                                if (_data.FlightNumberDeparture != "")
                                                {
                                                    _data.DropoffAirlineUrl = FlightTrackingUrl + _data.navurl2 + "/" + _data.FlightNumberDeparture + "?year=" + Convert.ToDateTime(_data.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(_data.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(_data.Booking_Date).ToString("dd");
                                                }
                                                else
                                                {
                                                    _data.DropoffAirlineUrl = "";
                                                }

                                                // Coordinates, names, phones, links and notes for
                                                // both ends are kept as the text stored in the row.
                                                // No numeric parsing or validation happens here.
                                                _data.FromLocLat = newcol["FromLocLat"].ToString();
                                                _data.FromLocLong = newcol["FromLocLong"].ToString();
                                                _data.ToLocLat = newcol["ToLocLat"].ToString();
                                                _data.ToLocLong = newcol["ToLocLong"].ToString();
                                                _data.ToLocName = newcol["ToLocName"].ToString();
                                                _data.FromLocName = newcol["FromLocName"].ToString();
                                                _data.FromLocPhone = newcol["FromLocPhone"].ToString();
                                                _data.ToLocPhone = newcol["ToLocPhone"].ToString();
                                                _data.FromLocUrl = newcol["FromLocUrl"].ToString();
                                                _data.ToLocUrl = newcol["ToLocUrl"].ToString();
                                                _data.FromPickupNote = newcol["FromPickupNote"].ToString();
                                                _data.FromDropOffNote = newcol["FromDropOffNote"].ToString();
                                                _data.ToPickupNote = newcol["ToPickupNote"].ToString();
                                                _data.ToDropOffNote = newcol["ToDropOffNote"].ToString();
                                                _data.CreatedBy = newcol["CreatedBy"].ToString();
                                                _data.VIP = newcol["VIP"].ToString();
                                                _data.WheelChair = newcol["WheelChair"].ToString();
                                                _data.BabySeat = newcol["BabySeat"].ToString();
                                                _data.Pet = newcol["Pet"].ToString();
                                                // ParkingType is false only for an empty or DBNull
                                                // cell. Any other text, even "0" or "false", gives 1
                                                // and so becomes true. ParkingTypeName keeps the raw
                                                // text.
                                                _data.ParkingType = Convert.ToBoolean(newcol["ParkingType"].ToString() == "" ? 0 : 1);
                                                _data.ParkingTypeName = newcol["ParkingType"].ToString();


                                                //code to get icon list image path
                                                String _webpath = WebConfigurationManager.AppSettings["IconListPath"];
                                                // Icons are fetched with one dal call per party row,
                                                // keyed by PartyId_Pk. The IconListPath app setting
                                                // is prefixed to each image name. If that setting is
                                                // absent, AppSettings yields null and the string
                                                // concatenation leaves just the bare image name.
                                                DataSet dsPartyIconLost = dal.GetPartyIconList(Convert.ToInt32(newcol["PartyId_Pk"]));

                                                // IconList is assigned only when at least one icon
                                                // row comes back. For a party with no icons, it
                                                // keeps whatever a new Parties object starts with.
                                                // Reassigning the same list on every pass leaves it
                                                // pointing at the complete list once the loop ends.
                                                if (dsPartyIconLost.Tables[0].Rows.Count > 0)
                                                {
                                                    foreach (System.Data.DataRow dr in dsPartyIconLost.Tables[0].Rows)
                                                    {
                                                        IconList _data1 = new IconList();
                                                        _data1.IconList_PK = Convert.ToInt32(dr["IconList_PK"].ToString());
                                                        _data1.IconName = dr["Name"].ToString();
                                                        _data1.Image = _webpath + dr["Image"].ToString();

                                                        _iconList.Add(_data1);
                                                        _data.IconList = _iconList;



                                                    }
                                                }
                                                /// ending of  icon Vehicle Icon ///
                                                _data.PartySMS = Convert.ToBoolean(newcol["PartySMS"]);
                                                // The party is added before the buckets are rebuilt,
                                                // so each rebuild below sees every party converted
                                                // so far, including this one.
                                                _datalist.Add(_data);

                                                /// For location
                                                List<Parties> _datalocalsearch = new List<Parties>();
                                                // The whole bucket list is rebuilt from _datalist
                                                // after every party row and then replaces
                                                // _datalocation.LocFromTo. Only the rebuild after
                                                // the last row is what the caller sees. During
                                                // earlier passes, a key whose parties have not been
                                                // converted yet gets a bucket with an empty
                                                // PartiesList.
                                                List<LocationFrom> _datalocationfromlist = new List<LocationFrom>();
                                                String _searchstringdummy = string.Empty;

                                                foreach (var newgrouplocfrom in _datalocationfrom)
                                                {
                                                    LocationFrom datalocation = new LocationFrom();
                                                    // LocationFrom.LocFromTo holds the bucket key text
                                                    // in all three settings, here a driver name.
                                                    datalocation.LocFromTo = newgrouplocfrom.Name;

                                                    // Buckets match on exact, case-sensitive string
                                                    // equality between a party's DriverName and the key.
                                                    // Example: keys A and B with parties A (size 2), B
                                                    // (size 3) and A (size 1) give bucket A with two
                                                    // parties and bucket B with one. After the final
                                                    // pass, _numberOfCounts is 1 and _totalCount is "3",
                                                    // from bucket B.
                                                    _datalocalsearch =
                                                                       _datalist.Where(j => j.DriverName == datalocation.LocFromTo
                                                                                       ).ToList();
                                                    _numberOfCounts = _datalocalsearch.Count();

                                                    _totalCount = (from k in _datalocalsearch
                                                                   select k.Size).Sum().ToString();

                                                    datalocation.PartiesList = _datalocalsearch;

                                                    _datalocationfromlist.Add(datalocation);
                                                }
                                                // Overwritten after every row. Once the last row of
                                                // the last group has been converted, it holds one
                                                // bucket per distinct driver name, in sorted order.
                                                _datalocation.LocFromTo = _datalocationfromlist;
                                            }



                                        }

                                        // Button messages are fetched only after all rows are
                                        // converted, with id as text and the literal arguments
                                        // passed as given. The rows are read from a table looked
                                        // up by the name "table". The DataTableCollection lookup
                                        // falls back to a case-insensitive match, so a table named
                                        // "Table" is found too.
                                        DataSet dsGetPartyMessages = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                                        foreach (System.Data.DataRow dr in dsGetPartyMessages.Tables["table"].Rows)
                                        {
                                            PartyMessages _data = new PartyMessages();
                                            // Every message column is copied as text, so ids,
                                            // status and type values reach the client as strings,
                                            // and a DBNull cell becomes "".
                                            _data.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                            _data.Message = dr["Message"].ToString();
                                            _data.Code = dr["Code"].ToString();
                                            _data.MessageType = dr["MessageType"].ToString();
                                            _data.Status = dr["Status"].ToString();
                                            _data.ButtonText = dr["ButtonText"].ToString();
                                            _data.TypeId = dr["TypeId"].ToString();
                                            _msgdata.Add(_data);
                                        }
                                        _datalocation.PartyMessageslist = _msgdata;

                                        // Counts are requested with the same id and the userId
                                        // text. Each row returned becomes one PartysCounts entry
                                        // appended to the list shared across branches.
                                        DataSet dsGetPickupAndDropoffCounts = dal.GetPickupAndDropoffCounts(id, userId);
                                        foreach (System.Data.DataRow dr in dsGetPickupAndDropoffCounts.Tables["table"].Rows)
                                        {
                                            PartysCounts _data = new PartysCounts();
                                            // Each value pairs a count with a size in parentheses.
                                            // For example, mydropoffcounts 4 and mydropoffsize 9
                                            // give "4(9)". The pickup size is read from the column
                                            // mypickupfsize.
                                            _data.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"].ToString() + ")";
                                            _data.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                                            _data.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                                            _datacount.Add(_data);
                                        }
                                        _datalocation.PickupAndDropoffCounts = _datacount;
                                        // Uses the totals gathered from the filtered copy, for
                                        // example "3(7)" for three rows with a total size of 7.
                                        // data is assigned last on this path, so an exception
                                        // anywhere above it leaves data unset.
                                        _datalocation.PartyAllcounts = _numberOfLocfrom + "(" + _totalSize + ")";
                                        _objPartiesResult.data = _datalocation;
                                    }
                                }
                                else
                                {
                                    // Reached when grouping produced no groups. The response gets
                                    // the not-found code, but messages and counts are still
                                    // loaded, so the client receives its buttons and totals
                                    // alongside an empty party list.
                                    _objPartiesResult.ResposeCode = "117";
                                    _objPartiesResult.Description = "No completed party(s)";

                                    PartyAddress _datalocation = new PartyAddress();
                                    List<PartyMessages> _msgdata = new List<PartyMessages>();

                                    DataSet dsGetPartyMessages = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                                    foreach (System.Data.DataRow dr in dsGetPartyMessages.Tables["table"].Rows)
                                    {
                                        PartyMessages _data = new PartyMessages();
                                        _data.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                        _data.Message = dr["Message"].ToString();
                                        _data.Code = dr["Code"].ToString();
                                        _data.MessageType = dr["MessageType"].ToString();
                                        _data.Status = dr["Status"].ToString();
                                        _data.ButtonText = dr["ButtonText"].ToString();
                                        _data.TypeId = dr["TypeId"].ToString();
                                        _msgdata.Add(_data);
                                    }
                                    _datalocation.PartyMessageslist = _msgdata;

                                    DataSet dsGetPickupAndDropoffCounts = dal.GetPickupAndDropoffCounts(id, userId);
                                    foreach (System.Data.DataRow dr in dsGetPickupAndDropoffCounts.Tables["table"].Rows)
                                    {
                                        PartysCounts _data = new PartysCounts();
                                        _data.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"].ToString() + ")";
                                        _data.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                                        _data.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                                        _datacount.Add(_data);
                                    }
                                    _datalocation.PickupAndDropoffCounts = _datacount;
                                    // _totalSize is still empty on this path, so the
                                    // empty-to-"0" guard makes the text "0(0)".
                                    _datalocation.PartyAllcounts = _numberOfLocfrom + "(" + (_totalSize.ToString() == "" ? "0" : _totalSize) + ")";
                                    _objPartiesResult.data = _datalocation;

                                }
                            }
                            else
                            {
                                // Reached when dataView is null because no see-flag is set, or
                                // when the filter leaves no rows. The response carries code "117"
                                // with messages and counts, and _numberOfLocfrom is still 0.
                                _objPartiesResult.ResposeCode = "117";
                                _objPartiesResult.Description = "No completed party(s)";

                                PartyAddress _datalocation = new PartyAddress();
                                List<PartyMessages> _msgdata = new List<PartyMessages>();

                                DataSet dsGetPartyMessages = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                                foreach (System.Data.DataRow dr in dsGetPartyMessages.Tables["table"].Rows)
                                {
                                    PartyMessages _data = new PartyMessages();
                                    _data.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                    _data.Message = dr["Message"].ToString();
                                    _data.Code = dr["Code"].ToString();
                                    _data.MessageType = dr["MessageType"].ToString();
                                    _data.Status = dr["Status"].ToString();
                                    _data.ButtonText = dr["ButtonText"].ToString();
                                    _data.TypeId = dr["TypeId"].ToString();
                                    _msgdata.Add(_data);
                                }
                                _datalocation.PartyMessageslist = _msgdata;

                                DataSet dsGetPickupAndDropoffCounts = dal.GetPickupAndDropoffCounts(id, userId);
                                foreach (System.Data.DataRow dr in dsGetPickupAndDropoffCounts.Tables["table"].Rows)
                                {
                                    PartysCounts _data = new PartysCounts();
                                    _data.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"].ToString() + ")";
                                    _data.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                                    _data.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                                    _datacount.Add(_data);
                                }
                                _datalocation.PickupAndDropoffCounts = _datacount;
                                _datalocation.PartyAllcounts = _numberOfLocfrom + "(" + (_totalSize.ToString() == "" ? "0" : _totalSize) + ")";
                                _objPartiesResult.data = _datalocation;
                            }

                        }
                        else
                        {
                            // Reached when the pickup query reported success but returned no rows
                            // at all for the day. The empty-result response is built the same way
                            // as after filtering, so the client cannot tell the two cases apart.
                            _objPartiesResult.ResposeCode = "117";
                            _objPartiesResult.Description = "No completed party(s)";
                            PartyAddress _datalocation = new PartyAddress();
                            List<PartyMessages> _msgdata = new List<PartyMessages>();

                            DataSet dsGetPartyMessages = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                            foreach (System.Data.DataRow dr in dsGetPartyMessages.Tables["table"].Rows)
                            {
                                PartyMessages _data = new PartyMessages();
                                _data.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                _data.Message = dr["Message"].ToString();
                                _data.Code = dr["Code"].ToString();
                                _data.MessageType = dr["MessageType"].ToString();
                                _data.Status = dr["Status"].ToString();
                                _data.ButtonText = dr["ButtonText"].ToString();
                                _data.TypeId = dr["TypeId"].ToString();
                                _msgdata.Add(_data);
                            }
                            _datalocation.PartyMessageslist = _msgdata;
                            DataSet dsGetPickupAndDropoffCounts = dal.GetPickupAndDropoffCounts(id, userId);
                            foreach (System.Data.DataRow dr in dsGetPickupAndDropoffCounts.Tables["table"].Rows)
                            {
                                PartysCounts _data = new PartysCounts();
                                _data.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"].ToString() + ")";
                                _data.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                                _data.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                                _datacount.Add(_data);
                            }
                            _datalocation.PickupAndDropoffCounts = _datacount;
                            _datalocation.PartyAllcounts = _numberOfLocfrom + "(" + (_totalSize.ToString() == "" ? "0" : _totalSize) + ")";
                            _objPartiesResult.data = _datalocation;
                        }




                    }
                    else
                    {
                        // A status other than "1" is passed through with its description. No
                        // messages, counts or data are loaded on this path, so data stays unset.
                        _objPartiesResult.ResposeCode = respcode_id1;
                        _objPartiesResult.Description = description_id1;
                    }



                }

                else if (setting == "bytime")
                {
                    // The "bytime" branch follows the driver branch step for step. Only the
                    // grouping key (ReserveTime), the bucket match and the pair of common keys
                    // differ, so a change to permissions, conversion or counts must be made in all
                    // three branches to keep them consistent.
                    if (respcode_id1 == "1")
                    {
                        if (_dataResult.Tables[0].Rows.Count > 0)
                        {
                            DataSet dsGetCompanymaster = dal.GetCompanymaster(id);
                            DataTable dt = new DataTable();
                            dt = dsGetCompanymaster.Tables[0];

                            var mapSetting = dt.Rows[0]["GMapSetting"];

                            var dataView = _dataResult.Tables[0].DefaultView;
                            if (dataView != null)
                                dataView.RowFilter = "Status=6";

                            // Assigned party default view filter codio

                            if (!_seeAssigned && !_seeUnassigned && !_seeOthers)
                            {
                                // As in the driver branch, a null view sends the rest of this
                                // branch to its outer else, which answers with code "117".
                                dataView = null;
                            }
                            else if (!_seeAssigned && !_seeUnassigned && _seeOthers)//allowed assigned party only
                            {
                                dataView.RowFilter = "DriverId_Fk<>" + userId + " and DriverId_Fk<>-1";

                            }
                            else if (!_seeAssigned && _seeUnassigned && !_seeOthers)//allowed unassigned party only
                            {
                                dataView.RowFilter = "DriverId_Fk=-1";
                            }
                            else if (!_seeAssigned && _seeUnassigned && _seeOthers)//allowed unassigned party & others only
                            {

                                dataView.RowFilter = "DriverId_Fk<>" + userId;

                            }

                            else if (_seeAssigned && !_seeUnassigned && !_seeOthers)//allowed my party only
                            {
                                // userId reaches this point only after Convert.ToInt32 accepted it
                                // at the start. The filter still receives the text as it was
                                // passed in, not the parsed int.
                                dataView.RowFilter = "DriverId_Fk=" + userId;

                            }
                            else if (_seeAssigned && !_seeUnassigned && _seeOthers)//allowed my & others party only
                            {
                                dataView.RowFilter = "DriverId_Fk<>-1";

                            }
                            else if (_seeAssigned && _seeUnassigned && !_seeOthers)//allowed my & unassigned only
                            {
                                dataView.RowFilter = "DriverId_Fk=" + userId + " or DriverId_Fk=" + -1 + "";

                            }


                            if (dataView != null) dataView.RowFilter = AppendRowFilter(dataView.RowFilter, "Status=6");
                            if (dataView != null)
                            {
                                // The copy holds only the rows allowed by both the driver
                                // condition and the status filter. From here on, the time branch
                                // works on this copy in the same way as the driver branch.
                                _dataResult2.Tables.Add(dataView.ToTable()); //add datatable to dataset
                            }

                            // Assigned party default view filter code

                            if (dataView != null && _dataResult2.Tables[0].Rows.Count > 0)
                            {
                                DataTable filteredTable = new DataTable();
                                filteredTable = _dataResult2.Tables[0];
                                // group by reserve time
                                var groupedParties = (from r in filteredTable.AsEnumerable()
                                                        group r by new
                                                        {
                                                            // Groups are keyed by the ReserveTime cell. Rows
                                                            // sharing a reserve time are still ordered by
                                                            // Booking_Date inside their group, and groups follow
                                                            // first appearance in the copy.
                                                            Column1 = r["ReserveTime"],

                                                        } into g
                                                        select g.OrderBy(r => r["Booking_Date"])).ToList();

                                if (groupedParties.Count > 0)
                                {
                                    _numberOfLocfrom = _dataResult2.Tables[0].Rows.Count;
                                    // Same size sum as the driver branch. A DBNull or non-int Size
                                    // cell makes Field<int> throw and ends the call in the catch.
                                    _totalSize = ((from k in filteredTable.AsEnumerable()
                                                           select k.Field<int>("Size"))).Sum().ToString();

                                    String respcode_id = _dataResult.Tables["Table1"].Rows[_vlaueCheck]["respcode"].ToString();
                                    String description_id = _dataResult.Tables["Table1"].Rows[_vlaueCheck]["description"].ToString();

                                    _objPartiesResult.ResposeCode = respcode_id;
                                    _objPartiesResult.Description = description_id;

                                    // The bucket keys here are the distinct ReserveTime values
                                    // read with Field<string>, so ReserveTime must be a string
                                    // column or the cast throws. They sort as strings, not as
                                    // times: "10:00" sorts before "9:00" because '1' precedes '9'.
                                    var _datalocationfrom = _dataResult2.Tables[0]
                                        .AsEnumerable().Select(dataRow => new
                                        {
                                            Name = dataRow.Field<string>("ReserveTime"),

                                        }).OrderBy(jj => jj.Name).Distinct().ToList();

                                    // Matches the status already checked at the top of this
                                    // branch, so the conversion below runs whenever groups were
                                    // found.
                                    if (respcode_id == "1")
                                    {
                                        List<Parties> _datalist = new List<Parties>();
                                        PartyAddress _datalocation = new PartyAddress();
                                        List<PartyMessages> _msgdata = new List<PartyMessages>();



                                        foreach (var newgroup in groupedParties)
                                        {

                                            foreach (var newcol in ((IEnumerable<System.Data.DataRow>)newgroup).AsEnumerable())
                                            {
                                                Parties _data = new Parties();

                                                List<IconList> _iconList = new List<IconList>();

                                                _data.Booking_Date = newcol["Booking_Date"].ToString();
                                                _data.FirstName = newcol["FirstName"].ToString();
                                                _data.LastName = newcol["LastName"].ToString();
                                                _data.PartyInfo = newcol["PartyInfo"].ToString();
                                                _data.Code = newcol["Code"].ToString();
                                                _data.CommonId = newcol["CommonId"].ToString();
                                                _data.DriverName = newcol["DriverName"].ToString();
                                                _data.LOC = newcol["LOC"].ToString();
                                                // In this branch CommonKeyDriver takes LocFromTo and
                                                // CommonKeyTime takes DriverName. These are the two
                                                // columns that are not the ReserveTime grouping key.
                                                _data.CommonKeyDriver = newcol["LocFromTo"].ToString();
                                                _data.CommonKeyTime = newcol["DriverName"].ToString();
                                                _data.PhoneNumber = newcol["PhoneNumber"].ToString();
                                                _data.PartyType = newcol["PartyType"].ToString();
                                                _data.RecordType = newcol["RecordType"].ToString();
                                                _data.LocTo = newcol["LocTo"].ToString();
                                                _data.LocFrom = newcol["LocFrom"].ToString();
                                                _data.LocFromTo = newcol["LocFromTo"].ToString();
                                                _data.FromLocationAddress = newcol["FromLocationAddress"].ToString();
                                                _data.ToLocationAddress = newcol["ToLocationAddress"].ToString();
                                                _data.ReserveTime = newcol["ReserveTime"].ToString();
                                                _data.TripCharge = Convert.ToDouble(newcol["TotalCharge"]);
                                                _data.Tax = Convert.ToDouble(newcol["Tax"]);
                                                _data.ServiceFee = Convert.ToDouble(newcol["ServiceFee"]);
                                                _data.Gratuiaty = Convert.ToDouble(newcol["Gratuiaty"]);
                                                _data.AddlGratuiaty = Convert.ToDouble(newcol["AddlGratuiaty"]);
                                                _data.TotalCharge = Convert.ToDouble(newcol["TotalCharge"]);
                                                _data.TotalChargeWithOutAddlGratuity = (Convert.ToDouble(newcol["TotalCharge"]) - Convert.ToDouble(newcol["AddlGratuiaty"]));
                                                _data.Status = Convert.ToInt32(newcol["Status"].ToString());
                                                // Same Wait handling as in the driver branch: an
                                                // empty or DBNull cell becomes 0 for Wait, for the
                                                // colour lookup and for the hours text, and other
                                                // non-numeric text throws.
                                                _data.Wait = Convert.ToInt32(newcol["Wait"].ToString() == "" ? "0" : newcol["Wait"].ToString());
                                                _data.WaitingColor = Getwaitingcolor(Convert.ToInt32(newcol["Wait"].ToString() == "" ? "0" : newcol["Wait"].ToString()), Convert.ToInt32(newcol["PartyTypeId_Fk"]), Convert.ToInt32(newcol["QuotedWait"].ToString() == "" ? "0" : newcol["QuotedWait"].ToString()), Convert.ToInt32(newcol["TimeWarn"]));
                                                _data.WaitHours = GetMintsToHours(newcol["Wait"].ToString() == "" ? "0" : newcol["Wait"].ToString());
                                                _data.Direction = newcol["Direction"].ToString();
                                                _data.DriverId = Convert.ToInt32(newcol["DriverId_Fk"]);
                                                _data.DriverStatus = Convert.ToInt32(newcol["DriverStatus"].ToString() == "" ? "0" : newcol["DriverStatus"].ToString());
                                                _data.PartyId = Convert.ToInt32(newcol["PartyId_Pk"]);
                                                _data.PaymentOption = Convert.ToInt32(newcol["PaymentOption"]);
                                                _data.Size = Convert.ToInt32(newcol["Size"]);
                                                _data.ChildCount = Convert.ToInt32(newcol["ChildCount"]);
                                                _data.AdultCount = Convert.ToInt32(newcol["AdultCount"]);
                                                _data.DriverPhone = newcol["DriverPhone"].ToString();
                                                _data.Res_Hours = newcol["Res_Hours"].ToString();
                                                _data.Res_Minutes = newcol["Res_Minutes"].ToString();
                                                _data.SMSProvider = newcol["SMSProvider"].ToString();
                                                _data.PaymentName = newcol["Name"].ToString();
                                                _data.RoomNumber = newcol["RoomNumber"].ToString();
                                                _data.Notes = newcol["Notes"].ToString();
                                                _data.ExternalNotes = newcol["ExternalNotes"].ToString();
                                                _data.PartyTypeId = Convert.ToInt32(newcol["PartyTypeId_Fk"]);
                                                _data.AlternatePhone = newcol["AlternatePhone"].ToString();
                                                _data.PickedupTime = newcol["PickedupTime"].ToString();
                                                _data.Reserve_day_format = newcol["Reserve_day_format"].ToString();
                                                _data.FlightNUmber = newcol["FlightNUmber"].ToString() == "No FlightNumber" ? "" : newcol["FlightNUmber"].ToString();
                                                _data.Email = newcol["Email"].ToString();
                                                _data.navurl = newcol["navurl"].ToString();
                                                _data.navurl2 = newcol["navurl2"].ToString();
                                                _data.FlightNumberDeparture = newcol["FlightNumberDeparture"].ToString() == "No FlightNumber" ? "" : newcol["FlightNumberDeparture"].ToString();
                                                if (_data.FlightNUmber != "")
                                                {
                                                    // Built the same way as in the driver branch. If
                                                    // FlightTrackingUrl is null, string concatenation
                                                    // treats it as empty and the link starts directly
                                                    // with navurl.
                                                    _data.PickupAirlineUrl = FlightTrackingUrl + _data.navurl + "/" + _data.FlightNUmber + "?year=" + Convert.ToDateTime(_data.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(_data.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(_data.Booking_Date).ToString("dd");
                                                }
                                                else
                                                {
                                                    _data.PickupAirlineUrl = "";
                                                }
                                                if (_data.FlightNumberDeparture != "")
                                                {
                                                    _data.DropoffAirlineUrl = FlightTrackingUrl + _data.navurl2 + "/" + _data.FlightNumberDeparture + "?year=" + Convert.ToDateTime(_data.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(_data.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(_data.Booking_Date).ToString("dd");
                                                }
                                                else
                                                {
                                                    _data.DropoffAirlineUrl = "";
                                                }

                                                _data.FromLocLat = newcol["FromLocLat"].ToString();
                                                _data.FromLocLong = newcol["FromLocLong"].ToString();
                                                _data.ToLocLat = newcol["ToLocLat"].ToString();
                                                _data.ToLocLong = newcol["ToLocLong"].ToString();
                                                _data.ToLocName = newcol["ToLocName"].ToString();
                                                _data.FromLocName = newcol["FromLocName"].ToString();
                                                _data.FromLocPhone = newcol["FromLocPhone"].ToString();
                                                _data.ToLocPhone = newcol["ToLocPhone"].ToString();
                                                _data.FromLocUrl = newcol["FromLocUrl"].ToString();
                                                _data.ToLocUrl = newcol["ToLocUrl"].ToString();
                                                _data.FromPickupNote = newcol["FromPickupNote"].ToString();
                                                _data.FromDropOffNote = newcol["FromDropOffNote"].ToString();
                                                _data.ToPickupNote = newcol["ToPickupNote"].ToString();
                                                _data.ToDropOffNote = newcol["ToDropOffNote"].ToString();
                                                _data.CreatedBy = newcol["CreatedBy"].ToString();
                                                _data.VIP = newcol["VIP"].ToString();
                                                _data.WheelChair = newcol["WheelChair"].ToString();
                                                _data.BabySeat = newcol["BabySeat"].ToString();
                                                _data.Pet = newcol["Pet"].ToString();
                                                _data.ParkingType = Convert.ToBoolean(newcol["ParkingType"].ToString() == "" ? 0 : 1);
                                                _data.ParkingTypeName = newcol["ParkingType"].ToString();

                                                //code to get icon list image path
                                                String _webpath = WebConfigurationManager.AppSettings["IconListPath"];
                                                // One icon query per party row here too. N completed
                                                // rows in this branch mean N GetPartyIconList calls
                                                // before the response is returned.
                                                DataSet dsPartyIconLost = dal.GetPartyIconList(Convert.ToInt32(newcol["PartyId_Pk"]));

                                                if (dsPartyIconLost.Tables[0].Rows.Count > 0)
                                                {
                                                    foreach (System.Data.DataRow dr in dsPartyIconLost.Tables[0].Rows)
                                                    {
                                                        IconList _data1 = new IconList();
                                                        _data1.IconList_PK = Convert.ToInt32(dr["IconList_PK"].ToString());
                                                        _data1.IconName = dr["Name"].ToString();
                                                        _data1.Image = _webpath + dr["Image"].ToString();

                                                        _iconList.Add(_data1);
                                                        _data.IconList = _iconList;



                                                    }
                                                }
                                                /// ending of  icon Vehicle Icon ///
                                                _data.PartySMS = Convert.ToBoolean(newcol["PartySMS"]);
                                                // The party list and the buckets grow together row
                                                // by row, as in the driver branch. Each rebuild
                                                // below runs over every distinct reserve time.
                                                _datalist.Add(_data);

                                                /// For location
                                                List<Parties> _datalocalsearch = new List<Parties>();
                                                List<LocationFrom> _datalocationfromlist = new List<LocationFrom>();
                                                String _searchstringdummy = string.Empty;

                                                foreach (var newgrouplocfrom in _datalocationfrom)
                                                {
                                                    LocationFrom datalocation = new LocationFrom();
                                                    datalocation.LocFromTo = newgrouplocfrom.Name;

                                                    // Parties are matched on their ReserveTime text
                                                    // against the key. For non-null values both come
                                                    // from the same cell, so each party lands in the
                                                    // bucket for its own reserve time.
                                                    _datalocalsearch =
                                                                       _datalist.Where(j => j.ReserveTime == datalocation.LocFromTo
                                                                                       ).ToList();
                                                    _numberOfCounts = _datalocalsearch.Count();

                                                    _totalCount = (from k in _datalocalsearch
                                                                   select k.Size).Sum().ToString();


                                                    datalocation.PartiesList = _datalocalsearch;

                                                    _datalocationfromlist.Add(datalocation);
                                                }
                                                _datalocation.LocFromTo = _datalocationfromlist;
                                            }

                                        }


                                        // Messages and counts are fetched once per call, after the
                                        // loops, using the same arguments in every branch.
                                        DataSet dsGetPartyMessages = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                                        foreach (System.Data.DataRow dr in dsGetPartyMessages.Tables["table"].Rows)
                                        {
                                            PartyMessages _data = new PartyMessages();
                                            _data.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                            _data.Message = dr["Message"].ToString();
                                            _data.Code = dr["Code"].ToString();
                                            _data.MessageType = dr["MessageType"].ToString();
                                            _data.Status = dr["Status"].ToString();
                                            _data.ButtonText = dr["ButtonText"].ToString();
                                            _data.TypeId = dr["TypeId"].ToString();
                                            _msgdata.Add(_data);
                                        }
                                        _datalocation.PartyMessageslist = _msgdata;

                                        DataSet dsGetPickupAndDropoffCounts = dal.GetPickupAndDropoffCounts(id, userId);
                                        foreach (System.Data.DataRow dr in dsGetPickupAndDropoffCounts.Tables["table"].Rows)
                                        {
                                            PartysCounts _data = new PartysCounts();
                                            _data.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"].ToString() + ")";
                                            _data.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                                            _data.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                                            _datacount.Add(_data);
                                        }
                                        _datalocation.PickupAndDropoffCounts = _datacount;
                                        // Written without the empty-size guard used on the empty
                                        // paths, because _totalSize was set from the size sum just
                                        // above on this path.
                                        _datalocation.PartyAllcounts = _numberOfLocfrom + "(" + _totalSize + ")";
                                        _objPartiesResult.data = _datalocation;
                                    }
                                }
                                else
                                {
                                    // Grouping produced nothing in the time branch. The response
                                    // gets code "117" with messages and counts.
                                    _objPartiesResult.ResposeCode = "117";
                                    _objPartiesResult.Description = "No completed party(s)";
                                    PartyAddress _datalocation = new PartyAddress();
                                    List<PartyMessages> _msgdata = new List<PartyMessages>();
                                    DataSet dsGetPartyMessages = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                                    foreach (System.Data.DataRow dr in dsGetPartyMessages.Tables["table"].Rows)
                                    {
                                        PartyMessages _data = new PartyMessages();
                                        _data.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                        _data.Message = dr["Message"].ToString();
                                        _data.Code = dr["Code"].ToString();
                                        _data.MessageType = dr["MessageType"].ToString();
                                        _data.Status = dr["Status"].ToString();
                                        _data.ButtonText = dr["ButtonText"].ToString();
                                        _data.TypeId = dr["TypeId"].ToString();
                                        _msgdata.Add(_data);
                                    }
                                    _datalocation.PartyMessageslist = _msgdata;

                                    DataSet dsGetPickupAndDropoffCounts = dal.GetPickupAndDropoffCounts(id, userId);
                                    foreach (System.Data.DataRow dr in dsGetPickupAndDropoffCounts.Tables["table"].Rows)
                                    {
                                        PartysCounts _data = new PartysCounts();
                                        _data.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"].ToString() + ")";
                                        _data.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                                        _data.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                                        _datacount.Add(_data);
                                    }
                                    _datalocation.PickupAndDropoffCounts = _datacount;
                                    _datalocation.PartyAllcounts = _numberOfLocfrom + "(" + (_totalSize.ToString() == "" ? "0" : _totalSize) + ")";
                                    _objPartiesResult.data = _datalocation;

                                }
                            }
                            else
                            {
                                // Null view, or no rows left after filtering in the time branch.
                                // PartyAllcounts is built from the untouched totals.
                                _objPartiesResult.ResposeCode = "117";
                                _objPartiesResult.Description = "No completed party(s)";
                                PartyAddress _datalocation = new PartyAddress();
                                List<PartyMessages> _msgdata = new List<PartyMessages>();
                                DataSet dsGetPartyMessages = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                                foreach (System.Data.DataRow dr in dsGetPartyMessages.Tables["table"].Rows)
                                {
                                    PartyMessages _data = new PartyMessages();
                                    _data.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                    _data.Message = dr["Message"].ToString();
                                    _data.Code = dr["Code"].ToString();
                                    _data.MessageType = dr["MessageType"].ToString();
                                    _data.Status = dr["Status"].ToString();
                                    _data.ButtonText = dr["ButtonText"].ToString();
                                    _data.TypeId = dr["TypeId"].ToString();
                                    _msgdata.Add(_data);
                                }
                                _datalocation.PartyMessageslist = _msgdata;

                                DataSet dsGetPickupAndDropoffCounts = dal.GetPickupAndDropoffCounts(id, userId);
                                foreach (System.Data.DataRow dr in dsGetPickupAndDropoffCounts.Tables["table"].Rows)
                                {
                                    PartysCounts _data = new PartysCounts();
                                    _data.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"].ToString() + ")";
                                    _data.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                                    _data.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                                    _datacount.Add(_data);
                                }
                                _datalocation.PickupAndDropoffCounts = _datacount;
                                _datalocation.PartyAllcounts = _numberOfLocfrom + "(" + (_totalSize.ToString() == "" ? "0" : _totalSize) + ")";
                                _objPartiesResult.data = _datalocation;
                            }

                        }
                        else
                        {
                            // The pickup query succeeded but returned no rows for this day.
                            // Messages and counts are still loaded before the not-found code is
                            // returned.
                            _objPartiesResult.ResposeCode = "117";
                            _objPartiesResult.Description = "No completed party(s)";

                            PartyAddress _datalocation = new PartyAddress();
                            List<PartyMessages> _msgdata = new List<PartyMessages>();

                            DataSet dsGetPartyMessages = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                            foreach (System.Data.DataRow dr in dsGetPartyMessages.Tables["table"].Rows)
                            {
                                PartyMessages _data = new PartyMessages();
                                _data.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                _data.Message = dr["Message"].ToString();
                                _data.Code = dr["Code"].ToString();
                                _data.MessageType = dr["MessageType"].ToString();
                                _data.Status = dr["Status"].ToString();
                                _data.ButtonText = dr["ButtonText"].ToString();
                                _data.TypeId = dr["TypeId"].ToString();
                                _msgdata.Add(_data);
                            }
                            _datalocation.PartyMessageslist = _msgdata;
                            DataSet dsGetPickupAndDropoffCounts = dal.GetPickupAndDropoffCounts(id, userId);
                            foreach (System.Data.DataRow dr in dsGetPickupAndDropoffCounts.Tables["table"].Rows)
                            {
                                PartysCounts _data = new PartysCounts();
                                _data.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"].ToString() + ")";
                                _data.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                                _data.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                                _datacount.Add(_data);
                            }
                            _datalocation.PickupAndDropoffCounts = _datacount;
                            _datalocation.PartyAllcounts = _numberOfLocfrom + "(" + (_totalSize.ToString() == "" ? "0" : _totalSize) + ")";
                            _objPartiesResult.data = _datalocation;
                        }




                    }
                    else
                    {
                        // Passes the non-success status and its description through unchanged,
                        // with no data.
                        _objPartiesResult.ResposeCode = respcode_id1;
                        _objPartiesResult.Description = description_id1;
                    }
                }





                else
                {
                    // Every setting other than "bydriver" and "bytime" lands here, including null
                    // and mixed-case spellings, and groups by LocFromTo.
                    if (respcode_id1 == "1")
                    {
                        if (_dataResult.Tables[0].Rows.Count > 0)
                        {
                            DataSet dsGetCompanymaster = dal.GetCompanymaster(id);
                            DataTable dt = new DataTable();
                            dt = dsGetCompanymaster.Tables[0];

                            // The first company row must contain a GMapSetting column. A missing
                            // column makes the DataRow indexer throw ArgumentException into the
                            // catch.
                            var mapSetting = dt.Rows[0]["GMapSetting"];

                            var dataView = _dataResult.Tables[0].DefaultView;
                            if (dataView != null)
                                dataView.RowFilter = "Status=6";

                            // Assigned party default view filter codio

                            if (!_seeAssigned && !_seeUnassigned && !_seeOthers)
                            {
                                dataView = null;
                            }
                            else if (!_seeAssigned && !_seeUnassigned && _seeOthers)//allowed assigned party only
                            {
                                dataView.RowFilter = "DriverId_Fk<>" + userId + " and DriverId_Fk<>-1";

                            }
                            else if (!_seeAssigned && _seeUnassigned && !_seeOthers)//allowed unassigned party only
                            {
                                dataView.RowFilter = "DriverId_Fk=-1";
                            }
                            else if (!_seeAssigned && _seeUnassigned && _seeOthers)//allowed unassigned party & others only
                            {

                                dataView.RowFilter = "DriverId_Fk<>" + userId;

                            }

                            else if (_seeAssigned && !_seeUnassigned && !_seeOthers)//allowed my party only
                            {
                                dataView.RowFilter = "DriverId_Fk=" + userId;

                            }
                            else if (_seeAssigned && !_seeUnassigned && _seeOthers)//allowed my & others party only
                            {
                                dataView.RowFilter = "DriverId_Fk<>-1";

                            }
                            else if (_seeAssigned && _seeUnassigned && !_seeOthers)//allowed my & unassigned only
                            {
                                dataView.RowFilter = "DriverId_Fk=" + userId + " or DriverId_Fk=" + -1 + "";

                            }


                            if (dataView != null) dataView.RowFilter = AppendRowFilter(dataView.RowFilter, "Status=6");
                            if (dataView != null)
                            {
                                _dataResult2.Tables.Add(dataView.ToTable()); //add datatable to dataset
                            }




                            // Assigned party default view filter code

                            if (dataView != null && _dataResult2.Tables[0].Rows.Count > 0)
                            {
                                DataTable filteredTable = new DataTable();
                                filteredTable = _dataResult2.Tables[0];
                                // group by from-to location
                                var groupedParties = (from r in filteredTable.AsEnumerable()
                                                        group r by new
                                                        {
                                                            // Grouped by the LocFromTo cell as a whole. Two
                                                            // parties share a group only when that text matches
                                                            // exactly.
                                                            Column1 = r["LocFromTo"],

                                                        } into g
                                                        select g.OrderBy(r => r["Booking_Date"])).ToList();

                                if (groupedParties.Count > 0)
                                {
                                    _numberOfLocfrom = _dataResult2.Tables[0].Rows.Count;
                                    _totalSize = ((from k in filteredTable.AsEnumerable()
                                                           select k.Field<int>("Size"))).Sum().ToString();

                                    String respcode_id = _dataResult.Tables["Table1"].Rows[_vlaueCheck]["respcode"].ToString();
                                    String description_id = _dataResult.Tables["Table1"].Rows[_vlaueCheck]["description"].ToString();

                                    _objPartiesResult.ResposeCode = respcode_id;
                                    _objPartiesResult.Description = description_id;

                                    // The bucket keys are the distinct LocFromTo values, read with
                                    // Field<string> and sorted in string order.
                                    var _datalocationfrom = _dataResult2.Tables[0]
                                        .AsEnumerable().Select(dataRow => new
                                        {
                                            Name = dataRow.Field<string>("LocFromTo"),

                                        }).OrderBy(jj => jj.Name).Distinct().ToList();

                                    if (respcode_id == "1")
                                    {
                                        List<Parties> _datalist = new List<Parties>();
                                        PartyAddress _datalocation = new PartyAddress();
                                        List<PartyMessages> _msgdata = new List<PartyMessages>();


                                        foreach (var newgroup in groupedParties)
                                        {

                                            foreach (var newcol in ((IEnumerable<System.Data.DataRow>)newgroup).AsEnumerable())
                                            {
                                                /// Assigned PicupParty Values
                                                Parties _data = new Parties();

                                                List<IconList> _iconList = new List<IconList>();

                                                _data.Booking_Date = newcol["Booking_Date"].ToString();
                                                _data.FirstName = newcol["FirstName"].ToString();
                                                _data.LastName = newcol["LastName"].ToString();
                                                _data.PartyInfo = newcol["PartyInfo"].ToString();
                                                _data.Code = newcol["Code"].ToString();
                                                _data.CommonId = newcol["CommonId"].ToString();
                                                _data.DriverName = newcol["DriverName"].ToString();
                                                _data.LOC = newcol["LOC"].ToString();
                                                // Here CommonKeyDriver takes DriverName and
                                                // CommonKeyTime takes ReserveTime. LocFromTo, the
                                                // grouping key of this branch, is left out of the
                                                // pair.
                                                _data.CommonKeyDriver = newcol["DriverName"].ToString();
                                                _data.CommonKeyTime = newcol["ReserveTime"].ToString();
                                                _data.PhoneNumber = newcol["PhoneNumber"].ToString();
                                                _data.PartyType = newcol["PartyType"].ToString();
                                                _data.RecordType = newcol["RecordType"].ToString();
                                                _data.LocTo = newcol["LocTo"].ToString();
                                                _data.LocFrom = newcol["LocFrom"].ToString();
                                                _data.LocFromTo = newcol["LocFromTo"].ToString();
                                                _data.FromLocationAddress = newcol["FromLocationAddress"].ToString();
                                                _data.ToLocationAddress = newcol["ToLocationAddress"].ToString();
                                                _data.ReserveTime = newcol["ReserveTime"].ToString();
                                                _data.TripCharge = Convert.ToDouble(newcol["TotalCharge"]);
                                                _data.Tax = Convert.ToDouble(newcol["Tax"]);
                                                _data.ServiceFee = Convert.ToDouble(newcol["ServiceFee"]);
                                                _data.Gratuiaty = Convert.ToDouble(newcol["Gratuiaty"]);
                                                _data.AddlGratuiaty = Convert.ToDouble(newcol["AddlGratuiaty"]);
                                                _data.TotalCharge = Convert.ToDouble(newcol["TotalCharge"]);
                                                _data.TotalChargeWithOutAddlGratuity = (Convert.ToDouble(newcol["TotalCharge"]) - Convert.ToDouble(newcol["AddlGratuiaty"]));
                                                _data.Status = Convert.ToInt32(newcol["Status"].ToString());
                                                _data.Wait = Convert.ToInt32(newcol["Wait"].ToString() == "" ? "0" : newcol["Wait"].ToString());
                                                _data.WaitingColor = Getwaitingcolor(Convert.ToInt32(newcol["Wait"].ToString() == "" ? "0" : newcol["Wait"].ToString()), Convert.ToInt32(newcol["PartyTypeId_Fk"]), Convert.ToInt32(newcol["QuotedWait"].ToString() == "" ? "0" : newcol["QuotedWait"].ToString()), Convert.ToInt32(newcol["TimeWarn"]));
                                                _data.WaitHours = GetMintsToHours(newcol["Wait"].ToString() == "" ? "0" : newcol["Wait"].ToString());
                                                _data.Direction = newcol["Direction"].ToString();
                                                _data.DriverId = Convert.ToInt32(newcol["DriverId_Fk"]);
                                                _data.DriverStatus = Convert.ToInt32(newcol["DriverStatus"].ToString() == "" ? "0" : newcol["DriverStatus"].ToString());
                                                _data.PartyId = Convert.ToInt32(newcol["PartyId_Pk"]);
                                                _data.PaymentOption = Convert.ToInt32(newcol["PaymentOption"]);
                                                _data.Size = Convert.ToInt32(newcol["Size"]);
                                                _data.ChildCount = Convert.ToInt32(newcol["ChildCount"]);
                                                _data.AdultCount = Convert.ToInt32(newcol["AdultCount"]);
                                                _data.DriverPhone = newcol["DriverPhone"].ToString();
                                                _data.Res_Hours = newcol["Res_Hours"].ToString();
                                                _data.Res_Minutes = newcol["Res_Minutes"].ToString();
                                                _data.SMSProvider = newcol["SMSProvider"].ToString();
                                                _data.PaymentName = newcol["Name"].ToString();
                                                _data.RoomNumber = newcol["RoomNumber"].ToString();
                                                _data.Notes = newcol["Notes"].ToString();
                                                _data.ExternalNotes = newcol["ExternalNotes"].ToString();
                                                _data.PartyTypeId = Convert.ToInt32(newcol["PartyTypeId_Fk"]);
                                                _data.AlternatePhone = newcol["AlternatePhone"].ToString();
                                                _data.PickedupTime = newcol["PickedupTime"].ToString();
                                                _data.Reserve_day_format = newcol["Reserve_day_format"].ToString();
                                                _data.FlightNUmber = newcol["FlightNUmber"].ToString() == "No FlightNumber" ? "" : newcol["FlightNUmber"].ToString();
                                                _data.Email = newcol["Email"].ToString();
                                                _data.navurl = newcol["navurl"].ToString();
                                                _data.navurl2 = newcol["navurl2"].ToString();
                                                _data.FlightNumberDeparture = newcol["FlightNumberDeparture"].ToString() == "No FlightNumber" ? "" : newcol["FlightNumberDeparture"].ToString();

                                                if (_data.FlightNUmber != "")
                                                {
                                                    _data.PickupAirlineUrl = FlightTrackingUrl + _data.navurl + "/" + _data.FlightNUmber + "?year=" + Convert.ToDateTime(_data.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(_data.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(_data.Booking_Date).ToString("dd");
                                                }
                                                else
                                                {
                                                    _data.PickupAirlineUrl = "";
                                                }
                                                if (_data.FlightNumberDeparture != "")
                                                {
                                                    _data.DropoffAirlineUrl = FlightTrackingUrl + _data.navurl2 + "/" + _data.FlightNumberDeparture + "?year=" + Convert.ToDateTime(_data.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(_data.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(_data.Booking_Date).ToString("dd");
                                                }
                                                else
                                                {
                                                    _data.DropoffAirlineUrl = "";
                                                }

                                                _data.FromLocLat = newcol["FromLocLat"].ToString();
                                                _data.FromLocLong = newcol["FromLocLong"].ToString();
                                                _data.ToLocLat = newcol["ToLocLat"].ToString();
                                                _data.ToLocLong = newcol["ToLocLong"].ToString();
                                                _data.ToLocName = newcol["ToLocName"].ToString();
                                                _data.FromLocName = newcol["FromLocName"].ToString();
                                                _data.FromLocPhone = newcol["FromLocPhone"].ToString();
                                                _data.ToLocPhone = newcol["ToLocPhone"].ToString();
                                                _data.FromLocUrl = newcol["FromLocUrl"].ToString();
                                                _data.ToLocUrl = newcol["ToLocUrl"].ToString();
                                                _data.FromPickupNote = newcol["FromPickupNote"].ToString();
                                                _data.FromDropOffNote = newcol["FromDropOffNote"].ToString();
                                                _data.ToPickupNote = newcol["ToPickupNote"].ToString();
                                                _data.ToDropOffNote = newcol["ToDropOffNote"].ToString();
                                                _data.CreatedBy = newcol["CreatedBy"].ToString();
                                                _data.VIP = newcol["VIP"].ToString();
                                                _data.WheelChair = newcol["WheelChair"].ToString();
                                                _data.BabySeat = newcol["BabySeat"].ToString();
                                                _data.Pet = newcol["Pet"].ToString();
                                                _data.ParkingType = Convert.ToBoolean(newcol["ParkingType"].ToString() == "" ? 0 : 1);
                                                _data.ParkingTypeName = newcol["ParkingType"].ToString();


                                                //code to get icon list image path
                                                String _webpath = WebConfigurationManager.AppSettings["IconListPath"];
                                                // The icon lookup and the IconListPath prefix work
                                                // as in the other branches, with one call per party
                                                // row.
                                                DataSet dsPartyIconLost = dal.GetPartyIconList(Convert.ToInt32(newcol["PartyId_Pk"]));

                                                if (dsPartyIconLost.Tables[0].Rows.Count > 0)
                                                {
                                                    foreach (System.Data.DataRow dr in dsPartyIconLost.Tables[0].Rows)
                                                    {
                                                        IconList _data1 = new IconList();
                                                        _data1.IconList_PK = Convert.ToInt32(dr["IconList_PK"].ToString());
                                                        _data1.IconName = dr["Name"].ToString();
                                                        _data1.Image = _webpath + dr["Image"].ToString();
                                                        _iconList.Add(_data1);
                                                        _data.IconList = _iconList;
                                                    }
                                                }
                                                /// ending of  icon Vehicle Icon ///
                                                _data.PartySMS = Convert.ToBoolean(newcol["PartySMS"]);
                                                _datalist.Add(_data);

                                                /// For location
                                                List<Parties> _datalocalsearch = new List<Parties>();
                                                List<LocationFrom> _datalocationfromlist = new List<LocationFrom>();
                                                String _searchstringdummy = string.Empty;


                                                foreach (var newgrouplocfrom in _datalocationfrom)
                                                {
                                                    LocationFrom datalocation = new LocationFrom();
                                                    datalocation.LocFromTo = newgrouplocfrom.Name;

                                                    // Parties are matched on LocFromTo, so each
                                                    // LocationFrom lists the parties whose from-to text
                                                    // equals its key, in the order they were converted.
                                                    _datalocalsearch =

                                                                       _datalist.Where(j => j.LocFromTo == datalocation.LocFromTo
                                                                                       ).ToList();
                                                    _numberOfCounts = _datalocalsearch.Count();

                                                    _totalCount = (from k in _datalocalsearch
                                                                   select k.Size).Sum().ToString();


                                                    datalocation.PartiesList = _datalocalsearch;

                                                    _datalocationfromlist.Add(datalocation);
                                                }
                                                _datalocation.LocFromTo = _datalocationfromlist;
                                            }
                                        }
                                        // Button messages are loaded after all buckets are final.
                                        // The same literal arguments are used here as in the
                                        // empty-result paths.
                                        DataSet dsGetPartyMessages = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                                        foreach (System.Data.DataRow dr in dsGetPartyMessages.Tables["table"].Rows)
                                        {
                                            PartyMessages _data = new PartyMessages();
                                            _data.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                            _data.Message = dr["Message"].ToString();
                                            _data.Code = dr["Code"].ToString();
                                            _data.MessageType = dr["MessageType"].ToString();
                                            _data.Status = dr["Status"].ToString();
                                            _data.ButtonText = dr["ButtonText"].ToString();
                                            _data.TypeId = dr["TypeId"].ToString();
                                            _msgdata.Add(_data);
                                        }
                                        _datalocation.PartyMessageslist = _msgdata;
                                        DataSet dsGetPickupAndDropoffCounts = dal.GetPickupAndDropoffCounts(id, userId);
                                        foreach (System.Data.DataRow dr in dsGetPickupAndDropoffCounts.Tables["table"].Rows)
                                        {
                                            PartysCounts _data = new PartysCounts();
                                            _data.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"].ToString() + ")";
                                            _data.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                                            _data.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                                            _datacount.Add(_data);
                                        }
                                        _datalocation.PickupAndDropoffCounts = _datacount;
                                        // Totals from the filtered copy, for example "5(12)" for
                                        // five rows with a combined size of 12. data is set right
                                        // after.
                                        _datalocation.PartyAllcounts = _numberOfLocfrom + "(" + _totalSize + ")";
                                        _objPartiesResult.data = _datalocation;
                                    }
                                }
                                else
                                {
                                    // Grouping found no groups in the LocFromTo branch. The
                                    // not-found code is returned with messages and counts.
                                    _objPartiesResult.ResposeCode = "117";
                                    _objPartiesResult.Description = "No completed party(s)";

                                    PartyAddress _datalocation = new PartyAddress();
                                    List<PartyMessages> _msgdata = new List<PartyMessages>();

                                    DataSet dsGetPartyMessages = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                                    foreach (System.Data.DataRow dr in dsGetPartyMessages.Tables["table"].Rows)
                                    {
                                        PartyMessages _data = new PartyMessages();
                                        _data.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                        _data.Message = dr["Message"].ToString();
                                        _data.Code = dr["Code"].ToString();
                                        _data.MessageType = dr["MessageType"].ToString();
                                        _data.Status = dr["Status"].ToString();
                                        _data.ButtonText = dr["ButtonText"].ToString();
                                        _data.TypeId = dr["TypeId"].ToString();
                                        _msgdata.Add(_data);
                                    }
                                    _datalocation.PartyMessageslist = _msgdata;

                                    DataSet dsGetPickupAndDropoffCounts = dal.GetPickupAndDropoffCounts(id, userId);
                                    foreach (System.Data.DataRow dr in dsGetPickupAndDropoffCounts.Tables["table"].Rows)
                                    {
                                        PartysCounts _data = new PartysCounts();
                                        _data.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"].ToString() + ")";
                                        _data.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                                        _data.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                                        _datacount.Add(_data);
                                    }
                                    _datalocation.PickupAndDropoffCounts = _datacount;
                                    _datalocation.PartyAllcounts = _numberOfLocfrom + "(" + (_totalSize.ToString() == "" ? "0" : _totalSize) + ")";
                                    _objPartiesResult.data = _datalocation;

                                }
                            }
                            else
                            {
                                // No view or no filtered rows in the LocFromTo branch.
                                // _numberOfLocfrom is still 0 when PartyAllcounts is formatted.
                                _objPartiesResult.ResposeCode = "117";
                                _objPartiesResult.Description = "No completed party(s)";

                                PartyAddress _datalocation = new PartyAddress();
                                List<PartyMessages> _msgdata = new List<PartyMessages>();

                                DataSet dsGetPartyMessages = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                                foreach (System.Data.DataRow dr in dsGetPartyMessages.Tables["table"].Rows)
                                {
                                    PartyMessages _data = new PartyMessages();
                                    _data.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                    _data.Message = dr["Message"].ToString();
                                    _data.Code = dr["Code"].ToString();
                                    _data.MessageType = dr["MessageType"].ToString();
                                    _data.Status = dr["Status"].ToString();
                                    _data.ButtonText = dr["ButtonText"].ToString();
                                    _data.TypeId = dr["TypeId"].ToString();
                                    _msgdata.Add(_data);
                                }
                                _datalocation.PartyMessageslist = _msgdata;

                                DataSet dsGetPickupAndDropoffCounts = dal.GetPickupAndDropoffCounts(id, userId);
                                foreach (System.Data.DataRow dr in dsGetPickupAndDropoffCounts.Tables["table"].Rows)
                                {
                                    PartysCounts _data = new PartysCounts();
                                    _data.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"].ToString() + ")";
                                    _data.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                                    _data.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                                    _datacount.Add(_data);
                                }
                                _datalocation.PickupAndDropoffCounts = _datacount;
                                _datalocation.PartyAllcounts = _numberOfLocfrom + "(" + (_totalSize.ToString() == "" ? "0" : _totalSize) + ")";
                                _objPartiesResult.data = _datalocation;
                            }

                        }
                        else
                        {
                            // The query reported success with an empty party table. Messages and
                            // counts are loaded as on every other not-found path.
                            _objPartiesResult.ResposeCode = "117";
                            _objPartiesResult.Description = "No completed party(s)";

                            PartyAddress _datalocation = new PartyAddress();
                            List<PartyMessages> _msgdata = new List<PartyMessages>();

                            DataSet dsGetPartyMessages = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                            foreach (System.Data.DataRow dr in dsGetPartyMessages.Tables["table"].Rows)
                            {
                                PartyMessages _data = new PartyMessages();
                                _data.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                _data.Message = dr["Message"].ToString();
                                _data.Code = dr["Code"].ToString();
                                _data.MessageType = dr["MessageType"].ToString();
                                _data.Status = dr["Status"].ToString();
                                _data.ButtonText = dr["ButtonText"].ToString();
                                _data.TypeId = dr["TypeId"].ToString();
                                _msgdata.Add(_data);
                            }
                            _datalocation.PartyMessageslist = _msgdata;
                            DataSet dsGetPickupAndDropoffCounts = dal.GetPickupAndDropoffCounts(id, userId);
                            foreach (System.Data.DataRow dr in dsGetPickupAndDropoffCounts.Tables["table"].Rows)
                            {
                                PartysCounts _data = new PartysCounts();
                                _data.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"].ToString() + ")";
                                _data.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                                _data.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                                _datacount.Add(_data);
                            }
                            _datalocation.PickupAndDropoffCounts = _datacount;
                            _datalocation.PartyAllcounts = _numberOfLocfrom + "(" + (_totalSize.ToString() == "" ? "0" : _totalSize) + ")";
                            _objPartiesResult.data = _datalocation;
                        }

                    }
                    else
                    {
                        // Passes the non-success status from the pickup query through unchanged,
                        // leaving data unset.
                        _objPartiesResult.ResposeCode = respcode_id1;
                        _objPartiesResult.Description = description_id1;
                    }
                }

            }


            catch (Exception ex)
            {
                // ExceptionBAL.Exception receives the exception together with the method name and
                // the ToString text captured at the start of the method.
                ExceptionBAL.Exception(ex, MethodName, Parameters);
                // Helper.ErrorXml is given the exception message and the same parameter text. Its
                // output is stored in _errorMessage, and the result object is not changed by the
                // catch.
                _errorMessage = DalsaNo.Helper.ErrorXml(ex.Message, Parameters);
            }
            // Every path, the catch included, returns this same object. Callers tell the outcomes
            // apart by ResposeCode: "1" with data, "117" with messages and counts but no parties,
            // any other pickup status with only its description, or whatever had been set when an
            // exception interrupted the build.
            return _objPartiesResult;
        }

    }

}

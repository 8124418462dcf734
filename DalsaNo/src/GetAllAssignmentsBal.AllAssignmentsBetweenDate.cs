/*
 * Builds the assignment list shown to one user of a company between two dates. The list is
 * narrowed by the user's view rules and an optional from/to location match, then grouped by route,
 * by reserve time or by driver. AllAssignmentsBetweenDate first loads the rule flags into instance
 * fields and fetches the assignment rows. It then narrows those rows through a DataView whose
 * RowFilter is composed by AppendRowFilter from location text escaped by EscapeRowFilterValue, and
 * copies the surviving rows into a new table. Each copied row becomes a Parties object, the
 * parties are bucketed into LocationFrom groups with "count(size sum)" headers, and button
 * messages and pickup/drop-off totals are attached. Any exception is logged, and the result built
 * so far is returned.
 */
using ShuttleQDAL;
using ShuttleQEntities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Web.Configuration;

namespace DalsaNo
{
    public partial class GetAllAssignmentsBal
    {

        /// <summary>
        /// Returns a PartiesResult whose ResposeCode and Description come from the status row of
        /// the query, or "117" with "No assignments found" when filtering leaves nothing.
        /// FilterType picks the grouping: "FT" groups by LocFromTo, "T" by ReserveTime and "D" by
        /// DriverName. Any other FilterType leaves the result as it was constructed. FromId and
        /// ToId are matched as substrings of LocFrom and LocTo, and an empty string means no
        /// restriction. companyId and userId must parse as integers, because Convert.ToInt32 on
        /// them throws and sends control to the catch block.
        /// </summary>
        public PartiesResult AllAssignmentsBetweenDate(string fromDate, string toDate, string FilterType, string FromId, string ToId, string companyId, string userId, string type, string deviceType, string filterQry, string key)
        {
            // methodName and transXml are the context handed to ExceptionBAL and Helper.ErrorXml
            // in the catch block; transXml holds the text returned by this object's ToString.
            string methodName = MethodBase.GetCurrentMethod().Name.Trim();
            string transXml = this.ToString();
            string sRequestXML = this.ToString();
            string sResponseXML = this.ToString();
            string errorxml = string.Empty;

            // countGroup and allSum feed PartyAllcounts as "count(sum)". They stay 0 and empty on
            // the no-match paths, which is why those paths substitute "0" for an empty allSum.
            // countOnlyGroup and onlySum are overwritten for each group header in turn.
            int countGroup = 0;
            int countOnlyGroup = 0;
            string onlySum = string.Empty;
            string allSum = string.Empty;
            // Each DataSet starts empty. dsGetAssignmentPatitalGroup serves twice: first it holds
            // the filtered copy of the assignments, and later it holds the pickup/drop-off counts.
            DataSet dsGetAssignment = new DataSet();
            DataSet dsGetAssignmentPatitalGroup = new DataSet();
            DataSet dsGetCompanyMaster = new DataSet();
            DataSet dsGetUserRuleAccess = new DataSet();
            DataSet dsPartyMessages = new DataSet();

            // listPartyCounts is declared once for the whole call. At most one of the branches
            // below fills it from the count query and attaches it to the response.
            List<PartysCounts> listPartyCounts = new List<PartysCounts>();
            // rowIndex stays 0, so every read of Table1 in this method takes that table's first
            // row for respcode and description.
            int rowIndex = 0;
            PartiesResult responseBal = new PartiesResult();
            // Location text is escaped once here so that quotes, brackets, * and % in FromId or
            // ToId are matched literally in every LIKE condition built below. For example, FromId
            // "ab'c*" becomes "ab''c[*]" in the filter text.
            string fromFilter = EscapeRowFilterValue(FromId);
            string toFilter = EscapeRowFilterValue(ToId);
            try
            {
                // Rule rows set the permission flags held in instance fields. A flag whose rule id
                // does not appear in the result keeps whatever value it already had, because
                // nothing in this method resets it. Convert.ToInt32(userId) runs before any filter
                // text is built, so a non-numeric userId fails here and never reaches the
                // RowFilter strings that splice userId in as text.
                dsGetUserRuleAccess = Userdal.GetUserRuleAccess(Convert.ToInt32(userId));
                // Only a null DataSet skips the loop. A DataSet with no tables would throw on
                // Tables[0] and land in the catch block.
                if (dsGetUserRuleAccess != null)
                {
                    foreach (DataRow dr in dsGetUserRuleAccess.Tables[0].Rows)
                    {
                        // Each row is compared with the UserRules values in turn, and a row with
                        // any other rule id changes nothing. If the same rule id appears twice,
                        // the Access value of the later row wins.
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
                            // Only the three see flags shape the row filter in this method. The
                            // direct drop-off, remove and edit flags are only stored on the
                            // instance here.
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



                // Pipe characters in both date strings are turned into spaces before the query
                // runs. The returned DataSet holds the assignment rows in Tables[0] and a status
                // row in the table named Table1.
                dsGetAssignment = dal.AllAssignmentsBetweenDate(fromDate.Replace('|', ' '), toDate.Replace('|', ' '), Convert.ToInt32(companyId), type, filterQry, key);
                // The status row is read before any branching. If Table1 is missing or has no
                // rows, this throws, and the catch block returns the PartiesResult as it was
                // constructed.
                string table1respcode = dsGetAssignment.Tables["Table1"].Rows[rowIndex]["respcode"].ToString();
                string table1description = dsGetAssignment.Tables["Table1"].Rows[rowIndex]["description"].ToString();

                // Only respcode "1" goes on to filtering and grouping. Any other code is copied
                // straight into the response, together with its description, at the end of the
                // method.
                if (table1respcode == "1")
                {
                    // The company master row is loaded and its GMapSetting value is read. A
                    // company with no master row throws on Rows[0] and aborts the request through
                    // the catch block.
                    dsGetCompanyMaster = dal.GetCompanymaster(Convert.ToInt32(companyId));
                    DataTable dtcu = new DataTable();
                    dtcu = dsGetCompanyMaster.Tables[0];
                    object mapkey = dtcu.Rows[0]["GMapSetting"];
                    // The three FilterType branches share the same permission and location
                    // filtering and differ mainly in the grouping key: LocFromTo here, ReserveTime
                    // for "T" and DriverName for "D". This branch alone fills party.Counts with
                    // the count and size total of the group.
                    if (FilterType == "FT")
                    {
                        
                        // An empty assignment table skips to the "117" response near the end of
                        // this branch, which still carries button messages and pickup/drop-off
                        // counts.
                        if (dsGetAssignment.Tables[0].Rows.Count > 0)
                        {
                            // DefaultView is the table's own view, so RowFilter and Sort set here
                            // act on dsGetAssignment.Tables[0] itself. The rows that pass the
                            // filter are copied out with ToTable before any further use.
                            DataView dataView = dsGetAssignment.Tables[0].DefaultView;
                            // FromId and ToId select one of three location conditions. When both
                            // are empty, RowFilter keeps its default empty value, so placeFilter
                            // becomes "" and no location condition is joined on later.
                            if (FromId != "" && ToId != "")
                            {
                                // Each filter branch sets RowFilter directly. The
                                // driver-permission block below assigns RowFilter too, so this
                                // location filter is kept aside and joined back on after it.
                                dataView.RowFilter = "[LocFrom] LIKE '%" + fromFilter + "%' and [LocTo] LIKE '%" + toFilter + "%'";
                            }
                            else if (FromId != "" && ToId == "")
                            {
                                dataView.RowFilter = "[LocFrom] LIKE '%" + fromFilter + "%'";
                            }
                            else if (FromId == "" && ToId != "")
                            {
                                dataView.RowFilter = "[LocTo] LIKE '%" + toFilter + "%'";
                            }
                            // placeFilter captures the location condition before the permission
                            // block overwrites RowFilter. For example, FromId "ab" with an empty
                            // ToId gives "[LocFrom] LIKE '%ab%'", which is restored after the
                            // driver condition is set.
                            string placeFilter = dataView.RowFilter;

                            // The permission flags select one driver condition on DriverId_Fk,
                            // with userId spliced in as text. If all three flags are false,
                            // dataView becomes null, and that later routes to the "117" response.
                            // If all three are true, no branch matches, so RowFilter keeps only
                            // the location condition and rows of every driver stay visible. The
                            // condition used for seeUnassigned alone is DriverId_Fk=-1.
                            if (dataView != null)
                                if (!_seeAssigned && !_seeUnassigned && !_seeOthers)//All are false
                                {
                                    // The null checks below test for this null dataView, so
                                    // nulling the variable is what hides every row. The table's
                                    // DefaultView itself still carries the location filter.
                                    dataView = null;
                                }
                                else if (!_seeAssigned && !_seeUnassigned && _seeOthers)//seeOthers is true;
                                {
                                    // With userId "7", the rows that remain are those whose
                                    // DriverId_Fk is neither 7 nor -1.
                                    dataView.RowFilter = "DriverId_Fk<>" + userId + " and DriverId_Fk<>-1";
                                }
                                else if (!_seeAssigned && _seeUnassigned && !_seeOthers)//seeUnassigned is true
                                {
                                    dataView.RowFilter = "DriverId_Fk=-1";
                                }
                                else if (!_seeAssigned && _seeUnassigned && _seeOthers)//seeUnassigned & seeOthers is true
                                {
                                    // With userId "7", this keeps every row not assigned to 7,
                                    // including the rows at -1, because only the caller's own id
                                    // is excluded.
                                    dataView.RowFilter = "DriverId_Fk<>" + userId;
                                }
                                else if (_seeAssigned && !_seeUnassigned && !_seeOthers)//seeAssigned is true
                                {
                                    dataView.RowFilter = "DriverId_Fk=" + userId;
                                }
                                else if (_seeAssigned && !_seeUnassigned && _seeOthers)//seeAssigned is true;seeOthers true;
                                {
                                    dataView.RowFilter = "DriverId_Fk<>-1";
                                }
                                else if (_seeAssigned && _seeUnassigned && !_seeOthers)//seeAssigned,seeUnassigned true
                                {
                                    // This or condition is why AppendRowFilter wraps each side in
                                    // parentheses. Joined with a location condition, it becomes
                                    // "(DriverId_Fk=7 or DriverId_Fk=-1) and (...)", rather than
                                    // an and that binds only to the second comparison.
                                    dataView.RowFilter = "DriverId_Fk=" + userId + " or DriverId_Fk=" + "-1";
                                }
                            // The location condition is joined back only when one was set and the
                            // permission block replaced it. When all three flags are true,
                            // RowFilter still equals placeFilter, and this check stops the
                            // condition from being joined to itself. For example, "DriverId_Fk=7"
                            // plus "[LocFrom] LIKE '%ab%'" becomes "(DriverId_Fk=7) and ([LocFrom]
                            // LIKE '%ab%')".
                            if (dataView != null && placeFilter != "" && dataView.RowFilter != placeFilter) dataView.RowFilter = AppendRowFilter(dataView.RowFilter, placeFilter);
                            if (dataView != null)
                            {
                                // ToTable copies the rows that pass the filter into a new table,
                                // which becomes Tables[0] of the freshly created
                                // dsGetAssignmentPatitalGroup. Nothing is added when dataView is
                                // null.
                                dsGetAssignmentPatitalGroup.Tables.Add(dataView.ToTable());
                            }
                            // The null test on dataView must come first: when dataView is null no
                            // table was added, and Tables[0] would throw. A filter that matches no
                            // rows also falls through to the "117" path.
                            if (dataView != null && dsGetAssignmentPatitalGroup.Tables[0].Rows.Count > 0)
                            {
                                DataTable dt = new DataTable();
                                dt = dsGetAssignmentPatitalGroup.Tables[0];
                                // Rows are grouped by LocFromTo and each group is ordered by
                                // Booking_Date. GroupBy keeps the groups in the order their keys
                                // first appear, so parties enter partyList below one route after
                                // another.
                                List<IOrderedEnumerable<DataRow>> list = dt.AsEnumerable()
                                                                .GroupBy(r => new { Col1 = r["LocFromTo"] })
                                                                .Select(g => g.OrderBy(r => r["Booking_Date"])).ToList();
                                // countGroup is the number of filtered rows and allSum is the
                                // total of their Size values, shown later as "count(sum)"; three
                                // rows of size 2, 4 and 1 give "3(7)". Field<int> throws if Size
                                // is DBNull or not stored as an int, which sends control to the
                                // catch block.
                                countGroup = dsGetAssignmentPatitalGroup.Tables[0].Rows.Count;
                                allSum = dt.AsEnumerable().Sum(k => k.Field<int>("Size")).ToString();
                                // Response code and description are read again from the same
                                // Table1 cell that was checked before branching.
                                string Table1RespCode = dsGetAssignment.Tables["Table1"].Rows[rowIndex]["respcode"].ToString();
                                string Table1Description = dsGetAssignment.Tables["Table1"].Rows[rowIndex]["description"].ToString();
                                responseBal.ResposeCode = Table1RespCode;
                                responseBal.Description = Table1Description;
                                // distinctGroup lists each LocFromTo once, ordered by name, and
                                // sets the order of the LocationFrom groups in the response.
                                var distinctGroup = dsGetAssignmentPatitalGroup.Tables[0]
                                                                .AsEnumerable()
                                                                .Select(dataRow => new { Name = dataRow.Field<string>("LocFromTo") }).OrderBy(jj => jj.Name).Distinct().ToList();
                                if (Table1RespCode == "1")
                                {
                                    List<Parties> partyList = new List<Parties>();

                                    // One PartyAddress collects the grouped parties, the button
                                    // messages and the counts. It becomes responseBal.data only
                                    // after all three are filled.
                                    PartyAddress partyAddress = new PartyAddress();
                                    List<PartyMessages> partyMessageslist = new List<PartyMessages>();
                                    foreach (var item in list)
                                    {
                                        // sum and count describe the current LocFromTo group and
                                        // are copied into the Counts text of each party in that
                                        // group.
                                        int sum = item.AsEnumerable().Sum(r => r.Field<int>("Size"));
                                        int count = item.AsEnumerable().Count();
                                        foreach (DataRow row in item.AsEnumerable())
                                        {
                                            // A fresh Parties object and icon list are made for
                                            // each row, so no values carry over from one party to
                                            // the next.
                                            Parties party = new Parties();
                                            List<IconList> ListIconlist = new List<IconList>();

                                            // Most columns are copied as text with ToString, which
                                            // turns DBNull into an empty string. The numeric,
                                            // boolean and date conversions further down are the
                                            // steps that throw on missing or malformed values.
                                            party.Booking_Date = row["Booking_Date"].ToString();
                                            party.FirstName = row["FirstName"].ToString();
                                            party.LastName = row["LastName"].ToString();

                                            // Counts reads as ReserveTime, a space, then the party
                                            // count of the group with its Size total in
                                            // parentheses. For ReserveTime "10:30" in a group of
                                            // two parties sized 3 and 2, it is "10:30 2(5)". Every
                                            // party of a group shows the same count and total.
                                            party.Counts = row["ReserveTime"].ToString() + " " + count.ToString() + "(" + sum.ToString() + ")";
                                            party.PartyInfo = row["PartyInfo"].ToString();
                                            party.Code = row["Code"].ToString();
                                            party.CommonId = row["CommonId"].ToString();
                                            party.DriverName = row["DriverName"].ToString();
                                            party.LOC = row["LOC"].ToString();
                                            party.PhoneNumber = row["PhoneNumber"].ToString();
                                            party.PartyType = row["PartyType"].ToString();
                                            party.RecordType = row["RecordType"].ToString();
                                            party.LocTo = row["LocTo"].ToString();
                                            party.LocFrom = row["LocFrom"].ToString();
                                            party.LocFromTo = row["LocFromTo"].ToString();
                                            party.FromLocationAddress = row["FromLocationAddress"].ToString();
                                            party.ToLocationAddress = row["ToLocationAddress"].ToString();
                                            party.ReserveTime = row["ReserveTime"].ToString();
                                            // FromId and ToId are parsed from text, so an empty or
                                            // non-numeric value throws FormatException and aborts
                                            // the whole result through the catch block.
                                            party.FromId = Convert.ToInt32(row["FromId"].ToString());
                                            party.ToId = Convert.ToInt32(row["ToId"].ToString());
                                            // In this branch CommonKeyDriver holds DriverName and
                                            // CommonKeyTime holds ReserveTime. The "T" and "D"
                                            // branches fill these two keys from other columns.
                                            party.CommonKeyDriver = row["DriverName"].ToString();
                                            party.CommonKeyTime = row["ReserveTime"].ToString();
                                            party.TripCharge = Convert.ToDouble(row["TripCharge"]);
                                            party.Tax = Convert.ToDouble(row["Tax"]);
                                            party.ServiceFee = Convert.ToDouble(row["ServiceFee"]);
                                            party.Gratuiaty = Convert.ToDouble(row["Gratuiaty"]);
                                            party.AddlGratuiaty = Convert.ToDouble(row["AddlGratuiaty"]);
                                            party.TotalCharge = Convert.ToDouble(row["TotalCharge"]);

                                            // The total without additional gratuity is TotalCharge
                                            // minus AddlGratuiaty; 50.0 and 5.0 give 45.0.
                                            party.TotalChargeWithOutAddlGratuity = Convert.ToDouble(row["TotalCharge"]) - Convert.ToDouble(row["AddlGratuiaty"]);
                                            party.Status = Convert.ToInt32(row["Status"].ToString());
                                            party.Wait = Convert.ToInt32(row["Wait"]);
                                            // QuotedWait is passed as 0 when its text is empty,
                                            // since Convert.ToInt32 of an empty string throws.
                                            // Wait, PartyTypeId_Fk and TimeWarn are converted
                                            // without such a guard. Getwaitingcolor receives the
                                            // four integers, and its result is stored as
                                            // WaitingColor.
                                            party.WaitingColor = Getwaitingcolor(Convert.ToInt32(row["Wait"]), Convert.ToInt32(row["PartyTypeId_Fk"]), Convert.ToInt32(row["QuotedWait"].ToString() == "" ? "0" : row["QuotedWait"].ToString()), Convert.ToInt32(row["TimeWarn"]));
                                            party.WaitHours = GetMintsToHours(row["Wait"].ToString());
                                            party.Direction = row["Direction"].ToString();
                                            party.DriverId = Convert.ToInt32(row["DriverId_Fk"]);
                                            // An empty DriverStatus becomes 0, for the same reason
                                            // as QuotedWait above.
                                            party.DriverStatus = Convert.ToInt32(row["DriverStatus"].ToString() == "" ? "0" : row["DriverStatus"].ToString());
                                            party.PartyId = Convert.ToInt32(row["PartyId_Pk"]);
                                            // When the Status text is "4", PaymentOption is set to
                                            // 999 whatever the stored column holds. Otherwise the
                                            // PaymentOption column is parsed, and an empty value
                                            // there throws.
                                            party.PaymentOption = Convert.ToInt32(row["Status"].ToString() == "4" ? "999" : row["PaymentOption"].ToString());
                                            party.Size = Convert.ToInt32(row["Size"]);
                                            party.ChildCount = Convert.ToInt32(row["ChildCount"]);
                                            party.AdultCount = Convert.ToInt32(row["AdultCount"]);
                                            party.DriverPhone = row["DriverPhone"].ToString();
                                            party.Res_Hours = row["Res_Hours"].ToString();
                                            party.Res_Minutes = row["Res_Minutes"].ToString();
                                            party.SMSProvider = row["SMSProvider"].ToString();
                                            party.PaymentName = row["Name"].ToString();
                                            party.RoomNumber = row["RoomNumber"].ToString();
                                            party.Notes = row["Notes"].ToString();
                                            party.ExternalNotes = row["ExternalNotes"].ToString();
                                            party.PartyTypeId = Convert.ToInt32(row["PartyTypeId_Fk"]);
                                            party.AlternatePhone = row["AlternatePhone"].ToString();
                                            party.PickedupTime = row["PickedupTime"].ToString();
                                            party.Reserve_day_format = row["Reserve_day_format"].ToString();
                                            // The literal text "No FlightNumber" is turned into an
                                            // empty string. The link step below treats an empty
                                            // flight number as having no link.
                                            party.FlightNUmber = row["FlightNUmber"].ToString() == "No FlightNumber" ? "" : row["FlightNUmber"].ToString();
                                            party.Email = row["Email"].ToString();
                                            party.navurl = row["navurl"].ToString();
                                            party.navurl2 = row["navurl2"].ToString();
                                            party.FlightNumberDeparture = row["FlightNumberDeparture"].ToString() == "No FlightNumber" ? "" : row["FlightNumberDeparture"].ToString();

                                            ////FAFlightER Pick Up 
                                            if (party.FlightNUmber != "")
                                            {
                                                // The link is FlightTrackingUrl, the navurl segment,
                                                // a slash and the flight number, followed by year,
                                                // month and day of Booking_Date as four, two and two
                                                // digits in query parameters. Convert.ToDateTime
                                                // parses Booking_Date with the current culture, so
                                                // text it cannot parse throws and ends the whole
                                                // request in the catch block.
                                                party.PickupAirlineUrl = FlightTrackingUrl + party.navurl + "/" + party.FlightNUmber + "?year=" + Convert.ToDateTime(party.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(party.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(party.Booking_Date).ToString("dd");
                                            }
                                            else
                                            {
                                                party.PickupAirlineUrl = "";
                                            }
                                            //FAFlightER Drop Off
                                            if (party.FlightNumberDeparture != "")
                                            {
                                                // The drop-off link follows the same pattern with
                                                // navurl2 and the departure flight number, still
                                                // dated by Booking_Date.
                                                party.DropoffAirlineUrl = FlightTrackingUrl + party.navurl2 + "/" + party.FlightNumberDeparture + "?year=" + Convert.ToDateTime(party.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(party.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(party.Booking_Date).ToString("dd");
                                            }
                                            else
                                            {
                                                party.DropoffAirlineUrl = "";
                                            }
                                            party.CreatedBy = row["CreatedBy"].ToString();
                                            party.VIP = row["VIP"].ToString();
                                            party.WheelChair = row["WheelChair"].ToString();
                                            party.BabySeat = row["BabySeat"].ToString();
                                            party.Pet = row["Pet"].ToString();
                                            // ParkingType is true whenever the column text is
                                            // non-empty, whatever that text says. The raw text is
                                            // kept separately in ParkingTypeName.
                                            party.ParkingType = Convert.ToBoolean(row["ParkingType"].ToString() == "" ? 0 : 1);
                                            party.FromLocLat = row["FromLocLat"].ToString();
                                            party.FromLocLong = row["FromLocLong"].ToString();
                                            party.ToLocLat = row["ToLocLat"].ToString();
                                            party.ToLocLong = row["ToLocLong"].ToString();
                                            party.ToLocName = row["ToLocName"].ToString();
                                            party.FromLocName = row["FromLocName"].ToString();
                                            party.FromLocPhone = row["FromLocPhone"].ToString();
                                            party.ToLocPhone = row["ToLocPhone"].ToString();
                                            party.FromLocUrl = row["FromLocUrl"].ToString();
                                            party.ToLocUrl = row["ToLocUrl"].ToString();
                                            party.FromPickupNote = row["FromPickupNote"].ToString();
                                            party.FromDropOffNote = row["FromDropOffNote"].ToString();
                                            party.ToPickupNote = row["ToPickupNote"].ToString();
                                            party.ToDropOffNote = row["ToDropOffNote"].ToString();
                                            party.ParkingTypeName = row["ParkingType"].ToString();

                                            // The icon base path is read from the application
                                            // settings and prefixed to the Image value of each
                                            // icon. When the setting is absent it is null and
                                            // concatenates as empty text.
                                            string iconlist = WebConfigurationManager.AppSettings["IconListPath"];

                                            // Icons come from a separate query for each party, so
                                            // the number of database calls grows with the number
                                            // of filtered rows.
                                            DataSet dsGetIconList = dal.GetPartyIconList(Convert.ToInt32(row["PartyId_Pk"]));

                                            // party.IconList is assigned only when at least one
                                            // icon row exists. For a party without icons, this
                                            // step leaves the property untouched.
                                            if (dsGetIconList.Tables[0].Rows.Count > 0)
                                            {
                                                foreach (DataRow dr in dsGetIconList.Tables[0].Rows)
                                                {
                                                    IconList Iconlistconvert = new IconList();

                                                    Iconlistconvert.IconList_PK = Convert.ToInt32(dr["IconList_PK"].ToString());
                                                    Iconlistconvert.IconName = dr["Name"].ToString();
                                                    Iconlistconvert.Image = iconlist + dr["Image"].ToString();
                                                    ListIconlist.Add(Iconlistconvert);
                                                    // The same ListIconlist instance is assigned on
                                                    // every pass, so after the loop IconList holds all
                                                    // icon rows for the party.
                                                    party.IconList = ListIconlist;

                                                }
                                            }
                                            // PartySMS is converted from the raw column value, and
                                            // a DBNull there throws InvalidCastException.
                                            party.PartySMS = Convert.ToBoolean(row["PartySMS"]);
                                            // The party is added before the regrouping below, so
                                            // the group it belongs to already includes it on this
                                            // pass.
                                            partyList.Add(party);
                                            // After each party is added, the grouped view is
                                            // rebuilt from everything in partyList so far and
                                            // replaces partyAddress.LocFromTo, so the pass for the
                                            // last row leaves the final grouping. With rows for
                                            // routes A, A and B, the first pass gives A one party
                                            // and B none, and the last pass gives A two and B one.
                                            // Every name in distinctGroup gets an entry, even
                                            // while its parties are not yet added.
                                            List<Parties> gridDataList = new List<Parties>();
                                            List<LocationFrom> listLocation = new List<LocationFrom>();
                                            string groupText = string.Empty;
                                            foreach (var distinct in distinctGroup)
                                            {
                                                LocationFrom _datalocation = new LocationFrom();
                                                _datalocation.LocFromTo = distinct.Name;
                                                gridDataList = partyList.Where(j => j.LocFromTo == _datalocation.LocFromTo).ToList();

                                                countOnlyGroup = gridDataList.Count();
                                                onlySum = gridDataList.Sum(kk => kk.Size).ToString();
                                                // The header is the group name, a space, then the
                                                // count with the Size total in parentheses. Two
                                                // parties sized 3 and 4 on route "X-Y" give "X-Y
                                                // 2(7)", and a group with no parties yet reads "X-Y
                                                // 0(0)".
                                                _datalocation.LocFromToheader = distinct.Name + " " + countOnlyGroup.ToString() + "(" + onlySum + ")";
                                                _datalocation.PartiesList = gridDataList;
                                                listLocation.Add(_datalocation);
                                            }
                                            partyAddress.LocFromTo = listLocation;
                                        }
                                    }

                                    // Button messages are fetched for the company with fixed
                                    // arguments and read from the table named "table". Each row
                                    // becomes one PartyMessages entry, with its columns copied as
                                    // text.
                                    dsPartyMessages = dal.GetPartyMessages(companyId.ToString(), "123456", "0", "BUTTON");
                                    foreach (DataRow dr in dsPartyMessages.Tables["table"].Rows)
                                    {
                                        PartyMessages partyMessages = new PartyMessages();
                                        partyMessages.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                        partyMessages.Message = dr["Message"].ToString();
                                        partyMessages.Code = dr["Code"].ToString();
                                        partyMessages.MessageType = dr["MessageType"].ToString();
                                        partyMessages.Status = dr["Status"].ToString();
                                        partyMessages.ButtonText = dr["ButtonText"].ToString();
                                        partyMessages.TypeId = dr["TypeId"].ToString();

                                        partyMessageslist.Add(partyMessages);
                                    }
                                    partyAddress.PartyMessageslist = partyMessageslist;


                                    // The count query reuses dsGetAssignmentPatitalGroup. The
                                    // filtered table has already been turned into parties, so
                                    // replacing the DataSet here changes nothing built so far.
                                    // Each figure is a count followed by a size in parentheses; a
                                    // count of 4 with size 9 gives "4(9)".
                                    dsGetAssignmentPatitalGroup = dal.GetPickupAndDropoffCounts(Convert.ToInt32(companyId), userId);
                                    foreach (DataRow dr in dsGetAssignmentPatitalGroup.Tables["table"].Rows)
                                    {
                                        PartysCounts partyCounts = new PartysCounts();
                                        partyCounts.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"].ToString() + ")";
                                        partyCounts.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                                        partyCounts.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                                        listPartyCounts.Add(partyCounts);
                                    }
                                    partyAddress.PickupAndDropoffCounts = listPartyCounts;
                                    // allSum is used unchanged here, because this path runs only
                                    // with at least one filtered row, so the sum text is never
                                    // empty.
                                    partyAddress.PartyAllcounts = countGroup.ToString() + "(" + allSum + ")";
                                    responseBal.data = partyAddress;
                                }
                            }
                            else
                            {
                                // Reached when all three permission flags are false or when the
                                // filters leave no rows. The response still gets button messages
                                // and pickup/drop-off counts, and PartyAllcounts shows "0(0)"
                                // because countGroup is 0 and the empty allSum is replaced by "0".
                                responseBal.ResposeCode = "117";
                                responseBal.Description = "No assignments found";
                                PartyAddress partyAddress = new PartyAddress();
                                List<PartyMessages> partyMessageslist = new List<PartyMessages>();
                                dsPartyMessages = dal.GetPartyMessages(companyId.ToString(), "123456", "0", "BUTTON");
                                foreach (DataRow dr in dsPartyMessages.Tables["table"].Rows)
                                {
                                    PartyMessages partyMessages = new PartyMessages();
                                    partyMessages.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                    partyMessages.Message = dr["Message"].ToString();
                                    partyMessages.Code = dr["Code"].ToString();
                                    partyMessages.MessageType = dr["MessageType"].ToString();
                                    partyMessages.Status = dr["Status"].ToString();
                                    partyMessages.ButtonText = dr["ButtonText"].ToString();
                                    partyMessages.TypeId = dr["TypeId"].ToString();

                                    partyMessageslist.Add(partyMessages);
                                }
                                partyAddress.PartyMessageslist = partyMessageslist;

                                dsGetAssignmentPatitalGroup = dal.GetPickupAndDropoffCounts(Convert.ToInt32(companyId), userId);
                                foreach (DataRow dr in dsGetAssignmentPatitalGroup.Tables["table"].Rows)
                                {
                                    PartysCounts partyCounts = new PartysCounts();
                                    partyCounts.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"].ToString() + ")";
                                    partyCounts.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                                    partyCounts.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                                    listPartyCounts.Add(partyCounts);
                                }
                                partyAddress.PickupAndDropoffCounts = listPartyCounts;
                                // countGroup is still 0 and allSum still empty on this path, so
                                // the text is always "0(0)".
                                partyAddress.PartyAllcounts = countGroup.ToString() + "(" + (allSum.ToString() == "" ? "0" : allSum) + ")";
                                responseBal.data = partyAddress;
                            }

                        }
                        else
                        {
                            // Reached when the query returned no assignment rows at all. It fills
                            // the same fields as the path above, without applying any filter.
                            responseBal.ResposeCode = "117";
                            responseBal.Description = "No assignments found";
                            PartyAddress partyAddress = new PartyAddress();
                            List<PartyMessages> partyMessageslist = new List<PartyMessages>();
                            // companyId is parsed and turned back into text before the message
                            // query, so "007" is passed as "7". A non-numeric value throws here
                            // and ends in the catch block.
                            dsPartyMessages = dal.GetPartyMessages(Convert.ToInt32(companyId).ToString(), "123456", "0", "BUTTON");
                            foreach (DataRow dr in dsPartyMessages.Tables["table"].Rows)
                            {
                                PartyMessages partyMessages = new PartyMessages();
                                partyMessages.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                partyMessages.Message = dr["Message"].ToString();
                                partyMessages.Code = dr["Code"].ToString();
                                partyMessages.MessageType = dr["MessageType"].ToString();
                                partyMessages.Status = dr["Status"].ToString();
                                partyMessages.ButtonText = dr["ButtonText"].ToString();
                                partyMessages.TypeId = dr["TypeId"].ToString();

                                partyMessageslist.Add(partyMessages);
                            }
                            partyAddress.PartyMessageslist = partyMessageslist;
                            dsGetAssignmentPatitalGroup = dal.GetPickupAndDropoffCounts(Convert.ToInt32(companyId), userId);
                            foreach (DataRow dr in dsGetAssignmentPatitalGroup.Tables["table"].Rows)
                            {
                                PartysCounts partyCounts = new PartysCounts();
                                partyCounts.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"].ToString() + ")";
                                partyCounts.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                                partyCounts.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                                listPartyCounts.Add(partyCounts);
                            }
                            partyAddress.PickupAndDropoffCounts = listPartyCounts;
                            partyAddress.PartyAllcounts = countGroup.ToString() + "(" + (allSum.ToString() == "" ? "0" : allSum) + ")";
                            responseBal.data = partyAddress;
                        }
                    }
                    else if (FilterType == "T")
                    {
                        // Groups by ReserveTime. The view is sorted by Booking_Date before it is
                        // copied, parties are grouped by reserve time, and each group list is
                        // ordered by its Booking_Date text.
                        if (dsGetAssignment.Tables[0].Rows.Count > 0)
                        {
                            DataView dataView = dsGetAssignment.Tables[0].DefaultView;
                            // This first location condition is replaced whenever one of the
                            // permission cases below matches. The location condition is then added
                            // back with AppendRowFilter once the permission filter is in place.
                            if (FromId != "" && ToId != "")
                            {
                                dataView.RowFilter = "[LocFrom] LIKE '%" + fromFilter + "%' and [LocTo] LIKE '%" + toFilter + "%'";
                            }
                            else if (FromId != "" && ToId == "")
                            {
                                dataView.RowFilter = "[LocFrom] LIKE '%" + fromFilter + "%'";
                            }
                            else if (FromId == "" && ToId != "")
                            {
                                dataView.RowFilter = "[LocTo] LIKE '%" + toFilter + "%'";
                            }

                            // The mapping from permission flags to driver condition is the same as
                            // in the "FT" branch. Here no copy of the location condition is kept
                            // before it is overwritten.
                            if (dataView != null)
                                if (!_seeAssigned && !_seeUnassigned && !_seeOthers)//All are false
                                {
                                    dataView = null;
                                }
                                else if (!_seeAssigned && !_seeUnassigned && _seeOthers)//seeOthers is true;
                                {
                                    dataView.RowFilter = "DriverId_Fk<>" + userId + " and DriverId_Fk<>-1";
                                }
                                else if (!_seeAssigned && _seeUnassigned && !_seeOthers)//seeUnassigned is true
                                {
                                    dataView.RowFilter = "DriverId_Fk=-1";
                                }
                                else if (!_seeAssigned && _seeUnassigned && _seeOthers)//seeUnassigned & seeOthers is true
                                {
                                    dataView.RowFilter = "DriverId_Fk<>" + userId;
                                }
                                else if (_seeAssigned && !_seeUnassigned && !_seeOthers)//seeAssigned is true
                                {
                                    dataView.RowFilter = "DriverId_Fk=" + userId;
                                }
                                else if (_seeAssigned && !_seeUnassigned && _seeOthers)//seeAssigned is true;seeOthers true;
                                {
                                    dataView.RowFilter = "DriverId_Fk<>-1";
                                }
                                else if (_seeAssigned && _seeUnassigned && !_seeOthers)//seeAssigned,seeUnassigned true
                                {
                                    dataView.RowFilter = "DriverId_Fk=" + userId + " or DriverId_Fk=" + "-1";
                                }
                            if (dataView != null)
                            {
                                // The sort carries into the copy made by ToTable, so the new
                                // table's rows come out in ascending Booking_Date order. That
                                // order later decides which reserve time appears first in
                                // distinctGroup.
                                dataView.Sort = "Booking_Date ASC";
                                // The location condition is joined onto whatever filter the
                                // permission block left. When all three flags are true, RowFilter
                                // still holds the location condition from above, so it is joined
                                // to itself, as in "([LocFrom] LIKE '%ab%') and (LocFrom LIKE
                                // '%ab%')", which selects the same rows as one copy.
                                if (FromId != "" && ToId != "")
                                {
                                    dataView.RowFilter = AppendRowFilter(dataView.RowFilter, "LocFrom LIKE '%" + fromFilter + "%' and LocTo like '%" + toFilter + "%'");
                                }
                                else if (FromId != "" && ToId == "")
                                {
                                    dataView.RowFilter = AppendRowFilter(dataView.RowFilter, "LocFrom LIKE '%" + fromFilter + "%'");
                                }
                                else if (FromId == "" && ToId != "")
                                {
                                    dataView.RowFilter = AppendRowFilter(dataView.RowFilter, "LocTo LIKE '%" + toFilter + "%'");
                                }

                                dsGetAssignmentPatitalGroup.Tables.Add(dataView.ToTable());
                            }
                            if (dataView != null && dsGetAssignmentPatitalGroup.Tables[0].Rows.Count > 0)
                            {
                                DataTable dt = new DataTable();
                                dt = dsGetAssignmentPatitalGroup.Tables[0];
                                // Rows are grouped by ReserveTime, each group is ordered by
                                // Booking_Date, and the groups are visited in the order their
                                // first row appears in the sorted copy.
                                List<IOrderedEnumerable<DataRow>> list = dt.AsEnumerable()
                                                                .GroupBy(r => new { Col1 = r["ReserveTime"] })
                                                                .Select(g => g.OrderBy(r => r["Booking_Date"])).ToList();
                                countGroup = dsGetAssignmentPatitalGroup.Tables[0].Rows.Count;
                                allSum = dt.AsEnumerable().Sum(k => k.Field<int>("Size")).ToString();
                                string Table1RespCode = dsGetAssignment.Tables["Table1"].Rows[rowIndex]["respcode"].ToString();
                                string Table1Description = dsGetAssignment.Tables["Table1"].Rows[rowIndex]["description"].ToString();
                                responseBal.ResposeCode = Table1RespCode;
                                responseBal.Description = Table1Description;
                                // Unlike the other two branches, the distinct reserve times are
                                // not sorted by name here. Their order comes from the copied
                                // table, which is sorted by Booking_Date.
                                var distinctGroup = dsGetAssignmentPatitalGroup.Tables[0].AsEnumerable().Select(dataRow => new { Time = dataRow.Field<string>("ReserveTime") }).Distinct().ToList();
                                if (Table1RespCode == "1")
                                {
                                    List<Parties> partyList = new List<Parties>();

                                    PartyAddress partyAddress = new PartyAddress();
                                    List<PartyMessages> partyMessageslist = new List<PartyMessages>();
                                    foreach (var item in list)
                                    {
                                        foreach (DataRow row in item.AsEnumerable())
                                        {
                                            Parties party = new Parties();
                                            List<IconList> ListIconlist = new List<IconList>();

                                            // Counts is not filled in this branch. The per-group
                                            // count and size total appear only in the LocationFrom
                                            // header built below.
                                            party.Booking_Date = row["Booking_Date"].ToString();
                                            party.FirstName = row["FirstName"].ToString();
                                            party.LastName = row["LastName"].ToString();
                                            party.PartyInfo = row["PartyInfo"].ToString();
                                            party.Code = row["Code"].ToString();
                                            party.CommonId = row["CommonId"].ToString();
                                            party.DriverName = row["DriverName"].ToString();
                                            party.LOC = row["LOC"].ToString();
                                            party.PhoneNumber = row["PhoneNumber"].ToString();
                                            party.PartyType = row["PartyType"].ToString();
                                            party.RecordType = row["RecordType"].ToString();
                                            party.LocTo = row["LocTo"].ToString();
                                            party.LocFrom = row["LocFrom"].ToString();
                                            party.LocFromTo = row["LocFromTo"].ToString();

                                            party.FromLocationAddress = row["FromLocationAddress"].ToString();

                                            party.ToLocationAddress = row["ToLocationAddress"].ToString();

                                            party.ReserveTime = row["ReserveTime"].ToString();
                                            party.FromId = Convert.ToInt32(row["FromId"].ToString());
                                            party.ToId = Convert.ToInt32(row["ToId"].ToString());
                                            // In this branch CommonKeyDriver holds LocFromTo and
                                            // CommonKeyTime holds DriverName, unlike the pairs
                                            // filled by "FT" and "D".
                                            party.CommonKeyDriver = row["LocFromTo"].ToString();
                                            party.CommonKeyTime = row["DriverName"].ToString();
                                            party.TripCharge = Convert.ToDouble(row["TripCharge"]);
                                            party.Tax = Convert.ToDouble(row["Tax"]);
                                            party.ServiceFee = Convert.ToDouble(row["ServiceFee"]);
                                            party.Gratuiaty = Convert.ToDouble(row["Gratuiaty"]);
                                            party.AddlGratuiaty = Convert.ToDouble(row["AddlGratuiaty"]);
                                            party.TotalCharge = Convert.ToDouble(row["TotalCharge"]);
                                            // The total without additional gratuity is derived the
                                            // same way as in the other branches, as TotalCharge
                                            // minus AddlGratuiaty.
                                            party.TotalChargeWithOutAddlGratuity = Convert.ToDouble(row["TotalCharge"]) - Convert.ToDouble(row["AddlGratuiaty"]); ;
                                            party.Status = Convert.ToInt32(row["Status"].ToString());
                                            party.Wait = Convert.ToInt32(row["Wait"]);
                                            party.WaitingColor = Getwaitingcolor(Convert.ToInt32(row["Wait"]), Convert.ToInt32(row["PartyTypeId_Fk"]), Convert.ToInt32(row["QuotedWait"].ToString() == "" ? "0" : row["QuotedWait"].ToString()), Convert.ToInt32(row["TimeWarn"]));
                                            party.WaitHours = GetMintsToHours(row["Wait"].ToString());
                                            party.Direction = row["Direction"].ToString();
                                            party.DriverId = Convert.ToInt32(row["DriverId_Fk"]);
                                            party.DriverStatus = Convert.ToInt32(row["DriverStatus"].ToString() == "" ? "0" : row["DriverStatus"].ToString());
                                            party.PartyId = Convert.ToInt32(row["PartyId_Pk"]);
                                            party.PaymentOption = Convert.ToInt32(row["Status"].ToString() == "4" ? "999" : row["PaymentOption"].ToString());
                                            party.Size = Convert.ToInt32(row["Size"]);
                                            party.ChildCount = Convert.ToInt32(row["ChildCount"]);
                                            party.AdultCount = Convert.ToInt32(row["AdultCount"]);
                                            party.DriverPhone = row["DriverPhone"].ToString();
                                            party.Res_Hours = row["Res_Hours"].ToString();
                                            party.Res_Minutes = row["Res_Minutes"].ToString();
                                            party.SMSProvider = row["SMSProvider"].ToString();
                                            party.PaymentName = row["Name"].ToString();
                                            party.RoomNumber = row["RoomNumber"].ToString();
                                            party.Notes = row["Notes"].ToString();
                                            party.ExternalNotes = row["ExternalNotes"].ToString();
                                            party.PartyTypeId = Convert.ToInt32(row["PartyTypeId_Fk"]);
                                            party.AlternatePhone = row["AlternatePhone"].ToString();
                                            party.PickedupTime = row["PickedupTime"].ToString();
                                            party.Reserve_day_format = row["Reserve_day_format"].ToString();
                                            party.FlightNUmber = row["FlightNUmber"].ToString() == "No FlightNumber" ? "" : row["FlightNUmber"].ToString();
                                            party.Email = row["Email"].ToString();
                                            party.navurl = row["navurl"].ToString();
                                            party.navurl2 = row["navurl2"].ToString();
                                            party.FlightNumberDeparture = row["FlightNumberDeparture"].ToString() == "No FlightNumber" ? "" : row["FlightNumberDeparture"].ToString();

                                            ////FAFlightER Pick Up 
                                            if (party.FlightNUmber != "")
                                            {
                                                party.PickupAirlineUrl = FlightTrackingUrl + party.navurl + "/" + party.FlightNUmber + "?year=" + Convert.ToDateTime(party.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(party.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(party.Booking_Date).ToString("dd");
                                            }
                                            else
                                            {
                                                party.PickupAirlineUrl = "";
                                            }
                                            //FAFlightER Drop Off
                                            if (party.FlightNumberDeparture != "")
                                            {
                                                party.DropoffAirlineUrl = FlightTrackingUrl + party.navurl2 + "/" + party.FlightNumberDeparture + "?year=" + Convert.ToDateTime(party.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(party.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(party.Booking_Date).ToString("dd");
                                            }
                                            else
                                            {
                                                party.DropoffAirlineUrl = "";
                                            }
                                            party.CreatedBy = row["CreatedBy"].ToString();
                                            party.VIP = row["VIP"].ToString();
                                            party.WheelChair = row["WheelChair"].ToString();
                                            party.BabySeat = row["BabySeat"].ToString();
                                            party.Pet = row["Pet"].ToString();
                                            party.ParkingType = Convert.ToBoolean(row["ParkingType"].ToString() == "" ? 0 : 1);
                                            party.FromLocLat = row["FromLocLat"].ToString();
                                            party.FromLocLong = row["FromLocLong"].ToString();
                                            party.ToLocLat = row["ToLocLat"].ToString();
                                            party.ToLocLong = row["ToLocLong"].ToString();
                                            party.ToLocName = row["ToLocName"].ToString();
                                            party.FromLocName = row["FromLocName"].ToString();
                                            party.FromLocPhone = row["FromLocPhone"].ToString();
                                            party.ToLocPhone = row["ToLocPhone"].ToString();
                                            party.FromLocUrl = row["FromLocUrl"].ToString();
                                            party.ToLocUrl = row["ToLocUrl"].ToString();
                                            party.FromPickupNote = row["FromPickupNote"].ToString();
                                            party.FromDropOffNote = row["FromDropOffNote"].ToString();
                                            party.ToPickupNote = row["ToPickupNote"].ToString();
                                            party.ToDropOffNote = row["ToDropOffNote"].ToString();
                                            party.ParkingTypeName = row["ParkingType"].ToString();


                                            // The icon path setting is read again for each party,
                                            // and the icons are fetched with one query per party,
                                            // exactly as in the "FT" branch.
                                            string iconlist = WebConfigurationManager.AppSettings["IconListPath"];

                                            DataSet dsGetIconList = dal.GetPartyIconList(Convert.ToInt32(row["PartyId_Pk"]));

                                            if (dsGetIconList.Tables[0].Rows.Count > 0)
                                            {
                                                foreach (DataRow dr in dsGetIconList.Tables[0].Rows)
                                                {
                                                    IconList Iconlistconvert = new IconList();

                                                    Iconlistconvert.IconList_PK = Convert.ToInt32(dr["IconList_PK"].ToString());
                                                    Iconlistconvert.IconName = dr["Name"].ToString();
                                                    Iconlistconvert.Image = iconlist + dr["Image"].ToString();
                                                    ListIconlist.Add(Iconlistconvert);
                                                    party.IconList = ListIconlist;

                                                }
                                            }
                                            party.PartySMS = Convert.ToBoolean(row["PartySMS"]);
                                            partyList.Add(party);
                                            List<Parties> gridDataList = new List<Parties>();
                                            List<LocationFrom> listLocation = new List<LocationFrom>();
                                            string groupText = string.Empty;
                                            foreach (var distinct in distinctGroup)
                                            {
                                                LocationFrom _datalocation = new LocationFrom();
                                                _datalocation.LocFromTo = distinct.Time;
                                                // Each reserve-time group collects the parties whose
                                                // ReserveTime equals the key and orders them by the
                                                // Booking_Date text, which is a string comparison.
                                                // The time key is stored in the LocFromTo field of
                                                // LocationFrom.
                                                gridDataList = partyList.Where(j => j.ReserveTime == _datalocation.LocFromTo).OrderBy(j => j.Booking_Date).ToList();

                                                countOnlyGroup = gridDataList.Count();
                                                onlySum = gridDataList.Sum(kk => kk.Size).ToString();
                                                // Reserve time "09:15" with two parties of size 2
                                                // each gives the header "09:15 2(4)".
                                                _datalocation.LocFromToheader = distinct.Time + " " + countOnlyGroup.ToString() + "(" + onlySum + ")";
                                                _datalocation.PartiesList = gridDataList;
                                                listLocation.Add(_datalocation);
                                            }
                                            partyAddress.LocFromTo = listLocation;
                                        }
                                    }

                                    // The message and count sections that follow are filled in the
                                    // same way as in the "FT" branch and are attached to the same
                                    // PartyAddress.
                                    dsPartyMessages = dal.GetPartyMessages(companyId.ToString(), "123456", "0", "BUTTON");
                                    foreach (DataRow dr in dsPartyMessages.Tables["table"].Rows)
                                    {
                                        PartyMessages partyMessages = new PartyMessages();
                                        partyMessages.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                        partyMessages.Message = dr["Message"].ToString();
                                        partyMessages.Code = dr["Code"].ToString();
                                        partyMessages.MessageType = dr["MessageType"].ToString();
                                        partyMessages.Status = dr["Status"].ToString();
                                        partyMessages.ButtonText = dr["ButtonText"].ToString();
                                        partyMessages.TypeId = dr["TypeId"].ToString();

                                        partyMessageslist.Add(partyMessages);
                                    }
                                    partyAddress.PartyMessageslist = partyMessageslist;


                                    dsGetAssignmentPatitalGroup = dal.GetPickupAndDropoffCounts(Convert.ToInt32(companyId), userId);
                                    foreach (DataRow dr in dsGetAssignmentPatitalGroup.Tables["table"].Rows)
                                    {
                                        PartysCounts partyCounts = new PartysCounts();
                                        partyCounts.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"].ToString() + ")";
                                        partyCounts.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                                        partyCounts.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                                        listPartyCounts.Add(partyCounts);
                                    }
                                    partyAddress.PickupAndDropoffCounts = listPartyCounts;
                                    // This path has at least one filtered row, so allSum is a
                                    // number and needs no "0" substitute.
                                    partyAddress.PartyAllcounts = countGroup.ToString() + "(" + allSum + ")";
                                    responseBal.data = partyAddress;
                                }
                            }
                            else
                            {
                                // Reached when all three permission flags are false or the filters
                                // leave no rows. It gives the same "117" response with messages,
                                // counts and "0(0)" as the "FT" branch.
                                responseBal.ResposeCode = "117";
                                responseBal.Description = "No assignments found";
                                PartyAddress partyAddress = new PartyAddress();
                                List<PartyMessages> partyMessageslist = new List<PartyMessages>();
                                dsPartyMessages = dal.GetPartyMessages(companyId.ToString(), "123456", "0", "BUTTON");
                                foreach (DataRow dr in dsPartyMessages.Tables["table"].Rows)
                                {
                                    PartyMessages partyMessages = new PartyMessages();
                                    partyMessages.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                    partyMessages.Message = dr["Message"].ToString();
                                    partyMessages.Code = dr["Code"].ToString();
                                    partyMessages.MessageType = dr["MessageType"].ToString();
                                    partyMessages.Status = dr["Status"].ToString();
                                    partyMessages.ButtonText = dr["ButtonText"].ToString();
                                    partyMessages.TypeId = dr["TypeId"].ToString();

                                    partyMessageslist.Add(partyMessages);
                                }
                                partyAddress.PartyMessageslist = partyMessageslist;
                                dsGetAssignmentPatitalGroup = dal.GetPickupAndDropoffCounts(Convert.ToInt32(companyId), userId);
                                foreach (DataRow dr in dsGetAssignmentPatitalGroup.Tables["table"].Rows)
                                {
                                    PartysCounts partyCounts = new PartysCounts();
                                    partyCounts.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"].ToString() + ")";
                                    partyCounts.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                                    partyCounts.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                                    listPartyCounts.Add(partyCounts);
                                }
                                partyAddress.PickupAndDropoffCounts = listPartyCounts;
                                partyAddress.PartyAllcounts = countGroup.ToString() + "(" + (allSum.ToString() == "" ? "0" : allSum) + ")";
                                responseBal.data = partyAddress;
                            }

                        }
                        else
                        {
                            // Reached when the query returned no assignment rows at all. companyId
                            // is parsed before the message query, as in the matching "FT" path.
                            responseBal.ResposeCode = "117";
                            responseBal.Description = "No assignments found";
                            PartyAddress partyAddress = new PartyAddress();
                            List<PartyMessages> partyMessageslist = new List<PartyMessages>();
                            dsPartyMessages = dal.GetPartyMessages(Convert.ToInt32(companyId).ToString(), "123456", "0", "BUTTON");
                            foreach (DataRow dr in dsPartyMessages.Tables["table"].Rows)
                            {
                                PartyMessages partyMessages = new PartyMessages();
                                partyMessages.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                partyMessages.Message = dr["Message"].ToString();
                                partyMessages.Code = dr["Code"].ToString();
                                partyMessages.MessageType = dr["MessageType"].ToString();
                                partyMessages.Status = dr["Status"].ToString();
                                partyMessages.ButtonText = dr["ButtonText"].ToString();
                                partyMessages.TypeId = dr["TypeId"].ToString();

                                partyMessageslist.Add(partyMessages);
                            }
                            partyAddress.PartyMessageslist = partyMessageslist;
                            dsGetAssignmentPatitalGroup = dal.GetPickupAndDropoffCounts(Convert.ToInt32(companyId), userId);
                            foreach (DataRow dr in dsGetAssignmentPatitalGroup.Tables["table"].Rows)
                            {
                                PartysCounts partyCounts = new PartysCounts();
                                partyCounts.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"].ToString() + ")";
                                partyCounts.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                                partyCounts.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                                listPartyCounts.Add(partyCounts);
                            }
                            partyAddress.PickupAndDropoffCounts = listPartyCounts;
                            partyAddress.PartyAllcounts = countGroup.ToString() + "(" + (allSum.ToString() == "" ? "0" : allSum) + ")";
                            responseBal.data = partyAddress;
                        }
                    }
                    else if (FilterType == "D")
                    {
                        // Groups by DriverName. Filtering matches the "T" branch, except that the
                        // view is not sorted, and the driver groups are listed in driver-name
                        // order.
                        if (dsGetAssignment.Tables[0].Rows.Count > 0)
                        {
                            DataView dataView = dsGetAssignment.Tables[0].DefaultView;
                            // The location condition set here survives only when no permission
                            // case matches. Otherwise it is replaced and then joined back further
                            // down.
                            if (FromId != "" && ToId != "")
                            {
                                dataView.RowFilter = "[LocFrom] LIKE '%" + fromFilter + "%' and [LocTo] LIKE '%" + toFilter + "%'";
                            }
                            else if (FromId != "" && ToId == "")
                            {
                                dataView.RowFilter = "[LocFrom] LIKE '%" + fromFilter + "%'";
                            }
                            else if (FromId == "" && ToId != "")
                            {
                                dataView.RowFilter = "[LocTo] LIKE '%" + toFilter + "%'";
                            }

                            // Same mapping from permission flags to driver condition as in the
                            // other branches; all three false nulls the view, and all three true
                            // leaves the location condition alone.
                            if (dataView != null)
                                if (!_seeAssigned && !_seeUnassigned && !_seeOthers)//All are false
                                {
                                    dataView = null;
                                }
                                else if (!_seeAssigned && !_seeUnassigned && _seeOthers)//seeOthers is true;
                                {
                                    dataView.RowFilter = "DriverId_Fk<>" + userId + " and DriverId_Fk<>-1";
                                }
                                else if (!_seeAssigned && _seeUnassigned && !_seeOthers)//seeUnassigned is true
                                {
                                    dataView.RowFilter = "DriverId_Fk=-1";
                                }
                                else if (!_seeAssigned && _seeUnassigned && _seeOthers)//seeUnassigned & seeOthers is true
                                {
                                    dataView.RowFilter = "DriverId_Fk<>" + userId;
                                }
                                else if (_seeAssigned && !_seeUnassigned && !_seeOthers)//seeAssigned is true
                                {
                                    dataView.RowFilter = "DriverId_Fk=" + userId;
                                }
                                else if (_seeAssigned && !_seeUnassigned && _seeOthers)//seeAssigned is true;seeOthers true;
                                {
                                    dataView.RowFilter = "DriverId_Fk<>-1";
                                }
                                else if (_seeAssigned && _seeUnassigned && !_seeOthers)//seeAssigned,seeUnassigned true
                                {
                                    dataView.RowFilter = "DriverId_Fk=" + userId + " or DriverId_Fk=" + "-1";
                                }
                            if (dataView != null)
                            {
                                // The location condition is joined onto the permission filter
                                // through AppendRowFilter, so an or inside the driver condition
                                // stays grouped. When no permission case matched, the condition
                                // ends up joined to itself, which selects the same rows.
                                if (FromId != "" && ToId != "")
                                {
                                    dataView.RowFilter = AppendRowFilter(dataView.RowFilter, "LocFrom LIKE '%" + fromFilter + "%' and LocTo like '%" + toFilter + "%'");
                                }
                                else if (FromId != "" && ToId == "")
                                {
                                    dataView.RowFilter = AppendRowFilter(dataView.RowFilter, "LocFrom LIKE '%" + fromFilter + "%'");
                                }
                                else if (FromId == "" && ToId != "")
                                {
                                    dataView.RowFilter = AppendRowFilter(dataView.RowFilter, "LocTo LIKE '%" + toFilter + "%'");
                                }
                                // No Sort is set in this branch, so the copied table keeps the row
                                // order of the source table.
                                dsGetAssignmentPatitalGroup.Tables.Add(dataView.ToTable());
                            }
                            if (dataView != null && dsGetAssignmentPatitalGroup.Tables[0].Rows.Count > 0)
                            {
                                DataTable dt = new DataTable();
                                dt = dsGetAssignmentPatitalGroup.Tables[0];
                                // Rows are grouped by DriverName, and each group is ordered by
                                // Booking_Date. The groups are visited in the order their first
                                // row appears in the copied table.
                                List<IOrderedEnumerable<DataRow>> list = dt.AsEnumerable()
                                                                .GroupBy(r => new { Col1 = r["DriverName"] })
                                                                .Select(g => g.OrderBy(r => r["Booking_Date"])).ToList();
                                countGroup = dsGetAssignmentPatitalGroup.Tables[0].Rows.Count;
                                allSum = dt.AsEnumerable().Sum(k => k.Field<int>("Size")).ToString();
                                string Table1RespCode = dsGetAssignment.Tables["Table1"].Rows[rowIndex]["respcode"].ToString();
                                string Table1Description = dsGetAssignment.Tables["Table1"].Rows[rowIndex]["description"].ToString();
                                responseBal.ResposeCode = Table1RespCode;
                                responseBal.Description = Table1Description;
                                // distinctGroup lists each driver name once, ordered by name, and
                                // that order sets the sequence of driver groups in the response.
                                var distinctGroup = dsGetAssignmentPatitalGroup.Tables[0].AsEnumerable()
                                                                .Select(dataRow => new { DriverName = dataRow.Field<string>("DriverName") }).OrderBy(jj => jj.DriverName).Distinct().ToList();
                                if (Table1RespCode == "1")
                                {
                                    List<Parties> partyList = new List<Parties>();

                                    PartyAddress partyAddress = new PartyAddress();

                                    List<PartyMessages> partyMessageslist = new List<PartyMessages>();
                                    foreach (var item in list)
                                    {
                                        foreach (DataRow row in item.AsEnumerable())
                                        {
                                            Parties party = new Parties();
                                            List<IconList> ListIconlist = new List<IconList>();

                                            party.Booking_Date = row["Booking_Date"].ToString();
                                            party.FirstName = row["FirstName"].ToString();
                                            party.LastName = row["LastName"].ToString();
                                            party.PartyInfo = row["PartyInfo"].ToString();
                                            party.Code = row["Code"].ToString();
                                            party.CommonId = row["CommonId"].ToString();
                                            party.DriverName = row["DriverName"].ToString();
                                            party.LOC = row["LOC"].ToString();
                                            party.PhoneNumber = row["PhoneNumber"].ToString();
                                            party.PartyType = row["PartyType"].ToString();
                                            party.RecordType = row["RecordType"].ToString();
                                            party.LocTo = row["LocTo"].ToString();
                                            party.LocFrom = row["LocFrom"].ToString();
                                            party.LocFromTo = row["LocFromTo"].ToString();

                                            party.FromLocationAddress = row["FromLocationAddress"].ToString();

                                            party.ToLocationAddress = row["ToLocationAddress"].ToString();

                                            party.ReserveTime = row["ReserveTime"].ToString();
                                            party.FromId = Convert.ToInt32(row["FromId"].ToString());
                                            party.ToId = Convert.ToInt32(row["ToId"].ToString());
                                            // In this branch CommonKeyDriver holds LocFromTo and
                                            // CommonKeyTime holds ReserveTime.
                                            party.CommonKeyDriver = row["LocFromTo"].ToString();
                                            party.CommonKeyTime = row["ReserveTime"].ToString();
                                            party.TripCharge = Convert.ToDouble(row["TripCharge"]);
                                            party.Tax = Convert.ToDouble(row["Tax"]);
                                            party.ServiceFee = Convert.ToDouble(row["ServiceFee"]);
                                            party.Gratuiaty = Convert.ToDouble(row["Gratuiaty"]);
                                            party.AddlGratuiaty = Convert.ToDouble(row["AddlGratuiaty"]);
                                            party.TotalCharge = Convert.ToDouble(row["TotalCharge"]);

                                            party.TotalChargeWithOutAddlGratuity = Convert.ToDouble(row["TotalCharge"]) - Convert.ToDouble(row["AddlGratuiaty"]);
                                            party.Status = Convert.ToInt32(row["Status"].ToString());
                                            party.DriverId = Convert.ToInt32(row["DriverId_Fk"]);
                                            party.Wait = Convert.ToInt32(row["Wait"]);
                                            party.WaitingColor = Getwaitingcolor(Convert.ToInt32(row["Wait"]), Convert.ToInt32(row["PartyTypeId_Fk"]), Convert.ToInt32(row["QuotedWait"].ToString() == "" ? "0" : row["QuotedWait"].ToString()), Convert.ToInt32(row["TimeWarn"]));
                                            party.WaitHours = GetMintsToHours(row["Wait"].ToString());
                                            party.Direction = row["Direction"].ToString();
                                            party.PartyId = Convert.ToInt32(row["PartyId_Pk"]);
                                            party.PaymentOption = Convert.ToInt32(row["Status"].ToString() == "4" ? "999" : row["PaymentOption"].ToString());
                                            party.Size = Convert.ToInt32(row["Size"]);
                                            party.ChildCount = Convert.ToInt32(row["ChildCount"]);
                                            party.AdultCount = Convert.ToInt32(row["AdultCount"]);
                                            // DriverStatus is read after the counts here but with
                                            // the same rule: empty text becomes 0 before parsing.
                                            party.DriverStatus = Convert.ToInt32(row["DriverStatus"].ToString() == "" ? "0" : row["DriverStatus"].ToString());
                                            party.DriverPhone = row["DriverPhone"].ToString();
                                            party.Res_Hours = row["Res_Hours"].ToString();
                                            party.Res_Minutes = row["Res_Minutes"].ToString();
                                            party.SMSProvider = row["SMSProvider"].ToString();
                                            party.PaymentName = row["Name"].ToString();
                                            party.RoomNumber = row["RoomNumber"].ToString();
                                            party.Notes = row["Notes"].ToString();
                                            party.ExternalNotes = row["ExternalNotes"].ToString();
                                            party.PartyTypeId = Convert.ToInt32(row["PartyTypeId_Fk"]);
                                            party.AlternatePhone = row["AlternatePhone"].ToString();
                                            party.PickedupTime = row["PickedupTime"].ToString();
                                            party.Reserve_day_format = row["Reserve_day_format"].ToString();
                                            party.FlightNUmber = row["FlightNUmber"].ToString() == "No FlightNumber" ? "" : row["FlightNUmber"].ToString();
                                            party.Email = row["Email"].ToString();
                                            party.navurl = row["navurl"].ToString();
                                            party.navurl2 = row["navurl2"].ToString();
                                            party.FlightNumberDeparture = row["FlightNumberDeparture"].ToString() == "No FlightNumber" ? "" : row["FlightNumberDeparture"].ToString();

                                            ////FAFlightER Pick Up 
                                            if (party.FlightNUmber != "")
                                            {
                                                party.PickupAirlineUrl = FlightTrackingUrl + party.navurl + "/" + party.FlightNUmber + "?year=" + Convert.ToDateTime(party.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(party.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(party.Booking_Date).ToString("dd");
                                            }
                                            else
                                            {
                                                party.PickupAirlineUrl = "";
                                            }
                                            //FAFlightER Drop Off
                                            if (party.FlightNumberDeparture != "")
                                            {
                                                party.DropoffAirlineUrl = FlightTrackingUrl + party.navurl2 + "/" + party.FlightNumberDeparture + "?year=" + Convert.ToDateTime(party.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(party.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(party.Booking_Date).ToString("dd");
                                            }
                                            else
                                            {
                                                party.DropoffAirlineUrl = "";
                                            }

                                            party.CreatedBy = row["CreatedBy"].ToString();
                                            party.VIP = row["VIP"].ToString();
                                            party.WheelChair = row["WheelChair"].ToString();
                                            party.BabySeat = row["BabySeat"].ToString();
                                            party.Pet = row["Pet"].ToString();
                                            party.ParkingType = Convert.ToBoolean(row["ParkingType"].ToString() == "" ? 0 : 1);
                                            party.FromLocLat = row["FromLocLat"].ToString();
                                            party.FromLocLong = row["FromLocLong"].ToString();
                                            party.ToLocLat = row["ToLocLat"].ToString();
                                            party.ToLocLong = row["ToLocLong"].ToString();
                                            party.ToLocName = row["ToLocName"].ToString();
                                            party.FromLocName = row["FromLocName"].ToString();
                                            party.FromLocPhone = row["FromLocPhone"].ToString();
                                            party.ToLocPhone = row["ToLocPhone"].ToString();
                                            party.FromLocUrl = row["FromLocUrl"].ToString();
                                            party.ToLocUrl = row["ToLocUrl"].ToString();
                                            party.FromPickupNote = row["FromPickupNote"].ToString();
                                            party.FromDropOffNote = row["FromDropOffNote"].ToString();
                                            party.ToPickupNote = row["ToPickupNote"].ToString();
                                            party.ToDropOffNote = row["ToDropOffNote"].ToString();
                                            party.ParkingTypeName = row["ParkingType"].ToString();

                                            string iconlist = WebConfigurationManager.AppSettings["IconListPath"];

                                            DataSet dsGetIconList = dal.GetPartyIconList(Convert.ToInt32(row["PartyId_Pk"]));

                                            if (dsGetIconList.Tables[0].Rows.Count > 0)
                                            {
                                                foreach (DataRow dr in dsGetIconList.Tables[0].Rows)
                                                {
                                                    IconList Iconlistconvert = new IconList();

                                                    Iconlistconvert.IconList_PK = Convert.ToInt32(dr["IconList_PK"].ToString());
                                                    Iconlistconvert.IconName = dr["Name"].ToString();
                                                    Iconlistconvert.Image = iconlist + dr["Image"].ToString();
                                                    ListIconlist.Add(Iconlistconvert);
                                                    party.IconList = ListIconlist;

                                                }
                                            }
                                            party.PartySMS = Convert.ToBoolean(row["PartySMS"]);
                                            partyList.Add(party);
                                            List<Parties> gridDataList = new List<Parties>();
                                            List<LocationFrom> listLocation = new List<LocationFrom>();
                                            string groupText = string.Empty;
                                            foreach (var distinct in distinctGroup)
                                            {
                                                LocationFrom _datalocation = new LocationFrom();
                                                _datalocation.LocFromTo = distinct.DriverName;
                                                // Parties are matched to a driver group by their
                                                // DriverName text. Within a group they keep the
                                                // Booking_Date order of their source group, since no
                                                // extra ordering is applied at this step.
                                                gridDataList = partyList.Where(j => j.DriverName == _datalocation.LocFromTo).ToList();

                                                countOnlyGroup = gridDataList.Count();
                                                onlySum = gridDataList.Sum(kk => kk.Size).ToString();
                                                // Driver "Sam" with three parties sized 1, 2 and 2
                                                // gives the header "Sam 3(5)".
                                                _datalocation.LocFromToheader = distinct.DriverName + " " + countOnlyGroup.ToString() + "(" + onlySum + ")";
                                                _datalocation.PartiesList = gridDataList;
                                                listLocation.Add(_datalocation);
                                            }
                                            partyAddress.LocFromTo = listLocation;
                                        }
                                    }

                                    dsPartyMessages = dal.GetPartyMessages(companyId.ToString(), "123456", "0", "BUTTON");
                                    foreach (DataRow dr in dsPartyMessages.Tables["table"].Rows)
                                    {
                                        PartyMessages partyMessages = new PartyMessages();
                                        partyMessages.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                        partyMessages.Message = dr["Message"].ToString();
                                        partyMessages.Code = dr["Code"].ToString();
                                        partyMessages.MessageType = dr["MessageType"].ToString();
                                        partyMessages.Status = dr["Status"].ToString();
                                        partyMessages.ButtonText = dr["ButtonText"].ToString();
                                        partyMessages.TypeId = dr["TypeId"].ToString();

                                        partyMessageslist.Add(partyMessages);
                                    }
                                    partyAddress.PartyMessageslist = partyMessageslist;

                                    // Pickup/drop-off counts are fetched for the company and user
                                    // after the party grouping is complete, reusing the DataSet
                                    // variable as in the other branches.
                                    dsGetAssignmentPatitalGroup = dal.GetPickupAndDropoffCounts(Convert.ToInt32(companyId), userId);
                                    foreach (DataRow dr in dsGetAssignmentPatitalGroup.Tables["table"].Rows)
                                    {
                                        PartysCounts partyCounts = new PartysCounts();
                                        partyCounts.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"].ToString() + ")";
                                        partyCounts.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                                        partyCounts.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                                        listPartyCounts.Add(partyCounts);
                                    }
                                    partyAddress.PickupAndDropoffCounts = listPartyCounts;
                                    // allSum is a number here, because this path needs at least
                                    // one filtered row.
                                    partyAddress.PartyAllcounts = countGroup.ToString() + "(" + allSum + ")";
                                    responseBal.data = partyAddress;
                                }
                            }
                            else
                            {
                                // Reached when all three permission flags are false or the filters
                                // leave no rows. It fills messages, counts and a "0(0)" total as
                                // in the other branches.
                                responseBal.ResposeCode = "117";
                                responseBal.Description = "No assignments found";
                                PartyAddress partyAddress = new PartyAddress();
                                List<PartyMessages> partyMessageslist = new List<PartyMessages>();
                                dsPartyMessages = dal.GetPartyMessages(companyId.ToString(), "123456", "0", "BUTTON");
                                foreach (DataRow dr in dsPartyMessages.Tables["table"].Rows)
                                {
                                    PartyMessages partyMessages = new PartyMessages();
                                    partyMessages.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                    partyMessages.Message = dr["Message"].ToString();
                                    partyMessages.Code = dr["Code"].ToString();
                                    partyMessages.MessageType = dr["MessageType"].ToString();
                                    partyMessages.Status = dr["Status"].ToString();
                                    partyMessages.ButtonText = dr["ButtonText"].ToString();
                                    partyMessages.TypeId = dr["TypeId"].ToString();

                                    partyMessageslist.Add(partyMessages);
                                }
                                partyAddress.PartyMessageslist = partyMessageslist;

                                dsGetAssignmentPatitalGroup = dal.GetPickupAndDropoffCounts(Convert.ToInt32(companyId), userId);
                                foreach (DataRow dr in dsGetAssignmentPatitalGroup.Tables["table"].Rows)
                                {
                                    PartysCounts partyCounts = new PartysCounts();
                                    partyCounts.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"].ToString() + ")";
                                    partyCounts.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                                    partyCounts.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                                    listPartyCounts.Add(partyCounts);
                                }
                                partyAddress.PickupAndDropoffCounts = listPartyCounts;
                                partyAddress.PartyAllcounts = countGroup.ToString() + "(" + (allSum.ToString() == "" ? "0" : allSum) + ")";
                                responseBal.data = partyAddress;
                            }

                        }
                        else
                        {
                            // Reached when the query returned no assignment rows at all. The
                            // response carries code "117", the button messages and the
                            // pickup/drop-off counts.
                            responseBal.ResposeCode = "117";
                            responseBal.Description = "No assignments found";
                            PartyAddress partyAddress = new PartyAddress();
                            List<PartyMessages> partyMessageslist = new List<PartyMessages>();
                            // companyId is parsed and turned back into text here, so leading zeros
                            // are dropped before the message query.
                            dsPartyMessages = dal.GetPartyMessages(Convert.ToInt32(companyId).ToString(), "123456", "0", "BUTTON");
                            foreach (DataRow dr in dsPartyMessages.Tables["table"].Rows)
                            {
                                PartyMessages partyMessages = new PartyMessages();
                                partyMessages.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                partyMessages.Message = dr["Message"].ToString();
                                partyMessages.Code = dr["Code"].ToString();
                                partyMessages.MessageType = dr["MessageType"].ToString();
                                partyMessages.Status = dr["Status"].ToString();
                                partyMessages.ButtonText = dr["ButtonText"].ToString();
                                partyMessages.TypeId = dr["TypeId"].ToString();

                                partyMessageslist.Add(partyMessages);
                            }
                            partyAddress.PartyMessageslist = partyMessageslist;

                            dsGetAssignmentPatitalGroup = dal.GetPickupAndDropoffCounts(Convert.ToInt32(companyId), userId);
                            foreach (DataRow dr in dsGetAssignmentPatitalGroup.Tables["table"].Rows)
                            {
                                PartysCounts partyCounts = new PartysCounts();
                                partyCounts.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"].ToString() + ")";
                                partyCounts.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                                partyCounts.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                                listPartyCounts.Add(partyCounts);
                            }
                            partyAddress.PickupAndDropoffCounts = listPartyCounts;
                            partyAddress.PartyAllcounts = countGroup.ToString() + "(" + (allSum.ToString() == "" ? "0" : allSum) + ")";
                            responseBal.data = partyAddress;
                        }
                    }
                }
                else
                {
                    // Any respcode other than "1" is passed through with its description. No data,
                    // messages or counts are attached.
                    responseBal.ResposeCode = table1respcode;
                    responseBal.Description = table1description;
                }
            }
            catch (Exception ee)
            {
                // Exceptions raised anywhere above end here. The exception is logged with the
                // method name and context, and an error XML string is built. The response keeps
                // whatever code, description and data were set before the failure.
                string res = ee.Message.ToString();
                ExceptionBAL.Exception(ee, methodName, transXml);
                errorxml = Helper.ErrorXml(ee.Message, transXml);
            }
            // A response is always returned, even when an exception occurred, so callers must read
            // ResposeCode and data rather than rely on an exception.
            return responseBal;
        }

        /// <summary>
        /// Joins two DataView filter expressions with and, wrapping each side in parentheses so
        /// that an or inside either side stays grouped. A null or empty current returns condition
        /// unchanged. For example, "DriverId_Fk=7 or DriverId_Fk=-1" and "LocTo LIKE '%ab%'" give
        /// "(DriverId_Fk=7 or DriverId_Fk=-1) and (LocTo LIKE '%ab%')".
        /// </summary>
        private static string AppendRowFilter(string current, string condition)
        {
            if (string.IsNullOrEmpty(current))
            {
                return condition;
            }
            return "(" + current + ") and (" + condition + ")";
        }

        /// <summary>
        /// Escapes text for use inside a quoted LIKE pattern of a DataColumn expression. A single
        /// quote is doubled so it cannot close the literal, and [, ], * and % are each wrapped in
        /// brackets so they match as plain characters rather than as wildcards. Null and empty
        /// values are returned unchanged. For example, "ab'c*" becomes "ab''c[*]" and "50%" becomes
        /// "50[%]".
        /// </summary>
        private static string EscapeRowFilterValue(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            // The builder starts at the input length. Each escaped bracket or wildcard takes three
            // characters and each quote two, and the builder grows as needed.
            StringBuilder escaped = new StringBuilder(value.Length);
            foreach (char ch in value)
            {
                if (ch == '\'')
                {
                    escaped.Append("''");
                }
                else if (ch == '[' || ch == ']' || ch == '*' || ch == '%')
                {
                    // A bracketed character is matched literally by the DataColumn LIKE syntax, so
                    // "]" becomes "[]]" and "[" becomes "[[]".
                    escaped.Append('[').Append(ch).Append(']');
                }
                else
                {
                    escaped.Append(ch);
                }
            }
            return escaped.ToString();
        }
    }
}

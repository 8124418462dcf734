/*
 * Loads parties for the given id and date range, keeps only rows with Status 6 that the user's
 * visibility rules allow, and turns them into a PartiesResult for the caller. The setting argument
 * picks how parties are bucketed: by DriverName, by ReserveTime, or by LocFromTo for any other
 * value. Every path that passes the data layer's status check also attaches button messages and
 * pickup and drop-off counts from two more data calls, so an empty result still carries them. The
 * rule flags are instance fields written at the start of each call and read by the filter step
 * that follows.
 */
using ShuttleQDAL;
using ShuttleQEntities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Web.Configuration;

namespace DalsaNo
{
    public partial class GetAllAssignmentsBal
    {
        /// <summary>
        /// The returned ResposeCode is the data layer's respcode, or "117" when nothing is visible;
        /// after a caught exception it holds whatever was set before the throw. userId must parse
        /// as an Int32 because the rules lookup takes it as a number, and it is also spliced as
        /// text into the view filters, so its text form is what gets compared with DriverId_Fk.
        /// FromDate, ToDate and Key go to the data layer unchanged. setting is compared with ==,
        /// which is case-sensitive, so "ByDriver" falls through to the LocFromTo grouping.
        /// </summary>
        public PartiesResult MyCompletedPartiesBetweenDates(int id, string userId, string FromDate, string ToDate, string DeviceType, string setting, string Key)
        {
            // The method name is captured only so the catch block can pass it to the exception
            // logger along with functionParameters.
            string str = MethodBase.GetCurrentMethod().Name.Trim();
            // This is the instance's own ToString result, not a list of the arguments. It is only
            // used when logging a caught exception.
            string functionParameters = ToString();
            string errorXml = string.Empty;
            DataSet dsallparties = new DataSet();
            DataSet dsbuttonmsgs = new DataSet();
            DataSet dsuserRules = new DataSet();
            DataSet dsFilteredParties = new DataSet();
            // Declared at method scope so that whichever of the many response branches runs can
            // fill it. Only one counts block executes per call, so rows from different data calls
            // are never mixed in it.
            List<PartysCounts> lstPartyCounts = new List<PartysCounts>();
            // Every path returns this object. When respcode is not "1", only ResposeCode and
            // Description are set. When an exception is caught, any fields assigned before the
            // throw stay as they were.
            PartiesResult Result = new PartiesResult();
            try
            {
                // Convert.ToInt32 throws a FormatException for non-numeric text such as "abc". The
                // catch below handles it, and the caller receives a Result with nothing assigned.
                dsuserRules = Userdal.GetUserRuleAccess(Convert.ToInt32(userId));
                // A null result skips the loop, so all six flags keep the values they already hold
                // on this instance. A non-null DataSet must still contain at least one table,
                // because Tables[0] is indexed directly.
                if (dsuserRules != null)
                {
                    // Each row is matched against six UserRules values, and a row with any other
                    // RuleId_Fk is ignored. When two rows carry the same rule, the later row wins
                    // because the field is simply overwritten. Access must convert to a Boolean: a
                    // bit column or text such as "True" works, and DBNull throws into the catch.
                    foreach (DataRow row in dsuserRules.Tables[0].Rows)
                    {
                        if (Convert.ToInt32(row["RuleId_Fk"]) == (int)UserRules.SeeAssigned)
                            _seeAssigned = Convert.ToBoolean(row["Access"]);
                        else if (Convert.ToInt32(row["RuleId_Fk"]) == (int)UserRules.SeeUnassigned)
                            _seeUnassigned = Convert.ToBoolean(row["Access"]);
                        else if (Convert.ToInt32(row["RuleId_Fk"]) == (int)UserRules.SeeOthers)
                            _seeOthers = Convert.ToBoolean(row["Access"]);
                        else if (Convert.ToInt32(row["RuleId_Fk"]) == (int)UserRules.IsDirectDropOff)
                            _isDirectDropOff = Convert.ToBoolean(row["Access"]);
                        else if (Convert.ToInt32(row["RuleId_Fk"]) == (int)UserRules.Remove)
                            _remove = Convert.ToBoolean(row["Access"]);
                        else if (Convert.ToInt32(row["RuleId_Fk"]) == (int)UserRules.Edit)
                            _edit = Convert.ToBoolean(row["Access"]);
                    }
                }
                // The code relies on two result tables from this call. Tables[0] holds the party
                // rows, and "Table1" holds a single status row with respcode and description
                // columns.
                dsallparties = dal.CompletedCancelAllPickupsBetweenDates(id, FromDate, ToDate, Key);
                // Rows[0] is read without a count check. A missing "Table1" table or an empty one
                // throws, and the catch handles it.
                string respcode = dsallparties.Tables["Table1"].Rows[0]["respcode"].ToString();
                string description = dsallparties.Tables["Table1"].Rows[0]["description"].ToString();
                // Only the exact text "1" continues into the party-building branches. Any other
                // value goes straight to the else block near the end, which passes respcode and
                // description through unchanged.
                if (respcode == "1")
                {
                    // These defaults feed the "count(size)" summary. When no rows survive
                    // filtering they stay at 0 and the empty string, which the empty-result
                    // branches render as "0(0)".
                    int TotalParties = 0;
                    string PartySize = string.Empty;
                    // Three modes share this exact comparison chain: "bydriver" buckets by
                    // DriverName, "bytime" by ReserveTime, and any other value, including null, by
                    // LocFromTo.
                    if (setting == "bydriver")
                    {
                        // An empty party table skips filtering entirely and goes to the "117"
                        // reply in the matching else block.
                        if (dsallparties.Tables[0].Rows.Count > 0)
                        {
                            DataSet dscompanymaster = dal.GetCompanymaster(id);
                            DataTable dt_Companymaster = new DataTable();
                            dt_Companymaster = dscompanymaster.Tables[0];
                            var gmapsetting = dt_Companymaster.Rows[0]["GMapSetting"];
                            // DefaultView is the table's own shared view, so setting RowFilter
                            // here changes which rows the view exposes. The underlying table keeps
                            // all of its rows.
                            DataView dataView = dsallparties.Tables[0].DefaultView;
                            // Each later RowFilter assignment replaces this one instead of adding
                            // to it, so the Status=6 condition is joined back on after them.
                            dataView.RowFilter = "Status=6";
                            // The three flags choose a driver filter. The code treats DriverId_Fk
                            // -1 as unassigned and the user's own id as assigned to them. With
                            // userId "42": assigned only gives "DriverId_Fk=42"; unassigned only
                            // gives "DriverId_Fk=-1"; others only gives "DriverId_Fk<>42 and
                            // DriverId_Fk<>-1"; assigned and unassigned gives "DriverId_Fk=42 or
                            // DriverId_Fk=-1". With no flag set, the view is dropped and nothing
                            // is shown. With all three set, no branch matches and only the status
                            // filter remains.
                            if (!_seeAssigned && !_seeUnassigned && !_seeOthers)
                                dataView = (DataView)null;
                            else if (!_seeAssigned && !_seeUnassigned && _seeOthers)
                                dataView.RowFilter = "DriverId_Fk<>" + userId + " and DriverId_Fk<>-1";
                            else if (!_seeAssigned && _seeUnassigned && !_seeOthers)
                                dataView.RowFilter = "DriverId_Fk=-1";
                            else if (!_seeAssigned && _seeUnassigned && _seeOthers)
                                dataView.RowFilter = "DriverId_Fk<>" + userId;
                            else if (_seeAssigned && !_seeUnassigned && !_seeOthers)
                                dataView.RowFilter = "DriverId_Fk=" + userId;
                            else if (_seeAssigned && !_seeUnassigned && _seeOthers)
                                dataView.RowFilter = "DriverId_Fk<>-1";
                            else if (_seeAssigned && _seeUnassigned && !_seeOthers)
                                dataView.RowFilter = "DriverId_Fk=" + userId + " or DriverId_Fk=" + (-1).ToString();
                            // The null test is needed because the all-flags-off case replaced the
                            // view with null. Calling AppendRowFilter on the RowFilter of a null
                            // view would throw.
                            if (dataView != null) dataView.RowFilter = AppendRowFilter(dataView.RowFilter, "Status=6");
                            // ToTable copies only the rows that pass the filter into a new table,
                            // which becomes Tables[0] of dsFilteredParties. When the view is null no
                            // table is added, so the next check must test dataView first or
                            // Tables[0] would throw.
                            if (dataView != null)
                                dsFilteredParties.Tables.Add(dataView.ToTable());
                            // When this test fails, either because every flag is off or because
                            // the filter left no rows, the code falls through to the "117" reply.
                            if (dataView != null && dsFilteredParties.Tables[0].Rows.Count > 0)
                            {
                                DataTable DataTableGroupBy = new DataTable();
                                DataTableGroupBy = dsFilteredParties.Tables[0];
                                // Rows are grouped by DriverName, and each group is sorted by
                                // Booking_Date using the column value's own comparison. LINQ
                                // GroupBy emits groups in the order each key first appears in the
                                // table. For example, rows A(late), B, A(early) yield [A(early),
                                // A(late)] and then [B], and this order decides the order parties
                                // are added below.
                                List<IOrderedEnumerable<DataRow>> list = DataTableGroupBy.AsEnumerable().GroupBy(r => new
                                {
                                    DriverName = r["DriverName"]
                                }).Select(g => g.OrderBy(r => r["Booking_Date"])).ToList();
                                if (list.Count > 0)
                                {
                                    // The total is the number of filtered rows, counted across all
                                    // groups, not the number of groups.
                                    TotalParties = dsFilteredParties.Tables[0].Rows.Count;
                                    // Field<int> needs Size to be an Int32 column with no nulls. A
                                    // DBNull or any other column type throws an
                                    // InvalidCastException into the catch. For example, sizes 2, 3
                                    // and 4 sum to 9, and the total is stored as the string "9".
                                    PartySize = ((IEnumerable<DataRow>)DataTableGroupBy.AsEnumerable()).Sum(k => k.Field<int>("Size")).ToString();
                                    string funchResponseCode = dsallparties.Tables["Table1"].Rows[0]["respcode"].ToString();
                                    string funchResponseErrorText = dsallparties.Tables["Table1"].Rows[0]["description"].ToString();
                                    Result.ResposeCode = funchResponseCode;
                                    Result.Description = funchResponseErrorText;
                                    // These are the bucket names: distinct driver names from the
                                    // filtered rows, sorted ascending. Field<string> returns null
                                    // for a DBNull name, and OrderBy places a null key first.
                                    var LocationList = dsFilteredParties.Tables[0].AsEnumerable().Select(dataRow => new
                                    {
                                        Name = dataRow.Field<string>("DriverName")
                                    }).OrderBy(jj => jj.Name).Distinct().ToList();
                                    if (funchResponseCode == "1")
                                    {
                                        // lstparties grows across every group and row. partyadd
                                        // becomes Result.data, and lstmsgs collects the button
                                        // messages added after the row loop.
                                        List<Parties> lstparties = new List<Parties>();
                                        PartyAddress partyadd = new PartyAddress();
                                        List<PartyMessages> lstmsgs = new List<PartyMessages>();
                                        foreach (IEnumerable<DataRow> dataRows in list)
                                        {
                                            foreach (DataRow dataRow in dataRows.AsEnumerable<DataRow>())
                                            {
                                                // A new Parties and a new icon list are created for
                                                // each row, so no row shares icon entries with
                                                // another.
                                                Parties list_add = new Parties();
                                                List<IconList> lsticonlist = new List<IconList>();
                                                list_add.Booking_Date = dataRow["Booking_Date"].ToString();
                                                list_add.FirstName = dataRow["FirstName"].ToString();
                                                list_add.LastName = dataRow["LastName"].ToString();
                                                list_add.PartyInfo = dataRow["PartyInfo"].ToString();
                                                list_add.Code = dataRow["Code"].ToString();
                                                list_add.CommonId = dataRow["CommonId"].ToString();
                                                list_add.DriverName = dataRow["DriverName"].ToString();
                                                list_add.LOC = dataRow["LOC"].ToString();
                                                list_add.PhoneNumber = dataRow["PhoneNumber"].ToString();
                                                list_add.PartyType = dataRow["PartyType"].ToString();
                                                list_add.RecordType = dataRow["RecordType"].ToString();
                                                list_add.LocTo = dataRow["LocTo"].ToString();
                                                list_add.LocFrom = dataRow["LocFrom"].ToString();
                                                list_add.LocFromTo = dataRow["LocFromTo"].ToString();
                                                list_add.FromLocationAddress = dataRow["FromLocationAddress"].ToString();
                                                list_add.ToLocationAddress = dataRow["ToLocationAddress"].ToString();
                                                list_add.ReserveTime = dataRow["ReserveTime"].ToString();
                                                // FromId and ToId go through ToString before
                                                // Convert.ToInt32. A DBNull therefore becomes "" and
                                                // throws a FormatException, which ends the whole
                                                // call in the catch.
                                                list_add.FromId = Convert.ToInt32(dataRow["FromId"].ToString());
                                                list_add.ToId = Convert.ToInt32(dataRow["ToId"].ToString());
                                                // In by-driver mode the two common keys hold
                                                // LocFromTo and ReserveTime. The by-time mode stores
                                                // DriverName and LocFromTo, and the default mode
                                                // stores DriverName and ReserveTime.
                                                list_add.CommonKeyDriver = dataRow["LocFromTo"].ToString();
                                                list_add.CommonKeyTime = dataRow["ReserveTime"].ToString();
                                                list_add.TripCharge = Convert.ToDouble(dataRow["TripCharge"]);
                                                list_add.Tax = Convert.ToDouble(dataRow["Tax"]);
                                                list_add.ServiceFee = Convert.ToDouble(dataRow["ServiceFee"]);
                                                list_add.Gratuiaty = Convert.ToDouble(dataRow["Gratuiaty"]);
                                                list_add.AddlGratuiaty = Convert.ToDouble(dataRow["AddlGratuiaty"]);
                                                list_add.TotalCharge = Convert.ToDouble(dataRow["TotalCharge"]);
                                                list_add.TotalChargeWithOutAddlGratuity = Convert.ToDouble(dataRow["TotalCharge"]) - Convert.ToDouble(dataRow["AddlGratuiaty"]);
                                                list_add.Status = Convert.ToInt32(dataRow["Status"].ToString());
                                                list_add.Wait = Convert.ToInt32(dataRow["Wait"]);
                                                // The color comes from Getwaitingcolor using four
                                                // inputs: Wait, PartyTypeId_Fk, QuotedWait and
                                                // TimeWarn. QuotedWait is the only one given a
                                                // fallback, where empty text (including DBNull)
                                                // becomes 0. Wait and TimeWarn must already be
                                                // numeric.
                                                list_add.WaitingColor = Getwaitingcolor(Convert.ToInt32(dataRow["Wait"]), Convert.ToInt32(dataRow["PartyTypeId_Fk"]), Convert.ToInt32(dataRow["QuotedWait"].ToString() == "" ? "0" : dataRow["QuotedWait"].ToString()), Convert.ToInt32(dataRow["TimeWarn"]));
                                                // The hours text is derived from the Wait column's
                                                // string form, passed to GetMintsToHours. The
                                                // numeric Wait two lines up comes from the same
                                                // column.
                                                list_add.WaitHours = GetMintsToHours(dataRow["Wait"].ToString());
                                                list_add.Direction = dataRow["Direction"].ToString();
                                                list_add.DriverId = Convert.ToInt32(dataRow["DriverId_Fk"]);
                                                // An empty DriverStatus, which includes DBNull since
                                                // it renders as "", is stored as 0 instead of
                                                // throwing.
                                                list_add.DriverStatus = Convert.ToInt32(dataRow["DriverStatus"].ToString() == "" ? "0" : dataRow["DriverStatus"].ToString());
                                                list_add.PartyId = Convert.ToInt32(dataRow["PartyId_Pk"]);
                                                list_add.PaymentOption = Convert.ToInt32(dataRow["PaymentOption"]);
                                                list_add.Size = Convert.ToInt32(dataRow["Size"]);
                                                list_add.ChildCount = Convert.ToInt32(dataRow["ChildCount"]);
                                                list_add.AdultCount = Convert.ToInt32(dataRow["AdultCount"]);
                                                list_add.DriverPhone = dataRow["DriverPhone"].ToString();
                                                list_add.Res_Hours = dataRow["Res_Hours"].ToString();
                                                list_add.Res_Minutes = dataRow["Res_Minutes"].ToString();
                                                list_add.SMSProvider = dataRow["SMSProvider"].ToString();
                                                // PaymentName is filled from the row's "Name"
                                                // column, not from a column named PaymentName.
                                                list_add.PaymentName = dataRow["Name"].ToString();
                                                list_add.RoomNumber = dataRow["RoomNumber"].ToString();
                                                list_add.Notes = dataRow["Notes"].ToString();
                                                list_add.ExternalNotes = dataRow["ExternalNotes"].ToString();
                                                list_add.PartyTypeId = Convert.ToInt32(dataRow["PartyTypeId_Fk"]);
                                                list_add.AlternatePhone = dataRow["AlternatePhone"].ToString();
                                                list_add.PickedupTime = dataRow["PickedupTime"].ToString();
                                                list_add.Reserve_day_format = dataRow["Reserve_day_format"].ToString();
                                                // The literal "No FlightNumber" is turned into an
                                                // empty string. That makes the URL checks below
                                                // treat it the same as having no flight.
                                                list_add.FlightNUmber = dataRow["FlightNUmber"].ToString() == "No FlightNumber" ? "" : dataRow["FlightNUmber"].ToString();
                                                list_add.Email = dataRow["Email"].ToString();
                                                list_add.navurl = dataRow["navurl"].ToString();
                                                list_add.navurl2 = dataRow["navurl2"].ToString();
                                                list_add.FlightNumberDeparture = dataRow["FlightNumberDeparture"].ToString() == "No FlightNumber" ? "" : dataRow["FlightNumberDeparture"].ToString();
                                                // The link is FlightTrackingUrl, then navurl, a
                                                // slash and the flight number, followed by year,
                                                // month and date parts of Booking_Date formatted as
                                                // "yyyy", "MM" and "dd". A March booking therefore
                                                // gives month=03. Convert.ToDateTime parses
                                                // Booking_Date with the current culture, so text it
                                                // cannot parse throws into the catch.
                                                if (list_add.FlightNUmber != "")
                                                    list_add.PickupAirlineUrl = FlightTrackingUrl + list_add.navurl + "/" + list_add.FlightNUmber + "?year=" + Convert.ToDateTime(list_add.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(list_add.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(list_add.Booking_Date).ToString("dd");
                                                else
                                                    list_add.PickupAirlineUrl = "";
                                                // The drop-off link uses the same pattern as the
                                                // pickup link, but with navurl2 and the departure
                                                // flight number. It still takes its date from
                                                // Booking_Date.
                                                if (list_add.FlightNumberDeparture != "")
                                                    list_add.DropoffAirlineUrl = FlightTrackingUrl + list_add.navurl2 + "/" + list_add.FlightNumberDeparture + "?year=" + Convert.ToDateTime(list_add.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(list_add.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(list_add.Booking_Date).ToString("dd");
                                                else
                                                    list_add.DropoffAirlineUrl = "";
                                                list_add.CreatedBy = dataRow["CreatedBy"].ToString();
                                                list_add.VIP = dataRow["VIP"].ToString();
                                                list_add.WheelChair = dataRow["WheelChair"].ToString();
                                                list_add.BabySeat = dataRow["BabySeat"].ToString();
                                                list_add.Pet = dataRow["Pet"].ToString();
                                                // This reduces to true exactly when the ParkingType
                                                // text is non-empty. A DBNull renders as "" and so
                                                // gives false. The raw text is kept separately in
                                                // ParkingTypeName.
                                                list_add.ParkingType = Convert.ToBoolean(((dataRow["ParkingType"].ToString() == "" ? 0 : 1) != 0 ? 1 : 0) != 0);
                                                list_add.FromLocLat = dataRow["FromLocLat"].ToString();
                                                list_add.FromLocLong = dataRow["FromLocLong"].ToString();
                                                list_add.ToLocLat = dataRow["ToLocLat"].ToString();
                                                list_add.ToLocLong = dataRow["ToLocLong"].ToString();
                                                list_add.ToLocName = dataRow["ToLocName"].ToString();
                                                list_add.FromLocName = dataRow["FromLocName"].ToString();
                                                list_add.FromLocPhone = dataRow["FromLocPhone"].ToString();
                                                list_add.ToLocPhone = dataRow["ToLocPhone"].ToString();
                                                list_add.FromLocUrl = dataRow["FromLocUrl"].ToString();
                                                list_add.ToLocUrl = dataRow["ToLocUrl"].ToString();
                                                list_add.FromPickupNote = dataRow["FromPickupNote"].ToString();
                                                list_add.FromDropOffNote = dataRow["FromDropOffNote"].ToString();
                                                list_add.ToPickupNote = dataRow["ToPickupNote"].ToString();
                                                list_add.ToDropOffNote = dataRow["ToDropOffNote"].ToString();
                                                list_add.ParkingTypeName = dataRow["ParkingType"].ToString();
                                                // The app setting is read again for every row and
                                                // put in front of each icon's Image value. If the
                                                // setting is absent, the null concatenates as an
                                                // empty string, leaving just the Image text.
                                                string str1 = WebConfigurationManager.AppSettings["IconListPath"];
                                                // This makes one data call per party row, keyed by
                                                // PartyId_Pk. A result with no tables would throw on
                                                // Tables[0].
                                                DataSet partyIconList = dal.GetPartyIconList(Convert.ToInt32(dataRow["PartyId_Pk"]));
                                                if (partyIconList.Tables[0].Rows.Count > 0)
                                                {
                                                    foreach (DataRow row in partyIconList.Tables[0].Rows)
                                                    {
                                                        IconList objIcons = new IconList();
                                                        objIcons.IconList_PK = Convert.ToInt32(row["IconList_PK"].ToString());
                                                        objIcons.IconName = row["Name"].ToString();
                                                        objIcons.Image = str1 + row["Image"].ToString();
                                                        lsticonlist.Add(objIcons);
                                                        // Assigning inside the loop leaves the same list
                                                        // reference each time. When the party has no icon
                                                        // rows, IconList is not assigned here at all.
                                                        list_add.IconList = lsticonlist;
                                                    }
                                                }
                                                // Convert.ToBoolean accepts a bit value or the text
                                                // "True" or "False". A DBNull throws into the catch.
                                                list_add.PartySMS = Convert.ToBoolean(dataRow["PartySMS"]);
                                                lstparties.Add(list_add);
                                                List<Parties> source = new List<Parties>();
                                                List<LocationFrom> locationFromList = new List<LocationFrom>();
                                                // The bucket list is rebuilt after each row from
                                                // everything in lstparties so far. Only the value
                                                // left after the last row reaches the result. For
                                                // example, drivers A and B with rows A, A, B end
                                                // with bucket A holding two parties and bucket B
                                                // holding one.
                                                foreach (var data in LocationList)
                                                {
                                                    LocationFrom _datalocation = new LocationFrom();
                                                    _datalocation.LocFromTo = data.Name;
                                                    // Buckets match on exact, case-sensitive DriverName
                                                    // equality. A party appears in the bucket whose name
                                                    // equals the text taken from its DriverName column.
                                                    source = ((IEnumerable<Parties>)lstparties).Where(j => j.DriverName == _datalocation.LocFromTo).ToList();
                                                    _datalocation.PartiesList = source;
                                                    locationFromList.Add(_datalocation);
                                                }
                                                partyadd.LocFromTo = locationFromList;
                                            }
                                        }
                                        // The button messages are fetched once after all rows are
                                        // built, with fixed arguments apart from id. The result
                                        // must contain a table named "table", or the lookup
                                        // returns null and the loop throws.
                                        dsbuttonmsgs = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                                        foreach (DataRow row in dsbuttonmsgs.Tables["table"].Rows)
                                        {
                                            PartyMessages objmsg = new PartyMessages();
                                            // Each message row is copied field by field into a
                                            // PartyMessages, with every value turned into a
                                            // string, including the ids and status.
                                            objmsg.ButtonMessageId = row["ButtonMessageId_Pk"].ToString();
                                            objmsg.Message = row["Message"].ToString();
                                            objmsg.Code = row["Code"].ToString();
                                            objmsg.MessageType = row["MessageType"].ToString();
                                            objmsg.Status = row["Status"].ToString();
                                            objmsg.ButtonText = row["ButtonText"].ToString();
                                            objmsg.TypeId = row["TypeId"].ToString();
                                            lstmsgs.Add(objmsg);
                                        }
                                        partyadd.PartyMessageslist = lstmsgs;
                                        // The counts come from a separate call keyed by id and
                                        // userId, not from the filtered rows. They are therefore
                                        // the same whatever setting or date range was requested.
                                        DataSet dataset = dal.GetPickupAndDropoffCounts(id, userId);
                                        foreach (DataRow row in dataset.Tables["table"].Rows)
                                        {
                                            PartysCounts counts = new PartysCounts();
                                            // Each pair is shown as "count(size)": 4 drop-offs
                                            // totalling 10 people give "4(10)". The pickup size is
                                            // read from the column spelled "mypickupfsize".
                                            counts.MyDropOff = row["mydropoffcounts"].ToString() + "(" + row["mydropoffsize"].ToString() + ")";
                                            counts.MyPickUp = row["mypickupcounts"].ToString() + "(" + row["mypickupfsize"].ToString() + ")";
                                            counts.Gmap = row["mygmapcounts"].ToString() + "(" + row["mygmapsize"].ToString() + ")";
                                            lstPartyCounts.Add(counts);
                                        }
                                        partyadd.PickupAndDropoffCounts = lstPartyCounts;
                                        // The summary for the filtered rows uses the same format.
                                        // Three parties with sizes 2, 3 and 4 give "3(9)".
                                        partyadd.PartyAllcounts = TotalParties.ToString() + "(" + PartySize + ")";
                                        Result.data = partyadd;
                                    }
                                }
                                else
                                {
                                    // This reply has the same shape as the other empty replies:
                                    // code "117", a fixed description, button messages and counts,
                                    // and a "0(0)" summary.
                                    Result.ResposeCode = "117";
                                    Result.Description = "No completed party(s)";
                                    PartyAddress partyadd = new PartyAddress();
                                    List<PartyMessages> lstmsgs = new List<PartyMessages>();
                                    dsbuttonmsgs = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                                    foreach (DataRow row in dsbuttonmsgs.Tables["table"].Rows)
                                    {
                                        PartyMessages objmsg = new PartyMessages();
                                        objmsg.ButtonMessageId = row["ButtonMessageId_Pk"].ToString();
                                        objmsg.Message = row["Message"].ToString();
                                        objmsg.Code = row["Code"].ToString();
                                        objmsg.MessageType = row["MessageType"].ToString();
                                        objmsg.Status = row["Status"].ToString();
                                        objmsg.ButtonText = row["ButtonText"].ToString();
                                        objmsg.TypeId = row["TypeId"].ToString();
                                        lstmsgs.Add(objmsg);
                                    }
                                    partyadd.PartyMessageslist = lstmsgs;
                                    DataSet dataset = dal.GetPickupAndDropoffCounts(id, userId);
                                    foreach (DataRow row in dataset.Tables["table"].Rows)
                                    {
                                        PartysCounts counts = new PartysCounts();
                                        counts.MyDropOff = row["mydropoffcounts"].ToString() + "(" + row["mydropoffsize"].ToString() + ")";
                                        counts.MyPickUp = row["mypickupcounts"].ToString() + "(" + row["mypickupfsize"].ToString() + ")";
                                        counts.Gmap = row["mygmapcounts"].ToString() + "(" + row["mygmapsize"].ToString() + ")";
                                        lstPartyCounts.Add(counts);
                                    }
                                    partyadd.PickupAndDropoffCounts = lstPartyCounts;
                                    // PartySize is still empty on this path, so it is replaced
                                    // with "0" and the summary reads "0(0)".
                                    partyadd.PartyAllcounts = TotalParties.ToString() + "(" + (PartySize.ToString() == "" ? "0" : PartySize) + ")";
                                    Result.data = partyadd;
                                }
                            }
                            else
                            {
                                // This path runs when every visibility flag was off, so the view
                                // was set to null, or when the filters left no rows. It sends the
                                // same "117" reply.
                                Result.ResposeCode = "117";
                                Result.Description = "No completed party(s)";
                                PartyAddress partyadd = new PartyAddress();
                                List<PartyMessages> lstmsgs = new List<PartyMessages>();
                                dsbuttonmsgs = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                                foreach (DataRow row in dsbuttonmsgs.Tables["table"].Rows)
                                {
                                    PartyMessages objmsg = new PartyMessages();
                                    objmsg.ButtonMessageId = row["ButtonMessageId_Pk"].ToString();
                                    objmsg.Message = row["Message"].ToString();
                                    objmsg.Code = row["Code"].ToString();
                                    objmsg.MessageType = row["MessageType"].ToString();
                                    objmsg.Status = row["Status"].ToString();
                                    objmsg.ButtonText = row["ButtonText"].ToString();
                                    objmsg.TypeId = row["TypeId"].ToString();
                                    lstmsgs.Add(objmsg);
                                }
                                partyadd.PartyMessageslist = lstmsgs;
                                DataSet dataset = dal.GetPickupAndDropoffCounts(id, userId);
                                foreach (DataRow row in dataset.Tables["table"].Rows)
                                {
                                    PartysCounts counts = new PartysCounts();
                                    counts.MyDropOff = row["mydropoffcounts"].ToString() + "(" + row["mydropoffsize"].ToString() + ")";
                                    counts.MyPickUp = row["mypickupcounts"].ToString() + "(" + row["mypickupfsize"].ToString() + ")";
                                    counts.Gmap = row["mygmapcounts"].ToString() + "(" + row["mygmapsize"].ToString() + ")";
                                    lstPartyCounts.Add(counts);
                                }
                                partyadd.PickupAndDropoffCounts = lstPartyCounts;
                                partyadd.PartyAllcounts = TotalParties.ToString() + "(" + (PartySize.ToString() == "" ? "0" : PartySize) + ")";
                                Result.data = partyadd;
                            }
                        }
                        else
                        {
                            // Reached when the data layer returned no party rows at all. No
                            // company lookup or filtering is done before the "117" reply is built.
                            Result.ResposeCode = "117";
                            Result.Description = "No completed party(s)";
                            PartyAddress partyadd = new PartyAddress();
                            List<PartyMessages> lstmsgs = new List<PartyMessages>();
                            dsbuttonmsgs = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                            foreach (DataRow row in dsbuttonmsgs.Tables["table"].Rows)
                            {
                                PartyMessages objmsg = new PartyMessages();
                                objmsg.ButtonMessageId = row["ButtonMessageId_Pk"].ToString();
                                objmsg.Message = row["Message"].ToString();
                                objmsg.Code = row["Code"].ToString();
                                objmsg.MessageType = row["MessageType"].ToString();
                                objmsg.Status = row["Status"].ToString();
                                objmsg.ButtonText = row["ButtonText"].ToString();
                                objmsg.TypeId = row["TypeId"].ToString();
                                lstmsgs.Add(objmsg);
                            }
                            partyadd.PartyMessageslist = lstmsgs;
                            DataSet dataset = dal.GetPickupAndDropoffCounts(id, userId);
                            foreach (DataRow row in dataset.Tables["table"].Rows)
                            {
                                PartysCounts counts = new PartysCounts();
                                counts.MyDropOff = row["mydropoffcounts"].ToString() + "(" + row["mydropoffsize"].ToString() + ")";
                                counts.MyPickUp = row["mypickupcounts"].ToString() + "(" + row["mypickupfsize"].ToString() + ")";
                                counts.Gmap = row["mygmapcounts"].ToString() + "(" + row["mygmapsize"].ToString() + ")";
                                lstPartyCounts.Add(counts);
                            }
                            partyadd.PickupAndDropoffCounts = lstPartyCounts;
                            partyadd.PartyAllcounts = TotalParties.ToString() + "(" + (PartySize.ToString() == "" ? "0" : PartySize) + ")";
                            Result.data = partyadd;
                        }
                    }
                    else if (setting == "bytime")
                    {
                        if (dsallparties.Tables[0].Rows.Count > 0)
                        {
                            DataSet dscompanymaster = dal.GetCompanymaster(id);
                            DataTable dt_Companymaster = new DataTable();
                            dt_Companymaster = dscompanymaster.Tables[0];
                            var gmapsetting = dt_Companymaster.Rows[0]["GMapSetting"];
                            DataView dataView = dsallparties.Tables[0].DefaultView;
                            dataView.RowFilter = "Status=6";
                            if (!_seeAssigned && !_seeUnassigned && !_seeOthers)
                                dataView = (DataView)null;
                            else if (!_seeAssigned && !_seeUnassigned && _seeOthers)
                                dataView.RowFilter = "DriverId_Fk<>" + userId + " and DriverId_Fk<>-1";
                            else if (!_seeAssigned && _seeUnassigned && !_seeOthers)
                                dataView.RowFilter = "DriverId_Fk=-1";
                            else if (!_seeAssigned && _seeUnassigned && _seeOthers)
                                dataView.RowFilter = "DriverId_Fk<>" + userId;
                            else if (_seeAssigned && !_seeUnassigned && !_seeOthers)
                                dataView.RowFilter = "DriverId_Fk=" + userId;
                            else if (_seeAssigned && !_seeUnassigned && _seeOthers)
                                dataView.RowFilter = "DriverId_Fk<>-1";
                            else if (_seeAssigned && _seeUnassigned && !_seeOthers)
                                dataView.RowFilter = "DriverId_Fk=" + userId + " or DriverId_Fk=" + (-1).ToString();
                            if (dataView != null) dataView.RowFilter = AppendRowFilter(dataView.RowFilter, "Status=6");
                            if (dataView != null)
                                dsFilteredParties.Tables.Add(dataView.ToTable());
                            // The null test must come first, because with a null view no table was
                            // added and Tables[0] would throw.
                            if (dataView != null && dsFilteredParties.Tables[0].Rows.Count > 0)
                            {
                                DataTable DataTableGroupBy = dsFilteredParties.Tables[0];
                                // Rows are grouped by the raw ReserveTime value and each group is
                                // sorted by Booking_Date. Groups come out in the order their first
                                // row appears, and that order drives the order of lstparties.
                                List<IOrderedEnumerable<DataRow>> list = DataTableGroupBy.AsEnumerable().GroupBy(r => new
                                {
                                    ReserveTime = r["ReserveTime"]
                                }).Select(g => g.OrderBy(r => r["Booking_Date"])).ToList();
                                if (list.Count > 0)
                                {
                                    TotalParties = dsFilteredParties.Tables[0].Rows.Count;
                                    // This is the same Int32 requirement on Size as in the other
                                    // modes: a null or non-integer column throws, and sizes 1 and
                                    // 5 give "6".
                                    PartySize = ((IEnumerable<DataRow>)DataTableGroupBy.AsEnumerable()).Sum(k => k.Field<int>("Size")).ToString();
                                    string funchResponseCode = dsallparties.Tables["Table1"].Rows[0]["respcode"].ToString();
                                    string funchResponseErrorText = dsallparties.Tables["Table1"].Rows[0]["description"].ToString();
                                    Result.ResposeCode = funchResponseCode;
                                    Result.Description = funchResponseErrorText;
                                    // Field<string> needs ReserveTime to be a string column. A
                                    // column of any other type throws an InvalidCastException
                                    // here. The distinct, sorted times become the bucket names.
                                    var LocationList = dsFilteredParties.Tables[0].AsEnumerable().Select(dataRow => new
                                    {
                                        Name = dataRow.Field<string>("ReserveTime")
                                    }).OrderBy(jj => jj.Name).Distinct().ToList();
                                    if (funchResponseCode == "1")
                                    {
                                        List<Parties> lstparties = new List<Parties>();
                                        PartyAddress partyadd = new PartyAddress();
                                        List<PartyMessages> lstmsgs = new List<PartyMessages>();
                                        foreach (IEnumerable<DataRow> dataRows in list)
                                        {
                                            foreach (DataRow dataRow in dataRows.AsEnumerable<DataRow>())
                                            {
                                                Parties list_add = new Parties();
                                                List<IconList> lsticonlist = new List<IconList>();
                                                list_add.Booking_Date = dataRow["Booking_Date"].ToString();
                                                list_add.FirstName = dataRow["FirstName"].ToString();
                                                list_add.LastName = dataRow["LastName"].ToString();
                                                list_add.PartyInfo = dataRow["PartyInfo"].ToString();
                                                list_add.Code = dataRow["Code"].ToString();
                                                list_add.CommonId = dataRow["CommonId"].ToString();
                                                list_add.DriverName = dataRow["DriverName"].ToString();
                                                list_add.LOC = dataRow["LOC"].ToString();
                                                list_add.PhoneNumber = dataRow["PhoneNumber"].ToString();
                                                list_add.PartyType = dataRow["PartyType"].ToString();
                                                list_add.RecordType = dataRow["RecordType"].ToString();
                                                list_add.LocTo = dataRow["LocTo"].ToString();
                                                list_add.LocFrom = dataRow["LocFrom"].ToString();
                                                list_add.LocFromTo = dataRow["LocFromTo"].ToString();
                                                list_add.FromLocationAddress = dataRow["FromLocationAddress"].ToString();
                                                list_add.ToLocationAddress = dataRow["ToLocationAddress"].ToString();
                                                list_add.ReserveTime = dataRow["ReserveTime"].ToString();
                                                list_add.FromId = Convert.ToInt32(dataRow["FromId"].ToString());
                                                list_add.ToId = Convert.ToInt32(dataRow["ToId"].ToString());
                                                // In by-time mode CommonKeyDriver holds DriverName
                                                // and CommonKeyTime holds LocFromTo. The by-driver
                                                // branch fills these two keys from different
                                                // columns.
                                                list_add.CommonKeyDriver = dataRow["DriverName"].ToString();
                                                list_add.CommonKeyTime = dataRow["LocFromTo"].ToString();
                                                list_add.TripCharge = Convert.ToDouble(dataRow["TripCharge"]);
                                                list_add.Tax = Convert.ToDouble(dataRow["Tax"]);
                                                list_add.ServiceFee = Convert.ToDouble(dataRow["ServiceFee"]);
                                                list_add.Gratuiaty = Convert.ToDouble(dataRow["Gratuiaty"]);
                                                list_add.AddlGratuiaty = Convert.ToDouble(dataRow["AddlGratuiaty"]);
                                                list_add.TotalCharge = Convert.ToDouble(dataRow["TotalCharge"]);
                                                list_add.TotalChargeWithOutAddlGratuity = Convert.ToDouble(dataRow["TotalCharge"]) - Convert.ToDouble(dataRow["AddlGratuiaty"]);
                                                list_add.Status = Convert.ToInt32(dataRow["Status"].ToString());
                                                list_add.Wait = Convert.ToInt32(dataRow["Wait"]);
                                                // The color inputs are the same as in the other
                                                // modes, with the same fallback for an empty
                                                // QuotedWait. A DBNull in Wait, PartyTypeId_Fk or
                                                // TimeWarn throws.
                                                list_add.WaitingColor = Getwaitingcolor(Convert.ToInt32(dataRow["Wait"]), Convert.ToInt32(dataRow["PartyTypeId_Fk"]), Convert.ToInt32(dataRow["QuotedWait"].ToString() == "" ? "0" : dataRow["QuotedWait"].ToString()), Convert.ToInt32(dataRow["TimeWarn"]));
                                                list_add.WaitHours = GetMintsToHours(dataRow["Wait"].ToString());
                                                list_add.Direction = dataRow["Direction"].ToString();
                                                list_add.DriverId = Convert.ToInt32(dataRow["DriverId_Fk"]);
                                                list_add.DriverStatus = Convert.ToInt32(dataRow["DriverStatus"].ToString() == "" ? "0" : dataRow["DriverStatus"].ToString());
                                                list_add.PartyId = Convert.ToInt32(dataRow["PartyId_Pk"]);
                                                list_add.PaymentOption = Convert.ToInt32(dataRow["PaymentOption"]);
                                                list_add.Size = Convert.ToInt32(dataRow["Size"]);
                                                list_add.ChildCount = Convert.ToInt32(dataRow["ChildCount"]);
                                                list_add.AdultCount = Convert.ToInt32(dataRow["AdultCount"]);
                                                list_add.DriverPhone = dataRow["DriverPhone"].ToString();
                                                list_add.Res_Hours = dataRow["Res_Hours"].ToString();
                                                list_add.Res_Minutes = dataRow["Res_Minutes"].ToString();
                                                list_add.SMSProvider = dataRow["SMSProvider"].ToString();
                                                list_add.PaymentName = dataRow["Name"].ToString();
                                                list_add.RoomNumber = dataRow["RoomNumber"].ToString();
                                                list_add.Notes = dataRow["Notes"].ToString();
                                                list_add.ExternalNotes = dataRow["ExternalNotes"].ToString();
                                                list_add.PartyTypeId = Convert.ToInt32(dataRow["PartyTypeId_Fk"]);
                                                list_add.AlternatePhone = dataRow["AlternatePhone"].ToString();
                                                list_add.PickedupTime = dataRow["PickedupTime"].ToString();
                                                list_add.Reserve_day_format = dataRow["Reserve_day_format"].ToString();
                                                list_add.FlightNUmber = dataRow["FlightNUmber"].ToString() == "No FlightNumber" ? "" : dataRow["FlightNUmber"].ToString();
                                                list_add.Email = dataRow["Email"].ToString();
                                                list_add.navurl = dataRow["navurl"].ToString();
                                                list_add.navurl2 = dataRow["navurl2"].ToString();
                                                list_add.FlightNumberDeparture = dataRow["FlightNumberDeparture"].ToString() == "No FlightNumber" ? "" : dataRow["FlightNumberDeparture"].ToString();
                                                if (list_add.FlightNUmber != "")
                                                    list_add.PickupAirlineUrl = FlightTrackingUrl + list_add.navurl + "/" + list_add.FlightNUmber + "?year=" + Convert.ToDateTime(list_add.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(list_add.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(list_add.Booking_Date).ToString("dd");
                                                else
                                                    list_add.PickupAirlineUrl = "";
                                                if (list_add.FlightNumberDeparture != "")
                                                    list_add.DropoffAirlineUrl = FlightTrackingUrl + list_add.navurl2 + "/" + list_add.FlightNumberDeparture + "?year=" + Convert.ToDateTime(list_add.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(list_add.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(list_add.Booking_Date).ToString("dd");
                                                else
                                                    list_add.DropoffAirlineUrl = "";
                                                list_add.CreatedBy = dataRow["CreatedBy"].ToString();
                                                list_add.VIP = dataRow["VIP"].ToString();
                                                list_add.WheelChair = dataRow["WheelChair"].ToString();
                                                list_add.BabySeat = dataRow["BabySeat"].ToString();
                                                list_add.Pet = dataRow["Pet"].ToString();
                                                list_add.ParkingType = Convert.ToBoolean(((dataRow["ParkingType"].ToString() == "" ? 0 : 1) != 0 ? 1 : 0) != 0);
                                                list_add.FromLocLat = dataRow["FromLocLat"].ToString();
                                                list_add.FromLocLong = dataRow["FromLocLong"].ToString();
                                                list_add.ToLocLat = dataRow["ToLocLat"].ToString();
                                                list_add.ToLocLong = dataRow["ToLocLong"].ToString();
                                                list_add.ToLocName = dataRow["ToLocName"].ToString();
                                                list_add.FromLocName = dataRow["FromLocName"].ToString();
                                                list_add.FromLocPhone = dataRow["FromLocPhone"].ToString();
                                                list_add.ToLocPhone = dataRow["ToLocPhone"].ToString();
                                                list_add.FromLocUrl = dataRow["FromLocUrl"].ToString();
                                                list_add.ToLocUrl = dataRow["ToLocUrl"].ToString();
                                                list_add.FromPickupNote = dataRow["FromPickupNote"].ToString();
                                                list_add.FromDropOffNote = dataRow["FromDropOffNote"].ToString();
                                                list_add.ToPickupNote = dataRow["ToPickupNote"].ToString();
                                                list_add.ToDropOffNote = dataRow["ToDropOffNote"].ToString();
                                                list_add.ParkingTypeName = dataRow["ParkingType"].ToString();
                                                // The icon path prefix is read per row, exactly as
                                                // in the by-driver branch.
                                                string str1 = WebConfigurationManager.AppSettings["IconListPath"];
                                                // Each party row triggers its own icon lookup, so
                                                // the number of data calls grows with the number of
                                                // visible parties.
                                                DataSet partyIconList = dal.GetPartyIconList(Convert.ToInt32(dataRow["PartyId_Pk"]));
                                                if (partyIconList.Tables[0].Rows.Count > 0)
                                                {
                                                    foreach (DataRow row in partyIconList.Tables[0].Rows)
                                                    {
                                                        IconList objIcons = new IconList();
                                                        objIcons.IconList_PK = Convert.ToInt32(row["IconList_PK"].ToString());
                                                        objIcons.IconName = row["Name"].ToString();
                                                        objIcons.Image = str1 + row["Image"].ToString();
                                                        lsticonlist.Add(objIcons);
                                                        list_add.IconList = lsticonlist;
                                                    }
                                                }
                                                list_add.PartySMS = Convert.ToBoolean(dataRow["PartySMS"]);
                                                lstparties.Add(list_add);
                                                List<Parties> source = new List<Parties>();
                                                List<LocationFrom> locationFromList = new List<LocationFrom>();
                                                // The buckets are rebuilt after every row. The final
                                                // pass groups all parties under each distinct
                                                // ReserveTime text.
                                                foreach (var data in LocationList)
                                                {
                                                    LocationFrom _datalocation = new LocationFrom();
                                                    _datalocation.LocFromTo = data.Name;
                                                    source = ((IEnumerable<Parties>)lstparties).Where(j => j.ReserveTime == _datalocation.LocFromTo).ToList();
                                                    _datalocation.PartiesList = source;
                                                    locationFromList.Add(_datalocation);
                                                }
                                                partyadd.LocFromTo = locationFromList;
                                            }
                                        }
                                        // The button messages and counts are attached only after
                                        // the row loop, so they appear once in the payload however
                                        // many rows there are.
                                        dsbuttonmsgs = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                                        foreach (DataRow row in dsbuttonmsgs.Tables["table"].Rows)
                                        {
                                            PartyMessages objmsg = new PartyMessages();
                                            objmsg.ButtonMessageId = row["ButtonMessageId_Pk"].ToString();
                                            objmsg.Message = row["Message"].ToString();
                                            objmsg.Code = row["Code"].ToString();
                                            objmsg.MessageType = row["MessageType"].ToString();
                                            objmsg.Status = row["Status"].ToString();
                                            objmsg.ButtonText = row["ButtonText"].ToString();
                                            objmsg.TypeId = row["TypeId"].ToString();
                                            lstmsgs.Add(objmsg);
                                        }
                                        partyadd.PartyMessageslist = lstmsgs;
                                        DataSet dataset = dal.GetPickupAndDropoffCounts(id, userId);
                                        foreach (DataRow row in dataset.Tables["table"].Rows)
                                        {
                                            PartysCounts counts = new PartysCounts();
                                            counts.MyDropOff = row["mydropoffcounts"].ToString() + "(" + row["mydropoffsize"].ToString() + ")";
                                            counts.MyPickUp = row["mypickupcounts"].ToString() + "(" + row["mypickupfsize"].ToString() + ")";
                                            counts.Gmap = row["mygmapcounts"].ToString() + "(" + row["mygmapsize"].ToString() + ")";
                                            lstPartyCounts.Add(counts);
                                        }
                                        partyadd.PickupAndDropoffCounts = lstPartyCounts;
                                        // The summary pairs the number of filtered rows with the
                                        // summed Size. For example, 2 rows with sizes 3 and 4 give
                                        // "2(7)".
                                        partyadd.PartyAllcounts = TotalParties.ToString() + "(" + PartySize + ")";
                                        Result.data = partyadd;
                                    }
                                }
                                else
                                {
                                    // This reply has the same "117" shape as the other empty
                                    // replies in this mode, with the summary rendered as "0(0)".
                                    Result.ResposeCode = "117";
                                    Result.Description = "No completed party(s)";
                                    PartyAddress partyadd = new PartyAddress();
                                    List<PartyMessages> lstmsgs = new List<PartyMessages>();
                                    dsbuttonmsgs = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                                    foreach (DataRow row in dsbuttonmsgs.Tables["table"].Rows)
                                    {
                                        PartyMessages objmsg = new PartyMessages();
                                        objmsg.ButtonMessageId = row["ButtonMessageId_Pk"].ToString();
                                        objmsg.Message = row["Message"].ToString();
                                        objmsg.Code = row["Code"].ToString();
                                        objmsg.MessageType = row["MessageType"].ToString();
                                        objmsg.Status = row["Status"].ToString();
                                        objmsg.ButtonText = row["ButtonText"].ToString();
                                        objmsg.TypeId = row["TypeId"].ToString();
                                        lstmsgs.Add(objmsg);
                                    }
                                    partyadd.PartyMessageslist = lstmsgs;
                                    DataSet dataset = dal.GetPickupAndDropoffCounts(id, userId);
                                    foreach (DataRow row in dataset.Tables["table"].Rows)
                                    {
                                        PartysCounts counts = new PartysCounts();
                                        counts.MyDropOff = row["mydropoffcounts"].ToString() + "(" + row["mydropoffsize"].ToString() + ")";
                                        counts.MyPickUp = row["mypickupcounts"].ToString() + "(" + row["mypickupfsize"].ToString() + ")";
                                        counts.Gmap = row["mygmapcounts"].ToString() + "(" + row["mygmapsize"].ToString() + ")";
                                        lstPartyCounts.Add(counts);
                                    }
                                    partyadd.PickupAndDropoffCounts = lstPartyCounts;
                                    partyadd.PartyAllcounts = TotalParties.ToString() + "(" + (PartySize.ToString() == "" ? "0" : PartySize) + ")";
                                    Result.data = partyadd;
                                }
                            }
                            else
                            {
                                // This path covers a null view (no visibility flag set) and a
                                // filter that left no rows, for the by-time mode.
                                Result.ResposeCode = "117";
                                Result.Description = "No completed party(s)";
                                PartyAddress partyadd = new PartyAddress();
                                List<PartyMessages> lstmsgs = new List<PartyMessages>();
                                dsbuttonmsgs = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                                foreach (DataRow row in dsbuttonmsgs.Tables["table"].Rows)
                                {
                                    PartyMessages objmsg = new PartyMessages();
                                    objmsg.ButtonMessageId = row["ButtonMessageId_Pk"].ToString();
                                    objmsg.Message = row["Message"].ToString();
                                    objmsg.Code = row["Code"].ToString();
                                    objmsg.MessageType = row["MessageType"].ToString();
                                    objmsg.Status = row["Status"].ToString();
                                    objmsg.ButtonText = row["ButtonText"].ToString();
                                    objmsg.TypeId = row["TypeId"].ToString();
                                    lstmsgs.Add(objmsg);
                                }
                                partyadd.PartyMessageslist = lstmsgs;
                                DataSet dataset = dal.GetPickupAndDropoffCounts(id, userId);
                                foreach (DataRow row in dataset.Tables["table"].Rows)
                                {
                                    PartysCounts counts = new PartysCounts();
                                    counts.MyDropOff = row["mydropoffcounts"].ToString() + "(" + row["mydropoffsize"].ToString() + ")";
                                    counts.MyPickUp = row["mypickupcounts"].ToString() + "(" + row["mypickupfsize"].ToString() + ")";
                                    counts.Gmap = row["mygmapcounts"].ToString() + "(" + row["mygmapsize"].ToString() + ")";
                                    lstPartyCounts.Add(counts);
                                }
                                partyadd.PickupAndDropoffCounts = lstPartyCounts;
                                partyadd.PartyAllcounts = TotalParties.ToString() + "(" + (PartySize.ToString() == "" ? "0" : PartySize) + ")";
                                Result.data = partyadd;
                            }
                        }
                        else
                        {
                            // By-time mode with an empty party table ends here, with a "117" reply
                            // and no filtering.
                            Result.ResposeCode = "117";
                            Result.Description = "No completed party(s)";
                            PartyAddress partyadd = new PartyAddress();
                            List<PartyMessages> lstmsgs = new List<PartyMessages>();
                            dsbuttonmsgs = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                            foreach (DataRow row in dsbuttonmsgs.Tables["table"].Rows)
                            {
                                PartyMessages objmsg = new PartyMessages();
                                objmsg.ButtonMessageId = row["ButtonMessageId_Pk"].ToString();
                                objmsg.Message = row["Message"].ToString();
                                objmsg.Code = row["Code"].ToString();
                                objmsg.MessageType = row["MessageType"].ToString();
                                objmsg.Status = row["Status"].ToString();
                                objmsg.ButtonText = row["ButtonText"].ToString();
                                objmsg.TypeId = row["TypeId"].ToString();
                                lstmsgs.Add(objmsg);
                            }
                            partyadd.PartyMessageslist = lstmsgs;
                            DataSet dataset = dal.GetPickupAndDropoffCounts(id, userId);
                            foreach (DataRow row in dataset.Tables["table"].Rows)
                            {
                                PartysCounts counts = new PartysCounts();
                                counts.MyDropOff = row["mydropoffcounts"].ToString() + "(" + row["mydropoffsize"].ToString() + ")";
                                counts.MyPickUp = row["mypickupcounts"].ToString() + "(" + row["mypickupfsize"].ToString() + ")";
                                counts.Gmap = row["mygmapcounts"].ToString() + "(" + row["mygmapsize"].ToString() + ")";
                                lstPartyCounts.Add(counts);
                            }
                            partyadd.PickupAndDropoffCounts = lstPartyCounts;
                            partyadd.PartyAllcounts = TotalParties.ToString() + "(" + (PartySize.ToString() == "" ? "0" : PartySize) + ")";
                            Result.data = partyadd;
                        }
                    }
                    else if (dsallparties.Tables[0].Rows.Count > 0)
                    {
                        DataSet dscompanymaster = dal.GetCompanymaster(id);
                        DataTable dt_Companymaster = new DataTable();
                        dt_Companymaster = dscompanymaster.Tables[0];
                        var gmapsetting = dt_Companymaster.Rows[0]["GMapSetting"];
                        DataView dataView = dsallparties.Tables[0].DefaultView;
                        dataView.RowFilter = "Status=6";
                        if (!_seeAssigned && !_seeUnassigned && !_seeOthers)
                            dataView = (DataView)null;
                        else if (!_seeAssigned && !_seeUnassigned && _seeOthers)
                            dataView.RowFilter = "DriverId_Fk<>" + userId + " and DriverId_Fk<>-1";
                        else if (!_seeAssigned && _seeUnassigned && !_seeOthers)
                            dataView.RowFilter = "DriverId_Fk=-1";
                        else if (!_seeAssigned && _seeUnassigned && _seeOthers)
                            dataView.RowFilter = "DriverId_Fk<>" + userId;
                        else if (_seeAssigned && !_seeUnassigned && !_seeOthers)
                            dataView.RowFilter = "DriverId_Fk=" + userId;
                        else if (_seeAssigned && !_seeUnassigned && _seeOthers)
                            dataView.RowFilter = "DriverId_Fk<>-1";
                        else if (_seeAssigned && _seeUnassigned && !_seeOthers)
                            dataView.RowFilter = "DriverId_Fk=" + userId + " or DriverId_Fk=" + (-1).ToString();
                        if (dataView != null) dataView.RowFilter = AppendRowFilter(dataView.RowFilter, "Status=6");
                        if (dataView != null)
                            dsFilteredParties.Tables.Add(dataView.ToTable());
                        // As in the other modes, the view must be tested before Tables[0] is read,
                        // because the all-flags-off case added no table.
                        if (dataView != null && dsFilteredParties.Tables[0].Rows.Count > 0)
                        {
                            DataTable DataTableGroupBy = dsFilteredParties.Tables[0];
                            // Rows are grouped by the raw LocFromTo value, and each group is
                            // sorted by Booking_Date. Group order follows each key's first
                            // appearance in the filtered table.
                            List<IOrderedEnumerable<DataRow>> list = DataTableGroupBy.AsEnumerable().GroupBy(r => new
                            {
                                LocFromTo = r["LocFromTo"]
                            }).Select(g => g.OrderBy(r => r["Booking_Date"])).ToList();
                            if (list.Count > 0)
                            {
                                TotalParties = dsFilteredParties.Tables[0].Rows.Count;
                                // Size must again be a non-null Int32 column for this sum to
                                // succeed.
                                PartySize = ((IEnumerable<DataRow>)DataTableGroupBy.AsEnumerable()).Sum(k => k.Field<int>("Size")).ToString();
                                string funchResponseCode = dsallparties.Tables["Table1"].Rows[0]["respcode"].ToString();
                                string funchResponseErrorText = dsallparties.Tables["Table1"].Rows[0]["description"].ToString();
                                Result.ResposeCode = funchResponseCode;
                                Result.Description = funchResponseErrorText;
                                // Field<string> needs LocFromTo to be a string column. The
                                // distinct, sorted values become the bucket names that
                                // partyadd.LocFromTo is built from.
                                var LocationList = dsFilteredParties.Tables[0].AsEnumerable().Select(dataRow => new
                                {
                                    Name = dataRow.Field<string>("LocFromTo")
                                }).OrderBy(jj => jj.Name).Distinct().ToList();
                                if (funchResponseCode == "1")
                                {
                                    List<Parties> lstparties = new List<Parties>();
                                    PartyAddress partyadd = new PartyAddress();
                                    List<PartyMessages> lstmsgs = new List<PartyMessages>();
                                    foreach (IEnumerable<DataRow> dataRows in list)
                                    {
                                        foreach (DataRow dataRow in dataRows.AsEnumerable<DataRow>())
                                        {
                                            Parties list_add = new Parties();
                                            List<IconList> lsticonlist = new List<IconList>();
                                            list_add.Booking_Date = dataRow["Booking_Date"].ToString();
                                            list_add.FirstName = dataRow["FirstName"].ToString();
                                            list_add.LastName = dataRow["LastName"].ToString();
                                            list_add.PartyInfo = dataRow["PartyInfo"].ToString();
                                            list_add.Code = dataRow["Code"].ToString();
                                            list_add.CommonId = dataRow["CommonId"].ToString();
                                            list_add.DriverName = dataRow["DriverName"].ToString();
                                            list_add.LOC = dataRow["LOC"].ToString();
                                            list_add.PhoneNumber = dataRow["PhoneNumber"].ToString();
                                            list_add.PartyType = dataRow["PartyType"].ToString();
                                            list_add.RecordType = dataRow["RecordType"].ToString();
                                            list_add.LocTo = dataRow["LocTo"].ToString();
                                            list_add.LocFrom = dataRow["LocFrom"].ToString();
                                            list_add.LocFromTo = dataRow["LocFromTo"].ToString();
                                            list_add.FromLocationAddress = dataRow["FromLocationAddress"].ToString();
                                            list_add.ToLocationAddress = dataRow["ToLocationAddress"].ToString();
                                            list_add.ReserveTime = dataRow["ReserveTime"].ToString();
                                            list_add.FromId = Convert.ToInt32(dataRow["FromId"].ToString());
                                            list_add.ToId = Convert.ToInt32(dataRow["ToId"].ToString());
                                            // In this mode CommonKeyDriver holds DriverName and
                                            // CommonKeyTime holds ReserveTime.
                                            list_add.CommonKeyDriver = dataRow["DriverName"].ToString();
                                            list_add.CommonKeyTime = dataRow["ReserveTime"].ToString();
                                            list_add.TripCharge = Convert.ToDouble(dataRow["TripCharge"]);
                                            list_add.Tax = Convert.ToDouble(dataRow["Tax"]);
                                            list_add.ServiceFee = Convert.ToDouble(dataRow["ServiceFee"]);
                                            list_add.Gratuiaty = Convert.ToDouble(dataRow["Gratuiaty"]);
                                            list_add.AddlGratuiaty = Convert.ToDouble(dataRow["AddlGratuiaty"]);
                                            list_add.TotalCharge = Convert.ToDouble(dataRow["TotalCharge"]);
                                            list_add.TotalChargeWithOutAddlGratuity = Convert.ToDouble(dataRow["TotalCharge"]) - Convert.ToDouble(dataRow["AddlGratuiaty"]);
                                            list_add.Status = Convert.ToInt32(dataRow["Status"].ToString());
                                            list_add.Wait = Convert.ToInt32(dataRow["Wait"]);
                                            list_add.WaitingColor = Getwaitingcolor(Convert.ToInt32(dataRow["Wait"]), Convert.ToInt32(dataRow["PartyTypeId_Fk"]), Convert.ToInt32(dataRow["QuotedWait"].ToString() == "" ? "0" : dataRow["QuotedWait"].ToString()), Convert.ToInt32(dataRow["TimeWarn"]));
                                            list_add.WaitHours = GetMintsToHours(dataRow["Wait"].ToString());
                                            list_add.Direction = dataRow["Direction"].ToString();
                                            list_add.DriverId = Convert.ToInt32(dataRow["DriverId_Fk"]);
                                            list_add.DriverStatus = Convert.ToInt32(dataRow["DriverStatus"].ToString() == "" ? "0" : dataRow["DriverStatus"].ToString());
                                            list_add.PartyId = Convert.ToInt32(dataRow["PartyId_Pk"]);
                                            list_add.PaymentOption = Convert.ToInt32(dataRow["PaymentOption"]);
                                            list_add.Size = Convert.ToInt32(dataRow["Size"]);
                                            list_add.ChildCount = Convert.ToInt32(dataRow["ChildCount"]);
                                            list_add.AdultCount = Convert.ToInt32(dataRow["AdultCount"]);
                                            list_add.DriverPhone = dataRow["DriverPhone"].ToString();
                                            list_add.Res_Hours = dataRow["Res_Hours"].ToString();
                                            list_add.Res_Minutes = dataRow["Res_Minutes"].ToString();
                                            list_add.SMSProvider = dataRow["SMSProvider"].ToString();
                                            list_add.PaymentName = dataRow["Name"].ToString();
                                            list_add.RoomNumber = dataRow["RoomNumber"].ToString();
                                            list_add.Notes = dataRow["Notes"].ToString();
                                            list_add.ExternalNotes = dataRow["ExternalNotes"].ToString();
                                            list_add.PartyTypeId = Convert.ToInt32(dataRow["PartyTypeId_Fk"]);
                                            list_add.AlternatePhone = dataRow["AlternatePhone"].ToString();
                                            list_add.PickedupTime = dataRow["PickedupTime"].ToString();
                                            list_add.Reserve_day_format = dataRow["Reserve_day_format"].ToString();
                                            list_add.FlightNUmber = dataRow["FlightNUmber"].ToString() == "No FlightNumber" ? "" : dataRow["FlightNUmber"].ToString();
                                            list_add.Email = dataRow["Email"].ToString();
                                            list_add.navurl = dataRow["navurl"].ToString();
                                            list_add.navurl2 = dataRow["navurl2"].ToString();
                                            // Both flight columns use the same "No FlightNumber"
                                            // sentinel. The drop-off link below is produced only
                                            // when the departure flight number is non-empty.
                                            list_add.FlightNumberDeparture = dataRow["FlightNumberDeparture"].ToString() == "No FlightNumber" ? "" : dataRow["FlightNumberDeparture"].ToString();
                                            if (list_add.FlightNUmber != "")
                                                list_add.PickupAirlineUrl = FlightTrackingUrl + list_add.navurl + "/" + list_add.FlightNUmber + "?year=" + Convert.ToDateTime(list_add.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(list_add.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(list_add.Booking_Date).ToString("dd");
                                            else
                                                list_add.PickupAirlineUrl = "";
                                            if (list_add.FlightNumberDeparture != "")
                                                list_add.DropoffAirlineUrl = FlightTrackingUrl + list_add.navurl2 + "/" + list_add.FlightNumberDeparture + "?year=" + Convert.ToDateTime(list_add.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(list_add.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(list_add.Booking_Date).ToString("dd");
                                            else
                                                list_add.DropoffAirlineUrl = "";
                                            list_add.CreatedBy = dataRow["CreatedBy"].ToString();
                                            list_add.VIP = dataRow["VIP"].ToString();
                                            list_add.WheelChair = dataRow["WheelChair"].ToString();
                                            list_add.BabySeat = dataRow["BabySeat"].ToString();
                                            list_add.Pet = dataRow["Pet"].ToString();
                                            list_add.ParkingType = Convert.ToBoolean(((dataRow["ParkingType"].ToString() == "" ? 0 : 1) != 0 ? 1 : 0) != 0);
                                            list_add.FromLocLat = dataRow["FromLocLat"].ToString();
                                            list_add.FromLocLong = dataRow["FromLocLong"].ToString();
                                            list_add.ToLocLat = dataRow["ToLocLat"].ToString();
                                            list_add.ToLocLong = dataRow["ToLocLong"].ToString();
                                            list_add.ToLocName = dataRow["ToLocName"].ToString();
                                            list_add.FromLocName = dataRow["FromLocName"].ToString();
                                            list_add.FromLocPhone = dataRow["FromLocPhone"].ToString();
                                            list_add.ToLocPhone = dataRow["ToLocPhone"].ToString();
                                            list_add.FromLocUrl = dataRow["FromLocUrl"].ToString();
                                            list_add.ToLocUrl = dataRow["ToLocUrl"].ToString();
                                            list_add.FromPickupNote = dataRow["FromPickupNote"].ToString();
                                            list_add.FromDropOffNote = dataRow["FromDropOffNote"].ToString();
                                            list_add.ToPickupNote = dataRow["ToPickupNote"].ToString();
                                            list_add.ToDropOffNote = dataRow["ToDropOffNote"].ToString();
                                            list_add.ParkingTypeName = dataRow["ParkingType"].ToString();
                                            string str1 = WebConfigurationManager.AppSettings["IconListPath"];
                                            // The per-party icon lookup runs here as in the other
                                            // modes. A failure in any single lookup aborts the
                                            // whole call into the catch.
                                            DataSet partyIconList = dal.GetPartyIconList(Convert.ToInt32(dataRow["PartyId_Pk"]));
                                            if (partyIconList.Tables[0].Rows.Count > 0)
                                            {
                                                foreach (DataRow row in partyIconList.Tables[0].Rows)
                                                {
                                                    IconList objIcons = new IconList();
                                                    objIcons.IconList_PK = Convert.ToInt32(row["IconList_PK"].ToString());
                                                    objIcons.IconName = row["Name"].ToString();
                                                    objIcons.Image = str1 + row["Image"].ToString();
                                                    lsticonlist.Add(objIcons);
                                                    list_add.IconList = lsticonlist;
                                                }
                                            }
                                            list_add.PartySMS = Convert.ToBoolean(dataRow["PartySMS"]);
                                            lstparties.Add(list_add);
                                            List<Parties> source = new List<Parties>();
                                            List<LocationFrom> locationFromList = new List<LocationFrom>();
                                            foreach (var data in LocationList)
                                            {
                                                LocationFrom _datalocation = new LocationFrom();
                                                _datalocation.LocFromTo = data.Name;
                                                // A party joins the bucket whose name equals its
                                                // LocFromTo text. Here the bucket property and the
                                                // grouping key hold the same column.
                                                source = ((IEnumerable<Parties>)lstparties).Where(j => j.LocFromTo == _datalocation.LocFromTo).ToList();
                                                _datalocation.PartiesList = source;
                                                locationFromList.Add(_datalocation);
                                            }
                                            partyadd.LocFromTo = locationFromList;
                                        }
                                    }
                                    // The button messages are fetched after every row is built, so
                                    // a failure here discards the already-built party list and
                                    // leaves Result.data unset.
                                    dsbuttonmsgs = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                                    foreach (DataRow row in dsbuttonmsgs.Tables["table"].Rows)
                                    {
                                        PartyMessages objmsg = new PartyMessages();
                                        objmsg.ButtonMessageId = row["ButtonMessageId_Pk"].ToString();
                                        objmsg.Message = row["Message"].ToString();
                                        objmsg.Code = row["Code"].ToString();
                                        objmsg.MessageType = row["MessageType"].ToString();
                                        objmsg.Status = row["Status"].ToString();
                                        objmsg.ButtonText = row["ButtonText"].ToString();
                                        objmsg.TypeId = row["TypeId"].ToString();
                                        lstmsgs.Add(objmsg);
                                    }
                                    partyadd.PartyMessageslist = lstmsgs;
                                    DataSet dataset = dal.GetPickupAndDropoffCounts(id, userId);
                                    foreach (DataRow row in dataset.Tables["table"].Rows)
                                    {
                                        PartysCounts counts = new PartysCounts();
                                        counts.MyDropOff = row["mydropoffcounts"].ToString() + "(" + row["mydropoffsize"].ToString() + ")";
                                        counts.MyPickUp = row["mypickupcounts"].ToString() + "(" + row["mypickupfsize"].ToString() + ")";
                                        counts.Gmap = row["mygmapcounts"].ToString() + "(" + row["mygmapsize"].ToString() + ")";
                                        lstPartyCounts.Add(counts);
                                    }
                                    partyadd.PickupAndDropoffCounts = lstPartyCounts;
                                    // With 4 filtered rows whose sizes total 11, the summary is
                                    // "4(11)".
                                    partyadd.PartyAllcounts = TotalParties.ToString() + "(" + PartySize + ")";
                                    Result.data = partyadd;
                                }
                            }
                            else
                            {
                                // This is the same "117" empty reply, built after grouping
                                // produced no groups.
                                Result.ResposeCode = "117";
                                Result.Description = "No completed party(s)";
                                PartyAddress partyadd = new PartyAddress();
                                List<PartyMessages> lstmsgs = new List<PartyMessages>();
                                dsbuttonmsgs = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                                foreach (DataRow row in dsbuttonmsgs.Tables["table"].Rows)
                                {
                                    PartyMessages objmsg = new PartyMessages();
                                    objmsg.ButtonMessageId = row["ButtonMessageId_Pk"].ToString();
                                    objmsg.Message = row["Message"].ToString();
                                    objmsg.Code = row["Code"].ToString();
                                    objmsg.MessageType = row["MessageType"].ToString();
                                    objmsg.Status = row["Status"].ToString();
                                    objmsg.ButtonText = row["ButtonText"].ToString();
                                    objmsg.TypeId = row["TypeId"].ToString();
                                    lstmsgs.Add(objmsg);
                                }
                                partyadd.PartyMessageslist = lstmsgs;
                                DataSet dataset = dal.GetPickupAndDropoffCounts(id, userId);
                                foreach (DataRow row in dataset.Tables["table"].Rows)
                                {
                                    PartysCounts counts = new PartysCounts();
                                    counts.MyDropOff = row["mydropoffcounts"].ToString() + "(" + row["mydropoffsize"].ToString() + ")";
                                    counts.MyPickUp = row["mypickupcounts"].ToString() + "(" + row["mypickupfsize"].ToString() + ")";
                                    counts.Gmap = row["mygmapcounts"].ToString() + "(" + row["mygmapsize"].ToString() + ")";
                                    lstPartyCounts.Add(counts);
                                }
                                partyadd.PickupAndDropoffCounts = lstPartyCounts;
                                partyadd.PartyAllcounts = TotalParties.ToString() + "(" + (PartySize.ToString() == "" ? "0" : PartySize) + ")";
                                Result.data = partyadd;
                            }
                        }
                        else
                        {
                            // This path is reached when the view was null or the filters left no
                            // rows in the LocFromTo mode.
                            Result.ResposeCode = "117";
                            Result.Description = "No completed party(s)";
                            PartyAddress partyadd = new PartyAddress();
                            List<PartyMessages> lstmsgs = new List<PartyMessages>();
                            dsbuttonmsgs = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                            foreach (DataRow row in dsbuttonmsgs.Tables["table"].Rows)
                            {
                                PartyMessages objmsg = new PartyMessages();
                                objmsg.ButtonMessageId = row["ButtonMessageId_Pk"].ToString();
                                objmsg.Message = row["Message"].ToString();
                                objmsg.Code = row["Code"].ToString();
                                objmsg.MessageType = row["MessageType"].ToString();
                                objmsg.Status = row["Status"].ToString();
                                objmsg.ButtonText = row["ButtonText"].ToString();
                                objmsg.TypeId = row["TypeId"].ToString();
                                lstmsgs.Add(objmsg);
                            }
                            partyadd.PartyMessageslist = lstmsgs;
                            DataSet dataset = dal.GetPickupAndDropoffCounts(id, userId);
                            foreach (DataRow row in dataset.Tables["table"].Rows)
                            {
                                PartysCounts counts = new PartysCounts();
                                counts.MyDropOff = row["mydropoffcounts"].ToString() + "(" + row["mydropoffsize"].ToString() + ")";
                                counts.MyPickUp = row["mypickupcounts"].ToString() + "(" + row["mypickupfsize"].ToString() + ")";
                                counts.Gmap = row["mygmapcounts"].ToString() + "(" + row["mygmapsize"].ToString() + ")";
                                lstPartyCounts.Add(counts);
                            }
                            partyadd.PickupAndDropoffCounts = lstPartyCounts;
                            partyadd.PartyAllcounts = TotalParties.ToString() + "(" + (PartySize.ToString() == "" ? "0" : PartySize) + ")";
                            Result.data = partyadd;
                        }
                    }
                    else
                    {
                        // Reached when the party table is empty and setting is neither "bydriver"
                        // nor "bytime". The reply is the same "117" shape with a "0(0)" summary.
                        Result.ResposeCode = "117";
                        Result.Description = "No completed party(s)";
                        PartyAddress partyadd = new PartyAddress();
                        List<PartyMessages> lstmsgs = new List<PartyMessages>();
                        dsbuttonmsgs = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                        foreach (DataRow row in dsbuttonmsgs.Tables["table"].Rows)
                        {
                            PartyMessages objmsg = new PartyMessages();
                            objmsg.ButtonMessageId = row["ButtonMessageId_Pk"].ToString();
                            objmsg.Message = row["Message"].ToString();
                            objmsg.Code = row["Code"].ToString();
                            objmsg.MessageType = row["MessageType"].ToString();
                            objmsg.Status = row["Status"].ToString();
                            objmsg.ButtonText = row["ButtonText"].ToString();
                            objmsg.TypeId = row["TypeId"].ToString();
                            lstmsgs.Add(objmsg);
                        }
                        partyadd.PartyMessageslist = lstmsgs;
                        DataSet dataset = dal.GetPickupAndDropoffCounts(id, userId);
                        foreach (DataRow row in dataset.Tables["table"].Rows)
                        {
                            PartysCounts counts = new PartysCounts();
                            counts.MyDropOff = row["mydropoffcounts"].ToString() + "(" + row["mydropoffsize"].ToString() + ")";
                            counts.MyPickUp = row["mypickupcounts"].ToString() + "(" + row["mypickupfsize"].ToString() + ")";
                            counts.Gmap = row["mygmapcounts"].ToString() + "(" + row["mygmapsize"].ToString() + ")";
                            lstPartyCounts.Add(counts);
                        }
                        partyadd.PickupAndDropoffCounts = lstPartyCounts;
                        // TotalParties is still 0 and PartySize is still empty on this path, so
                        // the string is "0(0)".
                        partyadd.PartyAllcounts = TotalParties.ToString() + "(" + (PartySize.ToString() == "" ? "0" : PartySize) + ")";
                        Result.data = partyadd;
                    }
                }
                else
                {
                    // When the data layer reports anything other than "1", its code and
                    // description are passed through. No message or count calls are made, and data
                    // is not assigned.
                    Result.ResposeCode = respcode;
                    Result.Description = description;
                }
            }
            catch (Exception ex)
            {
                // The exception is logged with the method name and functionParameters and is not
                // rethrown. The caller gets Result as it stood at the throw, for example with
                // ResposeCode already "1" but data not yet set.
                ExceptionBAL.Exception(ex, str, functionParameters);
                errorXml = Helper.ErrorXml(ex.Message, functionParameters);
            }
            // This is the single return point for every path, including the catch.
            return Result;
        }
    }
}

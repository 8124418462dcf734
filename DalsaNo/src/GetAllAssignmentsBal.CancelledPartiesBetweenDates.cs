/*
 * Gathers the cancelled parties for one company between two dates and returns them in buckets,
 * together with button messages and pickup/drop-off counts. The caller's rule rows first set three
 * instance visibility flags. The data layer then returns party rows and a status row. The flags
 * become a DataView filter that, together with the "Status=8" condition, decides which rows are
 * copied out. Each copied row becomes a Parties object, and those objects are bucketed by a key
 * chosen by setting: "bydriver" uses DriverName, "bytime" uses ReserveTime, and any other value
 * uses LocFromTo. The three setting branches repeat the same steps and differ only in that key and
 * in two CommonKey fields. Any exception is logged and the response is returned with whatever had
 * been set before the failure.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using ShuttleQDAL;
using System.Reflection;
using System.Data;
using System.Linq;
using System.Net.Security;
using System.Web.Configuration;
using ShuttleQEntities;
using Microsoft.IdentityModel.Tokens;

namespace DalsaNo
{
    public partial class GetAllAssignmentsBal
    {
        #region MyCancelledPartiesBetweenDates
        /// <summary>
        /// id selects the company for the party, company, message and count queries. userId selects
        /// the rule rows and is compared with DriverId_Fk in the filters. FromDate, ToDate and Key
        /// go only to the party query. setting picks which column groups and labels the buckets.
        /// </summary>
        public PartiesResult MyCancelledPartiesBetweenDates(int id, string userId, string FromDate, string ToDate, string DeviceType, string setting, string Key)
        {
            // fname gets the running method's name through reflection and is passed only to the
            // exception logger in the catch block, so the logged name follows the method's actual
            // name.
            var fname = MethodBase.GetCurrentMethod().Name.Trim();
            // log holds this instance's ToString() text and is handed to both
            // ExceptionBAL.Exception and Helper.ErrorXml when something fails; logDate and
            // logMethodStart are set to the same text.
            string logDate = ToString();
            string log = ToString();
            string logMethodStart = ToString();
            string serialized = string.Empty;
            // total and size feed the "total(size)" summary. They keep 0 and "" on every path that
            // finds no visible rows, which is why those paths swap an empty size for "0" before
            // building the summary.
            int total = 0;
            int tsize = 0;
            string tpsize = string.Empty;
            string size = string.Empty;
            // dssetting receives the party rows and the status row. dsresult receives the filtered
            // copy of those rows. dspaser is reused for the message query and then the count
            // query. dsrules holds the caller's rule rows.
            DataSet dssetting = new DataSet();
            DataSet dspaser = new DataSet();
            DataSet dsresult = new DataSet();
            DataSet dsrules = new DataSet();
            DataSet dspartysms = new DataSet();
            // list gathers one PartysCounts per row of the count query. It is declared for the
            // whole method, but each path fills it only once before handing it to the payload, so
            // entries are not doubled.
            List<PartysCounts> list = new List<PartysCounts>();
            // rowIndex never changes, so every read of the status table looks at its first row
            // only.
            int rowIndex = 0;
            // myResponse is returned on every path, including after an exception, so a caller can
            // receive it with only the code and description set and no payload.
            PartiesResult myResponse = new PartiesResult();
            try
            {
                // Convert.ToInt32 throws on a non-numeric userId, which jumps to the catch before
                // any party data is read. The same userId text is later placed directly into
                // RowFilter expressions, so it has to stay a plain integer string for those
                // expressions to parse.
                dsrules = Userdal.GetUserRuleAccess(Convert.ToInt32(userId));
                // If the rule query returns null, the loop is skipped and each visibility flag
                // keeps whatever value this instance already held. The same happens to any flag
                // whose rule has no row in the result.
                if (dsrules != null)
                {
                    foreach (DataRow dr in dsrules.Tables[0].Rows)
                    {
                        // Each rule row sets at most one flag, chosen by comparing RuleId_Fk with
                        // a UserRules value. If two rows carry the same rule, the later row wins.
                        // Access goes through Convert.ToBoolean, so it must be a bit value or
                        // "True"/"False" text. Of the six flags, only _seeAssigned, _seeUnassigned
                        // and _seeOthers are read later in this method.
                        if (Convert.ToInt32(dr["RuleId_Fk"]) == (int)UserRules.SeeAssigned)
                            _seeAssigned = Convert.ToBoolean(dr["Access"]);
                        else if (Convert.ToInt32(dr["RuleId_Fk"]) == (int)UserRules.SeeUnassigned)
                            _seeUnassigned = Convert.ToBoolean(dr["Access"]);
                        else if (Convert.ToInt32(dr["RuleId_Fk"]) == (int)UserRules.SeeOthers)
                            _seeOthers = Convert.ToBoolean(dr["Access"]);
                        else if (Convert.ToInt32(dr["RuleId_Fk"]) == (int)UserRules.IsDirectDropOff)
                            _isDirectDropOff = Convert.ToBoolean(dr["Access"]);
                        else if (Convert.ToInt32(dr["RuleId_Fk"]) == (int)UserRules.Remove)
                            _remove = Convert.ToBoolean(dr["Access"]);
                        else if (Convert.ToInt32(dr["RuleId_Fk"]) == (int)UserRules.Edit)
                            _edit = Convert.ToBoolean(dr["Access"]);
                    }
                }
                // The returned set is read in two ways: Tables[0] supplies the party rows and the
                // table named Table1 supplies a respcode and description. FromDate, ToDate and Key
                // pass through unparsed, so their format is whatever the data layer accepts.
                dssetting = dal.CompletedCancelAllPickupsBetweenDates(id, FromDate, ToDate, Key);
                // If Table1 is missing or has no rows, this read throws and the catch returns an
                // empty response.
                string responsecodeGMapSetting = dssetting.Tables["Table1"].Rows[rowIndex]["respcode"].ToString();
                string descriptionGMapSetting = dssetting.Tables["Table1"].Rows[rowIndex]["description"].ToString();
                // Only respcode "1" leads into the party-building branches. Any other code skips
                // everything and is echoed back with its description at the end.
                if (responsecodeGMapSetting == "1")
                {
                    // setting is compared case-sensitively. "bydriver" groups by DriverName,
                    // "bytime" groups by ReserveTime, and any other value, including null or
                    // different casing, falls through to the LocFromTo branch.
                    if (setting == "bydriver")
                    {
                        // With no party rows at all, this branch skips the company lookup and
                        // filtering and goes straight to the 117 reply at its end.
                        if (dssetting.Tables[0].Rows.Count > 0)
                        {
                            //Getting Company Details
                            DataSet dsCompany = dal.GetCompanymaster(id);
                            DataTable dt1 = new DataTable();
                            dt1 = dsCompany.Tables[0];
                            // The company dataset must have a table with at least one row.
                            // Otherwise the Rows[0] read throws and the call ends in the catch
                            // with only an empty response.
                            dynamic GMapSetting = dt1.Rows[0]["GMapSetting"];
                            // DefaultView belongs to the party table itself, so setting RowFilter
                            // here changes that table's default view. Rows are only hidden from
                            // the view, not removed from the table.
                            DataView view = dssetting.Tables[0].DefaultView;
                            #region DataView Filter
                            // "Status=8" is set first, but each permission case below replaces the
                            // whole filter string. The status condition is therefore passed in
                            // again through AppendRowFilter after the permission block.
                            if (view != null)
                                view.RowFilter = "Status=8";

                            #region View Filter                    
                            // The three flags select one of eight cases; with userId 42 they give
                            // these filters. All false: the view is dropped. Others only:
                            // "DriverId_Fk<>42 and DriverId_Fk<>-1". Unassigned only:
                            // "DriverId_Fk=-1". Unassigned and others: "DriverId_Fk<>42". Assigned
                            // only: "DriverId_Fk=42". Assigned and others: "DriverId_Fk<>-1".
                            // Assigned and unassigned: "DriverId_Fk=42 or DriverId_Fk=-1". All
                            // three true: no case matches and the filter stays "Status=8".
                            if (_seeAssigned == false && _seeUnassigned == false && _seeOthers == false)
                            {
                                // Setting view to null, rather than to a filter that matches
                                // nothing, is what every later null check keys on. dsresult then
                                // stays without tables and the caller gets the "No cancelled
                                // party(s)" reply.
                                view = null;
                            }
                            else
                            {
                                if (_seeAssigned == false && _seeUnassigned == false && _seeOthers == true)
                                    view.RowFilter = "DriverId_Fk<>" + userId + " and DriverId_Fk<>-1";
                                else if (_seeAssigned == false && _seeUnassigned == true && _seeOthers == false)
                                    view.RowFilter = "DriverId_Fk=-1";
                                else if (_seeAssigned == false && _seeUnassigned == true && _seeOthers == true)
                                    view.RowFilter = "DriverId_Fk<>" + userId;
                                else if (_seeAssigned == true && _seeUnassigned == false && _seeOthers == false)
                                    view.RowFilter = "DriverId_Fk=" + userId;
                                else if (_seeAssigned == true && _seeUnassigned == false && _seeOthers == true)
                                    view.RowFilter = "DriverId_Fk<>-1";
                                else if (_seeAssigned == true && _seeUnassigned == true && _seeOthers == false)
                                    view.RowFilter = "DriverId_Fk=" + userId + " or DriverId_Fk=-1";
                            }
                            #endregion View Filter
                            #endregion
                            // The current filter and "Status=8" go through AppendRowFilter, and
                            // its result becomes the final filter. This has to run after the
                            // permission block, because that block overwrites RowFilter outright
                            // and would discard a status condition applied earlier.
                            if (view != null) view.RowFilter = AppendRowFilter(view.RowFilter, "Status=8");
                            if (view != null)
                            {
                                // ToTable copies only the rows that pass the filter into a new
                                // table. Everything below, from total and size to the grouping,
                                // therefore works on the visible rows alone, and the source table
                                // keeps all its rows.
                                dsresult.Tables.Add(view.ToTable());
                            }
                            // The null test comes first because dsresult has no table when the
                            // view was dropped; && stops before Tables[0] is touched. A filter
                            // that left zero rows also ends up in the else branch.
                            if (view != null && dsresult.Tables[0].Rows.Count > 0)
                            {
                                DataTable dt = new DataTable();
                                dt = dsresult.Tables[0];
                                // Rows are grouped by their DriverName value, and each group is
                                // ordered by Booking_Date. Groups follow the order in which their
                                // first row appears in dt. For rows A (driver X), B (driver Y) and
                                // C (driver X), test holds A and C in date order, then B. test is
                                // non-empty whenever dt has rows.
                                List<IOrderedEnumerable<DataRow>> test = (from r in dt.AsEnumerable()
                                                                          group r by new { DriverName = r["DriverName"] } into g
                                                                          select g.OrderBy(r => r["Booking_Date"])).ToList();
                                #region Condition for page loading faster
                                // Here total counts the filtered rows, and size sums their Size
                                // column through Field<Int32>, which throws on a null Size. For
                                // three rows of size 2, 3 and 1, total is 3 and size is "6", which
                                // later show as "3(6)".
                                if (test.Count > 0)
                                {

                                    // Getting Total Size
                                    total = dsresult.Tables[0].Rows.Count;
                                    //Getting Total Pickups
                                    size = (from k in dt.AsEnumerable()
                                            select k.Field<Int32>("Size")).Sum().ToString();
                                    // These lines re-read the same first row of Table1 as the gate
                                    // above. The code copied into the response here is therefore
                                    // the "1" that let control into this branch.
                                    string responsecodeparties = dssetting.Tables["Table1"].Rows[rowIndex]["respcode"].ToString();
                                    string descriptionparties = dssetting.Tables["Table1"].Rows[rowIndex]["description"].ToString();
                                    myResponse.ResposeCode = responsecodeparties;
                                    myResponse.Description = descriptionparties;
                                    // names lists each distinct DriverName once, sorted as text.
                                    // It sets the order of the buckets in the payload, while test
                                    // sets the order in which parties are built. Anonymous-type
                                    // equality makes Distinct compare by the Name value.
                                    var names = (from dataRow in (dsresult.Tables[0]).AsEnumerable()
                                                 select new
                                                 {
                                                     Name = dataRow.Field<string>("DriverName")
                                                 }).OrderBy(jj => jj.Name).Distinct().ToList();
                                    // This check reads the same cell as the first gate, so with
                                    // the same dataset it passes, and parties, button messages and
                                    // counts are all attached to the payload.
                                    if (responsecodeparties == "1")
                                    {
                                        // _data collects every built party across all groups. The
                                        // bucket loop below filters it by name, so it has to hold
                                        // all earlier parties each time the bucket list is
                                        // rebuilt.
                                        List<Parties> _data = new List<Parties>();
                                        PartyAddress myadmin = new PartyAddress();
                                        List<PartyMessages> listbutton = new List<PartyMessages>();
                                        // The outer loop walks the groups in test and the inner
                                        // loop walks one group's rows in Booking_Date order. _data
                                        // therefore ends up grouped by driver and in date order
                                        // within each driver.
                                        foreach (var group in test)
                                        {
                                            foreach (var row in (group).AsEnumerable())
                                            {
                                                // A fresh Parties object and a fresh icon list are
                                                // made for every row, so one party's icons never
                                                // carry over into the next.
                                                Parties data = new Parties();
                                                List<IconList> temp = new List<IconList>();
                                                //Parties data
                                                data.Booking_Date = row["Booking_Date"].ToString();
                                                data.FirstName = row["FirstName"].ToString();
                                                data.LastName = row["LastName"].ToString();
                                                data.PartyInfo = row["PartyInfo"].ToString();
                                                data.Code = row["Code"].ToString();
                                                data.CommonId = row["CommonId"].ToString();
                                                data.DriverName = row["DriverName"].ToString();
                                                data.LOC = row["LOC"].ToString();
                                                data.PhoneNumber = row["PhoneNumber"].ToString();
                                                data.PartyType = row["PartyType"].ToString();
                                                data.RecordType = row["RecordType"].ToString();
                                                data.LocTo = row["LocTo"].ToString();
                                                data.LocFrom = row["LocFrom"].ToString();
                                                data.LocFromTo = row["LocFromTo"].ToString();
                                                data.FromLocationAddress = row["FromLocationAddress"].ToString();
                                                data.ToLocationAddress = row["ToLocationAddress"].ToString();
                                                data.ReserveTime = row["ReserveTime"].ToString();
                                                // FromId and ToId are parsed from text. A null cell
                                                // prints as "", and Convert.ToInt32 then throws a
                                                // FormatException. The catch returns the response
                                                // with its code and description already set but no
                                                // payload.
                                                data.FromId = Convert.ToInt32(row["FromId"].ToString());
                                                data.ToId = Convert.ToInt32(row["ToId"].ToString());
                                                // In this branch CommonKeyDriver takes LocFromTo and
                                                // CommonKeyTime takes ReserveTime. The other two
                                                // branches fill these keys from different columns,
                                                // so the same property carries branch-dependent
                                                // values.
                                                data.CommonKeyDriver = row["LocFromTo"].ToString();
                                                data.CommonKeyTime = row["ReserveTime"].ToString();
                                                data.TripCharge = Convert.ToDouble(row["TripCharge"]);
                                                data.Tax = Convert.ToDouble(row["Tax"]);
                                                data.ServiceFee = Convert.ToDouble(row["ServiceFee"]);
                                                data.Gratuiaty = Convert.ToDouble(row["Gratuiaty"]);
                                                data.AddlGratuiaty = Convert.ToDouble(row["AddlGratuiaty"]);
                                                data.TotalCharge = Convert.ToDouble(row["TotalCharge"]);
                                                // The charge without additional gratuity is derived
                                                // rather than read from a column. For example,
                                                // TotalCharge 50.0 and AddlGratuiaty 5.0 give 45.0.
                                                data.TotalChargeWithOutAddlGratuity = Convert.ToDouble(row["TotalCharge"]) - Convert.ToDouble(row["AddlGratuiaty"]);
                                                data.Status = Convert.ToInt32(row["Status"].ToString());
                                                data.Wait = Convert.ToInt32(row["Wait"]);
                                                // Getwaitingcolor receives the wait, the party type
                                                // id, the quoted wait and TimeWarn as integers. A
                                                // QuotedWait that prints as empty text, including a
                                                // null cell, is replaced with "0" before conversion.
                                                // Wait, PartyTypeId_Fk and TimeWarn have no such
                                                // guard and must be non-null.
                                                data.WaitingColor = Getwaitingcolor(Convert.ToInt32(row["Wait"]), Convert.ToInt32(row["PartyTypeId_Fk"]), Convert.ToInt32(row["QuotedWait"].ToString() == "" ? "0" : row["QuotedWait"].ToString()), Convert.ToInt32(row["TimeWarn"]));
                                                // GetMintsToHours receives the Wait cell as text,
                                                // not the integer converted on the previous lines.
                                                data.WaitHours = GetMintsToHours(row["Wait"].ToString());
                                                data.Direction = row["Direction"].ToString();
                                                // DriverId keeps the raw DriverId_Fk, so rows
                                                // admitted by the "DriverId_Fk=-1" filter arrive
                                                // with -1 here.
                                                data.DriverId = Convert.ToInt32(row["DriverId_Fk"]);
                                                // DriverStatus uses the same empty-to-"0" guard as
                                                // QuotedWait, so a null DriverStatus becomes 0
                                                // instead of throwing.
                                                data.DriverStatus = Convert.ToInt32(row["DriverStatus"].ToString() == "" ? "0" : row["DriverStatus"].ToString());
                                                // PartyId_Pk is converted again further down as the
                                                // key for this party's icon query.
                                                data.PartyId = Convert.ToInt32(row["PartyId_Pk"]);
                                                data.PaymentOption = Convert.ToInt32(row["PaymentOption"]);
                                                // Size reads the same column that was summed into
                                                // size through Field<Int32>, so the per-party values
                                                // add up to the summary figure.
                                                data.Size = Convert.ToInt32(row["Size"]);
                                                data.ChildCount = Convert.ToInt32(row["ChildCount"]);
                                                data.AdultCount = Convert.ToInt32(row["AdultCount"]);
                                                data.DriverPhone = row["DriverPhone"].ToString();
                                                data.Res_Hours = row["Res_Hours"].ToString();
                                                data.Res_Minutes = row["Res_Minutes"].ToString();
                                                data.SMSProvider = row["SMSProvider"].ToString();
                                                // PaymentName is read from the column called Name.
                                                data.PaymentName = row["Name"].ToString();
                                                data.RoomNumber = row["RoomNumber"].ToString();
                                                data.Notes = row["Notes"].ToString();
                                                data.ExternalNotes = row["ExternalNotes"].ToString();
                                                data.PartyTypeId = Convert.ToInt32(row["PartyTypeId_Fk"]);
                                                data.AlternatePhone = row["AlternatePhone"].ToString();
                                                data.PickedupTime = row["PickedupTime"].ToString();
                                                data.Reserve_day_format = row["Reserve_day_format"].ToString();
                                                // The text "No FlightNumber" counts as no flight and
                                                // is stored as an empty string. Only a non-empty
                                                // value produces a tracking URL below.
                                                data.FlightNUmber = row["FlightNUmber"].ToString()== "No FlightNumber" ? "" : row["FlightNUmber"].ToString();
                                                data.Email = row["Email"].ToString();
                                                // navurl and navurl2 are stored before the URL
                                                // checks because the builders below read them back
                                                // from data, not from the row.
                                                data.navurl = row["navurl"].ToString();
                                                data.navurl2 = row["navurl2"].ToString();
                                                data.FlightNumberDeparture = row["FlightNumberDeparture"].ToString() == "No FlightNumber" ? "" : row["FlightNumberDeparture"].ToString();
                                                // The pickup URL joins FlightTrackingUrl, navurl, a
                                                // slash, the flight number, and year, month and date
                                                // query values taken from Booking_Date in yyyy, MM
                                                // and dd form. Convert.ToDateTime parses
                                                // Booking_Date with the current culture, so
                                                // unreadable text throws and ends in the catch.
                                                if (data.FlightNUmber != "")
                                                {
                                                    data.PickupAirlineUrl = Convert.ToString(FlightTrackingUrl + data.navurl + @"/" + data.FlightNUmber + @"?year=" + Convert.ToDateTime(data.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(data.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(data.Booking_Date).ToString("dd"));
                                                }
                                                else
                                                    data.PickupAirlineUrl = "";
                                                // The drop-off URL is built the same way from
                                                // navurl2 and FlightNumberDeparture, and is still
                                                // dated by Booking_Date rather than a departure
                                                // date.
                                                if (data.FlightNumberDeparture != "")
                                                {
                                                    data.DropoffAirlineUrl = Convert.ToString(FlightTrackingUrl + data.navurl2 + @"/" + data.FlightNumberDeparture + @"?year=" + Convert.ToDateTime(data.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(data.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(data.Booking_Date).ToString("dd"));
                                                }
                                                else
                                                    data.DropoffAirlineUrl = "";
                                                data.CreatedBy = row["CreatedBy"].ToString();
                                                data.VIP = row["VIP"].ToString();
                                                data.WheelChair = row["WheelChair"].ToString();
                                                data.BabySeat = row["BabySeat"].ToString();
                                                data.Pet = row["Pet"].ToString();
                                                // ParkingType becomes true whenever the ParkingType
                                                // cell prints as non-empty text, and false for empty
                                                // text or null. The text itself is kept in
                                                // ParkingTypeName a few lines below.
                                                data.ParkingType = Convert.ToBoolean((row["ParkingType"].ToString() == "" ? 0 : 1) == 1 ? true : false);
                                                data.FromLocLat = row["FromLocLat"].ToString();
                                                data.FromLocLong = row["FromLocLong"].ToString();
                                                data.ToLocLat = row["ToLocLat"].ToString();
                                                data.ToLocLong = row["ToLocLong"].ToString();
                                                data.ToLocName = row["ToLocName"].ToString();
                                                data.FromLocName = row["FromLocName"].ToString();
                                                data.FromLocPhone = row["FromLocPhone"].ToString();
                                                data.ToLocPhone = row["ToLocPhone"].ToString();
                                                data.FromLocUrl = row["FromLocUrl"].ToString();
                                                data.ToLocUrl = row["ToLocUrl"].ToString();
                                                data.FromPickupNote = row["FromPickupNote"].ToString();
                                                data.FromDropOffNote = row["FromDropOffNote"].ToString();
                                                data.ToPickupNote = row["ToPickupNote"].ToString();
                                                data.ToDropOffNote = row["ToDropOffNote"].ToString();
                                                data.ParkingTypeName = row["ParkingType"].ToString();
                                                // The icon base path comes from the IconListPath app
                                                // setting. If the setting is absent, AppSettings
                                                // yields null, string concatenation treats null as
                                                // empty, and Image then holds only the stored file
                                                // value.
                                                string imagebaseUrl = WebConfigurationManager.AppSettings["IconListPath"];
                                                // Icons come from a separate query for each party
                                                // row, so the number of data-layer calls grows with
                                                // the number of visible parties.
                                                DataSet dsiconlist = dal.GetPartyIconList(Convert.ToInt32(row["PartyId_Pk"]));
                                                // When a party has no icons, IconList is never
                                                // assigned and keeps whatever a new Parties object
                                                // holds.
                                                if (dsiconlist.Tables[0].Rows.Count > 0)
                                                {
                                                    foreach (DataRow dr in dsiconlist.Tables[0].Rows)
                                                    {
                                                        IconList datatemp = new IconList();
                                                        datatemp.IconList_PK = Convert.ToInt32(dr["IconList_PK"].ToString());
                                                        datatemp.IconName = dr["Name"].ToString();
                                                        datatemp.Image = imagebaseUrl + dr["Image"].ToString();
                                                        temp.Add(datatemp);
                                                        // IconList is set to the same list object on every
                                                        // pass, so after the loop it holds all of this
                                                        // party's icons in query order.
                                                        data.IconList = temp;
                                                    }
                                                }
                                                // PartySMS goes through Convert.ToBoolean, which
                                                // accepts a bit value or "True"/"False" text and
                                                // throws on a null cell.
                                                data.PartySMS = Convert.ToBoolean(row["PartySMS"]);
                                                //End Parties data
                                                _data.Add(data);
                                                // After each party is added, the bucket list is
                                                // rebuilt from scratch over every name by filtering
                                                // _data. Only the rebuild after the last row remains
                                                // in the payload, and by then _data holds every
                                                // party. With 10 parties and 3 drivers, the rebuild
                                                // runs 10 times over 3 buckets.
                                                List<Parties> obj = new List<Parties>();
                                                List<LocationFrom> TempList = new List<LocationFrom>();
                                                string groupSize = string.Empty;
                                                foreach (var name in names)
                                                {
                                                    LocationFrom _datalocation = new LocationFrom();
                                                    // The driver name is stored in the bucket's
                                                    // LocFromTo property. The bytime and default
                                                    // branches store their own keys in the same
                                                    // property.
                                                    _datalocation.LocFromTo = name.Name;
                                                    // A bucket matches on the DriverName string taken
                                                    // from the row, so it receives that driver's parties
                                                    // in build order, which is Booking_Date order.
                                                    obj = _data.Where(j => j.DriverName == _datalocation.LocFromTo).ToList();
                                                    // For a bucket holding parties of size 2 and 4,
                                                    // tsize becomes 2 and tpsize becomes "6".
                                                    tsize = obj.Count();
                                                    tpsize = (from kk in obj
                                                              select kk.Size).Sum().ToString();
                                                    _datalocation.PartiesList = obj;
                                                    TempList.Add(_datalocation);
                                                }
                                                // The payload's bucket list is replaced after every
                                                // row. The final assignment carries one bucket per
                                                // distinct driver name, in text order.
                                                myadmin.LocFromTo = TempList;
                                            }
                                        }
                                        //Getting Button Messages
                                        dspaser = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                                        // Button messages are loaded with the company id and fixed
                                        // arguments and read from the table named "table". Each
                                        // row becomes one PartyMessages object with every field
                                        // kept as text.
                                        foreach (DataRow dr in dspaser.Tables["table"].Rows)
                                        {
                                            PartyMessages datatemp = new PartyMessages();
                                            datatemp.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                            datatemp.Message = dr["Message"].ToString();
                                            datatemp.Code = dr["Code"].ToString();
                                            datatemp.MessageType = dr["MessageType"].ToString();
                                            datatemp.Status = dr["Status"].ToString();
                                            datatemp.ButtonText = dr["ButtonText"].ToString();
                                            datatemp.TypeId = dr["TypeId"].ToString();
                                            listbutton.Add(datatemp);
                                        }
                                        // Messages are attached only after all parties are built,
                                        // so the query runs once per call rather than once per
                                        // row.
                                        myadmin.PartyMessageslist = listbutton;
                                        //Getting Count Details
                                        dspaser = dal.GetPickupAndDropoffCounts(id, userId);
                                        // Counts are fetched for the company and user, and each
                                        // row becomes three "count(size)" strings. For example,
                                        // mydropoffcounts 4 with mydropoffsize 9 gives "4(9)", and
                                        // the pickup figure is read from mypickupcounts and
                                        // mypickupfsize.
                                        foreach (DataRow dr in dspaser.Tables["table"].Rows)
                                        {
                                            PartysCounts datatemp = new PartysCounts();
                                            datatemp.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"].ToString() + ")";
                                            datatemp.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                                            datatemp.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                                            list.Add(datatemp);
                                        }
                                        //End Count Details
                                        myadmin.PickupAndDropoffCounts = list;
                                        // The summary uses the total and size worked out for the
                                        // filtered rows, such as "3(6)". size is never empty here
                                        // because summing at least one row yields a number.
                                        myadmin.PartyAllcounts = total + "(" + size + ")";
                                        // The payload is attached only at this point on the
                                        // success path. An exception earlier in the loop leaves
                                        // the response with a code and description but no data.
                                        myResponse.data = myadmin;
                                    }
                                }
                                #endregion
                                else
                                {
                                    // Code 117 with "No completed party(s)" answers the case where
                                    // test has no groups. The payload still carries button
                                    // messages and counts so the client has something to render.
                                    myResponse.ResposeCode = "117";
                                    myResponse.Description = "No completed party(s)";
                                    // A fresh payload object is created because the success path's
                                    // myadmin exists only inside its own block.
                                    PartyAddress myadmin = new PartyAddress();
                                    List<PartyMessages> listbutton1 = new List<PartyMessages>();
                                    //Getting Button Messages
                                    dspaser = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                                    foreach (DataRow dr in dspaser.Tables["table"].Rows)
                                    {
                                        PartyMessages datatemp = new PartyMessages();
                                        datatemp.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                        datatemp.Message = dr["Message"].ToString();
                                        datatemp.Code = dr["Code"].ToString();
                                        datatemp.MessageType = dr["MessageType"].ToString();
                                        datatemp.Status = dr["Status"].ToString();
                                        datatemp.ButtonText = dr["ButtonText"].ToString();
                                        datatemp.TypeId = dr["TypeId"].ToString();
                                        listbutton1.Add(datatemp);
                                    }
                                    myadmin.PartyMessageslist = listbutton1;
                                    //Getting Count Details
                                    dspaser = dal.GetPickupAndDropoffCounts(id, userId);
                                    foreach (DataRow dr in dspaser.Tables["table"].Rows)
                                    {
                                        PartysCounts datatemp = new PartysCounts();
                                        datatemp.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"].ToString() + ")";
                                        datatemp.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                                        datatemp.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                                        list.Add(datatemp);
                                    }
                                    //End                             
                                    myadmin.PickupAndDropoffCounts = list;
                                    // On this path total is 0 and size is "", so the ternary turns
                                    // the summary into "0(0)".
                                    myadmin.PartyAllcounts = total + "(" + (size.ToString() == "" ? "0" : size) + ")";
                                    myResponse.data = myadmin;
                                }
                                //End
                            }
                            else
                            {
                                // This branch covers a dropped view (all three flags false) or a
                                // filter that left no rows. It answers 117 with "No cancelled
                                // party(s)" but still fills messages and counts.
                                myResponse.ResposeCode = "117";
                                myResponse.Description = "No cancelled party(s)";
                                PartyAddress myadmin = new PartyAddress();
                                List<PartyMessages> listbutton = new List<PartyMessages>();
                                //Getting Button Messages
                                dspaser = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                                foreach (DataRow dr in dspaser.Tables["table"].Rows)
                                {
                                    PartyMessages datatemp = new PartyMessages();
                                    datatemp.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                    datatemp.Message = dr["Message"].ToString();
                                    datatemp.Code = dr["Code"].ToString();
                                    datatemp.MessageType = dr["MessageType"].ToString();
                                    datatemp.Status = dr["Status"].ToString();
                                    datatemp.ButtonText = dr["ButtonText"].ToString();
                                    datatemp.TypeId = dr["TypeId"].ToString();
                                    listbutton.Add(datatemp);
                                }
                                myadmin.PartyMessageslist = listbutton;
                                //Getting Count Details
                                dspaser = dal.GetPickupAndDropoffCounts(id, userId);
                                foreach (DataRow dr in dspaser.Tables["table"].Rows)
                                {
                                    PartysCounts datatemp = new PartysCounts();
                                    datatemp.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"].ToString() + ")";
                                    datatemp.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                                    datatemp.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                                    list.Add(datatemp);
                                }
                                //End
                                myadmin.PickupAndDropoffCounts = list;
                                // No rows were counted on this path, so the summary again reads
                                // "0(0)".
                                myadmin.PartyAllcounts = total + "(" + (size.ToString() == "" ? "0" : size) + ")";
                                myResponse.data = myadmin;
                            }
                        }
                        else
                        {
                            // Reached when the data layer returned no party rows at all. Unlike
                            // the branch above, no company lookup or filtering happens before the
                            // 117 reply.
                            myResponse.ResposeCode = "117";
                            myResponse.Description = "No cancelled party(s)";
                            PartyAddress myadmin = new PartyAddress();
                            List<PartyMessages> listbutton = new List<PartyMessages>();
                            //Getting Button Messages
                            dspaser = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                            foreach (DataRow dr in dspaser.Tables["table"].Rows)
                            {
                                PartyMessages datatemp = new PartyMessages();
                                datatemp.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                datatemp.Message = dr["Message"].ToString();
                                datatemp.Code = dr["Code"].ToString();
                                datatemp.MessageType = dr["MessageType"].ToString();
                                datatemp.Status = dr["Status"].ToString();
                                datatemp.ButtonText = dr["ButtonText"].ToString();
                                datatemp.TypeId = dr["TypeId"].ToString();
                                listbutton.Add(datatemp);
                            }
                            myadmin.PartyMessageslist = listbutton;
                            //Getting Count Details
                            dspaser = dal.GetPickupAndDropoffCounts(id, userId);
                            foreach (DataRow dr in dspaser.Tables["table"].Rows)
                            {
                                PartysCounts datatemp = new PartysCounts();
                                datatemp.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"].ToString() + ")";
                                datatemp.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                                datatemp.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                                list.Add(datatemp);
                            }
                            //End
                            myadmin.PickupAndDropoffCounts = list;
                            // Both empty paths in this setting branch share the "0(0)" summary and
                            // the same two follow-up queries, so the client receives the same
                            // shape of payload either way.
                            myadmin.PartyAllcounts = total + "(" + (size.ToString() == "" ? "0" : size) + ")";
                            myResponse.data = myadmin;
                        }
                    }
                    else if (setting == "bytime")
                    {
                        // The bytime branch repeats the bydriver steps. The differences are the
                        // group key, the source of names, the bucket match and the two CommonKey
                        // values.
                        if (dssetting.Tables[0].Rows.Count > 0)
                        {
                            //Getting Company Details
                            DataSet dsCompany = dal.GetCompanymaster(id);
                            DataTable dt1 = new DataTable();
                            dt1 = dsCompany.Tables[0];
                            // As in the bydriver branch, the company must have at least one row,
                            // or this read ends the call in the catch.
                            dynamic GMapSetting = dt1.Rows[0]["GMapSetting"];
                            DataView view = dssetting.Tables[0].DefaultView;
                            #region DataView Filter
                            if (view != null)
                                view.RowFilter = "Status=8";

                            #region View Filter                     
                            // The permission matrix here must stay identical to the other two
                            // branches. A change in one filter that is not mirrored would make the
                            // same user see different rows depending on setting.
                            if (_seeAssigned == false && _seeUnassigned == false && _seeOthers == false)
                            {
                                view = null;
                            }
                            else
                            {
                                if (_seeAssigned == false && _seeUnassigned == false && _seeOthers == true)
                                    view.RowFilter = "DriverId_Fk<>" + userId + " and DriverId_Fk<>-1";
                                else if (_seeAssigned == false && _seeUnassigned == true && _seeOthers == false)
                                    view.RowFilter = "DriverId_Fk=-1";
                                else if (_seeAssigned == false && _seeUnassigned == true && _seeOthers == true)
                                    view.RowFilter = "DriverId_Fk<>" + userId;
                                else if (_seeAssigned == true && _seeUnassigned == false && _seeOthers == false)
                                    view.RowFilter = "DriverId_Fk=" + userId;
                                else if (_seeAssigned == true && _seeUnassigned == false && _seeOthers == true)
                                    view.RowFilter = "DriverId_Fk<>-1";
                                else if (_seeAssigned == true && _seeUnassigned == true && _seeOthers == false)
                                    view.RowFilter = "DriverId_Fk=" + userId + " or DriverId_Fk=-1";
                            }
                            #endregion View Filter
                            #endregion
                            // The final filter is built the same way as in the bydriver branch,
                            // after the permission cases have replaced the initial status filter.
                            if (view != null) view.RowFilter = AppendRowFilter(view.RowFilter, "Status=8");
                            if (view != null)
                            {
                                dsresult.Tables.Add(view.ToTable());
                            }
                            // The short-circuit again keeps Tables[0] from being read when the
                            // view was dropped and dsresult has no table.
                            if (view != null && dsresult.Tables[0].Rows.Count > 0)
                            {
                                DataTable dt = new DataTable();
                                dt = dsresult.Tables[0];
                                // Groups here are keyed by ReserveTime instead of DriverName, and
                                // each is still ordered by Booking_Date. Rows that share a reserve
                                // time are built together.
                                List<IOrderedEnumerable<DataRow>> test = (from r in dt.AsEnumerable()
                                                                          group r by new { ReserveTime = r["ReserveTime"] } into g
                                                                          select g.OrderBy(r => r["Booking_Date"])).ToList();
                                #region Condition for page loading faster
                                // total and size are computed exactly as in the bydriver branch,
                                // so the "total(size)" summary does not depend on how buckets are
                                // keyed.
                                if (test.Count > 0)
                                {

                                    // Getting Total Size
                                    total = dsresult.Tables[0].Rows.Count;
                                    //Getting Total Pickups
                                    size = (from k in dt.AsEnumerable()
                                            select k.Field<Int32>("Size")).Sum().ToString();
                                    string responsecodeparties = dssetting.Tables["Table1"].Rows[rowIndex]["respcode"].ToString();
                                    string descriptionparties = dssetting.Tables["Table1"].Rows[rowIndex]["description"].ToString();
                                    myResponse.ResposeCode = responsecodeparties;
                                    myResponse.Description = descriptionparties;
                                    var names = (from dataRow in (dsresult.Tables[0]).AsEnumerable()
                                                 select new
                                                 {
                                                     // names reads ReserveTime through Field<string>,
                                                     // which requires that column to be string-typed in
                                                     // the returned table. Any other type throws
                                                     // InvalidCastException and ends in the catch.
                                                     Name = dataRow.Field<string>("ReserveTime")
                                                 }).OrderBy(jj => jj.Name).Distinct().ToList();
                                    // As before, this re-reads the first status row that already
                                    // passed the gate, so the payload is built.
                                    if (responsecodeparties == "1")
                                    {
                                        List<Parties> _data = new List<Parties>();
                                        PartyAddress myadmin = new PartyAddress();
                                        List<PartyMessages> listbutton = new List<PartyMessages>();
                                        // Parties are built group by group in reserve-time order
                                        // of first appearance, and in Booking_Date order within
                                        // each group.
                                        foreach (var group in test)
                                        {
                                            foreach (var row in (group).AsEnumerable())
                                            {
                                                Parties data = new Parties();
                                                List<IconList> temp = new List<IconList>();
                                                //Parties data
                                                data.Booking_Date = row["Booking_Date"].ToString();
                                                data.FirstName = row["FirstName"].ToString();
                                                data.LastName = row["LastName"].ToString();
                                                data.PartyInfo = row["PartyInfo"].ToString();
                                                data.Code = row["Code"].ToString();
                                                data.CommonId = row["CommonId"].ToString();
                                                data.DriverName = row["DriverName"].ToString();
                                                data.LOC = row["LOC"].ToString();
                                                data.PhoneNumber = row["PhoneNumber"].ToString();
                                                data.PartyType = row["PartyType"].ToString();
                                                data.RecordType = row["RecordType"].ToString();
                                                data.LocTo = row["LocTo"].ToString();
                                                data.LocFrom = row["LocFrom"].ToString();
                                                data.LocFromTo = row["LocFromTo"].ToString();
                                                data.FromLocationAddress = row["FromLocationAddress"].ToString();
                                                data.ToLocationAddress = row["ToLocationAddress"].ToString();
                                                data.ReserveTime = row["ReserveTime"].ToString();
                                                data.FromId = Convert.ToInt32(row["FromId"].ToString());
                                                data.ToId = Convert.ToInt32(row["ToId"].ToString());
                                                // Here CommonKeyDriver takes DriverName and
                                                // CommonKeyTime takes LocFromTo, a different column
                                                // pairing from the bydriver branch, for the same two
                                                // properties.
                                                data.CommonKeyDriver = row["DriverName"].ToString();
                                                data.CommonKeyTime = row["LocFromTo"].ToString();
                                                data.TripCharge = Convert.ToDouble(row["TripCharge"]);
                                                data.Tax = Convert.ToDouble(row["Tax"]);
                                                data.ServiceFee = Convert.ToDouble(row["ServiceFee"]);
                                                data.Gratuiaty = Convert.ToDouble(row["Gratuiaty"]);
                                                data.AddlGratuiaty = Convert.ToDouble(row["AddlGratuiaty"]);
                                                data.TotalCharge = Convert.ToDouble(row["TotalCharge"]);
                                                data.TotalChargeWithOutAddlGratuity = Convert.ToDouble(row["TotalCharge"]) - Convert.ToDouble(row["AddlGratuiaty"]);
                                                data.Status = Convert.ToInt32(row["Status"].ToString());
                                                data.Wait = Convert.ToInt32(row["Wait"]);
                                                // The waiting colour gets the same inputs and the
                                                // same empty-to-"0" guard on QuotedWait as in the
                                                // other branches.
                                                data.WaitingColor = Getwaitingcolor(Convert.ToInt32(row["Wait"]), Convert.ToInt32(row["PartyTypeId_Fk"]), Convert.ToInt32(row["QuotedWait"].ToString() == "" ? "0" : row["QuotedWait"].ToString()), Convert.ToInt32(row["TimeWarn"]));
                                                data.WaitHours = GetMintsToHours(row["Wait"].ToString());
                                                data.Direction = row["Direction"].ToString();
                                                data.DriverId = Convert.ToInt32(row["DriverId_Fk"]);
                                                data.DriverStatus = Convert.ToInt32(row["DriverStatus"].ToString() == "" ? "0" : row["DriverStatus"].ToString());
                                                data.PartyId = Convert.ToInt32(row["PartyId_Pk"]);
                                                data.PaymentOption = Convert.ToInt32(row["PaymentOption"]);
                                                data.Size = Convert.ToInt32(row["Size"]);
                                                data.ChildCount = Convert.ToInt32(row["ChildCount"]);
                                                data.AdultCount = Convert.ToInt32(row["AdultCount"]);
                                                data.DriverPhone = row["DriverPhone"].ToString();
                                                data.Res_Hours = row["Res_Hours"].ToString();
                                                data.Res_Minutes = row["Res_Minutes"].ToString();
                                                data.SMSProvider = row["SMSProvider"].ToString();
                                                data.PaymentName = row["Name"].ToString();
                                                data.RoomNumber = row["RoomNumber"].ToString();
                                                data.Notes = row["Notes"].ToString();
                                                data.ExternalNotes = row["ExternalNotes"].ToString();
                                                data.PartyTypeId = Convert.ToInt32(row["PartyTypeId_Fk"]);
                                                data.AlternatePhone = row["AlternatePhone"].ToString();
                                                data.PickedupTime = row["PickedupTime"].ToString();
                                                data.Reserve_day_format = row["Reserve_day_format"].ToString();
                                                data.FlightNUmber = row["FlightNUmber"].ToString() == "No FlightNumber" ? "" : row["FlightNUmber"].ToString();
                                                data.Email = row["Email"].ToString();
                                                data.navurl = row["navurl"].ToString();
                                                data.navurl2 = row["navurl2"].ToString();
                                                data.FlightNumberDeparture = row["FlightNumberDeparture"].ToString() == "No FlightNumber" ? "" : row["FlightNumberDeparture"].ToString();
                                                if (data.FlightNUmber != "")
                                                {
                                                    data.PickupAirlineUrl = Convert.ToString(FlightTrackingUrl + data.navurl + @"/" + data.FlightNUmber + @"?year=" + Convert.ToDateTime(data.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(data.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(data.Booking_Date).ToString("dd"));
                                                }
                                                else
                                                    data.PickupAirlineUrl = "";
                                                if (data.FlightNumberDeparture != "")
                                                {
                                                    data.DropoffAirlineUrl = Convert.ToString(FlightTrackingUrl + data.navurl2 + @"/" + data.FlightNumberDeparture + @"?year=" + Convert.ToDateTime(data.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(data.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(data.Booking_Date).ToString("dd"));
                                                }
                                                else
                                                    data.DropoffAirlineUrl = "";
                                                data.CreatedBy = row["CreatedBy"].ToString();
                                                data.VIP = row["VIP"].ToString();
                                                data.WheelChair = row["WheelChair"].ToString();
                                                data.BabySeat = row["BabySeat"].ToString();
                                                data.Pet = row["Pet"].ToString();
                                                data.ParkingType = Convert.ToBoolean((row["ParkingType"].ToString() == "" ? 0 : 1) == 1 ? true : false);
                                                data.FromLocLat = row["FromLocLat"].ToString();
                                                data.FromLocLong = row["FromLocLong"].ToString();
                                                data.ToLocLat = row["ToLocLat"].ToString();
                                                data.ToLocLong = row["ToLocLong"].ToString();
                                                data.ToLocName = row["ToLocName"].ToString();
                                                data.FromLocName = row["FromLocName"].ToString();
                                                data.FromLocPhone = row["FromLocPhone"].ToString();
                                                data.ToLocPhone = row["ToLocPhone"].ToString();
                                                data.FromLocUrl = row["FromLocUrl"].ToString();
                                                data.ToLocUrl = row["ToLocUrl"].ToString();
                                                data.FromPickupNote = row["FromPickupNote"].ToString();
                                                data.FromDropOffNote = row["FromDropOffNote"].ToString();
                                                data.ToPickupNote = row["ToPickupNote"].ToString();
                                                data.ToDropOffNote = row["ToDropOffNote"].ToString();
                                                data.ParkingTypeName = row["ParkingType"].ToString();
                                                string imagebaseUrl = WebConfigurationManager.AppSettings["IconListPath"];
                                                // The per-party icon query runs here too, once for
                                                // each row built in this branch.
                                                DataSet dsiconlist = dal.GetPartyIconList(Convert.ToInt32(row["PartyId_Pk"]));
                                                if (dsiconlist.Tables[0].Rows.Count > 0)
                                                {
                                                    foreach (DataRow dr in dsiconlist.Tables[0].Rows)
                                                    {
                                                        IconList datatemp = new IconList();
                                                        datatemp.IconList_PK = Convert.ToInt32(dr["IconList_PK"].ToString());
                                                        datatemp.IconName = dr["Name"].ToString();
                                                        datatemp.Image = imagebaseUrl + dr["Image"].ToString();
                                                        temp.Add(datatemp);
                                                        data.IconList = temp;
                                                    }
                                                }
                                                data.PartySMS = Convert.ToBoolean(row["PartySMS"]);
                                                //End Parties data
                                                _data.Add(data);
                                                List<Parties> obj = new List<Parties>();
                                                List<LocationFrom> TempList = new List<LocationFrom>();
                                                string groupSize = string.Empty;
                                                foreach (var name in names)
                                                {
                                                    LocationFrom _datalocation = new LocationFrom();
                                                    _datalocation.LocFromTo = name.Name;
                                                    // A bucket matches on the party's ReserveTime text
                                                    // against the name read through Field<string>, and
                                                    // its label is still stored in LocFromTo.
                                                    obj = _data.Where(j => j.ReserveTime == _datalocation.LocFromTo).ToList();
                                                    tsize = obj.Count();
                                                    tpsize = (from kk in obj
                                                              select kk.Size).Sum().ToString();
                                                    _datalocation.PartiesList = obj;
                                                    TempList.Add(_datalocation);
                                                }
                                                // After the last row, the payload holds one bucket
                                                // per distinct reserve time, sorted as text rather
                                                // than by parsed time.
                                                myadmin.LocFromTo = TempList;
                                            }
                                        }
                                        //Getting Button Messages
                                        dspaser = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                                        foreach (DataRow dr in dspaser.Tables["table"].Rows)
                                        {
                                            PartyMessages datatemp = new PartyMessages();
                                            datatemp.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                            datatemp.Message = dr["Message"].ToString();
                                            datatemp.Code = dr["Code"].ToString();
                                            datatemp.MessageType = dr["MessageType"].ToString();
                                            datatemp.Status = dr["Status"].ToString();
                                            datatemp.ButtonText = dr["ButtonText"].ToString();
                                            datatemp.TypeId = dr["TypeId"].ToString();
                                            listbutton.Add(datatemp);
                                        }
                                        myadmin.PartyMessageslist = listbutton;
                                        //Getting Count Details
                                        dspaser = dal.GetPickupAndDropoffCounts(id, userId);
                                        // The counts query is the same as in the bydriver branch
                                        // and is independent of the grouping, so its figures do
                                        // not change with setting.
                                        foreach (DataRow dr in dspaser.Tables["table"].Rows)
                                        {
                                            PartysCounts datatemp = new PartysCounts();
                                            datatemp.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"].ToString() + ")";
                                            datatemp.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                                            datatemp.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                                            list.Add(datatemp);
                                        }
                                        //End Count Details
                                        myadmin.PickupAndDropoffCounts = list;
                                        // size comes from at least one row here, so no
                                        // empty-string guard is needed in the summary.
                                        myadmin.PartyAllcounts = total + "(" + size + ")";
                                        myResponse.data = myadmin;
                                    }
                                }
                                #endregion
                                else
                                {
                                    // This 117 reply mirrors the bydriver branch's empty-group
                                    // case, with messages and counts still attached.
                                    myResponse.ResposeCode = "117";
                                    myResponse.Description = "No completed party(s)";
                                    PartyAddress myadmin = new PartyAddress();
                                    List<PartyMessages> listbutton1 = new List<PartyMessages>();
                                    //Getting Button Messages
                                    dspaser = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                                    foreach (DataRow dr in dspaser.Tables["table"].Rows)
                                    {
                                        PartyMessages datatemp = new PartyMessages();
                                        datatemp.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                        datatemp.Message = dr["Message"].ToString();
                                        datatemp.Code = dr["Code"].ToString();
                                        datatemp.MessageType = dr["MessageType"].ToString();
                                        datatemp.Status = dr["Status"].ToString();
                                        datatemp.ButtonText = dr["ButtonText"].ToString();
                                        datatemp.TypeId = dr["TypeId"].ToString();
                                        listbutton1.Add(datatemp);
                                    }
                                    myadmin.PartyMessageslist = listbutton1;
                                    //Getting Count Details
                                    dspaser = dal.GetPickupAndDropoffCounts(id, userId);
                                    foreach (DataRow dr in dspaser.Tables["table"].Rows)
                                    {
                                        PartysCounts datatemp = new PartysCounts();
                                        datatemp.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"].ToString() + ")";
                                        datatemp.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                                        datatemp.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                                        list.Add(datatemp);
                                    }
                                    //End                             
                                    myadmin.PickupAndDropoffCounts = list;
                                    myadmin.PartyAllcounts = total + "(" + (size.ToString() == "" ? "0" : size) + ")";
                                    myResponse.data = myadmin;
                                }
                                //End
                            }
                            else
                            {
                                // A dropped view or an empty filter result lands here, exactly as
                                // in the bydriver branch.
                                myResponse.ResposeCode = "117";
                                myResponse.Description = "No cancelled party(s)";
                                PartyAddress myadmin = new PartyAddress();
                                List<PartyMessages> listbutton = new List<PartyMessages>();
                                //Getting Button Messages
                                dspaser = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                                foreach (DataRow dr in dspaser.Tables["table"].Rows)
                                {
                                    PartyMessages datatemp = new PartyMessages();
                                    datatemp.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                    datatemp.Message = dr["Message"].ToString();
                                    datatemp.Code = dr["Code"].ToString();
                                    datatemp.MessageType = dr["MessageType"].ToString();
                                    datatemp.Status = dr["Status"].ToString();
                                    datatemp.ButtonText = dr["ButtonText"].ToString();
                                    datatemp.TypeId = dr["TypeId"].ToString();
                                    listbutton.Add(datatemp);
                                }
                                myadmin.PartyMessageslist = listbutton;
                                //Getting Count Details
                                dspaser = dal.GetPickupAndDropoffCounts(id, userId);
                                foreach (DataRow dr in dspaser.Tables["table"].Rows)
                                {
                                    PartysCounts datatemp = new PartysCounts();
                                    datatemp.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"].ToString() + ")";
                                    datatemp.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                                    datatemp.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                                    list.Add(datatemp);
                                }
                                //End
                                myadmin.PickupAndDropoffCounts = list;
                                myadmin.PartyAllcounts = total + "(" + (size.ToString() == "" ? "0" : size) + ")";
                                myResponse.data = myadmin;
                            }
                        }
                        else
                        {
                            // No party rows were returned for the date range; the reply is 117
                            // with an empty-bucket payload.
                            myResponse.ResposeCode = "117";
                            myResponse.Description = "No cancelled party(s)";
                            PartyAddress myadmin = new PartyAddress();
                            List<PartyMessages> listbutton = new List<PartyMessages>();
                            //Getting Button Messages
                            dspaser = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                            foreach (DataRow dr in dspaser.Tables["table"].Rows)
                            {
                                PartyMessages datatemp = new PartyMessages();
                                datatemp.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                datatemp.Message = dr["Message"].ToString();
                                datatemp.Code = dr["Code"].ToString();
                                datatemp.MessageType = dr["MessageType"].ToString();
                                datatemp.Status = dr["Status"].ToString();
                                datatemp.ButtonText = dr["ButtonText"].ToString();
                                datatemp.TypeId = dr["TypeId"].ToString();
                                listbutton.Add(datatemp);
                            }
                            myadmin.PartyMessageslist = listbutton;
                            //Getting Count Details
                            dspaser = dal.GetPickupAndDropoffCounts(id, userId);
                            foreach (DataRow dr in dspaser.Tables["table"].Rows)
                            {
                                PartysCounts datatemp = new PartysCounts();
                                datatemp.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"].ToString() + ")";
                                datatemp.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                                datatemp.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                                list.Add(datatemp);
                            }
                            //End
                            myadmin.PickupAndDropoffCounts = list;
                            myadmin.PartyAllcounts = total + "(" + (size.ToString() == "" ? "0" : size) + ")";
                            myResponse.data = myadmin;
                        }
                    }
                    else
                    {
                        // Any setting other than the two exact names takes this branch, which
                        // buckets parties by LocFromTo.
                        if (dssetting.Tables[0].Rows.Count > 0)
                        {
                            //Getting Company Details
                            DataSet dsCompany = dal.GetCompanymaster(id);
                            DataTable dt1 = new DataTable();
                            dt1 = dsCompany.Tables[0];
                            // The company row must exist here as well, or the call ends in the
                            // catch.
                            dynamic GMapSetting = dt1.Rows[0]["GMapSetting"];
                            DataView view = dssetting.Tables[0].DefaultView;
                            #region DataView Filter
                            if (view != null)
                                view.RowFilter = "Status=8";

                            #region View Filter                     
                            // This is the third copy of the permission matrix; all three must stay
                            // in step.
                            if (_seeAssigned == false && _seeUnassigned == false && _seeOthers == false)
                            {
                                view = null;
                            }
                            else
                            {
                                if (_seeAssigned == false && _seeUnassigned == false && _seeOthers == true)
                                    view.RowFilter = "DriverId_Fk<>" + userId + " and DriverId_Fk<>-1";
                                else if (_seeAssigned == false && _seeUnassigned == true && _seeOthers == false)
                                    view.RowFilter = "DriverId_Fk=-1";
                                else if (_seeAssigned == false && _seeUnassigned == true && _seeOthers == true)
                                    view.RowFilter = "DriverId_Fk<>" + userId;
                                else if (_seeAssigned == true && _seeUnassigned == false && _seeOthers == false)
                                    view.RowFilter = "DriverId_Fk=" + userId;
                                else if (_seeAssigned == true && _seeUnassigned == false && _seeOthers == true)
                                    view.RowFilter = "DriverId_Fk<>-1";
                                else if (_seeAssigned == true && _seeUnassigned == true && _seeOthers == false)
                                    view.RowFilter = "DriverId_Fk=" + userId + " or DriverId_Fk=-1";
                            }
                            #endregion View Filter
                            #endregion
                            // The final filter for this branch is also produced by AppendRowFilter
                            // after the permission cases.
                            if (view != null) view.RowFilter = AppendRowFilter(view.RowFilter, "Status=8");
                            if (view != null)
                            {
                                // Only the filtered rows are copied out, leaving the party table
                                // itself intact.
                                dsresult.Tables.Add(view.ToTable());
                            }
                            if (view != null && dsresult.Tables[0].Rows.Count > 0)
                            {
                                DataTable dt = new DataTable();
                                dt = dsresult.Tables[0];
                                // Grouping uses LocFromTo, so rows with the same LocFromTo value
                                // are built together, ordered by Booking_Date.
                                List<IOrderedEnumerable<DataRow>> test = (from r in dt.AsEnumerable()
                                                                          group r by new { LocFromTo = r["LocFromTo"] } into g
                                                                          select g.OrderBy(r => r["Booking_Date"])).ToList();
                                #region Condition for page loading faster
                                // The count and size summary is computed exactly as in the other
                                // branches.
                                if (test.Count > 0)
                                {
                                    // Getting Total Size
                                    total = dsresult.Tables[0].Rows.Count;
                                    //Getting Total Pickups
                                    size = (from k in dt.AsEnumerable()
                                            select k.Field<Int32>("Size")).Sum().ToString();
                                    string responsecodeparties = dssetting.Tables["Table1"].Rows[rowIndex]["respcode"].ToString();
                                    string descriptionparties = dssetting.Tables["Table1"].Rows[rowIndex]["description"].ToString();
                                    myResponse.ResposeCode = responsecodeparties;
                                    myResponse.Description = descriptionparties;
                                    var names = (from dataRow in (dsresult.Tables[0]).AsEnumerable()
                                                 select new
                                                 {
                                                     // The bucket names come from LocFromTo through
                                                     // Field<string>. This is the column the bydriver
                                                     // branch copied into CommonKeyDriver.
                                                     Name = dataRow.Field<string>("LocFromTo")
                                                 }).OrderBy(jj => jj.Name).Distinct().ToList();
                                    // The same re-read of the first status row decides whether the
                                    // payload is built.
                                    if (responsecodeparties == "1")
                                    {
                                        List<Parties> _data = new List<Parties>();
                                        PartyAddress myadmin = new PartyAddress();
                                        List<PartyMessages> listbutton = new List<PartyMessages>();
                                        foreach (var group in test)
                                        {
                                            foreach (var row in (group).AsEnumerable())
                                            {
                                                Parties data = new Parties();
                                                List<IconList> temp = new List<IconList>();
                                                //Parties data
                                                data.Booking_Date = row["Booking_Date"].ToString();
                                                data.FirstName = row["FirstName"].ToString();
                                                data.LastName = row["LastName"].ToString();
                                                data.PartyInfo = row["PartyInfo"].ToString();
                                                data.Code = row["Code"].ToString();
                                                data.CommonId = row["CommonId"].ToString();
                                                data.DriverName = row["DriverName"].ToString();
                                                data.LOC = row["LOC"].ToString();
                                                data.PhoneNumber = row["PhoneNumber"].ToString();
                                                data.PartyType = row["PartyType"].ToString();
                                                data.RecordType = row["RecordType"].ToString();
                                                data.LocTo = row["LocTo"].ToString();
                                                data.LocFrom = row["LocFrom"].ToString();
                                                data.LocFromTo = row["LocFromTo"].ToString();
                                                data.FromLocationAddress = row["FromLocationAddress"].ToString();
                                                data.ToLocationAddress = row["ToLocationAddress"].ToString();
                                                data.ReserveTime = row["ReserveTime"].ToString();
                                                data.FromId = Convert.ToInt32(row["FromId"].ToString());
                                                data.ToId = Convert.ToInt32(row["ToId"].ToString());
                                                // In this branch CommonKeyDriver takes DriverName
                                                // and CommonKeyTime takes ReserveTime.
                                                data.CommonKeyDriver = row["DriverName"].ToString();
                                                data.CommonKeyTime = row["ReserveTime"].ToString();
                                                data.TripCharge = Convert.ToDouble(row["TripCharge"]);
                                                data.Tax = Convert.ToDouble(row["Tax"]);
                                                data.ServiceFee = Convert.ToDouble(row["ServiceFee"]);
                                                data.Gratuiaty = Convert.ToDouble(row["Gratuiaty"]);
                                                data.AddlGratuiaty = Convert.ToDouble(row["AddlGratuiaty"]);
                                                data.TotalCharge = Convert.ToDouble(row["TotalCharge"]);
                                                data.TotalChargeWithOutAddlGratuity = Convert.ToDouble(row["TotalCharge"]) - Convert.ToDouble(row["AddlGratuiaty"]);
                                                data.Status = Convert.ToInt32(row["Status"].ToString());
                                                data.Wait = Convert.ToInt32(row["Wait"]);
                                                data.WaitingColor = Getwaitingcolor(Convert.ToInt32(row["Wait"]), Convert.ToInt32(row["PartyTypeId_Fk"]), Convert.ToInt32(row["QuotedWait"].ToString() == "" ? "0" : row["QuotedWait"].ToString()), Convert.ToInt32(row["TimeWarn"]));
                                                data.WaitHours = GetMintsToHours(row["Wait"].ToString());
                                                data.Direction = row["Direction"].ToString();
                                                data.DriverId = Convert.ToInt32(row["DriverId_Fk"]);
                                                data.DriverStatus = Convert.ToInt32(row["DriverStatus"].ToString() == "" ? "0" : row["DriverStatus"].ToString());
                                                data.PartyId = Convert.ToInt32(row["PartyId_Pk"]);
                                                data.PaymentOption = Convert.ToInt32(row["PaymentOption"]);
                                                data.Size = Convert.ToInt32(row["Size"]);
                                                data.ChildCount = Convert.ToInt32(row["ChildCount"]);
                                                data.AdultCount = Convert.ToInt32(row["AdultCount"]);
                                                data.DriverPhone = row["DriverPhone"].ToString();
                                                data.Res_Hours = row["Res_Hours"].ToString();
                                                data.Res_Minutes = row["Res_Minutes"].ToString();
                                                data.SMSProvider = row["SMSProvider"].ToString();
                                                data.PaymentName = row["Name"].ToString();
                                                data.RoomNumber = row["RoomNumber"].ToString();
                                                data.Notes = row["Notes"].ToString();
                                                data.ExternalNotes = row["ExternalNotes"].ToString();
                                                data.PartyTypeId = Convert.ToInt32(row["PartyTypeId_Fk"]);
                                                data.AlternatePhone = row["AlternatePhone"].ToString();
                                                data.PickedupTime = row["PickedupTime"].ToString();
                                                data.Reserve_day_format = row["Reserve_day_format"].ToString();
                                                data.FlightNUmber = row["FlightNUmber"].ToString()== "No FlightNumber" ? "" : row["FlightNUmber"].ToString();
                                                data.Email = row["Email"].ToString();
                                                data.navurl = row["navurl"].ToString();
                                                data.navurl2 = row["navurl2"].ToString();
                                                data.FlightNumberDeparture = row["FlightNumberDeparture"].ToString()== "No FlightNumber" ? "" : row["FlightNumberDeparture"].ToString();
                                                if (data.FlightNUmber != "")
                                                {
                                                    data.PickupAirlineUrl = Convert.ToString(FlightTrackingUrl + data.navurl + @"/" + data.FlightNUmber + @"?year=" + Convert.ToDateTime(data.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(data.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(data.Booking_Date).ToString("dd"));
                                                }
                                                else
                                                    data.PickupAirlineUrl = "";
                                                if (data.FlightNumberDeparture != "")
                                                {
                                                    data.DropoffAirlineUrl = Convert.ToString(FlightTrackingUrl + data.navurl2 + @"/" + data.FlightNumberDeparture + @"?year=" + Convert.ToDateTime(data.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(data.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(data.Booking_Date).ToString("dd"));
                                                }
                                                else
                                                    data.DropoffAirlineUrl = "";
                                                data.CreatedBy = row["CreatedBy"].ToString();
                                                data.VIP = row["VIP"].ToString();
                                                data.WheelChair = row["WheelChair"].ToString();
                                                data.BabySeat = row["BabySeat"].ToString();
                                                data.Pet = row["Pet"].ToString();
                                                data.ParkingType = Convert.ToBoolean((row["ParkingType"].ToString() == "" ? 0 : 1) == 1 ? true : false);
                                                data.FromLocLat = row["FromLocLat"].ToString();
                                                data.FromLocLong = row["FromLocLong"].ToString();
                                                data.ToLocLat = row["ToLocLat"].ToString();
                                                data.ToLocLong = row["ToLocLong"].ToString();
                                                data.ToLocName = row["ToLocName"].ToString();
                                                data.FromLocName = row["FromLocName"].ToString();
                                                data.FromLocPhone = row["FromLocPhone"].ToString();
                                                data.ToLocPhone = row["ToLocPhone"].ToString();
                                                data.FromLocUrl = row["FromLocUrl"].ToString();
                                                data.ToLocUrl = row["ToLocUrl"].ToString();
                                                data.FromPickupNote = row["FromPickupNote"].ToString();
                                                data.FromDropOffNote = row["FromDropOffNote"].ToString();
                                                data.ToPickupNote = row["ToPickupNote"].ToString();
                                                data.ToDropOffNote = row["ToDropOffNote"].ToString();
                                                data.ParkingTypeName = row["ParkingType"].ToString();
                                                string imagebaseUrl = WebConfigurationManager.AppSettings["IconListPath"];
                                                // Icons are fetched per party here too, so large
                                                // result sets cost one extra query per row.
                                                DataSet dsiconlist = dal.GetPartyIconList(Convert.ToInt32(row["PartyId_Pk"]));
                                                if (dsiconlist.Tables[0].Rows.Count > 0)
                                                {
                                                    foreach (DataRow dr in dsiconlist.Tables[0].Rows)
                                                    {
                                                        IconList datatemp = new IconList();
                                                        datatemp.IconList_PK = Convert.ToInt32(dr["IconList_PK"].ToString());
                                                        datatemp.IconName = dr["Name"].ToString();
                                                        datatemp.Image = imagebaseUrl + dr["Image"].ToString();
                                                        temp.Add(datatemp);
                                                        data.IconList = temp;
                                                    }
                                                }
                                                data.PartySMS = Convert.ToBoolean(row["PartySMS"]);
                                                //End Parties data
                                                _data.Add(data);
                                                // The bucket rebuild follows the same pattern: it
                                                // runs after every party, and only its final pass is
                                                // kept.
                                                List<Parties> obj = new List<Parties>();
                                                List<LocationFrom> TempList = new List<LocationFrom>();
                                                string groupSize = string.Empty;
                                                foreach (var name in names)
                                                {
                                                    LocationFrom _datalocation = new LocationFrom();
                                                    _datalocation.LocFromTo = name.Name;
                                                    // Buckets here match on the party's own LocFromTo,
                                                    // so the bucket label and the matched property come
                                                    // from the same column.
                                                    obj = _data.Where(j => j.LocFromTo == _datalocation.LocFromTo).ToList();
                                                    tsize = obj.Count();
                                                    tpsize = (from kk in obj
                                                              select kk.Size).Sum().ToString();
                                                    _datalocation.PartiesList = obj;
                                                    TempList.Add(_datalocation);
                                                }
                                                // After the last row, the payload holds one bucket
                                                // per distinct LocFromTo value, in text order.
                                                myadmin.LocFromTo = TempList;
                                            }
                                        }
                                        //Getting Button Messages
                                        dspaser = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                                        foreach (DataRow dr in dspaser.Tables["table"].Rows)
                                        {
                                            PartyMessages datatemp = new PartyMessages();
                                            datatemp.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                            datatemp.Message = dr["Message"].ToString();
                                            datatemp.Code = dr["Code"].ToString();
                                            datatemp.MessageType = dr["MessageType"].ToString();
                                            datatemp.Status = dr["Status"].ToString();
                                            datatemp.ButtonText = dr["ButtonText"].ToString();
                                            datatemp.TypeId = dr["TypeId"].ToString();
                                            listbutton.Add(datatemp);
                                        }
                                        myadmin.PartyMessageslist = listbutton;
                                        //Getting Count Details
                                        dspaser = dal.GetPickupAndDropoffCounts(id, userId);
                                        foreach (DataRow dr in dspaser.Tables["table"].Rows)
                                        {
                                            PartysCounts datatemp = new PartysCounts();
                                            datatemp.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"].ToString() + ")";
                                            datatemp.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                                            datatemp.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                                            list.Add(datatemp);
                                        }
                                        //End Count Details
                                        myadmin.PickupAndDropoffCounts = list;
                                        // As in the other success paths, the summary pairs the
                                        // filtered row count with the summed Size.
                                        myadmin.PartyAllcounts = total + "(" + size + ")";
                                        myResponse.data = myadmin;
                                    }
                                }
                                #endregion
                                else
                                {
                                    // An empty group list gives the 117 "No completed party(s)"
                                    // reply with messages and counts attached.
                                    myResponse.ResposeCode = "117";
                                    myResponse.Description = "No completed party(s)";
                                    PartyAddress myadmin = new PartyAddress();
                                    List<PartyMessages> listbutton1 = new List<PartyMessages>();
                                    //Getting Button Messages
                                    dspaser = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                                    foreach (DataRow dr in dspaser.Tables["table"].Rows)
                                    {
                                        PartyMessages datatemp = new PartyMessages();
                                        datatemp.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                        datatemp.Message = dr["Message"].ToString();
                                        datatemp.Code = dr["Code"].ToString();
                                        datatemp.MessageType = dr["MessageType"].ToString();
                                        datatemp.Status = dr["Status"].ToString();
                                        datatemp.ButtonText = dr["ButtonText"].ToString();
                                        datatemp.TypeId = dr["TypeId"].ToString();
                                        listbutton1.Add(datatemp);
                                    }
                                    myadmin.PartyMessageslist = listbutton1;
                                    //Getting Count Details
                                    dspaser = dal.GetPickupAndDropoffCounts(id, userId);
                                    foreach (DataRow dr in dspaser.Tables["table"].Rows)
                                    {
                                        PartysCounts datatemp = new PartysCounts();
                                        datatemp.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"].ToString() + ")";
                                        datatemp.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                                        datatemp.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                                        list.Add(datatemp);
                                    }
                                    //End                             
                                    myadmin.PickupAndDropoffCounts = list;
                                    // total is 0 and size is "" here, so the summary becomes
                                    // "0(0)".
                                    myadmin.PartyAllcounts = total + "(" + (size.ToString() == "" ? "0" : size) + ")";
                                    myResponse.data = myadmin;
                                }
                                //End
                            }
                            else
                            {
                                // A dropped view or a filter that left no rows gives the 117 "No
                                // cancelled party(s)" reply.
                                myResponse.ResposeCode = "117";
                                myResponse.Description = "No cancelled party(s)";
                                PartyAddress myadmin = new PartyAddress();
                                List<PartyMessages> listbutton = new List<PartyMessages>();
                                //Getting Button Messages
                                dspaser = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                                foreach (DataRow dr in dspaser.Tables["table"].Rows)
                                {
                                    PartyMessages datatemp = new PartyMessages();
                                    datatemp.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                    datatemp.Message = dr["Message"].ToString();
                                    datatemp.Code = dr["Code"].ToString();
                                    datatemp.MessageType = dr["MessageType"].ToString();
                                    datatemp.Status = dr["Status"].ToString();
                                    datatemp.ButtonText = dr["ButtonText"].ToString();
                                    datatemp.TypeId = dr["TypeId"].ToString();
                                    listbutton.Add(datatemp);
                                }
                                myadmin.PartyMessageslist = listbutton;
                                //Getting Count Details
                                dspaser = dal.GetPickupAndDropoffCounts(id, userId);
                                foreach (DataRow dr in dspaser.Tables["table"].Rows)
                                {
                                    PartysCounts datatemp = new PartysCounts();
                                    datatemp.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"].ToString() + ")";
                                    datatemp.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                                    datatemp.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                                    list.Add(datatemp);
                                }
                                //End
                                myadmin.PickupAndDropoffCounts = list;
                                myadmin.PartyAllcounts = total + "(" + (size.ToString() == "" ? "0" : size) + ")";
                                myResponse.data = myadmin;
                            }
                        }
                        else
                        {
                            // No party rows at all for this setting gives the same 117 reply,
                            // without the company lookup.
                            myResponse.ResposeCode = "117";
                            myResponse.Description = "No cancelled party(s)";
                            PartyAddress myadmin = new PartyAddress();
                            List<PartyMessages> listbutton = new List<PartyMessages>();
                            //Getting Button Messages
                            dspaser = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                            foreach (DataRow dr in dspaser.Tables["table"].Rows)
                            {
                                PartyMessages datatemp = new PartyMessages();
                                datatemp.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                datatemp.Message = dr["Message"].ToString();
                                datatemp.Code = dr["Code"].ToString();
                                datatemp.MessageType = dr["MessageType"].ToString();
                                datatemp.Status = dr["Status"].ToString();
                                datatemp.ButtonText = dr["ButtonText"].ToString();
                                datatemp.TypeId = dr["TypeId"].ToString();
                                listbutton.Add(datatemp);
                            }
                            myadmin.PartyMessageslist = listbutton;
                            //Getting Count Details
                            dspaser = dal.GetPickupAndDropoffCounts(id, userId);
                            foreach (DataRow dr in dspaser.Tables["table"].Rows)
                            {
                                PartysCounts datatemp = new PartysCounts();
                                datatemp.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"].ToString() + ")";
                                datatemp.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                                datatemp.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                                list.Add(datatemp);
                            }
                            //End
                            myadmin.PickupAndDropoffCounts = list;
                            // Every 117 path ends with this "0(0)" summary, since total and size
                            // were never updated.
                            myadmin.PartyAllcounts = total + "(" + (size.ToString() == "" ? "0" : size) + ")";
                            myResponse.data = myadmin;
                        }
                    }
                }
                else
                {
                    // For any respcode other than "1", the data layer's code and description are
                    // passed through, and no payload, messages or counts are added.
                    myResponse.ResposeCode = responsecodeGMapSetting;
                    myResponse.Description = descriptionGMapSetting;
                }
            }
            catch (Exception ex)
            {
                // Failures anywhere above, from conversions to missing tables or rows, are logged
                // with the method name and the log text, and the exception is not rethrown.
                ExceptionBAL.Exception(ex, fname, log);
                // Helper.ErrorXml receives the exception message and the log text, and its result
                // is kept in serialized.
                serialized = Helper.ErrorXml(ex.Message, log);
            }
            // Whatever was set before a failure is returned. After an exception inside the party
            // loop, for example, the response carries code "1" and its description but no data.
            return myResponse;
        }
        #endregion
    }
}

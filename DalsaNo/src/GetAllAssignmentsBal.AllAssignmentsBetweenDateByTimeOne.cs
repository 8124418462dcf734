/*
 * Loads the assignments a user may see for a date range and returns them grouped for display. It
 * first reads the user's rule flags, then loads the company's assignments between the two dates.
 * It narrows those rows by location text and by the driver ids the flags allow, and sorts them by
 * booking date. The surviving rows are grouped by reservation time into Parties objects, then
 * regrouped per reservation time and from/to pair into LocationsFroms entries with count(size)
 * headers. Whenever the data layer returns respcode 1, button messages and pickup/drop-off counts
 * are attached, including the code 117 "No assignments found" replies, and exceptions are logged
 * without being rethrown.
 */
namespace DalsaNo
{
    using ShuttleQEntities;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Reflection;
    using System.Web.Configuration;

    public partial class GetAllAssignmentsBal
    {

        /// <summary>
        /// This method is used to get all
        /// assignments between a particular date time
        /// </summary>
        /// <param name="FromDate"></param>
        /// <param name="ToDate"></param>
        /// <param name="CompanyId"></param>
        /// <returns></returns>
        public PartiesResults AllAssignmentsBetweenDateByTimeOne(string FromDate, string ToDate, string FromId, string ToId, string CompanyId, string userId, string Type, string DeviceType, string filterQry, string Key)
        {
            // The method and class names are captured up front so the catch block can log where a
            // failure happened.
            string methodName = MethodBase.GetCurrentMethod().Name.Trim();
            string className = ToString();
            string errorXml = string.Empty;
            int loc_count = 0;
            int res_count = 0;
            string loc_size = string.Empty;
            string totalSize = string.Empty;

            DataSet dsd = new DataSet();
            DataSet dss = new DataSet();
            DataSet ds = new DataSet();
            DataSet dsUserRules = new DataSet();
            DataSet dsCounts = new DataSet();

            List<PartysCounts> countsList = new List<PartysCounts>();
            string res_count2 = string.Empty;
            PartiesResults dataResult = new PartiesResults();
            // All three visibility flags start false, so a rule with no row in the user's rule set
            // counts as denied access.
            bool _seeAssigned = false;
            bool _seeUnassigned = false;
            bool _seeOthers = false;
            try
            {
                // Convert.ToInt32 throws here if userId is not numeric, so by the time userId is
                // pasted into the row filters below it has already parsed as an integer; a throw
                // goes to the catch block and returns an empty result.
                dsUserRules = Userdal.GetUserRuleAccess(Convert.ToInt32(userId));
                if (dsUserRules != null)
                {
                    // Each rule row sets the flag for its RuleId_Fk; if the same rule id appears
                    // twice, the later row overwrites the earlier value.
                    foreach (DataRow dr in dsUserRules.Tables[0].Rows)
                    {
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
                            // _isDirectDropOff, _remove and _edit are not locals, so these flags
                            // are stored on the instance and outlive this call.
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
                // Any '|' in the date strings is turned into a space before the query, so callers
                // can send date-times with '|' where the space between date and time would be.
                dsd = dal.AllAssignmentsBetweenDate(FromDate.Replace('|', ' '), ToDate.Replace('|', ' '), Convert.ToInt32(CompanyId), Type, filterQry, Key);

                // The status row is read from the table named Table1; if that table or its first
                // row is absent, the indexer throws and the catch block ends the call.
                string respCode = dsd.Tables["Table1"].Rows[0]["respcode"].ToString();
                string description = dsd.Tables["Table1"].Rows[0]["description"].ToString();

                // Only respcode "1" builds a response; for any other code dataResult is returned
                // with no code, description or data set.
                if (respCode == "1")
                {
                    // The company master's first row is indexed directly, so a company id with no
                    // master row throws into the catch block.
                    DataSet dts1 = dal.GetCompanymaster(Convert.ToInt32(CompanyId));
                    DataTable dt1 = new DataTable();
                    dt1 = dts1.Tables[0];
                    object GMapSetting = dt1.Rows[0]["GMapSetting"];
                    if (dsd.Tables[0].Rows.Count > 0)
                    {
                        // The DefaultView is filtered and sorted in place, and its current rows
                        // are what ToTable copies further down.
                        DataView dvAssignments = dsd.Tables[0].DefaultView;
                        // This first location filter is replaced whenever one of the visibility
                        // branches below assigns RowFilter; it only survives when all three
                        // visibility flags are true.
                        if (FromId != "" && ToId != "")
                        {
                            dvAssignments.RowFilter = "[LocFrom] LIKE '%" + EscapeRowFilterValue(FromId) + "%' and [LocTo] LIKE '%" + EscapeRowFilterValue(ToId) + "%'";
                        }
                        else if (FromId != "" & ToId == "")
                        {
                            dvAssignments.RowFilter = "[LocFrom] LIKE '%" + EscapeRowFilterValue(FromId) + "%'";
                        }
                        else if (FromId == "" && ToId != "")
                        {
                            dvAssignments.RowFilter = "[LocTo] LIKE '%" + EscapeRowFilterValue(ToId) + "%'";
                        }
                        // The unbraced if covers the whole else-if chain. Each branch replaces
                        // RowFilter with a driver-id test, where the user's own id is "assigned"
                        // and -1 is the id the code pairs with the unassigned rule. For example,
                        // user 42 with only SeeOthers gets "DriverId_Fk<>42 and DriverId_Fk<>-1".
                        // With all three flags true, no branch matches and no driver filter is
                        // set.
                        if (dvAssignments != null)
                            if (!_seeAssigned && !_seeUnassigned && !_seeOthers)
                            {
                                // With no visibility at all the view is dropped, which sends
                                // execution to the "No assignments found" branch below.
                                dvAssignments = null;
                            }
                            else if (!_seeAssigned && !_seeUnassigned && _seeOthers)
                            {
                                dvAssignments.RowFilter = "DriverId_Fk<>" + userId + " and DriverId_Fk<>-1";
                            }
                            else if (!_seeAssigned && _seeUnassigned && !_seeOthers)
                            {
                                dvAssignments.RowFilter = "DriverId_Fk=-1";
                            }
                            else if (!_seeAssigned && _seeUnassigned && _seeOthers)
                            {
                                dvAssignments.RowFilter = "DriverId_Fk<>" + userId;
                            }
                            else if (_seeAssigned && !_seeUnassigned && !_seeOthers)
                            {
                                dvAssignments.RowFilter = "DriverId_Fk=" + userId;
                            }
                            else if (_seeAssigned && !_seeUnassigned && _seeOthers)
                            {
                                dvAssignments.RowFilter = "DriverId_Fk<>-1";
                            }
                            else if (_seeAssigned && _seeUnassigned && !_seeOthers)
                            {
                                dvAssignments.RowFilter = "DriverId_Fk=" + userId + " or DriverId_Fk=" + -1;
                            }
                        if (dvAssignments != null)
                        {
                            // Sorting ascending by Booking_Date fixes the row order ToTable
                            // copies, and that order later decides both the order of the
                            // reservation-time groups and the order inside each group.
                            dvAssignments.Sort = "Booking_Date ASC";
                            // The location text filter is added again on top of the driver filter
                            // through AppendRowFilter, because the visibility branches above
                            // overwrote the earlier one.
                            if (FromId != "" && ToId != "")
                            {
                                dvAssignments.RowFilter = AppendRowFilter(dvAssignments.RowFilter, "LocFrom LIKE '%" + EscapeRowFilterValue(FromId) + "%' and LocTo like '%" + EscapeRowFilterValue(ToId) + "%'");
                            }
                            else if (FromId != "" & ToId == "")
                            {
                                dvAssignments.RowFilter = AppendRowFilter(dvAssignments.RowFilter, "LocFrom LIKE '%" + EscapeRowFilterValue(FromId) + "%'");
                            }
                            else if (FromId == "" && ToId != "")
                            {
                                dvAssignments.RowFilter = AppendRowFilter(dvAssignments.RowFilter, "LocTo LIKE '%" + EscapeRowFilterValue(ToId) + "%'");
                            }
                            // ToTable copies only the filtered rows, in sorted order, into the new
                            // table dss works from.
                            dss.Tables.Add(dvAssignments.ToTable());
                        }
                        // The null test short-circuits first; when the view was dropped, dss has
                        // no tables, and indexing Tables[0] would throw.
                        if (dvAssignments != null && dss.Tables[0].Rows.Count > 0)
                        {
                            var dateTable = new DataTable();
                            dateTable = dss.Tables[0];
                            // Rows are grouped by their ReserveTime value and each group is
                            // ordered by Booking_Date. Groups appear in the order of their first
                            // row, which after the sort means the earliest booking first.
                            var grouped = dateTable.AsEnumerable().GroupBy(r => new { ReserveTime = r["ReserveTime"] }).Select(g => g.OrderBy(r => r["Booking_Date"])).ToList();
                            res_count = dss.Tables[0].Rows.Count;
                            // Field<int> throws if any Size value is null or not an int. For
                            // example, sizes 2, 4 and 1 give totalSize "7".
                            totalSize = dateTable.AsEnumerable().Sum(k => k.Field<int>("Size")).ToString();
                            string res = dsd.Tables["Table1"].Rows[0]["respcode"].ToString();
                            string description1 = dsd.Tables["Table1"].Rows[0]["description"].ToString();
                            dataResult.ResposeCode = res;
                            dataResult.Description = description1;
                            // Distinct pairs of reservation time and LocFromTo, compared by value
                            // through the anonymous type, become the keys of the per-location
                            // buckets built after each group.
                            var lofList = dss.Tables[0].AsEnumerable().Select(dataRow => new { Time = dataRow.Field<string>("ReserveTime"), Name = dataRow.Field<string>("LocFromTo") }).Distinct().ToList();
                            if (res == "1")
                            {
                                List<Parties> parties = new List<Parties>();
                                FinalData finaldata = new FinalData();
                                List<PartyMessages> messages = new List<PartyMessages>();
                                foreach (var row in grouped)
                                {
                                    // pSize and count describe the whole reservation-time group
                                    // and are copied into every party of that group.
                                    var pSize = row.Sum(r => r.Field<int>("Size"));
                                    var count = row.Count();
                                    foreach (var partyitem in row)
                                    {
                                        Parties Party = new Parties();
                                        List<ShuttleQEntities.IconList> iconList = new List<IconList>();
                                        Party.Booking_Date = partyitem["Booking_Date"].ToString();
                                        Party.FirstName = partyitem["FirstName"].ToString();
                                        Party.LastName = partyitem["LastName"].ToString();
                                        // For example, ReserveTime "10:00" with three parties of
                                        // sizes 2, 4 and 1 gives Counts "10:00 3(7)"; every party
                                        // in the group gets the same string.
                                        Party.Counts = partyitem["ReserveTime"].ToString() + " " + count.ToString() + "(" + pSize.ToString() + ")";
                                        Party.PartyInfo = partyitem["PartyInfo"].ToString();
                                        Party.Code = partyitem["Code"].ToString();
                                        Party.DriverName = partyitem["DriverName"].ToString();
                                        Party.LOC = partyitem["LOC"].ToString();
                                        Party.PhoneNumber = partyitem["PhoneNumber"].ToString();
                                        Party.PartyType = partyitem["PartyType"].ToString();
                                        Party.RecordType = partyitem["RecordType"].ToString();
                                        Party.LocTo = partyitem["LocTo"].ToString();
                                        Party.LocFrom = partyitem["LocFrom"].ToString();
                                        Party.LocFromTo = partyitem["LocFromTo"].ToString();
                                        Party.FromLocationAddress = partyitem["FromLocationAddress"].ToString();
                                        Party.ToLocationAddress = partyitem["ToLocationAddress"].ToString();
                                        Party.ReserveTime = partyitem["ReserveTime"].ToString();
                                        Party.FromId = Convert.ToInt32(partyitem["FromId"].ToString());
                                        Party.ToId = Convert.ToInt32(partyitem["ToId"].ToString());
                                        Party.CommonId = partyitem["CommonId"].ToString();
                                        Party.CommonKeyDriver = partyitem["LocFromTo"].ToString();
                                        Party.CommonKeyTime = partyitem["DriverName"].ToString();
                                        Party.TripCharge = Convert.ToDouble(partyitem["TripCharge"]);
                                        Party.Tax = Convert.ToDouble(partyitem["Tax"]);
                                        Party.ServiceFee = Convert.ToDouble(partyitem["ServiceFee"]);
                                        Party.Gratuiaty = Convert.ToDouble(partyitem["Gratuiaty"]);
                                        Party.AddlGratuiaty = Convert.ToDouble(partyitem["AddlGratuiaty"]);
                                        Party.TotalCharge = Convert.ToDouble(partyitem["TotalCharge"]);
                                        // The charge without the additional gratuity is derived
                                        // from the row rather than read from it, for example
                                        // TotalCharge 50.0 and AddlGratuiaty 5.0 give 45.0.
                                        Party.TotalChargeWithOutAddlGratuity = Convert.ToDouble(partyitem["TotalCharge"]) - Convert.ToDouble(partyitem["AddlGratuiaty"]);
                                        Party.Status = Convert.ToInt32(partyitem["Status"].ToString());
                                        Party.Wait = Convert.ToInt32(partyitem["Wait"]);
                                        // An empty QuotedWait is passed as 0 instead of being
                                        // converted from an empty string, which would throw.
                                        Party.WaitingColor = Getwaitingcolor(Convert.ToInt32(partyitem["Wait"]), Convert.ToInt32(partyitem["PartyTypeId_Fk"]), Convert.ToInt32((partyitem["QuotedWait"].ToString() == "" ? "0" : partyitem["QuotedWait"].ToString())), Convert.ToInt32(partyitem["TimeWarn"]));
                                        Party.WaitHours = GetMintsToHours(partyitem["Wait"].ToString());
                                        Party.Direction = partyitem["Direction"].ToString();
                                        Party.DriverId = Convert.ToInt32(partyitem["DriverId_Fk"]);
                                        // An empty DriverStatus becomes 0 for the same reason.
                                        Party.DriverStatus = Convert.ToInt32((partyitem["DriverStatus"].ToString() == "" ? "0" : partyitem["DriverStatus"].ToString()));
                                        Party.PartyId = Convert.ToInt32(partyitem["PartyId_Pk"]);
                                        // When Status is "4" the payment option is replaced by
                                        // 999; otherwise the row's PaymentOption value is
                                        // converted.
                                        Party.PaymentOption = Convert.ToInt32((partyitem["Status"].ToString() == "4" ? "999" : partyitem["PaymentOption"].ToString()));
                                        Party.Size = Convert.ToInt32(partyitem["Size"]);
                                        Party.ChildCount = Convert.ToInt32(partyitem["ChildCount"]);
                                        Party.AdultCount = Convert.ToInt32(partyitem["AdultCount"]);
                                        Party.DriverPhone = partyitem["DriverPhone"].ToString();
                                        Party.Res_Hours = partyitem["Res_Hours"].ToString();
                                        Party.Res_Minutes = partyitem["Res_Minutes"].ToString();
                                        Party.SMSProvider = partyitem["SMSProvider"].ToString();
                                        Party.PaymentName = partyitem["Name"].ToString();
                                        Party.RoomNumber = partyitem["RoomNumber"].ToString();
                                        Party.Notes = partyitem["Notes"].ToString();
                                        Party.ExternalNotes = partyitem["ExternalNotes"].ToString();
                                        Party.PartyTypeId = Convert.ToInt32(partyitem["PartyTypeId_Fk"]);
                                        Party.AlternatePhone = partyitem["AlternatePhone"].ToString();
                                        Party.PickedupTime = partyitem["PickedupTime"].ToString();
                                        Party.Reserve_day_format = partyitem["Reserve_day_format"].ToString();
                                        // The text "No FlightNumber" from the row is turned into
                                        // an empty string, and an empty flight number is what
                                        // suppresses the tracking URL below.
                                        Party.FlightNUmber = (partyitem["FlightNUmber"].ToString() == "No FlightNumber" ? "" : partyitem["FlightNUmber"].ToString());
                                        Party.Email = partyitem["Email"].ToString();
                                        Party.navurl = partyitem["navurl"].ToString();
                                        Party.navurl2 = partyitem["navurl2"].ToString();
                                        Party.FlightNumberDeparture = (partyitem["FlightNumberDeparture"].ToString() == "No FlightNumber" ? "" : partyitem["FlightNumberDeparture"].ToString());
                                        if (Party.FlightNUmber != "")
                                        {
                                            // The URL is FlightTrackingUrl, navurl, a slash, the
                                            // flight number, and year, month and day query values
                                            // taken from Booking_Date. For example, flight "AB12"
                                            // booked on a date in March gives
                                            // "...AB12?year=YYYY&month=03&date=DD".
                                            // Convert.ToDateTime throws if Booking_Date does not
                                            // parse.
                                            Party.PickupAirlineUrl = FlightTrackingUrl + Party.navurl + "/" + Party.FlightNUmber + "?year=" + Convert.ToDateTime(Party.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(Party.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(Party.Booking_Date).ToString("dd");
                                        }
                                        else
                                        {
                                            Party.PickupAirlineUrl = "";
                                        }
                                        if (Party.FlightNumberDeparture != "")
                                        {
                                            // The drop-off URL is built the same way from navurl2
                                            // and the departure flight number, still dated by
                                            // Booking_Date.
                                            Party.DropoffAirlineUrl = FlightTrackingUrl + Party.navurl2 + "/" + Party.FlightNumberDeparture + "?year=" + Convert.ToDateTime(Party.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(Party.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(Party.Booking_Date).ToString("dd");
                                        }
                                        else
                                        {
                                            Party.DropoffAirlineUrl = "";
                                        }
                                        Party.CreatedBy = partyitem["CreatedBy"].ToString();
                                        Party.VIP = partyitem["VIP"].ToString();
                                        Party.WheelChair = partyitem["WheelChair"].ToString();
                                        Party.BabySeat = partyitem["BabySeat"].ToString();
                                        Party.Pet = partyitem["Pet"].ToString();
                                        // ParkingType becomes true for any non-empty value, and
                                        // the raw text is kept separately in ParkingTypeName.
                                        Party.ParkingType = Convert.ToBoolean((partyitem["ParkingType"].ToString() == "" ? 0 : 1));
                                        Party.FromLocLat = partyitem["FromLocLat"].ToString();
                                        Party.FromLocLong = partyitem["FromLocLong"].ToString();
                                        Party.ToLocLat = partyitem["ToLocLat"].ToString();
                                        Party.ToLocLong = partyitem["ToLocLong"].ToString();
                                        Party.ToLocName = partyitem["ToLocName"].ToString();
                                        Party.FromLocName = partyitem["FromLocName"].ToString();
                                        Party.FromLocPhone = partyitem["FromLocPhone"].ToString();
                                        Party.ToLocPhone = partyitem["ToLocPhone"].ToString();
                                        Party.FromLocUrl = partyitem["FromLocUrl"].ToString();
                                        Party.ToLocUrl = partyitem["ToLocUrl"].ToString();
                                        Party.FromPickupNote = partyitem["FromPickupNote"].ToString();
                                        Party.FromDropOffNote = partyitem["FromDropOffNote"].ToString();
                                        Party.ToPickupNote = partyitem["ToPickupNote"].ToString();
                                        Party.ToDropOffNote = partyitem["ToDropOffNote"].ToString();
                                        Party.ParkingTypeName = partyitem["ParkingType"].ToString();
                                        // The icon base path comes from the IconListPath app
                                        // setting and is prefixed to each icon's Image value.
                                        string iconlistpath = WebConfigurationManager.AppSettings["IconListPath"];
                                        // Each party costs one more data-layer call to fetch its
                                        // icons.
                                        ds = dal.GetPartyIconList(Convert.ToInt32(partyitem["PartyId_Pk"]));
                                        // When a party has no icon rows, Party.IconList is never
                                        // assigned and keeps whatever the Parties type starts
                                        // with.
                                        if (ds.Tables[0].Rows.Count > 0)
                                        {
                                            foreach (DataRow dr1 in ds.Tables[0].Rows)
                                            {
                                                ShuttleQEntities.IconList icon = new ShuttleQEntities.IconList();
                                                icon.IconList_PK = Convert.ToInt32(dr1["IconList_PK"].ToString());
                                                icon.IconName = dr1["Name"].ToString();
                                                icon.Image = iconlistpath + dr1["Image"].ToString();
                                                iconList.Add(icon);
                                                Party.IconList = iconList;
                                            }
                                        }

                                        Party.PartySMS = Convert.ToBoolean(partyitem["PartySMS"]);
                                        parties.Add(Party);
                                    }
                                    // This bucketing pass sits inside the group loop, so it is
                                    // rebuilt after every group against the parties collected so
                                    // far. Each pass replaces finaldata.LocFromTo, and only the
                                    // last one, after every group has been added, is kept.
                                    List<Parties> newrows = new List<Parties>();
                                    List<LocationsFroms> _lstdatalocation = new List<LocationsFroms>();
                                    string keySearch = string.Empty;
                                    foreach (var list in lofList)
                                    {
                                        ShuttleQEntities.LocationsFroms _datalocation = new ShuttleQEntities.LocationsFroms();
                                        _datalocation.ReservedTime = list.Time;
                                        _datalocation.LocFromTo = list.Name;
                                        // The bucket holds every party with the same reservation
                                        // time and LocFromTo; in earlier passes it can be empty,
                                        // which leaves the entry without a PartiesList.
                                        newrows = parties.Where(j => j.ReserveTime == _datalocation.ReservedTime && j.LocFromTo == _datalocation.LocFromTo).ToList();
                                        loc_count = newrows.Count();
                                        loc_size = newrows.Sum(kk => kk.Size).ToString();
                                        int size = newrows.Count;
                                        string lOCFromTo = "";
                                        foreach (Parties newrow in newrows)
                                        {
                                            var results = newrows;
                                            _datalocation.PartiesList = results;
                                            // The header is the route text plus the party count
                                            // and the sum of adults and children, for example two
                                            // parties with 2+1 adults and 1+0 children give
                                            // "<LocFromTo> 2(4)". This head count can differ from
                                            // Size, which Counts uses.
                                            _datalocation.LocFromTo = results.First().LocFromTo + " " + results.Count().ToString() + "(" + results.Sum(jj => jj.AdultCount + jj.ChildCount).ToString() + ")";
                                            _datalocation.LocFromToheader = results.First().LocFromTo + " " + results.Count().ToString() + "(" + results.Sum(jj => jj.AdultCount + jj.ChildCount).ToString() + ")";
                                            _datalocation.ReservedCount = newrow.Counts;
                                            // lOCFromTo starts empty for each bucket and is only
                                            // set inside this branch, whose condition needs it to
                                            // be non-empty.
                                            if (size > 1 && lOCFromTo != "")
                                            {
                                                res_count2 = newrow.Counts;
                                                size = 1;
                                                _datalocation.ReservedCount = newrow.Counts;
                                                lOCFromTo = newrow.LocFromTo;
                                            }
                                            else if (res_count2 != newrow.Counts || size == 3)
                                            {
                                                res_count2 = newrow.Counts;
                                                size = 3;
                                                _datalocation.ReservedCount = newrow.Counts;
                                            }
                                            else
                                            {
                                                _datalocation.ReservedCount = "";
                                            }
                                        }
                                        // The entry is added even when its bucket was empty.
                                        _lstdatalocation.Add(_datalocation);
                                    }
                                    finaldata.LocFromTo = _lstdatalocation;
                                }

                                // Button messages for the company are read from the table named
                                // "table"; the second, third and fourth arguments are passed as
                                // fixed literals.
                                ds = dal.GetPartyMessages(CompanyId.ToString(), "123456", "0", "BUTTON");

                                foreach (DataRow dr in ds.Tables["table"].Rows)
                                {
                                    PartyMessages message = new PartyMessages();
                                    message.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                    message.Message = dr["Message"].ToString();
                                    message.Code = dr["Code"].ToString();
                                    message.MessageType = dr["MessageType"].ToString();
                                    message.Status = dr["Status"].ToString();
                                    message.ButtonText = dr["ButtonText"].ToString();
                                    message.TypeId = dr["TypeId"].ToString();
                                    messages.Add(message);
                                }
                                finaldata.PartyMessageslist = messages;


                                // Each counts row becomes "count(size)" strings for drop-offs,
                                // pickups and the map view, for example 3 and 8 give "3(8)".
                                dsCounts = dal.GetPickupAndDropoffCounts(Convert.ToInt32(CompanyId), userId);
                                foreach (DataRow dr in dsCounts.Tables["table"].Rows)
                                {
                                    PartysCounts partyCounts = new PartysCounts();
                                    partyCounts.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"].ToString() + ")";
                                    partyCounts.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                                    partyCounts.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                                    countsList.Add(partyCounts);
                                }
                                finaldata.PickupAndDropoffCounts = countsList;
                                // For example, 5 visible rows with sizes summing to 12 give
                                // "5(12)".
                                finaldata.PartyAllcounts = res_count.ToString() + "(" + totalSize + ")";
                                dataResult.data = finaldata;
                            }
                        }
                        else
                        {
                            // This branch is reached when the view was dropped for lack of
                            // visibility, or when no row passed the filters; messages and counts
                            // are still returned alongside code 117.
                            dataResult.ResposeCode = "117";
                            dataResult.Description = "No assignments found";
                            FinalData finaldata = new FinalData();
                            List<PartyMessages> messages = new List<PartyMessages>();
                            ds = dal.GetPartyMessages(CompanyId.ToString(), "123456", "0", "BUTTON");

                            foreach (DataRow dr in ds.Tables["table"].Rows)
                            {
                                PartyMessages message = new PartyMessages();
                                message.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                message.Message = dr["Message"].ToString();
                                message.Code = dr["Code"].ToString();
                                message.MessageType = dr["MessageType"].ToString();
                                message.Status = dr["Status"].ToString();
                                message.ButtonText = dr["ButtonText"].ToString();
                                message.TypeId = dr["TypeId"].ToString();
                                messages.Add(message);
                            }
                            finaldata.PartyMessageslist = messages;


                            dsCounts = dal.GetPickupAndDropoffCounts(Convert.ToInt32(CompanyId), userId);
                            foreach (DataRow dr in dsCounts.Tables["table"].Rows)
                            {
                                PartysCounts partyCounts = new PartysCounts();
                                partyCounts.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"].ToString() + ")";
                                partyCounts.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                                partyCounts.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                                countsList.Add(partyCounts);
                            }
                            finaldata.PickupAndDropoffCounts = countsList;

                            // Here res_count is still 0 and totalSize is still empty, so the empty
                            // size is shown as 0 and the result is "0(0)".
                            finaldata.PartyAllcounts = res_count + "(" + (totalSize.ToString() == "" ? "0" : totalSize) + ")";
                            dataResult.data = finaldata;
                        }
                    }
                    else
                    {
                        // The query returned no assignment rows at all; the reply matches the
                        // filtered-empty case.
                        dataResult.ResposeCode = "117";
                        dataResult.Description = "No assignments found";
                        FinalData finaldata = new FinalData();
                        List<PartyMessages> messages = new List<PartyMessages>();
                        // Unlike the other branches, the company id is converted to int and back,
                        // so a value such as "007" is passed on as "7".
                        ds = dal.GetPartyMessages(Convert.ToInt32(CompanyId).ToString(), "123456", "0", "BUTTON");

                        foreach (DataRow dr in ds.Tables["table"].Rows)
                        {
                            PartyMessages message = new PartyMessages();
                            message.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                            message.Message = dr["Message"].ToString();
                            message.Code = dr["Code"].ToString();
                            message.MessageType = dr["MessageType"].ToString();
                            message.Status = dr["Status"].ToString();
                            message.ButtonText = dr["ButtonText"].ToString();
                            message.TypeId = dr["TypeId"].ToString();
                            messages.Add(message);
                        }
                        finaldata.PartyMessageslist = messages;


                        dsCounts = dal.GetPickupAndDropoffCounts(Convert.ToInt32(CompanyId), userId);
                        foreach (DataRow dr in dsCounts.Tables["table"].Rows)
                        {
                            PartysCounts partyCounts = new PartysCounts();
                            partyCounts.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"].ToString() + ")";
                            partyCounts.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                            partyCounts.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                            countsList.Add(partyCounts);
                        }
                        finaldata.PickupAndDropoffCounts = countsList;

                        // As in the other empty branch, this yields "0(0)".
                        finaldata.PartyAllcounts = res_count + "(" + (totalSize.ToString() == "" ? "0" : totalSize) + ")";
                        dataResult.data = finaldata;
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged with the method and class names, and dataResult is
                // returned with whatever fields were set before the failure.
                ExceptionBAL.Exception(ex, methodName: methodName, addParam: className);
                errorXml = Helper.ErrorXml(ex.Message, className);

            }
            return dataResult;
        }

    }
}

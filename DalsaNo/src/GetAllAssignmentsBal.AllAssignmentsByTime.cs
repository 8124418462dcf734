/*
 * Serves two lookups for a company: a listing of assignments by reserve time, and a parking permit
 * looked up by barcode. GetAllAssignmentsByTime resets and reloads the class's shared rule flags
 * for the user, then fetches the company's assignments. It applies a map-visibility filter
 * combined with a driver-id filter and buckets the visible parties by ReserveTime, then by
 * LocFromTo. Every respcode "1" outcome also carries the company's BUTTON messages and the user's
 * pickup and drop-off count strings. GetParkingInfoByBarcode maps the first row of one result set
 * into a ParkingPermit. Both methods log exceptions and return their result object as it stood
 * when the failure happened.
 */
using ShuttleQDAL;
using ShuttleQEntities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Configuration;
using System.Web.Script.Serialization;
using static DalsaNo.Helper;

namespace DalsaNo
{
    public partial class GetAllAssignmentsBal
    {
        /// <summary>
        /// Response codes: the data layer's respcode and description when that code is not "1";
        /// "117" when no row is visible; otherwise the data layer's pair with PartyData attached.
        /// Userid goes through Convert.ToInt32 for the rule lookup, so a non-numeric id throws
        /// before any assignment query.
        /// </summary>
        public AllAssignmentsResult GetAllAssignmentsByTime(int id, string Userid,string DeviceType, string Key)
        {
            string name = MethodBase.GetCurrentMethod().Name.Trim();
            string typeName = this.ToString();
            string fullName = this.ToString();
            string errMsg = string.Empty;
            int count = 0;
            int parties = 0;
            string sizes = string.Empty;
            string sizestotal = string.Empty;
            DataSet mainparty = new DataSet();
            DataSet ds = new DataSet();
            DataSet Duserrule = new DataSet();
            DataSet pickupDropoffCounts = new DataSet();
            DataSet messages = new DataSet();
            List<PartysCounts> _PartysCounts = new List<PartysCounts>();
            AllAssignmentsResult _result = new AllAssignmentsResult();
            try
            {
                // The six shared flags are reset first, so a rule missing from the user's rows
                // reads as false instead of keeping a value from an earlier call on this instance.
                _seeAssigned = false;
                _seeUnassigned = false;
                _seeOthers = false;
                _isDirectDropOff = false;
                _remove = false;
                _edit = false;
                Duserrule = Userdal.GetUserRuleAccess(Convert.ToInt32(Userid));//42,43,44,45
                if (Duserrule != null)
                {
                    // Each row sets one flag by RuleId_Fk, and a later duplicate row for the same
                    // rule overwrites an earlier one.
                    foreach (DataRow r in Duserrule.Tables[0].Rows)
                    {
                        if (Convert.ToInt32(r["RuleId_Fk"]) == (int)UserRules.SeeAssigned)
                        {
                            _seeAssigned = Convert.ToBoolean(r["Access"]);
                        }
                        else if (Convert.ToInt32(r["RuleId_Fk"]) == (int)UserRules.SeeUnassigned)
                        {
                            _seeUnassigned = Convert.ToBoolean(r["Access"]);
                        }
                        else if (Convert.ToInt32(r["RuleId_Fk"]) == (int)UserRules.SeeOthers)
                        {
                            _seeOthers = Convert.ToBoolean(r["Access"]);
                        }
                        else if (Convert.ToInt32(r["RuleId_Fk"]) == (int)UserRules.IsDirectDropOff)
                        {
                            _isDirectDropOff = Convert.ToBoolean(r["Access"]);
                        }
                        else if (Convert.ToInt32(r["RuleId_Fk"]) == (int)UserRules.Remove)
                        {
                            _remove = Convert.ToBoolean(r["Access"]);
                        }
                        else if (Convert.ToInt32(r["RuleId_Fk"]) == (int)UserRules.Edit)
                        {
                            _edit = Convert.ToBoolean(r["Access"]);
                        }
                    }
                }
                // count is 0 here and serves as the row index into Table1, the status result set.
                // A missing Table1 or an empty status table throws into the catch.
                mainparty = dal.AllAssignments(id, Key);
                string respcode = mainparty.Tables["Table1"].Rows[count]["respcode"].ToString();
                string description = mainparty.Tables["Table1"].Rows[count]["description"].ToString();

                if (respcode == "1")
                {
                    if (mainparty.Tables[0].Rows.Count > 0)
                    {
                        //passing data for get global map settings
                        DataSet dss = new DataSet();
                        // The company master query must return a row. Its GMapSetting value is
                        // inserted as text into the map filter below.
                        dss = dal.GetCompanymaster(id);
                        DataTable dt = new DataTable();
                        dt = dss.Tables[0];
                        object gmapSetting = dt.Rows[0]["GMapSetting"];
                        DataView view = mainparty.Tables[0].DefaultView;
                        // Keeps a row unless its Status is 24 and its timeDisappearfromGmap is set
                        // and not below GMapSetting. Example: with GMapSetting 30, a Status 24 row
                        // at 45 is dropped, while one at 10 or one with no time stays. A DBNull
                        // setting becomes empty text, which leaves the expression incomplete, so
                        // assigning it throws into the catch.
                        string gmapFilter = "Status<>24 or timeDisappearfromGmap is null or timeDisappearfromGmap < " + gmapSetting.ToString() + "";
                        if (view != null)
                            view.RowFilter = gmapFilter;
                        // The visibility cases replace the map filter with a driver-id filter,
                        // where -1 is the DriverId_Fk value the SeeUnassigned case selects. All
                        // three flags false drops the view and leads to "117". All three true
                        // matches no branch and leaves only the map filter in place.
                        if (_seeAssigned == false && _seeUnassigned == false && _seeOthers == false)//checking driver privilages
                        {
                            view = null;
                        }
                        else if (_seeAssigned == false && _seeUnassigned == false && _seeOthers == true)
                        {
                            view.RowFilter = "DriverId_Fk<>" + Userid + " and DriverId_Fk<>-1";
                        }
                        else if (_seeAssigned == false && _seeUnassigned == true && _seeOthers == false)
                        {
                            view.RowFilter = "DriverId_Fk=" + -1;
                        }
                        else if (_seeAssigned == false && _seeUnassigned == true && _seeOthers == true)
                        {
                            view.RowFilter = "DriverId_Fk<>" + Userid;
                        }
                        else if (_seeAssigned == true && _seeUnassigned == false && _seeOthers == false)
                        {
                            view.RowFilter = "DriverId_Fk=" + Userid;
                        }
                        else if (_seeAssigned == true && _seeUnassigned == false && _seeOthers == true)
                        {
                            view.RowFilter = "DriverId_Fk<>" + -1;
                        }
                        else if (_seeAssigned == true && _seeUnassigned == true && _seeOthers == false)
                        {
                            view.RowFilter = "DriverId_Fk=" + Userid + " or DriverId_Fk=" + -1;
                        }
                        // When a driver-id filter has replaced the map filter, AppendRowFilter
                        // combines the two strings. With all three flags true the filter still
                        // equals gmapFilter and is left alone. The filter must be final before
                        // ToTable below, which copies only the rows that pass it.
                        if (view != null && view.RowFilter != gmapFilter)
                            view.RowFilter = AppendRowFilter(view.RowFilter, gmapFilter);
                        if (view != null)
                        {
                            ds.Tables.Add(view.ToTable());
                        }
                        if (view != null && ds.Tables[0].Rows.Count > 0)
                        {
                            DataTable dttable = new DataTable();
                            dttable = ds.Tables[0];

                            // Groups the visible rows by ReserveTime, in first-appearance order,
                            // each group ordered by Booking_Date. The loop below adds parties in
                            // this order, so parties sharing a time slot stay in booking order.
                            var groups = dttable.AsEnumerable()
                            .GroupBy(r => new { reserveTime = r["ReserveTime"] })
                            .Select(g => g.OrderBy(r => r["Booking_Date"]))
                            .ToList();

                            // Given the row check above, groups holds at least one entry here, so
                            // this test agrees with that check.
                            if (groups.Count > 0)
                            {
                                // These totals over the visible rows feed PartyAllcounts.
                                // Field<int> needs Size to be a non-null int column.
                                parties = ds.Tables[0].Rows.Count;
                                sizestotal = dttable.AsEnumerable().Sum(k => k.Field<int>("Size")).ToString();
                                // This is the same Table1 cell as respcode, so it is "1" on this
                                // path. count must still be 0 here, because the loop below reuses
                                // it for per-slot counts.
                                string respcode1 = mainparty.Tables["Table1"].Rows[count]["respcode"].ToString();
                                string description1 = mainparty.Tables["Table1"].Rows[count]["description"].ToString();
                                _result.ResposeCode = respcode1;
                                _result.Description = description1;

                                //to filter the distinct,orderby time
                                var datetimes = ((from dataRow in ds.Tables[0].AsEnumerable()
                                                  select new
                                                  {
                                                      // Distinct ReserveTime values are ordered as
                                                      // strings, so slots follow text order. For example,
                                                      // "10:30" sorts before "9:15" when times lack a
                                                      // leading zero.
                                                      Time = dataRow.Field<string>("ReserveTime")
                                                  }).Distinct().OrderBy(jj => jj.Time)).ToList();


                                if (respcode1 == "1")
                                {
                                    //for to get data from group by
                                    List<Parties> p = new List<Parties>();
                                    PartyData partydata = new PartyData();
                                    List<PartyMessages> Messages = new List<PartyMessages>();
                                    foreach (var g in groups)
                                    {
                                        foreach (DataRow dataRow in g.AsEnumerable())
                                        {
                                            Parties _datapartylist = new Parties();
                                            _datapartylist.Booking_Date = dataRow["Booking_Date"].ToString();
                                            _datapartylist.FirstName = dataRow["FirstName"].ToString();
                                            _datapartylist.LastName = dataRow["LastName"].ToString();
                                            _datapartylist.PartyInfo = dataRow["PartyInfo"].ToString();
                                            _datapartylist.Code = dataRow["Code"].ToString();
                                            _datapartylist.CommonId = dataRow["CommonId"].ToString();
                                            _datapartylist.DriverName = dataRow["DriverName"].ToString();
                                            _datapartylist.CommonKeyDriver = dataRow["LocFromTo"].ToString();
                                            _datapartylist.CommonKeyTime = dataRow["DriverName"].ToString();
                                            _datapartylist.LOC = dataRow["LOC"].ToString();
                                            _datapartylist.PhoneNumber = dataRow["PhoneNumber"].ToString();
                                            _datapartylist.PartyType = dataRow["PartyType"].ToString();
                                            _datapartylist.RecordType = dataRow["RecordType"].ToString();
                                            _datapartylist.LocTo = dataRow["LocTo"].ToString();
                                            _datapartylist.LocFrom = dataRow["LocFrom"].ToString();
                                            _datapartylist.LocFromTo = dataRow["LocFromTo"].ToString();
                                            _datapartylist.FromLocationAddress = dataRow["FromLocationAddress"].ToString();
                                            _datapartylist.ToLocationAddress = dataRow["ToLocationAddress"].ToString();
                                            _datapartylist.ReserveTime = dataRow["ReserveTime"].ToString();
                                            _datapartylist.TripCharge = Convert.ToDouble(dataRow["TripCharge"]);
                                            _datapartylist.Tax = Convert.ToDouble(dataRow["Tax"]);
                                            _datapartylist.ServiceFee = Convert.ToDouble(dataRow["ServiceFee"]);
                                            _datapartylist.Gratuiaty = Convert.ToDouble(dataRow["Gratuiaty"]);
                                            _datapartylist.AddlGratuiaty = Convert.ToDouble(dataRow["AddlGratuiaty"]);
                                            _datapartylist.TotalCharge = Convert.ToDouble(dataRow["TotalCharge"]);
                                            // Only the additional gratuity is taken off, e.g. 50
                                            // and 5 give 45. A DBNull in any money column throws
                                            // into the catch.
                                            _datapartylist.TotalChargeWithOutAddlGratuity = Convert.ToDouble(dataRow["TotalCharge"]) -
                                                Convert.ToDouble(dataRow["AddlGratuiaty"]);
                                            _datapartylist.Status = Convert.ToInt32(dataRow["Status"].ToString());
                                            _datapartylist.Wait = Convert.ToInt32(dataRow["Wait"]);
                                            // An empty QuotedWait is passed as 0. Wait,
                                            // PartyTypeId_Fk and TimeWarn have no such default.
                                            _datapartylist.WaitingColor = Getwaitingcolor(Convert.ToInt32(dataRow["Wait"]), Convert.ToInt32(dataRow["PartyTypeId_Fk"])
                                                , Convert.ToInt32(dataRow["QuotedWait"].ToString() == "" ? "0" : dataRow["QuotedWait"].ToString()), Convert.ToInt32(dataRow["TimeWarn"]));
                                            _datapartylist.WaitHours = GetMintsToHours(dataRow["Wait"].ToString());
                                            _datapartylist.Direction = dataRow["Direction"].ToString();
                                            _datapartylist.DriverId = Convert.ToInt32(dataRow["DriverId_Fk"]);
                                            _datapartylist.DriverStatus = Convert.ToInt32(dataRow["DriverStatus"].ToString() == "" ? "0" : dataRow["DriverStatus"].ToString());
                                            _datapartylist.PartyId = Convert.ToInt32(dataRow["PartyId_Pk"]);
                                            _datapartylist.PaymentOption = Convert.ToInt32(dataRow["PaymentOption"]);
                                            _datapartylist.Size = Convert.ToInt32(dataRow["Size"]);
                                            _datapartylist.ChildCount = Convert.ToInt32(dataRow["ChildCount"]);
                                            _datapartylist.AdultCount = Convert.ToInt32(dataRow["AdultCount"]);
                                            _datapartylist.DriverPhone = dataRow["DriverPhone"].ToString();
                                            _datapartylist.Res_Hours = dataRow["Res_Hours"].ToString();
                                            _datapartylist.Res_Minutes = dataRow["Res_Minutes"].ToString();
                                            _datapartylist.SMSProvider = dataRow["SMSProvider"].ToString();
                                            _datapartylist.PaymentName = dataRow["Name"].ToString();
                                            _datapartylist.RoomNumber = dataRow["RoomNumber"].ToString();
                                            _datapartylist.Notes = dataRow["Notes"].ToString();
                                            _datapartylist.PartyTypeId = Convert.ToInt32(dataRow["PartyTypeId_Fk"]);
                                            _datapartylist.AlternatePhone = dataRow["AlternatePhone"].ToString();
                                            _datapartylist.PickedupTime = dataRow["PickedupTime"].ToString();
                                            _datapartylist.Reserve_day_format = dataRow["Reserve_day_format"].ToString();
                                            // The placeholder "No FlightNumber" becomes an empty
                                            // string, which skips the matching tracking URL below.
                                            _datapartylist.FlightNUmber = dataRow["FlightNUmber"].ToString() == "No FlightNumber" ? "" : dataRow["FlightNUmber"].ToString();
                                            _datapartylist.Email = dataRow["Email"].ToString();
                                            _datapartylist.navurl = dataRow["navurl"].ToString();
                                            _datapartylist.navurl2 = dataRow["navurl2"].ToString();
                                            _datapartylist.FlightNumberDeparture = dataRow["FlightNumberDeparture"].ToString() == "No FlightNumber" ? "" : dataRow["FlightNumberDeparture"].ToString();
                                            if (_datapartylist.FlightNUmber != "")
                                            {
                                                // The URL is FlightTrackingUrl + navurl + "/" +
                                                // flight + "?year=yyyy&month=MM&date=dd", with the
                                                // date parts from Booking_Date. An unparseable
                                                // Booking_Date throws into the catch.
                                                _datapartylist.PickupAirlineUrl = FlightTrackingUrl + _datapartylist.navurl + "/" + _datapartylist.FlightNUmber + "?year=" + Convert.ToDateTime(_datapartylist.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(_datapartylist.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(_datapartylist.Booking_Date).ToString("dd");
                                            }
                                            else
                                            {
                                                _datapartylist.PickupAirlineUrl = "";
                                            }
                                            if (_datapartylist.FlightNumberDeparture != "")
                                            {
                                                _datapartylist.DropoffAirlineUrl = FlightTrackingUrl + _datapartylist.navurl2 + "/" + _datapartylist.FlightNumberDeparture + "?year=" + Convert.ToDateTime(_datapartylist.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(_datapartylist.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(_datapartylist.Booking_Date).ToString("dd");
                                            }
                                            else
                                            {
                                                _datapartylist.DropoffAirlineUrl = "";
                                            }
                                            _datapartylist.VIP = dataRow["VIP"].ToString();
                                            _datapartylist.WheelChair = dataRow["WheelChair"].ToString();
                                            _datapartylist.BabySeat = dataRow["BabySeat"].ToString();
                                            _datapartylist.Pet = dataRow["Pet"].ToString();
                                            _datapartylist.CreatedBy = dataRow["CreatedBy"].ToString();
                                            // ParkingType is true when the column holds any text
                                            // and false when it is empty or DBNull.
                                            _datapartylist.ParkingType = Convert.ToBoolean(dataRow["ParkingType"].ToString() == "" ? 0 : 1);
                                            _datapartylist.ParkingTypeName = dataRow["ParkingType"].ToString();
                                            //code for get iconlists

                                            List<IconList> iconlists = new List<IconList>();
                                            string _path = WebConfigurationManager.AppSettings["IconListPath"];
                                            // One icon query runs for each visible row, and Image
                                            // is prefixed with the IconListPath app setting. When
                                            // a party has no icon rows, IconList is not assigned.
                                            var icons = dal.GetPartyIconList(Convert.ToInt32(dataRow["PartyId_Pk"]));
                                            if (icons.Tables[0].Rows.Count > 0)
                                            {
                                                foreach (DataRow dr in icons.Tables[0].Rows)
                                                {
                                                    IconList _icons = new IconList();
                                                    _icons.IconList_PK = Convert.ToInt32(dr["IconList_PK"].ToString());
                                                    _icons.IconName = dr["Name"].ToString();
                                                    _icons.Image = _path + dr["Image"].ToString();
                                                    iconlists.Add(_icons);
                                                    _datapartylist.IconList = iconlists;
                                                }
                                            }
                                            _datapartylist.PartySMS = Convert.ToBoolean(dataRow["PartySMS"]);
                                            p.Add(_datapartylist);


                                            // After each row, every time slot is rebuilt from all
                                            // parties gathered so far and written to
                                            // partydata.DataByTIme, so only the pass after the
                                            // last row is final. Inside a slot, parties are
                                            // grouped by LocFromTo in the order each location
                                            // first appears.
                                            List<Parties> parties1 = new List<Parties>();
                                            List<PartyTime> _data = new List<PartyTime>();
                                            string _partiescount = string.Empty;
                                            foreach (var j in datetimes)
                                            {
                                                PartyTime _datalocation = new PartyTime();
                                                _datalocation.ReservedTime = j.Time;
                                                parties1 = p.Where(j1 => j1.ReserveTime == _datalocation.ReservedTime).ToList();
                                                // This overwrites count, which until now was the
                                                // Table1 row index. Table1 is not read again after
                                                // this point.
                                                count = parties1.Count();
                                                sizes = parties1.Sum(kk => kk.Size).ToString();
                                                // The slot label adds the count and the size total,
                                                // e.g. slot "09:00" holding parties of sizes 2 and 5
                                                // becomes "09:00 2(7)".
                                                _datalocation.ReservedTime = j.Time + " " + count + "(" + sizes + ")";
                                                _datalocation.Parties = parties1.GroupBy(k => k.LocFromTo).Select(k => new LocationsFrom { LocationFromTo = k.Key, PartiesList = k.ToList() }).ToList();
                                                _data.Add(_datalocation);
                                            }
                                            partydata.DataByTIme = _data;
                                        }
                                    }

                                    // The company's BUTTON messages come from a table named
                                    // "table" and are copied field by field as strings.
                                    messages = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");

                                    foreach (DataRow dr in messages.Tables["table"].Rows)
                                    {
                                        PartyMessages _messages = new PartyMessages();
                                        _messages.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                        _messages.Message = dr["Message"].ToString();
                                        _messages.Code = dr["Code"].ToString();
                                        _messages.MessageType = dr["MessageType"].ToString();
                                        _messages.Status = dr["Status"].ToString();
                                        _messages.ButtonText = dr["ButtonText"].ToString();
                                        _messages.TypeId = dr["TypeId"].ToString();
                                        Messages.Add(_messages);
                                    }
                                    partydata.PartyMessageslist = Messages;
                                    // Each counts row becomes three "count(size)" strings, e.g. 4
                                    // drop-offs totalling size 9 give "4(9)".
                                    pickupDropoffCounts = dal.GetPickupAndDropoffCounts(id, Userid);
                                    foreach (DataRow dr in pickupDropoffCounts.Tables["table"].Rows)
                                    {
                                        PartysCounts _PartysCounts1 = new PartysCounts();
                                        _PartysCounts1.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"].ToString() + ")";
                                        _PartysCounts1.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                                        _PartysCounts1.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                                        _PartysCounts.Add(_PartysCounts1);
                                    }
                                    partydata.PickupAndDropoffCounts = _PartysCounts;
                                    // These totals cover the visible rows, e.g. 5 parties of total
                                    // size 12 give "5(12)".
                                    partydata.PartyAllcounts = parties + "(" + sizestotal + ")";
                                    _result.data = partydata;
                                }
                            }
                            else
                            {
                                #region No Assignments
                                // This gives the same reply as the other "117" paths: messages and
                                // counts are filled, and the size part shows "0" when no sum was
                                // computed.
                                _result.ResposeCode = "117";
                                _result.Description = "No assignments found";
                                PartyData partydata = new PartyData();
                                List<PartyMessages> Messages = new List<PartyMessages>();
                                messages = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");

                                foreach (DataRow dr in messages.Tables["table"].Rows)
                                {
                                    PartyMessages _messages = new PartyMessages();
                                    _messages.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                    _messages.Message = dr["Message"].ToString();
                                    _messages.Code = dr["Code"].ToString();
                                    _messages.MessageType = dr["MessageType"].ToString();
                                    _messages.Status = dr["Status"].ToString();
                                    _messages.ButtonText = dr["ButtonText"].ToString();
                                    _messages.TypeId = dr["TypeId"].ToString();
                                    Messages.Add(_messages);
                                }
                                partydata.PartyMessageslist = Messages;
                                pickupDropoffCounts = dal.GetPickupAndDropoffCounts(id, Userid);
                                foreach (DataRow dr in pickupDropoffCounts.Tables["table"].Rows)
                                {
                                    PartysCounts _PartysCounts1 = new PartysCounts();
                                    _PartysCounts1.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"].ToString() + ")";
                                    _PartysCounts1.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                                    _PartysCounts1.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                                    _PartysCounts.Add(_PartysCounts1);
                                }
                                partydata.PickupAndDropoffCounts = _PartysCounts;

                                partydata.PartyAllcounts = parties + "(" + (sizestotal.ToString() == "" ? "0" : sizestotal) + ")";
                                _result.data = partydata;
                                #endregion
                            }
                        }
                        else
                        {
                            #region No Assignments
                            // This branch runs when the filter left no rows or all three flags
                            // were false. parties is 0 and sizestotal empty, so the total reads
                            // "0(0)".
                            _result.ResposeCode = "117";
                            _result.Description = "No assignments found";
                            PartyData partydata = new PartyData();
                            List<PartyMessages> Messages = new List<PartyMessages>();
                            messages = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");

                            foreach (DataRow dr in messages.Tables["table"].Rows)
                            {
                                PartyMessages _messages = new PartyMessages();
                                _messages.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                _messages.Message = dr["Message"].ToString();
                                _messages.Code = dr["Code"].ToString();
                                _messages.MessageType = dr["MessageType"].ToString();
                                _messages.Status = dr["Status"].ToString();
                                _messages.ButtonText = dr["ButtonText"].ToString();
                                _messages.TypeId = dr["TypeId"].ToString();
                                Messages.Add(_messages);
                            }
                            partydata.PartyMessageslist = Messages;
                            pickupDropoffCounts = dal.GetPickupAndDropoffCounts(id, Userid);
                            foreach (DataRow dr in pickupDropoffCounts.Tables["table"].Rows)
                            {
                                PartysCounts _PartysCounts1 = new PartysCounts();
                                _PartysCounts1.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"].ToString() + ")";
                                _PartysCounts1.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                                _PartysCounts1.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                                _PartysCounts.Add(_PartysCounts1);
                            }
                            partydata.PickupAndDropoffCounts = _PartysCounts;

                            partydata.PartyAllcounts = parties + "(" + (sizestotal.ToString() == "" ? "0" : sizestotal) + ")";
                            _result.data = partydata;
                            #endregion
                        }
                    }
                    else
                    {
                        #region No Assignments
                        // This branch runs when the data layer returned no assignment rows at all,
                        // so the total likewise reads "0(0)".
                        _result.ResposeCode = "117";
                        _result.Description = "No assignments found";
                        PartyData partydata = new PartyData();
                        List<PartyMessages> Messages = new List<PartyMessages>();
                        messages = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");

                        foreach (DataRow dr in messages.Tables["table"].Rows)
                        {
                            PartyMessages _messages = new PartyMessages();
                            _messages.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                            _messages.Message = dr["Message"].ToString();
                            _messages.Code = dr["Code"].ToString();
                            _messages.MessageType = dr["MessageType"].ToString();
                            _messages.Status = dr["Status"].ToString();
                            _messages.ButtonText = dr["ButtonText"].ToString();
                            _messages.TypeId = dr["TypeId"].ToString();
                            Messages.Add(_messages);
                        }
                        partydata.PartyMessageslist = Messages;
                        pickupDropoffCounts = dal.GetPickupAndDropoffCounts(id, Userid);
                        foreach (DataRow dr in pickupDropoffCounts.Tables["table"].Rows)
                        {
                            PartysCounts _PartysCounts1 = new PartysCounts();
                            _PartysCounts1.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"].ToString() + ")";
                            _PartysCounts1.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                            _PartysCounts1.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                            _PartysCounts.Add(_PartysCounts1);
                        }
                        partydata.PickupAndDropoffCounts = _PartysCounts;

                        partydata.PartyAllcounts = parties + "(" + (sizestotal.ToString() == "" ? "0" : sizestotal) + ")";
                        _result.data = partydata;
                        #endregion
                    }

                }
                else
                {
                    // A respcode other than "1" is passed through with its description; no data,
                    // messages or counts are attached.
                    _result.ResposeCode = respcode;
                    _result.Description = description;
                }
            }
            catch (Exception ex)
            {
                // _result is left as it stood. A failure after the codes were set returns respcode
                // "1" without data, and a failure before that returns an empty result.
                ExceptionBAL.Exception(ex, name, typeName);
                errMsg = Helper.ErrorXml(ex.Message, typeName);
            }
            return _result;
        }

        /// <summary>
        /// Looks up one parking permit by data.UniqueCode; a null data argument throws into the
        /// catch. The respcode and description are copied before the fields are parsed, so a parse
        /// failure below still returns the data layer's code with no permit attached.
        /// </summary>
        public ParkingInfoResult GetParkingInfoByBarcode(BarCode data, string companyId, string deviceType, string key, string driverID)
        {
            string name = MethodBase.GetCurrentMethod().Name.Trim();
            string typeName = this.ToString();
            string fullName = this.ToString();
            string errMsg = string.Empty;
            DataSet ds = new DataSet();
            int count = 0;
            ParkingInfoResult _result = new ParkingInfoResult();
            try
            {
                ds = dal.GetParkingInfoByBarcode(data.UniqueCode, companyId,driverID, key);
                // Here the status columns and the permit fields share the first result set,
                // "Table", and only its first row is read.
                string respcode = ds.Tables["Table"].Rows[count]["respcode"].ToString();
                string description = ds.Tables["Table"].Rows[count]["description"].ToString();
                _result.ResposeCode = respcode;
                _result.Description = description;
                if (respcode == "1")
                {
                    ParkingPermit _parkingPermit = new ParkingPermit();

                    _parkingPermit.LastName = ds.Tables["Table"].Rows[count]["LastName"].ToString();
                    _parkingPermit.ParkingTypeName = ds.Tables["Table"].Rows[count]["ParkingTypeName"].ToString();
                    _parkingPermit.Barcode = ds.Tables["Table"].Rows[count]["Barcode"].ToString();
                    // Check-in and check-out are reformatted as month/day/year. A DBNull date
                    // makes Convert.ToDateTime throw into the catch.
                    _parkingPermit.CheckinDate = Convert.ToDateTime(ds.Tables["Table"].Rows[count]["FromDate"]).ToString("MM/dd/yyyy");
                    _parkingPermit.CheckOutDate = Convert.ToDateTime( ds.Tables["Table"].Rows[count]["ToDate"]).ToString("MM/dd/yyyy");
                    _parkingPermit.TagNumber = ds.Tables["Table"].Rows[count]["TagNumber"].ToString();
                    _parkingPermit.FolioNo = ds.Tables["Table"].Rows[count]["FolioNo"].ToString();
                    _parkingPermit.Make = ds.Tables["Table"].Rows[count]["Make"].ToString();
                    _parkingPermit.Color = ds.Tables["Table"].Rows[count]["Color"].ToString();
                    _parkingPermit.Notes = ds.Tables["Table"].Rows[count]["Notes"].ToString();
                    _parkingPermit.InternalNotes = ds.Tables["Table"].Rows[count]["InternalNotes"].ToString();
                    // Size is parsed from its text, so an empty value throws FormatException.
                    _parkingPermit.Size= Convert.ToInt32(ds.Tables["Table"].Rows[count]["Size"].ToString());
                    _parkingPermit.Model = ds.Tables["Table"].Rows[count]["Model"].ToString();
                    _parkingPermit.LocationName = ds.Tables["Table"].Rows[count]["LocationName"].ToString();
                    _parkingPermit.ParkingSpaceNo = ds.Tables["Table"].Rows[count]["ParkingSpaceNo"].ToString()==null?"": ds.Tables["Table"].Rows[count]["ParkingSpaceNo"].ToString();
                    _parkingPermit.ParkingStatus = ds.Tables["Table"].Rows[count]["ParkingStatus"].ToString();
                    _parkingPermit.ParkingDays = ds.Tables["Table"].Rows[count]["ParkingDays"].ToString();
                    // PaymentStatus is filled from the PaymentOption column, and Charged from the
                    // text of parkingcost, which throws on empty.
                    _parkingPermit.PaymentStatus = ds.Tables["Table"].Rows[count]["PaymentOption"].ToString();
                    _parkingPermit.Charged = Convert.ToDouble(ds.Tables["Table"].Rows[count]["parkingcost"].ToString());
                    _parkingPermit.CreatedBy = ds.Tables["Table"].Rows[count]["CreatedBy"].ToString();
                    _parkingPermit.ModifiedBy = ds.Tables["Table"].Rows[count]["ModifiedBy"].ToString();
                    _parkingPermit.Phone = ds.Tables["Table"].Rows[count]["Phone"].ToString();
                    // The created and modified stamps use a 12-hour clock with an AM/PM marker.
                    _parkingPermit.CreatedDate = Convert.ToDateTime(ds.Tables["Table"].Rows[count]["CreatedDate"]).ToString("MM/dd/yyyy hh:mm tt");
                    _parkingPermit.ModifiedDate = Convert.ToDateTime(ds.Tables["Table"].Rows[count]["ModifiedDate"]).ToString("MM/dd/yyyy hh:mm tt");
                    _result.data = _parkingPermit;
                }
            }
            catch (Exception ex)
            {
                // The failure is logged under this method's name, and _result keeps the codes set
                // before the failure.
                ExceptionBAL.Exception(ex, name, typeName);
                errMsg = Helper.ErrorXml(ex.Message, typeName);
            }
            return _result;
           
        }
       
    }
}

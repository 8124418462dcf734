/*
 * Builds a driver's pickup list: it loads a company's assignments and settings through the data
 * layer, keeps the rows that pass a map-visibility filter and belong to the given driver, and
 * groups them by reservation time. Each row becomes a Parties object with charges, wait colour,
 * flight-tracking links and icons. The parties are then regrouped into LocationsFroms entries
 * keyed by reservation time and route, each with a header of party count and passenger total.
 * Button messages and the driver's pickup, drop-off and map counts are added to a FinalData object
 * returned inside PartiesResults. When no rows match, code 117 is returned with only the counts,
 * and failures are logged with the partly filled result returned.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Xml.Serialization;
using System.Data.SqlClient;

using System.Web;
using System.Net.Mail;
using System.Net.Mime;
using System.Reflection;
using Twilio;
using ShuttleQDAL;
using ShuttleQEntities;
using System.Web.Configuration;

namespace DalsaNo
{
    #region GetAllAssignmentsBal.
    public partial class GetAllAssignmentsBal
    {
        /// <summary>
        /// id is parsed as an integer for AllAssignments, GetCompanymaster and
        /// GetPickupAndDropoffCounts, and driverId is parsed again at each comparison with
        /// DriverId_Fk; a non-numeric value throws a FormatException, which the catch block logs.
        /// </summary>
        public PartiesResults GetMyPickUpsByTimeOne(string id, string driverId, string deviceType, string setting, string key)
        {
            // MethodName and Page_Name are the values handed to the exception log in the catch
            // block.
            string MethodName = System.Reflection.MethodBase.GetCurrentMethod().Name.Trim();
            string Page_URL = this.ToString();
            string Page_Name = this.ToString();
            string Ip_Address = this.ToString();
            var xml = string.Empty;
            var cnt = 0;
            string size = string.Empty;
            // cntdropoff and sizedropoff hold the number of the driver's filtered rows and their
            // total Size; sizedropoff stays empty when the assignment table has no rows, which is
            // why PartyAllcounts falls back to "0".
            var cntdropoff = 0;
            string sizedropoff = string.Empty;
            DataSet ds = new DataSet();
            DataSet results = new DataSet();
            DataSet validate = new DataSet();

            List<PartysCounts> GetpickupandDropoffCruls = new List<PartysCounts>();
            // statusCode stays 0 and serves only as the row index for reading respcode and
            // description from Table1.
            int statusCode = 0;
            string count = "";

            var _objReturn = new PartiesResults();
            try
            {
                // results is reused further down for the counts query, so the assignment rows must
                // be fully read into table1 before that reassignment.
                results = dal.AllAssignments(Convert.ToInt32(id), key);
                DataSet dsSetti = dal.GetCompanymaster(Convert.ToInt32(id));

                DataTable table = new DataTable();
                table = dsSetti.Tables[0];
                // GMapSetting is read from the first company row; an empty company table throws
                // here and ends up in the catch block with no response code set.
                Object gmapDateTime = table.Rows[0]["GMapSetting"];

                if (results.Tables[0].Rows.Count > 0)
                {
                    DataView view = results.Tables[0].DefaultView;
                    if (view != null)
                        view.RowFilter = "Status<>24 or timeDisappearfromGmap is null or timeDisappearfromGmap < " + gmapDateTime.ToString();
                    DataTable table1 = new DataTable();
                    DataSet dsNew = new DataSet();
                    table1 = view.ToTable();
                    // Groups the driver's rows by ReserveTime and sorts each group by PartyId_Pk,
                    // so parties sharing a time are built together in id order. Field<int> throws
                    // if DriverId_Fk is null in any row.
                    var pickupDataList = table1.AsEnumerable()
                    .Where(x => x.Field<int>("DriverId_Fk") == Convert.ToInt32(driverId))
                    .GroupBy(r => new { Col1 = r["ReserveTime"] })
                    .Select(g => g.OrderBy(r => r["PartyId_Pk"])).ToList();

                    // Counted over the same filtered, driver-only rows as the grouping, so
                    // cntdropoff equals the total number of parties built below. For example,
                    // sizes 2, 3 and 4 give 3 and "9".
                    cntdropoff = table1.AsEnumerable().Where(x => x.Field<int>("DriverId_Fk") == Convert.ToInt32(driverId)).Count();
                    sizedropoff = table1.AsEnumerable().Where(x => x.Field<int>("DriverId_Fk") == Convert.ToInt32(driverId)).Sum(k => k.Field<int>("Size")).ToString();

                    // An empty list means rows exist but none belong to this driver after
                    // filtering, which leads to the 117 branch below.
                    if (pickupDataList.Count > 0)
                    {
                        // The response code and description come from the second table of the
                        // AllAssignments result, not from the assignment rows.
                        string ResCode = results.Tables["Table1"].Rows[statusCode]["respcode"].ToString();
                        string Description = results.Tables["Table1"].Rows[statusCode]["description"].ToString();
                        _objReturn.ResposeCode = ResCode;
                        _objReturn.Description = Description;

                        // Anonymous types compare by value, so Distinct leaves one entry per
                        // (ReserveTime, LocFromTo) pair; these pairs drive the LocationsFroms
                        // grouping.
                        var time_loc = table1.AsEnumerable().Where(j => j.Field<int>("DriverId_Fk") == Convert.ToInt32(driverId)).Select(dataRow => new
                        {
                            ReserveTime = dataRow.Field<string>("ReserveTime"),
                            LocFromTo = dataRow.Field<string>("LocFromTo"),

                        }).Distinct().ToList();

                        // Only response code "1" fills data; for any other code the code and
                        // description are returned and data is left unassigned.
                        if (ResCode == "1")
                        {

                            List<Parties> locationlist = new List<Parties>();
                            FinalData finaldata = new FinalData();

                            List<PartyMessages> partymessages = new List<PartyMessages>();

                            foreach (var count1 in pickupDataList)
                            {
                                // matchCount sums the Size values in one time group, and groupCount
                                // counts that group's rows.
                                var matchCount = count1.AsEnumerable().Sum(r => r.Field<int>("Size"));
                                var groupCount = count1.AsEnumerable().Count();
                                foreach (var dataRow in count1.AsEnumerable())
                                {
                                    var tripsList = new Parties();
                                    var iconslist = new List<IconList>();
                                    var dateTime = Convert.ToDateTime(dataRow["Booking_Date"].ToString());
                                    tripsList.Booking_Date = dataRow["Booking_Date"].ToString();
                                    tripsList.FirstName = dataRow["FirstName"].ToString();
                                    tripsList.LastName = dataRow["LastName"].ToString();
                                    tripsList.PartyInfo = dataRow["PartyInfo"].ToString();
                                    tripsList.Code = dataRow["Code"].ToString();
                                    tripsList.DriverName = dataRow["DriverName"].ToString();
                                    tripsList.LOC = dataRow["LOC"].ToString();
                                    tripsList.PhoneNumber = dataRow["PhoneNumber"].ToString();
                                    tripsList.PartyType = dataRow["PartyType"].ToString();
                                    tripsList.LocTo = dataRow["LocTo"].ToString();
                                    tripsList.LocFrom = dataRow["LocFrom"].ToString();
                                    tripsList.LocFromTo = dataRow["LocFromTo"].ToString();
                                    tripsList.FromLocationAddress = dataRow["FromLocationAddress"].ToString();
                                    tripsList.ToLocationAddress = dataRow["ToLocationAddress"].ToString();
                                    tripsList.ReserveTime = dataRow["ReserveTime"].ToString();
                                    // Label of time, row count and size total for the whole time
                                    // group, shared by every party in it; three parties at 10:00
                                    // with sizes 2, 2 and 3 each get "10:00 3(7)".
                                    tripsList.Counts = dataRow["ReserveTime"].ToString() + " " + groupCount.ToString() + "(" + matchCount.ToString() + ")";
                                    tripsList.CommonKeyDriver = dataRow["LocFromTo"].ToString();
                                    tripsList.CommonKeyTime = dataRow["DriverName"].ToString();
                                    tripsList.TripCharge = Convert.ToDouble(dataRow["TripCharge"]);
                                    tripsList.Tax = Convert.ToDouble(dataRow["Tax"]);
                                    tripsList.ServiceFee = Convert.ToDouble(dataRow["ServiceFee"]);
                                    tripsList.Gratuiaty = Convert.ToDouble(dataRow["Gratuiaty"]);
                                    tripsList.AddlGratuiaty = Convert.ToDouble(dataRow["AddlGratuiaty"]);
                                    tripsList.TotalCharge = Convert.ToDouble(dataRow["TotalCharge"]);
                                    tripsList.TotalChargeWithOutAddlGratuity = Convert.ToDouble(dataRow["TotalCharge"]) - Convert.ToDouble(dataRow["AddlGratuiaty"]);
                                    tripsList.Status = Convert.ToInt32(dataRow["Status"].ToString());
                                    tripsList.Direction = dataRow["Direction"].ToString();
                                    tripsList.Wait = Convert.ToInt32(dataRow["Wait"]);
                                    // An empty or null QuotedWait (DBNull.ToString() is empty) is
                                    // passed as 0, while Wait, PartyTypeId_Fk and TimeWarn must
                                    // hold numbers.
                                    tripsList.WaitingColor = Getwaitingcolor(Convert.ToInt32(dataRow["Wait"]), Convert.ToInt32(dataRow["PartyTypeId_Fk"]), Convert.ToInt32(dataRow["QuotedWait"].ToString() == "" ? "0" : dataRow["QuotedWait"].ToString()), Convert.ToInt32(dataRow["TimeWarn"]));
                                    tripsList.WaitHours = GetMintsToHours(dataRow["Wait"].ToString());
                                    tripsList.DriverId = Convert.ToInt32(dataRow["DriverId_Fk"]);
                                    // Same empty-to-zero fallback as QuotedWait, so a missing
                                    // DriverStatus becomes 0.
                                    tripsList.DriverStatus = Convert.ToInt32(dataRow["DriverStatus"].ToString() == "" ? "0" : dataRow["DriverStatus"].ToString());
                                    tripsList.PartyId = Convert.ToInt32(dataRow["PartyId_Pk"]);
                                    tripsList.PaymentOption = Convert.ToInt32(dataRow["PaymentOption"]);
                                    tripsList.PartyTypeId = Convert.ToInt32(dataRow["PartyTypeId_Fk"]);
                                    tripsList.Size = Convert.ToInt32(dataRow["Size"]);
                                    tripsList.ChildCount = Convert.ToInt32(dataRow["ChildCount"]);
                                    tripsList.AdultCount = Convert.ToInt32(dataRow["AdultCount"]);
                                    tripsList.DriverPhone = dataRow["DriverPhone"].ToString();
                                    tripsList.Res_Hours = dataRow["Res_Hours"].ToString();
                                    tripsList.Res_Minutes = dataRow["Res_Minutes"].ToString();
                                    tripsList.SMSProvider = dataRow["SMSProvider"].ToString();
                                    tripsList.PaymentName = dataRow["Name"].ToString();
                                    tripsList.RoomNumber = dataRow["RoomNumber"].ToString();
                                    tripsList.Notes = dataRow["Notes"].ToString();
                                    tripsList.ExternalNotes = dataRow["ExternalNotes"].ToString();
                                    tripsList.AlternatePhone = dataRow["AlternatePhone"].ToString();
                                    tripsList.PickedupTime = dataRow["PickedupTime"].ToString();
                                    tripsList.Reserve_day_format = dataRow["Reserve_day_format"].ToString();
                                    // The placeholder text "No FlightNumber" is turned into an
                                    // empty string, and the URL branches below key off that empty
                                    // value.
                                    tripsList.FlightNUmber = dataRow["FlightNUmber"].ToString() == "No FlightNumber" ? "" : dataRow["FlightNUmber"].ToString();
                                    tripsList.Email = dataRow["Email"].ToString();
                                    tripsList.navurl = dataRow["navurl"].ToString();
                                    tripsList.navurl2 = dataRow["navurl2"].ToString();
                                    tripsList.FlightNumberDeparture = dataRow["FlightNumberDeparture"].ToString() == "No FlightNumber" ? "" : dataRow["FlightNumberDeparture"].ToString();
                                    if (tripsList.FlightNUmber != "")
                                    {
                                        // The URL is FlightTrackingUrl, navurl, a slash, the
                                        // flight number, then year, month and day taken from
                                        // Booking_Date as four, two and two digit query values;
                                        // Booking_Date must therefore parse as a date.
                                        tripsList.PickupAirlineUrl = FlightTrackingUrl + tripsList.navurl + "/" + tripsList.FlightNUmber + "?year=" + Convert.ToDateTime(tripsList.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(tripsList.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(tripsList.Booking_Date).ToString("dd");
                                    }
                                    else
                                    {
                                        tripsList.PickupAirlineUrl = "";
                                    }
                                    if (tripsList.FlightNumberDeparture != "")
                                    {
                                        // Built like the pickup link but from navurl2 and the
                                        // departure flight number, still dated by Booking_Date.
                                        tripsList.DropoffAirlineUrl = FlightTrackingUrl + tripsList.navurl2 + "/" + tripsList.FlightNumberDeparture + "?year=" + Convert.ToDateTime(tripsList.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(tripsList.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(tripsList.Booking_Date).ToString("dd");
                                    }
                                    else
                                    {
                                        tripsList.DropoffAirlineUrl = "";
                                    }

                                    tripsList.FromLocLat = dataRow["FromLocLat"].ToString();
                                    tripsList.FromLocLong = dataRow["FromLocLong"].ToString();
                                    tripsList.ToLocLat = dataRow["ToLocLat"].ToString();
                                    tripsList.ToLocLong = dataRow["ToLocLong"].ToString();
                                    tripsList.ToLocName = dataRow["ToLocName"].ToString();
                                    tripsList.FromLocName = dataRow["FromLocName"].ToString();
                                    tripsList.FromLocPhone = dataRow["FromLocPhone"].ToString();
                                    tripsList.ToLocPhone = dataRow["ToLocPhone"].ToString();
                                    tripsList.FromLocUrl = dataRow["FromLocUrl"].ToString();
                                    tripsList.ToLocUrl = dataRow["ToLocUrl"].ToString();
                                    tripsList.FromPickupNote = dataRow["FromPickupNote"].ToString();
                                    tripsList.FromDropOffNote = dataRow["FromDropOffNote"].ToString();
                                    tripsList.ToPickupNote = dataRow["ToPickupNote"].ToString();
                                    tripsList.ToDropOffNote = dataRow["ToDropOffNote"].ToString();
                                    tripsList.CreatedBy = dataRow["CreatedBy"].ToString();
                                    tripsList.VIP = dataRow["VIP"].ToString();
                                    tripsList.WheelChair = dataRow["WheelChair"].ToString();
                                    tripsList.BabySeat = dataRow["BabySeat"].ToString();
                                    tripsList.Pet = dataRow["Pet"].ToString();
                                    // ParkingType becomes true whenever the column has any text
                                    // and false when it is empty or null; the text itself is kept
                                    // in ParkingTypeName.
                                    tripsList.ParkingType = Convert.ToBoolean(dataRow["ParkingType"].ToString() == "" ? 0 : 1);
                                    tripsList.ParkingTypeName = dataRow["ParkingType"].ToString();
                                    // IconListPath is prepended to each icon's Image value to form
                                    // its path.
                                    string IconPath = System.Web.Configuration.WebConfigurationManager.AppSettings["IconListPath"];
                                    // One icon query runs per party, so the number of database
                                    // calls grows with the number of rows.
                                    var iconListDt = dal.GetPartyIconList(Convert.ToInt32(dataRow["PartyId_Pk"]));
                                    if (iconListDt.Tables[0].Rows.Count > 0)
                                    {
                                        foreach (DataRow row in iconListDt.Tables[0].Rows)
                                        {
                                            var iconslist1 = new IconList();
                                            iconslist1.IconList_PK = Convert.ToInt32(row["IconList_PK"].ToString());
                                            iconslist1.IconName = row["Name"].ToString();
                                            iconslist1.Image = IconPath + row["Image"].ToString();
                                            iconslist.Add(iconslist1);
                                            // IconList is only assigned when the party has icons;
                                            // otherwise it keeps whatever value Parties starts
                                            // with.
                                            tripsList.IconList = iconslist;

                                        }
                                    }
                                    tripsList.PartySMS = Convert.ToBoolean(dataRow["PartySMS"]);
                                    locationlist.Add(tripsList);
                                    // After each party is added, the whole LocationsFromsList is
                                    // rebuilt from every (time, route) pair over all parties
                                    // gathered so far, so the list left after the last party is
                                    // the one covering every row.
                                    List<Parties> locationList = new List<Parties>();
                                    List<LocationsFroms> LocationsFromsList = new List<LocationsFroms>();
                                    string icon = string.Empty;
                                    foreach (var data in time_loc)
                                    {
                                        var _datalocation = new LocationsFroms();
                                        _datalocation.ReservedTime = data.ReserveTime;
                                        _datalocation.LocFromTo = data.LocFromTo;
                                        // A pair with no matching party yet gets an entry with no
                                        // PartiesList set; by the final rebuild every pair has at
                                        // least one party, since both come from the same driver
                                        // rows.
                                        locationList = locationlist.Where(j => j.ReserveTime == _datalocation.ReservedTime && j.LocFromTo == _datalocation.LocFromTo).ToList();
                                        cnt = locationList.Count();
                                        size = locationList.Sum(kk => kk.Size).ToString();
                                        int matchcount = locationList.Count;
                                        string matchingsum = "";
                                        foreach (var location in locationList)
                                        {
                                            var per_loc = locationList;
                                            _datalocation.PartiesList = per_loc;
                                            // The header is the route, party count and passenger
                                            // total; two parties on "Hotel-Airport" with 2 adults
                                            // plus 1 child and 1 adult give "Hotel-Airport 2(4)".
                                            // The route is read from the Parties object, so the
                                            // label never compounds across iterations.
                                            _datalocation.LocFromTo = per_loc.First().LocFromTo + " " + per_loc.Count().ToString() + "(" + per_loc.Sum(jj => jj.AdultCount + jj.ChildCount).ToString() + ")";
                                            _datalocation.LocFromToheader = per_loc.First().LocFromTo + " " + per_loc.Count().ToString() + "(" + per_loc.Sum(jj => jj.AdultCount + jj.ChildCount).ToString() + ")";
                                            _datalocation.ReservedCount = location.Counts;
                                            if (matchcount > 1 && matchingsum != "")
                                            {
                                                count = location.Counts;
                                                matchcount = 1;
                                                _datalocation.ReservedCount = location.Counts;
                                                matchingsum = location.LocFromTo;
                                            }
                                            else if (count != location.Counts || matchcount == 3)
                                            {
                                                // count keeps the last label written, across pairs
                                                // and across rebuilds, and is never reset. All
                                                // parties in a pair share one label, so a pair
                                                // writes it when it differs from the previous one.
                                                // Setting matchcount to 3 keeps its later parties
                                                // writing it too.
                                                count = location.Counts;
                                                matchcount = 3;
                                                _datalocation.ReservedCount = location.Counts;
                                            }
                                            else
                                            {
                                                // A pair whose label repeats the one before gets an
                                                // empty ReservedCount, so a shared time label shows
                                                // once. For example, (10:00, A) then (10:00, B)
                                                // leaves B blank, unless B has exactly three
                                                // parties, because matchcount starts at the party
                                                // count.
                                                _datalocation.ReservedCount = "";
                                            }
                                        }
                                        LocationsFromsList.Add(_datalocation);
                                    }

                                    // Reassigned on every party; the value kept is the list from
                                    // the last rebuild.
                                    finaldata.LocFromTo = LocationsFromsList;
                                }
                            }


                            // Button messages are loaded with fixed arguments and read from the
                            // table named "table", so a result without that table throws.
                            validate = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                            foreach (DataRow dr in validate.Tables["table"].Rows)
                            {
                                PartyMessages _data = new PartyMessages();
                                _data.ButtonMessageId = dr["ButtonMessageId_Pk"].ToString();
                                _data.Message = dr["Message"].ToString();
                                _data.Code = dr["Code"].ToString();
                                _data.MessageType = dr["MessageType"].ToString();
                                _data.Status = dr["Status"].ToString();
                                _data.ButtonText = dr["ButtonText"].ToString();
                                _data.TypeId = dr["TypeId"].ToString();
                                partymessages.Add(_data);
                            }
                            finaldata.PartyMessageslist = partymessages;

                            // Reuses results for the driver's summary counts; each row yields
                            // three "count(size)" labels, such as "4(9)".
                            results = dal.GetPickupAndDropoffCounts(Convert.ToInt32(id), driverId);
                            foreach (DataRow dr in results.Tables["table"].Rows)
                            {
                                var _data = new PartysCounts();
                                _data.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"].ToString() + ")";
                                _data.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                                _data.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                                GetpickupandDropoffCruls.Add(_data);
                            }
                            finaldata.PickupAndDropoffCounts = GetpickupandDropoffCruls;
                            // Gives the filtered party count and size total, for example "3(9)";
                            // the empty check only matters when no assignment rows were read.
                            finaldata.PartyAllcounts = cntdropoff.ToString() + "(" + (sizedropoff.ToString() == "" ? "0" : sizedropoff) + ")";
                            _objReturn.data = finaldata;
                        }
                    }
                    else
                    {
                        // Rows exist but none belong to this driver after filtering; cntdropoff is
                        // 0 and sizedropoff is "0", so PartyAllcounts reads "0(0)".
                        _objReturn.ResposeCode = "117";
                        _objReturn.Description = "No pickup's for you!";
                        List<Parties> locationlist = new List<Parties>();
                        FinalData finaldata = new FinalData();

                        // Same counts query and labels as the success path, so the driver still
                        // sees pickup, drop-off and map totals.
                        results = dal.GetPickupAndDropoffCounts(Convert.ToInt32(id), driverId);
                        foreach (DataRow dr in results.Tables["table"].Rows)
                        {
                            var _data = new PartysCounts();
                            _data.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"].ToString() + ")";
                            _data.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                            _data.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                            GetpickupandDropoffCruls.Add(_data);
                        }
                        finaldata.PickupAndDropoffCounts = GetpickupandDropoffCruls;
                        finaldata.PartyAllcounts = cntdropoff.ToString() + "(" + (sizedropoff.ToString() == "" ? "0" : sizedropoff) + ")";
                        _objReturn.data = finaldata;
                    }
                }
                else
                {
                    // The assignment query returned no rows, so neither counter was set and
                    // PartyAllcounts becomes "0(0)" through the empty-size fallback.
                    _objReturn.ResposeCode = "117";
                    _objReturn.Description = "No pickup's for you!";
                    List<Parties> locationlist = new List<Parties>();
                    FinalData finaldata = new FinalData();

                    results = dal.GetPickupAndDropoffCounts(Convert.ToInt32(id), driverId);
                    foreach (DataRow dr in results.Tables["table"].Rows)
                    {
                        var _data = new PartysCounts();
                        _data.MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"].ToString() + ")";
                        _data.MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")";
                        _data.Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")";
                        GetpickupandDropoffCruls.Add(_data);
                    }
                    finaldata.PickupAndDropoffCounts = GetpickupandDropoffCruls;
                    finaldata.PartyAllcounts = cntdropoff.ToString() + "(" + (sizedropoff.ToString() == "" ? "0" : sizedropoff) + ")";
                    _objReturn.data = finaldata;
                }

            }
            catch (Exception ex)
            {
                // Errors are logged with the method and page name. The method still returns
                // _objReturn with whatever code and data were set before the failure.
                ExceptionBAL.Exception(ex, MethodName, Page_Name);
                xml = Helper.ErrorXml(ex.Message, Page_Name);
            }
            return _objReturn;
        }
    }
    #endregion GetAllAssignmentsBal.
}

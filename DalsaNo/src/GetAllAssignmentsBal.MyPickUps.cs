/*
 * Builds one driver's pick-up list as a PartiesResult. It loads the company's assignments and
 * company settings through dal and hides some rows with a DataView filter built from the company's
 * GMapSetting. It keeps only rows whose DriverId_Fk equals driverId and groups them by driver
 * name, reserve time or location pair, depending on setting. Each row becomes a Parties object
 * with charges, flight tracking links and icons; the grouped parties, button messages and
 * pick-up/drop-off counts are packed into one PartyAddress. When no rows match, a "117" response
 * still carries the counts, and any exception is logged while the partly filled result is
 * returned.
 */
using ShuttleQDAL;
using ShuttleQEntities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.Linq;
using System.Reflection;
using System.Web.Configuration;
using System.Web.UI.HtmlControls;
using System.Web.UI;

namespace DalsaNo
{
  public partial class GetAllAssignmentsBal
  {
    /// <summary>
    /// id and driverId are strings parsed with Convert.ToInt32, so a non-numeric value throws and
    /// lands in the catch. id is the company key passed to every dal call, key goes only to
    /// AllAssignments, and setting picks the grouping. The three branches repeat the same steps and
    /// differ only in the grouping key, in which columns fill CommonKeyDriver and CommonKeyTime,
    /// and in whether a group header string is built.
    /// </summary>
    public PartiesResult GetMyPickUps(string id, string driverId, string deviceType,string setting,string key)
    {
      // pr starts empty; the branches fill ResposeCode, Description and data, and this same object
      // is returned after the catch as well.
      PartiesResult pr = new PartiesResult();
      // methodName and className are captured before the try so the catch can hand them to the
      // exception log and the error XML.
      string methodName = MethodBase.GetCurrentMethod().Name.Trim();
      string className = this.ToString();
      string strErXml = string.Empty;
      // rowIndex is never changed, so respcode and description always come from the first row of
      // the table named Table1.
      int rowIndex = 0;
      string nsize = string.Empty;
      int groupCount = 0;
      string groupSize = string.Empty;


      #region Declarations

      DataSet ds = new DataSet();

      DataSet dsDr = new DataSet();
      DataSet dsCounts = new DataSet();

      // Receives one PartysCounts per row of the counts query; only one branch fills it in a call,
      // so results from two queries never mix.
      List<PartysCounts> _datalist = new List<PartysCounts>();


      // i ends up as the number of filtered rows for this driver; it stays 0 when Tables[0] is
      // empty, and PartyAllcounts then shows that 0.
      int i = 0;
      #endregion

      try
      {
        DataSet dsAssignments = new DataSet();
        // Tables[0] of this result holds one row per party, and a table named Table1 holds the
        // respcode and description read later; the code below needs both.
        dsAssignments = dal.AllAssignments(Convert.ToInt32(id),key);

        DataSet cms = new DataSet();
        // Only the first company row is read; an empty company table throws
        // IndexOutOfRangeException at the next lines, and the catch then returns pr before any of
        // its fields is set.
        cms = dal.GetCompanymaster(Convert.ToInt32(id));
        DataTable dt = new DataTable();
        dt = cms.Tables[0];
        // GMapSetting is taken from the row as an object and later pasted as text into the
        // RowFilter, so its string form must be a value the filter expression can compare with
        // timeDisappearfromGmap.
        var GMapSetting = dt.Rows[0]["GMapSetting"];

        // The comparison is exact and case-sensitive; any other value, including null, falls
        // through to the last branch.
        if (setting == "bydriver")
        {


          // With no assignment rows at all, the else branch below answers "117" with counts only.
          if (dsAssignments.Tables[0].Rows.Count > 0)
          {
            // The filter is set on the table's own DefaultView, so it stays on
            // dsAssignments.Tables[0].DefaultView after this call.
            DataView dv = dsAssignments.Tables[0].DefaultView;
            // With a GMapSetting of 30 the filter reads Status<>24 or timeDisappearfromGmap is
            // null or timeDisappearfromGmap < 30. Rows whose Status is not 24 always pass, and
            // rows with Status 24 pass only when that column is null or below the setting. The
            // null test always holds, because DefaultView is never null.
            if (dv != null)
                        dv.RowFilter = "Status<>24 or timeDisappearfromGmap is null or timeDisappearfromGmap < " + GMapSetting.ToString();
            DataTable dt1 = new DataTable();

            DataSet Ds = new DataSet();

            // ToTable copies only the rows visible through the filter, so every count and group
            // below works on the filtered rows, while Tables[0] still holds all of them.
            dt1 = dv.ToTable();

            // Groups the driver's rows by DriverName. GroupBy keeps groups in the order each key
            // first appears in dt1, and each group is ordered by PartyId_Pk, which fixes the order
            // in which parties reach data. Field<int> throws on a null DriverId_Fk, and driverId
            // is parsed again for every row.
            var mylist = (from r in dt1.AsEnumerable()
                          where r.Field<int>("DriverId_Fk") == Convert.ToInt32(driverId)
                          group r by new { DriverName = r["DriverName"] } into g
                          select g.OrderBy(r => r["PartyId_Pk"])).ToList();

            // Counts the same driver rows without grouping; two matching parties give 2.
            i = (from x in dt1.AsEnumerable()
                 where x.Field<int>("DriverId_Fk") == Convert.ToInt32(driverId)
                 select x).Count();
            // Sum of Size over the driver's rows, kept as text: parties of sizes 2 and 3 give "5",
            // and no rows give "0". A null Size throws inside Field<int>.
            nsize = (from x in dt1.AsEnumerable()
                     where x.Field<int>("DriverId_Fk") == Convert.ToInt32(driverId)
                     select x.Field<int>("Size")
                                ).Sum().ToString();


            // mylist is empty exactly when no filtered row belongs to this driver, and that case
            // gets the "117" answer below.
            if (mylist.Count > 0)
            {
              // The code and description are copied into pr before respCode is tested, so a code
              // other than "1" still reaches the caller, only without pr.data.
              string respCode = dsAssignments.Tables["Table1"].Rows[rowIndex]["respcode"].ToString();
              string description = dsAssignments.Tables["Table1"].Rows[rowIndex]["description"].ToString();
              pr.ResposeCode = respCode;
              pr.Description = description;

              // Collects the distinct driver names of this driver's rows. Anonymous types compare
              // by value, so Distinct leaves one entry per name. The query runs over Tables[0]
              // through AsEnumerable, which does not apply the DataView filter.
              var locationfrom = (from dataRow in dsAssignments.Tables[0].AsEnumerable()
                                  where dataRow.Field<int>("DriverId_Fk") == Convert.ToInt32(driverId)
                                  select new
                                  {
                                    // Field<string> requires DriverName to be a string column; a
                                    // null name becomes one null entry after Distinct.
                                    Name = dataRow.Field<string>("DriverName"),
                                  }).Distinct().ToList();


              // Only respcode "1" fills pr.data with parties, messages and counts; any other code
              // leaves pr.data unassigned.
              if (respCode == "1")
              {
                // data gathers every party across all groups in group order, and each LocationFrom
                // entry below is filtered out of it.
                List<Parties> data = new List<Parties>();
                PartyAddress pa = new PartyAddress();
                List<PartyMessages> plist = new List<PartyMessages>();
                // The outer loop walks the groups and the inner loop walks their rows in
                // PartyId_Pk order; every row yields one Parties object and one icon query.
                foreach (var group in mylist)
                {
                  foreach (var dr1 in group.AsEnumerable())
                  {
                    // Booking_Date is parsed here before anything else; a value Convert.ToDateTime
                    // cannot read throws and ends the whole call in the catch, as do the later
                    // parses of the same text for the flight links.
                    DateTime partytime = Convert.ToDateTime(dr1["Booking_Date"].ToString());
                    Parties p = new Parties();
                    List<IconList> _dataiconlist = new List<IconList>();

                    p.Booking_Date = dr1["Booking_Date"].ToString();
                    p.FirstName = dr1["FirstName"].ToString();
                    p.LastName = dr1["LastName"].ToString();
                    // In this branch CommonKeyDriver takes LocFromTo and CommonKeyTime takes
                    // ReserveTime.
                    p.CommonKeyDriver = dr1["LocFromTo"].ToString();
                    p.CommonKeyTime = dr1["ReserveTime"].ToString();
                    p.PartyInfo = dr1["PartyInfo"].ToString();
                    p.Code = dr1["Code"].ToString();
                    p.CommonId = dr1["CommonId"].ToString();
                    p.DriverName = dr1["DriverName"].ToString();
                    p.LOC = dr1["LOC"].ToString();
                    p.PhoneNumber = dr1["PhoneNumber"].ToString();
                    p.PartyType = dr1["PartyType"].ToString();
                    p.LocTo = dr1["LocTo"].ToString();
                    p.LocFrom = dr1["LocFrom"].ToString();
                    p.LocFromTo = dr1["LocFromTo"].ToString();
                    p.FromLocationAddress = dr1["FromLocationAddress"].ToString();
                    p.ToLocationAddress = dr1["ToLocationAddress"].ToString();
                    p.ReserveTime = dr1["ReserveTime"].ToString();
                    p.TripCharge = Convert.ToDouble(dr1["TripCharge"]);
                    p.Tax = Convert.ToDouble(dr1["Tax"]);
                    p.ServiceFee = Convert.ToDouble(dr1["ServiceFee"]);
                    p.Gratuiaty = Convert.ToDouble(dr1["Gratuiaty"]);
                    p.AddlGratuiaty = Convert.ToDouble(dr1["AddlGratuiaty"]);
                    p.TotalCharge = Convert.ToDouble(dr1["TotalCharge"]);
                    // Total less the additional gratuity: a TotalCharge of 50 with AddlGratuiaty 5
                    // gives 45.
                    p.TotalChargeWithOutAddlGratuity = Convert.ToDouble(dr1["TotalCharge"]) - Convert.ToDouble(dr1["AddlGratuiaty"]);
                    // Status is parsed from its text form, so a null value, which prints as empty
                    // text, throws FormatException.
                    p.Status = Convert.ToInt32(dr1["Status"].ToString());
                    p.Direction = dr1["Direction"].ToString();
                    p.Wait = Convert.ToInt32(dr1["Wait"]);
                                // An empty QuotedWait, including a null one, is swapped for "0"
                                // before parsing, so Getwaitingcolor receives 0 for it together
                                // with Wait, PartyTypeId_Fk and TimeWarn.
                                p.WaitingColor = Getwaitingcolor(Convert.ToInt32(dr1["Wait"]), Convert.ToInt32(dr1["PartyTypeId_Fk"]), Convert.ToInt32(dr1["QuotedWait"].ToString() == "" ? "0" : dr1["QuotedWait"].ToString()), Convert.ToInt32(dr1["TimeWarn"]));
                    p.WaitHours = GetMintsToHours(dr1["Wait"].ToString());
                    p.DriverId = Convert.ToInt32(dr1["DriverId_Fk"]);
                    // DriverStatus follows the same empty-to-zero rule, so a null column becomes 0
                    // instead of throwing.
                    p.DriverStatus = Convert.ToInt32(dr1["DriverStatus"].ToString() == "" ? "0" : dr1["DriverStatus"].ToString());
                    p.PartyId = Convert.ToInt32(dr1["PartyId_Pk"]);
                    p.PaymentOption = Convert.ToInt32(dr1["PaymentOption"]);
                    p.PartyTypeId = Convert.ToInt32(dr1["PartyTypeId_Fk"]);
                    p.Size = Convert.ToInt32(dr1["Size"]);
                    p.ChildCount = Convert.ToInt32(dr1["ChildCount"]);
                    p.AdultCount = Convert.ToInt32(dr1["AdultCount"]);
                    p.DriverPhone = dr1["DriverPhone"].ToString();
                    p.Res_Hours = dr1["Res_Hours"].ToString();
                    p.Res_Minutes = dr1["Res_Minutes"].ToString();
                    p.SMSProvider = dr1["SMSProvider"].ToString();
                    // PaymentName is read from the column called Name in the assignment row.
                    p.PaymentName = dr1["Name"].ToString();
                    p.RoomNumber = dr1["RoomNumber"].ToString();
                    p.Notes = dr1["Notes"].ToString();
                    p.ExternalNotes = dr1["ExternalNotes"].ToString();
                    p.AlternatePhone = dr1["AlternatePhone"].ToString();
                    p.PickedupTime = dr1["PickedupTime"].ToString();
                    p.Reserve_day_format = dr1["Reserve_day_format"].ToString();
                    // The literal "No FlightNumber" becomes an empty string, and an empty number
                    // means no tracking link is built below; FlightNumberDeparture follows the
                    // same rule.
                    p.FlightNUmber = (dr1["FlightNUmber"].ToString() == "No FlightNumber" ? "" : dr1["FlightNUmber"].ToString());
                    p.Email = dr1["Email"].ToString();

                    p.navurl = dr1["navurl"].ToString();
                    p.navurl2 = dr1["navurl2"].ToString();
                    p.FlightNumberDeparture = (dr1["FlightNumberDeparture"].ToString() == "No FlightNumber" ? "" : dr1["FlightNumberDeparture"].ToString());

                    if (p.FlightNUmber != "")
                    {
                      // The link is FlightTrackingUrl, then navurl, a slash and the flight number,
                      // followed by a query of year, two-digit month and two-digit day taken from
                      // Booking_Date. navurl and FlightNUmber are inserted as they are, without
                      // escaping.
                      p.PickupAirlineUrl = FlightTrackingUrl + p.navurl + "/" + p.FlightNUmber + "?year=" + Convert.ToDateTime(p.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(p.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(p.Booking_Date).ToString("dd");
                    }
                    else
                    {
                      p.PickupAirlineUrl = "";
                    }

                    if (p.FlightNumberDeparture != "")
                    {
                      // The drop-off link pairs navurl2 with FlightNumberDeparture and uses the
                      // same date query from Booking_Date.
                      p.DropoffAirlineUrl = FlightTrackingUrl + p.navurl2 + "/" + p.FlightNumberDeparture + "?year=" + Convert.ToDateTime(p.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(p.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(p.Booking_Date).ToString("dd");
                    }
                    else
                    {
                      p.DropoffAirlineUrl = "";
                    }


                    p.FromLocLat = dr1["FromLocLat"].ToString();
                    p.FromLocLong = dr1["FromLocLong"].ToString();
                    p.ToLocLat = dr1["ToLocLat"].ToString();
                    p.ToLocLong = dr1["ToLocLong"].ToString();
                    p.ToLocName = dr1["ToLocName"].ToString();
                    p.FromLocName = dr1["FromLocName"].ToString();
                    p.FromLocPhone = dr1["FromLocPhone"].ToString();
                    p.ToLocPhone = dr1["ToLocPhone"].ToString();
                    p.FromLocUrl = dr1["FromLocUrl"].ToString();
                    p.ToLocUrl = dr1["ToLocUrl"].ToString();
                    p.FromPickupNote = dr1["FromPickupNote"].ToString();
                    p.FromDropOffNote = dr1["FromDropOffNote"].ToString();
                    p.ToPickupNote = dr1["ToPickupNote"].ToString();
                    p.ToDropOffNote = dr1["ToDropOffNote"].ToString();
                    p.CreatedBy = dr1["CreatedBy"].ToString();
                    p.VIP = dr1["VIP"].ToString();
                    p.WheelChair = dr1["WheelChair"].ToString();
                    p.BabySeat = dr1["BabySeat"].ToString();
                    p.Pet = dr1["Pet"].ToString();
                    // ParkingType becomes true for any non-empty text and false for empty or null,
                    // while ParkingTypeName keeps the raw text.
                    p.ParkingType = Convert.ToBoolean(dr1["ParkingType"].ToString() == "" ? false : true);
                    p.ParkingTypeName = dr1["ParkingType"].ToString();
                    // The icon path setting is read again for every party; a missing setting
                    // yields null, which string concatenation treats as empty, so Image then holds
                    // only the value from the icon row.
                    var PartyIconPath = WebConfigurationManager.AppSettings["IconListPath"];
                    // One database call per party: a list of fifty parties costs fifty icon
                    // queries.
                    DataSet iconslist1 = dal.GetPartyIconList(Convert.ToInt32(dr1["PartyId_Pk"]));
                                if (iconslist1.Tables[0].Rows.Count > 0)
                                {

                                    foreach (DataRow ico1 in iconslist1.Tables[0].Rows)
                                    {
                                        IconList _datalisticon = new IconList();
                                        // IconList_PK is parsed from text, so a null value throws
                                        // FormatException and aborts the whole call.
                                        _datalisticon.IconList_PK = Convert.ToInt32(ico1["IconList_PK"].ToString());
                                        _datalisticon.IconName = ico1["Name"].ToString();
                                        // The prefix and the row's Image value are joined with no
                                        // separator, so any separator has to be part of the
                                        // configured path.
                                        _datalisticon.Image = PartyIconPath + ico1["Image"].ToString();
                                        _dataiconlist.Add(_datalisticon);
                                        // The same list instance is assigned on every pass, so
                                        // after the loop IconList holds all of this party's icons
                                        // in query order; a party with no icon rows never has
                                        // IconList assigned here.
                                        p.IconList = _dataiconlist;
                                    }
                                }
                    // Convert.ToBoolean accepts a bool or a convertible value such as "True" or 1,
                    // and throws on DBNull.
                    p.PartySMS = Convert.ToBoolean(dr1["PartySMS"]);

                                // The party is appended before the location list is rebuilt, so
                                // that list always includes the row just built.
                                data.Add(p);
                    List<Parties> locparty = new List<Parties>();
                    List<LocationFrom> loclist = new List<LocationFrom>();
                    // After each party the whole location list is rebuilt from data. Every
                    // assignment to pa.LocFromTo but the one after the last row is overwritten, so
                    // the caller sees the list built from every party.
                    foreach (var item1 in locationfrom)
                                    {
                                        LocationFrom dataloction = new LocationFrom();
                                        dataloction.LocFromTo = item1.Name;
                                        // An entry's PartiesList holds the parties in data whose
                                        // DriverName equals the entry's name, in the order they
                                        // were added.
                                        locparty = data.Where(j => j.DriverName == dataloction.LocFromTo).ToList();
                                        groupCount = locparty.Count();
                                        groupSize = locparty.Sum(k => k.Size).ToString();
                                        dataloction.PartiesList = locparty;
                                        loclist.Add(dataloction);



                                    }



                    // Reassigned on each pass of the inner loop; the value left after the last
                    // party is what the caller receives.
                    pa.LocFromTo = loclist;

                  }
                }
                // Button messages are fetched once per call for the company id with fixed further
                // arguments, and are added in the order the result lists them.
                Ds = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                // The result table is looked up by the name "table"; DataTableCollection falls
                // back to a case-insensitive match when no table has that exact name.
                foreach (DataRow dr3 in Ds.Tables["table"].Rows)
                {
                  PartyMessages _datapmlistservice = new PartyMessages();
                  _datapmlistservice.ButtonMessageId = dr3["ButtonMessageId_Pk"].ToString();

                  _datapmlistservice.Message = dr3["Message"].ToString();
                  _datapmlistservice.Code = dr3["Code"].ToString();
                  _datapmlistservice.MessageType = dr3["MessageType"].ToString();
                  _datapmlistservice.Status = dr3["Status"].ToString();
                  _datapmlistservice.ButtonText = dr3["ButtonText"].ToString();
                  _datapmlistservice.TypeId = dr3["TypeId"].ToString();

                  plist.Add(_datapmlistservice);

                }
                pa.PartyMessageslist = plist;
                // Counts come from their own query for the company and driver. Each row becomes
                // three strings of the form count(size), so a count of 4 with size 9 gives "4(9)".
                // Column names are read exactly as written, including mypickupfsize for the
                // pick-up size.
                dsCounts = dal.GetPickupAndDropoffCounts(Convert.ToInt32(id), driverId);
                foreach (DataRow drcounts1 in dsCounts.Tables["table"].Rows)
                {
                  PartysCounts _datalistcounts = new PartysCounts();

                  _datalistcounts.MyDropOff = drcounts1["mydropoffcounts"].ToString() + "(" + drcounts1["mydropoffsize"].ToString() + ")";
                  _datalistcounts.MyPickUp = drcounts1["mypickupcounts"].ToString() + "(" + drcounts1["mypickupfsize"].ToString() + ")";
                  _datalistcounts.Gmap = drcounts1["mygmapcounts"].ToString() + "(" + drcounts1["mygmapsize"].ToString() + ")";

                  _datalist.Add(_datalistcounts);
                }
                pa.PickupAndDropoffCounts = _datalist;
                // PartyAllcounts uses the same count(size) form: three parties of sizes 2, 3 and 4
                // give "3(9)". The empty-text guard turns an unset nsize into 0.
                pa.PartyAllcounts = i.ToString() + "(" + (nsize.ToString() == "" ? "0" : nsize) + ")";
                pr.data = pa;
              }
            }
            else
            {
              // Reached when assignment rows exist but no filtered row belongs to this driver;
              // respcode is not read, and the fixed "117" code is set instead.
              pr.ResposeCode = "117";
              pr.Description = "No pickup's for you!";

              List<Parties> data = new List<Parties>();
              PartyAddress pa = new PartyAddress();

              // Counts are still queried so the caller can show totals with no pick-ups; parties
              // and messages are left out.
              dsCounts = dal.GetPickupAndDropoffCounts(Convert.ToInt32(id), driverId);
              foreach (DataRow drcounts1 in dsCounts.Tables["table"].Rows)
              {
                PartysCounts _datalistcounts = new PartysCounts();

                _datalistcounts.MyDropOff = drcounts1["mydropoffcounts"].ToString() + "(" + drcounts1["mydropoffsize"].ToString() + ")";
                _datalistcounts.MyPickUp = drcounts1["mypickupcounts"].ToString() + "(" + drcounts1["mypickupfsize"].ToString() + ")";
                _datalistcounts.Gmap = drcounts1["mygmapcounts"].ToString() + "(" + drcounts1["mygmapsize"].ToString() + ")";

                _datalist.Add(_datalistcounts);
              }
              pa.PickupAndDropoffCounts = _datalist;
              // Here i is 0 and nsize is "0" from the empty Sum, so PartyAllcounts becomes "0(0)".
              pa.PartyAllcounts = i.ToString() + "(" + (nsize.ToString() == "" ? "0" : nsize) + ")";
              pr.data = pa;
            }
          }
          else
          {
            // Tables[0] had no rows, so i is 0 and nsize is still empty; the guard makes
            // PartyAllcounts "0(0)".
            pr.ResposeCode = "117";
            pr.Description = "No pickup's for you!";

            List<Parties> data = new List<Parties>();
            PartyAddress pa = new PartyAddress();
            dsCounts = dal.GetPickupAndDropoffCounts(Convert.ToInt32(id), driverId);
            foreach (DataRow drcounts1 in dsCounts.Tables["table"].Rows)
            {
              PartysCounts _datalistcounts = new PartysCounts();

              _datalistcounts.MyDropOff = drcounts1["mydropoffcounts"].ToString() + "(" + drcounts1["mydropoffsize"].ToString() + ")";
              _datalistcounts.MyPickUp = drcounts1["mypickupcounts"].ToString() + "(" + drcounts1["mypickupfsize"].ToString() + ")";
              _datalistcounts.Gmap = drcounts1["mygmapcounts"].ToString() + "(" + drcounts1["mygmapsize"].ToString() + ")";

              _datalist.Add(_datalistcounts);
            }
            pa.PickupAndDropoffCounts = _datalist;
            pa.PartyAllcounts = i.ToString() + "(" + (nsize.ToString() == "" ? "0" : nsize) + ")";
            pr.data = pa;
          }


        }
        else if (setting == "bytime")
        {

          // Same flow as the by-driver branch, but parties are grouped and listed by ReserveTime,
          // and each list entry also gets a header with its count and size.
          if (dsAssignments.Tables[0].Rows.Count > 0)
          {
            DataView dv = dsAssignments.Tables[0].DefaultView;
            if (dv != null)
                        dv.RowFilter = "Status<>24 or timeDisappearfromGmap is null or timeDisappearfromGmap < " + GMapSetting.ToString();
            DataTable dt1 = new DataTable();

            DataSet Ds = new DataSet();

            dt1 = dv.ToTable();

            // Groups by the ReserveTime value; groups keep the order in which each time first
            // appears in dt1, and rows inside a group follow PartyId_Pk.
            var mylist = (from r in dt1.AsEnumerable()
                          where r.Field<int>("DriverId_Fk") == Convert.ToInt32(driverId)
                          group r by new { ReserveTime = r["ReserveTime"] } into g
                          select g.OrderBy(r => r["PartyId_Pk"])).ToList();

            i = (from x in dt1.AsEnumerable()
                 where x.Field<int>("DriverId_Fk") == Convert.ToInt32(driverId)
                 select x).Count();
            nsize = (from x in dt1.AsEnumerable()
                     where x.Field<int>("DriverId_Fk") == Convert.ToInt32(driverId)
                     select x.Field<int>("Size")
                                ).Sum().ToString();


            if (mylist.Count > 0)
            {
              string respCode = dsAssignments.Tables["Table1"].Rows[rowIndex]["respcode"].ToString();
              string description = dsAssignments.Tables["Table1"].Rows[rowIndex]["description"].ToString();
              pr.ResposeCode = respCode;
              pr.Description = description;

              var locationfrom = (from dataRow in dsAssignments.Tables[0].AsEnumerable()
                                  where dataRow.Field<int>("DriverId_Fk") == Convert.ToInt32(driverId)
                                  select new
                                  {
                                    // Field<string> requires ReserveTime to be a string column; a
                                    // column of another type throws InvalidCastException here.
                                    Time = dataRow.Field<string>("ReserveTime"),
                                  }).Distinct().ToList();


              if (respCode == "1")
              {
                List<Parties> data = new List<Parties>();
                PartyAddress pa = new PartyAddress();
                List<PartyMessages> plist = new List<PartyMessages>();
                foreach (var group in mylist)
                {
                  foreach (var dr1 in group.AsEnumerable())
                  {
                    DateTime partytime = Convert.ToDateTime(dr1["Booking_Date"].ToString());
                    Parties p = new Parties();
                    List<IconList> _dataiconlist = new List<IconList>();
                    p.Booking_Date = dr1["Booking_Date"].ToString();
                    p.FirstName = dr1["FirstName"].ToString();
                    p.LastName = dr1["LastName"].ToString();
                    p.PartyInfo = dr1["PartyInfo"].ToString();
                    p.Code = dr1["Code"].ToString();
                    p.CommonId = dr1["CommonId"].ToString();
                    p.DriverName = dr1["DriverName"].ToString();
                    p.LOC = dr1["LOC"].ToString();
                    p.PhoneNumber = dr1["PhoneNumber"].ToString();
                    p.PartyType = dr1["PartyType"].ToString();
                    p.LocTo = dr1["LocTo"].ToString();
                    p.LocFrom = dr1["LocFrom"].ToString();
                    p.LocFromTo = dr1["LocFromTo"].ToString();
                    p.FromLocationAddress = dr1["FromLocationAddress"].ToString();
                    p.ToLocationAddress = dr1["ToLocationAddress"].ToString();
                    p.ReserveTime = dr1["ReserveTime"].ToString();
                    // Here CommonKeyDriver takes LocFromTo and CommonKeyTime takes DriverName,
                    // unlike the other two branches.
                    p.CommonKeyDriver = dr1["LocFromTo"].ToString();
                    p.CommonKeyTime = dr1["DriverName"].ToString();
                    p.TripCharge = Convert.ToDouble(dr1["TripCharge"]);
                    p.Tax = Convert.ToDouble(dr1["Tax"]);
                    p.ServiceFee = Convert.ToDouble(dr1["ServiceFee"]);
                    p.Gratuiaty = Convert.ToDouble(dr1["Gratuiaty"]);
                    p.AddlGratuiaty = Convert.ToDouble(dr1["AddlGratuiaty"]);
                    p.TotalCharge = Convert.ToDouble(dr1["TotalCharge"]);
                    p.TotalChargeWithOutAddlGratuity = Convert.ToDouble(dr1["TotalCharge"]) - Convert.ToDouble(dr1["AddlGratuiaty"]);
                    p.Status = Convert.ToInt32(dr1["Status"].ToString());
                    p.Direction = dr1["Direction"].ToString();
                    p.Wait = Convert.ToInt32(dr1["Wait"]);
                                p.WaitingColor = Getwaitingcolor(Convert.ToInt32(dr1["Wait"]), Convert.ToInt32(dr1["PartyTypeId_Fk"]), Convert.ToInt32(dr1["QuotedWait"].ToString() == "" ? "0" : dr1["QuotedWait"].ToString()), Convert.ToInt32(dr1["TimeWarn"]));
                    p.WaitHours = GetMintsToHours(dr1["Wait"].ToString());
                    p.DriverId = Convert.ToInt32(dr1["DriverId_Fk"]);
                    p.DriverStatus = Convert.ToInt32(dr1["DriverStatus"].ToString() == "" ? "0" : dr1["DriverStatus"].ToString());
                    p.PartyId = Convert.ToInt32(dr1["PartyId_Pk"]);
                    p.PaymentOption = Convert.ToInt32(dr1["PaymentOption"]);
                    p.PartyTypeId = Convert.ToInt32(dr1["PartyTypeId_Fk"]);
                    p.Size = Convert.ToInt32(dr1["Size"]);
                    p.ChildCount = Convert.ToInt32(dr1["ChildCount"]);
                    p.AdultCount = Convert.ToInt32(dr1["AdultCount"]);
                    p.DriverPhone = dr1["DriverPhone"].ToString();
                    p.Res_Hours = dr1["Res_Hours"].ToString();
                    p.Res_Minutes = dr1["Res_Minutes"].ToString();
                    p.SMSProvider = dr1["SMSProvider"].ToString();
                    p.PaymentName = dr1["Name"].ToString();
                    p.RoomNumber = dr1["RoomNumber"].ToString();
                    p.Notes = dr1["Notes"].ToString();
                    p.ExternalNotes = dr1["ExternalNotes"].ToString();
                    p.AlternatePhone = dr1["AlternatePhone"].ToString();
                    p.PickedupTime = dr1["PickedupTime"].ToString();
                    p.Reserve_day_format = dr1["Reserve_day_format"].ToString();
                    p.FlightNUmber = (dr1["FlightNUmber"].ToString() == "No FlightNumber" ? "" : dr1["FlightNUmber"].ToString());
                    p.Email = dr1["Email"].ToString();

                    p.navurl = dr1["navurl"].ToString();
                    p.navurl2 = dr1["navurl2"].ToString();
                    p.FlightNumberDeparture = (dr1["FlightNumberDeparture"].ToString() == "No FlightNumber" ? "" : dr1["FlightNumberDeparture"].ToString());

                    if (p.FlightNUmber != "")
                    {
                      p.PickupAirlineUrl = FlightTrackingUrl + p.navurl + "/" + p.FlightNUmber + "?year=" + Convert.ToDateTime(p.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(p.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(p.Booking_Date).ToString("dd");
                    }
                    else
                    {
                      p.PickupAirlineUrl = "";
                    }

                    if (p.FlightNumberDeparture != "")
                    {
                      p.DropoffAirlineUrl = FlightTrackingUrl + p.navurl2 + "/" + p.FlightNumberDeparture + "?year=" + Convert.ToDateTime(p.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(p.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(p.Booking_Date).ToString("dd");
                    }
                    else
                    {
                      p.DropoffAirlineUrl = "";
                    }


                    p.FromLocLat = dr1["FromLocLat"].ToString();
                    p.FromLocLong = dr1["FromLocLong"].ToString();
                    p.ToLocLat = dr1["ToLocLat"].ToString();
                    p.ToLocLong = dr1["ToLocLong"].ToString();
                    p.ToLocName = dr1["ToLocName"].ToString();
                    p.FromLocName = dr1["FromLocName"].ToString();
                    p.FromLocPhone = dr1["FromLocPhone"].ToString();
                    p.ToLocPhone = dr1["ToLocPhone"].ToString();
                    p.FromLocUrl = dr1["FromLocUrl"].ToString();
                    p.ToLocUrl = dr1["ToLocUrl"].ToString();
                    p.FromPickupNote = dr1["FromPickupNote"].ToString();
                    p.FromDropOffNote = dr1["FromDropOffNote"].ToString();
                    p.ToPickupNote = dr1["ToPickupNote"].ToString();
                    p.ToDropOffNote = dr1["ToDropOffNote"].ToString();
                    p.CreatedBy = dr1["CreatedBy"].ToString();
                    p.VIP = dr1["VIP"].ToString();
                    p.WheelChair = dr1["WheelChair"].ToString();
                    p.BabySeat = dr1["BabySeat"].ToString();
                    p.Pet = dr1["Pet"].ToString();
                    p.ParkingType = Convert.ToBoolean(dr1["ParkingType"].ToString() == "" ? false : true);
                    p.ParkingTypeName = dr1["ParkingType"].ToString();

                    var PartyIconPath = WebConfigurationManager.AppSettings["IconListPath"];
                    DataSet iconslist1 = dal.GetPartyIconList(Convert.ToInt32(dr1["PartyId_Pk"]));
                    if (iconslist1.Tables[0].Rows.Count > 0)
                    {

                      foreach (DataRow ico1 in iconslist1.Tables[0].Rows)
                      {
                        IconList _datalisticon = new IconList();
                        _datalisticon.IconList_PK = Convert.ToInt32(ico1["IconList_PK"].ToString());
                        _datalisticon.IconName = ico1["Name"].ToString();
                        _datalisticon.Image = PartyIconPath + ico1["Image"].ToString();
                        _dataiconlist.Add(_datalisticon);
                        p.IconList = _dataiconlist;
                      }
                    }
                    p.PartySMS = Convert.ToBoolean(dr1["PartySMS"]);



                    // As in the by-driver branch, data grows one party at a time and the time list
                    // is rebuilt after each one.
                    data.Add(p);
                    List<Parties> locparty = new List<Parties>();
                    List<LocationFrom> loclist = new List<LocationFrom>();
                    foreach (var item1 in locationfrom)
                                    {
                                        LocationFrom dataloction = new LocationFrom();
                                        dataloction.LocFromTo = item1.Time;
                                        
                                        // Parties match a time entry by exact string equality of
                                        // ReserveTime, the same text used as the group key.
                                        locparty = data.Where(j => j.ReserveTime == dataloction.LocFromTo).ToList();
                                        groupCount = locparty.Count();
                                        groupSize = locparty.Sum(k => k.Size).ToString();
                                        // The header is the time, a space, then count(size): a
                                        // time T holding two parties of sizes 2 and 3 gives "T
                                        // 2(5)".
                                        dataloction.LocFromToheader = item1.Time + " " + groupCount.ToString() + "(" + groupSize + ")";
                                        dataloction.PartiesList = locparty;
                                        loclist.Add(dataloction);



                                    }



                    // Reassigned after every party; the final list covers all of them.
                    pa.LocFromTo = loclist;

                  }
                }

                // Message and count loading match the by-driver branch, one message query and one
                // counts query per call.
                Ds = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                foreach (DataRow dr3 in Ds.Tables["table"].Rows)
                {
                  PartyMessages _datapmlistservice = new PartyMessages();
                  _datapmlistservice.ButtonMessageId = dr3["ButtonMessageId_Pk"].ToString();

                  _datapmlistservice.Message = dr3["Message"].ToString();
                  _datapmlistservice.Code = dr3["Code"].ToString();
                  _datapmlistservice.MessageType = dr3["MessageType"].ToString();
                  _datapmlistservice.Status = dr3["Status"].ToString();
                  _datapmlistservice.ButtonText = dr3["ButtonText"].ToString();
                  _datapmlistservice.TypeId = dr3["TypeId"].ToString();

                  plist.Add(_datapmlistservice);

                }
                pa.PartyMessageslist = plist;
                dsCounts = dal.GetPickupAndDropoffCounts(Convert.ToInt32(id), driverId);
                foreach (DataRow drcounts1 in dsCounts.Tables["table"].Rows)
                {
                  PartysCounts _datalistcounts = new PartysCounts();

                  _datalistcounts.MyDropOff = drcounts1["mydropoffcounts"].ToString() + "(" + drcounts1["mydropoffsize"].ToString() + ")";
                  _datalistcounts.MyPickUp = drcounts1["mypickupcounts"].ToString() + "(" + drcounts1["mypickupfsize"].ToString() + ")";
                  _datalistcounts.Gmap = drcounts1["mygmapcounts"].ToString() + "(" + drcounts1["mygmapsize"].ToString() + ")";

                  _datalist.Add(_datalistcounts);
                }
                pa.PickupAndDropoffCounts = _datalist;
                // Same count(size) total, built from i and nsize, which were computed before
                // grouping.
                pa.PartyAllcounts = i.ToString() + "(" + (nsize.ToString() == "" ? "0" : nsize) + ")";
                pr.data = pa;
              }
            }
            else
            {
              // The fixed "117" reply when assignment rows exist but none of the filtered rows
              // belongs to this driver.
              pr.ResposeCode = "117";
              pr.Description = "No pickup's for you!";

              List<Parties> data = new List<Parties>();
              PartyAddress pa = new PartyAddress();

              dsCounts = dal.GetPickupAndDropoffCounts(Convert.ToInt32(id), driverId);
              foreach (DataRow drcounts1 in dsCounts.Tables["table"].Rows)
              {
                PartysCounts _datalistcounts = new PartysCounts();

                _datalistcounts.MyDropOff = drcounts1["mydropoffcounts"].ToString() + "(" + drcounts1["mydropoffsize"].ToString() + ")";
                _datalistcounts.MyPickUp = drcounts1["mypickupcounts"].ToString() + "(" + drcounts1["mypickupfsize"].ToString() + ")";
                _datalistcounts.Gmap = drcounts1["mygmapcounts"].ToString() + "(" + drcounts1["mygmapsize"].ToString() + ")";

                _datalist.Add(_datalistcounts);
              }
              pa.PickupAndDropoffCounts = _datalist;
              pa.PartyAllcounts = i.ToString() + "(" + (nsize.ToString() == "" ? "0" : nsize) + ")";
              pr.data = pa;
            }
          }
          else
          {
            // No assignment rows at all: counts only, with PartyAllcounts "0(0)".
            pr.ResposeCode = "117";
            pr.Description = "No pickup's for you!";

            List<Parties> data = new List<Parties>();
            PartyAddress pa = new PartyAddress();
            dsCounts = dal.GetPickupAndDropoffCounts(Convert.ToInt32(id), driverId);
            foreach (DataRow drcounts1 in dsCounts.Tables["table"].Rows)
            {
              PartysCounts _datalistcounts = new PartysCounts();

              _datalistcounts.MyDropOff = drcounts1["mydropoffcounts"].ToString() + "(" + drcounts1["mydropoffsize"].ToString() + ")";
              _datalistcounts.MyPickUp = drcounts1["mypickupcounts"].ToString() + "(" + drcounts1["mypickupfsize"].ToString() + ")";
              _datalistcounts.Gmap = drcounts1["mygmapcounts"].ToString() + "(" + drcounts1["mygmapsize"].ToString() + ")";

              _datalist.Add(_datalistcounts);
            }
            pa.PickupAndDropoffCounts = _datalist;
            pa.PartyAllcounts = i.ToString() + "(" + (nsize.ToString() == "" ? "0" : nsize) + ")";
            pr.data = pa;
          }
        }
        else
        {
          // Groups and lists this driver's parties by their LocFromTo value; apart from the key
          // and the CommonKey columns, the steps match the by-driver branch.
          if (dsAssignments.Tables[0].Rows.Count > 0)
          {
            DataView dv = dsAssignments.Tables[0].DefaultView;
            if (dv != null)
                        dv.RowFilter = "Status<>24 or timeDisappearfromGmap is null or timeDisappearfromGmap < " + GMapSetting.ToString();
            DataTable dt1 = new DataTable();

            DataSet Ds = new DataSet();

            dt1 = dv.ToTable();

            // The group key is LocFromTo; group order follows first appearance in the filtered
            // table, and rows are ordered by PartyId_Pk.
            var mylist = (from r in dt1.AsEnumerable()
                          where r.Field<int>("DriverId_Fk") == Convert.ToInt32(driverId)
                          group r by new { LocFromTo = r["LocFromTo"] } into g
                          select g.OrderBy(r => r["PartyId_Pk"])).ToList();

            i = (from x in dt1.AsEnumerable()
                 where x.Field<int>("DriverId_Fk") == Convert.ToInt32(driverId)
                 select x).Count();
            nsize = (from x in dt1.AsEnumerable()
                     where x.Field<int>("DriverId_Fk") == Convert.ToInt32(driverId)
                     select x.Field<int>("Size")
                                ).Sum().ToString();


            if (mylist.Count > 0)
            {
              // The response code again comes from the first row of Table1 and is stored in pr
              // before it is tested.
              string respCode = dsAssignments.Tables["Table1"].Rows[rowIndex]["respcode"].ToString();
              string description = dsAssignments.Tables["Table1"].Rows[rowIndex]["description"].ToString();
              pr.ResposeCode = respCode;
              pr.Description = description;

              var locationfrom = (from dataRow in dsAssignments.Tables[0].AsEnumerable()
                                  where dataRow.Field<int>("DriverId_Fk") == Convert.ToInt32(driverId)
                                  select new
                                  {
                                    // Each distinct LocFromTo string becomes one list entry.
                                    Name = dataRow.Field<string>("LocFromTo"),
                                  }).Distinct().ToList();


              if (respCode == "1")
              {
                List<Parties> data = new List<Parties>();
                PartyAddress pa = new PartyAddress();
                List<PartyMessages> plist = new List<PartyMessages>();
                foreach (var group in mylist)
                {
                  foreach (var dr1 in group.AsEnumerable())
                  {
                    DateTime partytime = Convert.ToDateTime(dr1["Booking_Date"].ToString());
                    Parties p = new Parties();
                    List<IconList> _dataiconlist = new List<IconList>();
                    p.Booking_Date = dr1["Booking_Date"].ToString();
                    p.FirstName = dr1["FirstName"].ToString();
                    p.LastName = dr1["LastName"].ToString();
                    // In this branch CommonKeyDriver takes DriverName and CommonKeyTime takes
                    // ReserveTime.
                    p.CommonKeyDriver = dr1["DriverName"].ToString();
                    p.CommonKeyTime = dr1["ReserveTime"].ToString();
                    p.PartyInfo = dr1["PartyInfo"].ToString();
                    p.Code = dr1["Code"].ToString();
                    p.CommonId = dr1["CommonId"].ToString();
                    p.DriverName = dr1["DriverName"].ToString();
                    p.LOC = dr1["LOC"].ToString();
                    p.PhoneNumber = dr1["PhoneNumber"].ToString();
                    p.PartyType = dr1["PartyType"].ToString();
                    p.LocTo = dr1["LocTo"].ToString();
                    p.LocFrom = dr1["LocFrom"].ToString();
                    p.LocFromTo = dr1["LocFromTo"].ToString();
                    p.FromLocationAddress = dr1["FromLocationAddress"].ToString();
                    p.ToLocationAddress = dr1["ToLocationAddress"].ToString();
                    p.ReserveTime = dr1["ReserveTime"].ToString();
                    p.TripCharge = Convert.ToDouble(dr1["TripCharge"]);
                    p.Tax = Convert.ToDouble(dr1["Tax"]);
                    p.ServiceFee = Convert.ToDouble(dr1["ServiceFee"]);
                    p.Gratuiaty = Convert.ToDouble(dr1["Gratuiaty"]);
                    p.AddlGratuiaty = Convert.ToDouble(dr1["AddlGratuiaty"]);
                    p.TotalCharge = Convert.ToDouble(dr1["TotalCharge"]);
                    p.TotalChargeWithOutAddlGratuity = Convert.ToDouble(dr1["TotalCharge"]) - Convert.ToDouble(dr1["AddlGratuiaty"]);
                    p.Status = Convert.ToInt32(dr1["Status"].ToString());
                    p.Direction = dr1["Direction"].ToString();
                    p.Wait = Convert.ToInt32(dr1["Wait"]);
                    p.WaitingColor = Getwaitingcolor(Convert.ToInt32(dr1["Wait"]), Convert.ToInt32(dr1["PartyTypeId_Fk"]), Convert.ToInt32(dr1["QuotedWait"].ToString() == "" ? "0" : dr1["QuotedWait"].ToString()), Convert.ToInt32(dr1["TimeWarn"]));
                    p.WaitHours = GetMintsToHours(dr1["Wait"].ToString());
                    p.DriverId = Convert.ToInt32(dr1["DriverId_Fk"]);
                    p.DriverStatus = Convert.ToInt32(dr1["DriverStatus"].ToString() == "" ? "0" : dr1["DriverStatus"].ToString());
                    p.PartyId = Convert.ToInt32(dr1["PartyId_Pk"]);
                    p.PaymentOption = Convert.ToInt32(dr1["PaymentOption"]);
                    p.PartyTypeId = Convert.ToInt32(dr1["PartyTypeId_Fk"]);
                    p.Size = Convert.ToInt32(dr1["Size"]);
                    p.ChildCount = Convert.ToInt32(dr1["ChildCount"]);
                    p.AdultCount = Convert.ToInt32(dr1["AdultCount"]);
                    p.DriverPhone = dr1["DriverPhone"].ToString();
                    p.Res_Hours = dr1["Res_Hours"].ToString();
                    p.Res_Minutes = dr1["Res_Minutes"].ToString();
                    p.SMSProvider = dr1["SMSProvider"].ToString();
                    p.PaymentName = dr1["Name"].ToString();
                    p.RoomNumber = dr1["RoomNumber"].ToString();
                    p.Notes = dr1["Notes"].ToString();
                    p.ExternalNotes = dr1["ExternalNotes"].ToString();
                    p.AlternatePhone = dr1["AlternatePhone"].ToString();
                    p.PickedupTime = dr1["PickedupTime"].ToString();
                    p.Reserve_day_format = dr1["Reserve_day_format"].ToString();
                    p.FlightNUmber = (dr1["FlightNUmber"].ToString() == "No FlightNumber" ? "" : dr1["FlightNUmber"].ToString());
                    p.Email = dr1["Email"].ToString();

                    p.navurl = dr1["navurl"].ToString();
                    p.navurl2 = dr1["navurl2"].ToString();
                    p.FlightNumberDeparture = (dr1["FlightNumberDeparture"].ToString() == "No FlightNumber" ? "" : dr1["FlightNumberDeparture"].ToString());

                    if (p.FlightNUmber != "")
                    {
                      p.PickupAirlineUrl = FlightTrackingUrl + p.navurl + "/" + p.FlightNUmber + "?year=" + Convert.ToDateTime(p.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(p.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(p.Booking_Date).ToString("dd");
                    }
                    else
                    {
                      p.PickupAirlineUrl = "";
                    }

                    if (p.FlightNumberDeparture != "")
                    {
                      p.DropoffAirlineUrl = FlightTrackingUrl + p.navurl2 + "/" + p.FlightNumberDeparture + "?year=" + Convert.ToDateTime(p.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(p.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(p.Booking_Date).ToString("dd");
                    }
                    else
                    {
                      p.DropoffAirlineUrl = "";
                    }


                    p.FromLocLat = dr1["FromLocLat"].ToString();
                    p.FromLocLong = dr1["FromLocLong"].ToString();
                    p.ToLocLat = dr1["ToLocLat"].ToString();
                    p.ToLocLong = dr1["ToLocLong"].ToString();
                    p.ToLocName = dr1["ToLocName"].ToString();
                    p.FromLocName = dr1["FromLocName"].ToString();
                    p.FromLocPhone = dr1["FromLocPhone"].ToString();
                    p.ToLocPhone = dr1["ToLocPhone"].ToString();
                    p.FromLocUrl = dr1["FromLocUrl"].ToString();
                    p.ToLocUrl = dr1["ToLocUrl"].ToString();
                    p.FromPickupNote = dr1["FromPickupNote"].ToString();
                    p.FromDropOffNote = dr1["FromDropOffNote"].ToString();
                    p.ToPickupNote = dr1["ToPickupNote"].ToString();
                    p.ToDropOffNote = dr1["ToDropOffNote"].ToString();
                    p.CreatedBy = dr1["CreatedBy"].ToString();
                    p.VIP = dr1["VIP"].ToString();
                    p.WheelChair = dr1["WheelChair"].ToString();
                    p.BabySeat = dr1["BabySeat"].ToString();
                    p.Pet = dr1["Pet"].ToString();
                    p.ParkingType = Convert.ToBoolean(dr1["ParkingType"].ToString() == "" ? false : true);
                    p.ParkingTypeName = dr1["ParkingType"].ToString();
                    var PartyIconPath = WebConfigurationManager.AppSettings["IconListPath"];
                    // Icon loading matches the other branches: one query per party, with icons
                    // attached in the order the query returns them.
                    DataSet iconslist1 = dal.GetPartyIconList(Convert.ToInt32(dr1["PartyId_Pk"]));
                    if (iconslist1.Tables[0].Rows.Count > 0)
                    {

                      foreach (DataRow ico1 in iconslist1.Tables[0].Rows)
                      {
                        IconList _datalisticon = new IconList();
                        _datalisticon.IconList_PK = Convert.ToInt32(ico1["IconList_PK"].ToString());
                        _datalisticon.IconName = ico1["Name"].ToString();
                        _datalisticon.Image = PartyIconPath + ico1["Image"].ToString();
                        _dataiconlist.Add(_datalisticon);
                        p.IconList = _dataiconlist;
                      }
                    }
                    p.PartySMS = Convert.ToBoolean(dr1["PartySMS"]);

                    data.Add(p);
                    List<Parties> locparty = new List<Parties>();
                    List<LocationFrom> loclist = new List<LocationFrom>();
                    // Each entry collects the parties whose LocFromTo equals its key, so two
                    // parties sharing one LocFromTo land in the same entry in insertion order.
                    foreach (var item1 in locationfrom)
                    {
                      LocationFrom dataloction = new LocationFrom();
                      dataloction.LocFromTo = item1.Name;
                      locparty = data.Where(j => j.LocFromTo == dataloction.LocFromTo).ToList();
                      groupCount = locparty.Count();
                      groupSize = locparty.Sum(k => k.Size).ToString();
                      dataloction.PartiesList = locparty;
                      loclist.Add(dataloction);



                    }

                    // Overwritten after each party; the last assignment holds the complete
                    // location list.
                    pa.LocFromTo = loclist;

                  }
                }
                Ds = dal.GetPartyMessages(id.ToString(), "123456", "0", "BUTTON");
                foreach (DataRow dr3 in Ds.Tables["table"].Rows)
                {
                  PartyMessages _datapmlistservice = new PartyMessages();
                  _datapmlistservice.ButtonMessageId = dr3["ButtonMessageId_Pk"].ToString();

                  _datapmlistservice.Message = dr3["Message"].ToString();
                  _datapmlistservice.Code = dr3["Code"].ToString();
                  _datapmlistservice.MessageType = dr3["MessageType"].ToString();
                  _datapmlistservice.Status = dr3["Status"].ToString();
                  _datapmlistservice.ButtonText = dr3["ButtonText"].ToString();
                  _datapmlistservice.TypeId = dr3["TypeId"].ToString();

                  plist.Add(_datapmlistservice);

                }
                pa.PartyMessageslist = plist;
                // Counts come from a separate query and are formatted as count(size) strings, as
                // in the other branches.
                dsCounts = dal.GetPickupAndDropoffCounts(Convert.ToInt32(id), driverId);
                foreach (DataRow drcounts1 in dsCounts.Tables["table"].Rows)
                {
                  PartysCounts _datalistcounts = new PartysCounts();

                  _datalistcounts.MyDropOff = drcounts1["mydropoffcounts"].ToString() + "(" + drcounts1["mydropoffsize"].ToString() + ")";
                  _datalistcounts.MyPickUp = drcounts1["mypickupcounts"].ToString() + "(" + drcounts1["mypickupfsize"].ToString() + ")";
                  _datalistcounts.Gmap = drcounts1["mygmapcounts"].ToString() + "(" + drcounts1["mygmapsize"].ToString() + ")";

                  _datalist.Add(_datalistcounts);
                }
                pa.PickupAndDropoffCounts = _datalist;
                pa.PartyAllcounts = i.ToString() + "(" + (nsize.ToString() == "" ? "0" : nsize) + ")";
                pr.data = pa;
              }
            }
            else
            {
              // When no filtered row belongs to this driver, the answer is "117" with counts and
              // PartyAllcounts "0(0)".
              pr.ResposeCode = "117";
              pr.Description = "No pickup's for you!";

              List<Parties> data = new List<Parties>();
              PartyAddress pa = new PartyAddress();

              dsCounts = dal.GetPickupAndDropoffCounts(Convert.ToInt32(id), driverId);
              foreach (DataRow drcounts1 in dsCounts.Tables["table"].Rows)
              {
                PartysCounts _datalistcounts = new PartysCounts();

                _datalistcounts.MyDropOff = drcounts1["mydropoffcounts"].ToString() + "(" + drcounts1["mydropoffsize"].ToString() + ")";
                _datalistcounts.MyPickUp = drcounts1["mypickupcounts"].ToString() + "(" + drcounts1["mypickupfsize"].ToString() + ")";
                _datalistcounts.Gmap = drcounts1["mygmapcounts"].ToString() + "(" + drcounts1["mygmapsize"].ToString() + ")";

                _datalist.Add(_datalistcounts);
              }
              pa.PickupAndDropoffCounts = _datalist;
              pa.PartyAllcounts = i.ToString() + "(" + (nsize.ToString() == "" ? "0" : nsize) + ")";
              pr.data = pa;
            }
          }
          else
          {
            // Empty assignment table: the same counts-only "117" reply.
            pr.ResposeCode = "117";
            pr.Description = "No pickup's for you!";

            List<Parties> data = new List<Parties>();
            PartyAddress pa = new PartyAddress();
            dsCounts = dal.GetPickupAndDropoffCounts(Convert.ToInt32(id), driverId);
            foreach (DataRow drcounts1 in dsCounts.Tables["table"].Rows)
            {
              PartysCounts _datalistcounts = new PartysCounts();

              _datalistcounts.MyDropOff = drcounts1["mydropoffcounts"].ToString() + "(" + drcounts1["mydropoffsize"].ToString() + ")";
              _datalistcounts.MyPickUp = drcounts1["mypickupcounts"].ToString() + "(" + drcounts1["mypickupfsize"].ToString() + ")";
              _datalistcounts.Gmap = drcounts1["mygmapcounts"].ToString() + "(" + drcounts1["mygmapsize"].ToString() + ")";

              _datalist.Add(_datalistcounts);
            }
            pa.PickupAndDropoffCounts = _datalist;
            pa.PartyAllcounts = i.ToString() + "(" + (nsize.ToString() == "" ? "0" : nsize) + ")";
            pr.data = pa;
          }



        }



      }
      catch (Exception ex)
      {
        // Logs the exception with the method and class names and builds error XML from its
        // message; the method still returns pr, holding whatever was set before the failure, such
        // as a response code without data.
        ExceptionBAL.Exception(ex, methodName, className);
        strErXml = Helper.ErrorXml(ex.Message, className);
      }
      // pr is returned on every path; pr.data is set only on the "1" and "117" paths.
      return pr;
    }
  }
}

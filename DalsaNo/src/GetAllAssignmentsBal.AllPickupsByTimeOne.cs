/*
 * Builds the pickup list for a company and wraps it in a PartiesResults. It fetches all pickups
 * through the data layer and maps each row to a Parties entity with charges, waits,
 * flight-tracking links, map data and icons. It then groups the parties by reserve time and route
 * into LocationsFroms entries labelled with counts and head counts. The status code and text come
 * from the second result table, and only code "1" fills in the data. Button messages and the
 * user's pickup/dropoff counts are loaded on both the found and the not-found paths, and any
 * exception is logged and yields an empty response.
 */
using ShuttleQDAL;
using ShuttleQEntities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace DalsaNo
{
    public partial class GetAllAssignmentsBal
    {
        /// <summary>
        /// companyId goes as a string to the pickups and messages calls and as an integer to the
        /// counts call. UserId reaches only the counts call, and key reaches only GetAllPickups.
        /// </summary>
        public PartiesResults GetAllPickupsByTimeOne(string companyId, string UserId, string deviceType, string setting, string key)
        {
            //Steps
            //1. To get all parties dal method has called to get pickups by time group.
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name.Trim();
            string path = this.ToString();
            string page = this.ToString();
            string descriptionCallingMethod = this.ToString();
            string xmlData = string.Empty;
            int cnt = 0;
            // Stays empty until rows exist; the not-found path turns an empty value into "0" when
            // building the totals label.
            string RiderPassengerSizeSumSum = string.Empty;
            int total = 0;
            string RiderPassengerSizeSum = string.Empty;
            DataSet dsgetPickupsByTime = new DataSet();
            DataSet dsPartyMessages = new DataSet();
            DataSet dsgetPartyIconList = new DataSet();
            DataSet dsgetMyCounts = new DataSet();
            List<PartysCounts> partiescountslist = new List<PartysCounts>();
            // Never incremented, so only the first row of the status table is read.
            int ictr = 0;

            var partiesresponse = new PartiesResults();
         
            try
            {
                #region Get parties
                //2. In dal GetAllPickups sp parameters passing.After getting results returning results to BAL.     
                dsgetPickupsByTime = dal.GetAllPickups(companyId, key);
                #endregion

                // If GetAllPickups returns a DataSet with no tables, this indexer throws, and the
                // catch returns an empty response.
                if (dsgetPickupsByTime.Tables[0].Rows.Count > 0)
                {
                    DataTable dtbl = new DataTable();
                    dtbl = dsgetPickupsByTime.Tables[0];

                    // LINQ GroupBy keeps groups in the order their first row appears, so parties
                    // come out grouped by ReserveTime and sorted by PartyId_Pk within each group.
                    // For example, rows with ids 7 (10:00), 3 (11:00) and 5 (10:00) are visited in
                    // the order 5, 7, 3.
                    var pickupsgroup = dtbl.AsEnumerable().GroupBy(r => new { Col1 = r["ReserveTime"] }).Select(g => g.OrderBy(r => r["PartyId_Pk"])).ToList();
                    //Get the total count of the parties
                  
                    total = dsgetPickupsByTime.Tables[0].Rows.Count;
                    //Get the total passenger size
                  
                    RiderPassengerSizeSum = dtbl.AsEnumerable().Sum(k => k.Field<int>("Size")).ToString();
                    // The status table is read by the adapter's default name, so a second result
                    // set must exist whenever the pickup table has rows; otherwise the lookup
                    // yields null and the call falls into the catch.
                    string strResposeCode = dsgetPickupsByTime.Tables["Table1"].Rows[ictr]["respcode"].ToString();
                    string strDescription = dsgetPickupsByTime.Tables["Table1"].Rows[ictr]["description"].ToString();

                    partiesresponse.ResposeCode = strResposeCode;
                    partiesresponse.Description = strDescription;
                    //Getting distinct pickups based on reserve timing and LocFromTo.
                   
                    var distinctlist1 = dsgetPickupsByTime.Tables[0].AsEnumerable().Select(dataRow => new { Time = dataRow.Field<string>("ReserveTime"), Name = dataRow.Field<string>("LocFromTo") }).Distinct().ToList();
                    // Any other code leaves the status code and description set but data
                    // unassigned.
                    if (strResposeCode == "1")
                    {
                        List<Parties> partysList = new List<Parties>();
                        // One FinalData is shared by every row; its LocFromTo list is replaced
                        // after each row is processed.
                        FinalData fdata = new FinalData();
                        List<PartyMessages> partyMessagesList = new List<PartyMessages>();

                        foreach (var pickupseachgroup in pickupsgroup)
                        {
                            foreach (var dataRows in pickupseachgroup.AsEnumerable())
                            {
                                // The value is not used further, but the parse still runs, so any
                                // row whose Booking_Date does not parse as a date fails the whole
                                // call through the catch.
                                DateTime bookingDateTime = Convert.ToDateTime(dataRows["Booking_Date"].ToString());
                                Parties pickup = new Parties();
                                List<IconList> IconList = new List<IconList>();

                                #region setting value into entity by condition
                                pickup.Booking_Date = dataRows["Booking_Date"].ToString();
                                pickup.PartyInfo = dataRows["PartyInfo"].ToString();
                                pickup.FirstName = dataRows["FirstName"].ToString();
                                pickup.LastName = dataRows["LastName"].ToString();
                                pickup.Code = dataRows["Code"].ToString();
                                pickup.DriverName = dataRows["DriverName"].ToString();
                                pickup.CommonKeyDriver = dataRows["LocFromTo"].ToString();
                                pickup.CommonKeyTime = dataRows["DriverName"].ToString();
                                pickup.LOC = dataRows["LOC"].ToString();
                                pickup.PhoneNumber = dataRows["PhoneNumber"].ToString();
                                pickup.PartyType = dataRows["PartyType"].ToString();
                                pickup.LocTo = dataRows["LocTo"].ToString();
                                pickup.LocFrom = dataRows["LocFrom"].ToString();
                                pickup.LocFromTo = dataRows["LocFromTo"].ToString();
                                pickup.FromLocationAddress = dataRows["FromLocationAddress"].ToString();
                                pickup.ToLocationAddress = dataRows["ToLocationAddress"].ToString();
                                pickup.ReserveTime = dataRows["ReserveTime"].ToString();
                                pickup.TripCharge = Convert.ToDouble(dataRows["TripCharge"]);
                                pickup.Tax = Convert.ToDouble(dataRows["Tax"]);
                                pickup.ServiceFee = Convert.ToDouble(dataRows["ServiceFee"]);
                                pickup.Gratuiaty = Convert.ToDouble(dataRows["Gratuiaty"]);
                                pickup.AddlGratuiaty = Convert.ToDouble(dataRows["AddlGratuiaty"]);
                                pickup.TotalCharge = Convert.ToDouble(dataRows["TotalCharge"]);
                                // This is derived rather than read. For example, a TotalCharge of
                                // 50 with an AddlGratuiaty of 5 gives 45.
                                pickup.TotalChargeWithOutAddlGratuity = Convert.ToDouble(dataRows["TotalCharge"]) - Convert.ToDouble(dataRows["AddlGratuiaty"]);
                                pickup.Status = Convert.ToInt32(dataRows["Status"].ToString());
                                // A DBNull column prints as an empty string, so a missing Wait
                                // becomes 0 instead of throwing.
                                pickup.Wait = Convert.ToInt32(dataRows["Wait"].ToString() == "" ? "0" : dataRows["Wait"].ToString());
                                // The arguments are the wait, the party type, the quoted wait and
                                // the time warning. Wait and QuotedWait get the blank-to-0
                                // treatment, but PartyTypeId_Fk and TimeWarn are converted
                                // directly, so a null in either fails the call.
                                pickup.WaitingColor = Getwaitingcolor(Convert.ToInt32(dataRows["Wait"].ToString() == "" ? "0" : dataRows["Wait"].ToString()), Convert.ToInt32(dataRows["PartyTypeId_Fk"]), Convert.ToInt32(dataRows["QuotedWait"].ToString() == "" ? "0" : dataRows["QuotedWait"].ToString()), Convert.ToInt32(dataRows["TimeWarn"]));
                                // Receives the wait as a string, with the same blank-to-"0"
                                // substitution as above.
                                pickup.WaitHours = GetMintsToHours(dataRows["Wait"].ToString() == "" ? "0" : dataRows["Wait"].ToString());
                                pickup.DriverId = Convert.ToInt32(dataRows["DriverId_Fk"]);
                                pickup.DriverStatus = Convert.ToInt32(dataRows["DriverStatus"].ToString() == "" ? "0" : dataRows["DriverStatus"].ToString());
                                pickup.PartyId = Convert.ToInt32(dataRows["PartyId_Pk"]);
                                pickup.PaymentOption = Convert.ToInt32(dataRows["PaymentOption"]);
                                pickup.PartyTypeId = Convert.ToInt32(dataRows["PartyTypeId_Fk"]);

                                pickup.Size = Convert.ToInt32(dataRows["Size"]);
                                pickup.ChildCount = Convert.ToInt32(dataRows["ChildCount"]);
                                pickup.AdultCount = Convert.ToInt32(dataRows["AdultCount"]);
                                pickup.DriverPhone = dataRows["DriverPhone"].ToString();
                                pickup.Res_Hours = dataRows["Res_Hours"].ToString();
                                pickup.Res_Minutes = dataRows["Res_Minutes"].ToString();
                                pickup.SMSProvider = dataRows["SMSProvider"].ToString();
                                pickup.PaymentName = dataRows["Name"].ToString();
                                pickup.RoomNumber = dataRows["RoomNumber"].ToString();
                                pickup.Notes = dataRows["Notes"].ToString();
                                pickup.ExternalNotes = dataRows["ExternalNotes"].ToString();
                                pickup.AlternatePhone = dataRows["AlternatePhone"].ToString();
                                pickup.PickedupTime = dataRows["PickedupTime"].ToString();
                                pickup.Reserve_day_format = dataRows["Reserve_day_format"].ToString();
                                #region Flight Airlines
                                // The literal "No FlightNumber" is treated as no flight and stored
                                // as an empty string, which suppresses the tracking link below.
                                pickup.FlightNUmber = dataRows["FlightNUmber"].ToString() == "No FlightNumber" ? "" : dataRows["FlightNUmber"].ToString();
                                pickup.Email = dataRows["Email"].ToString();
                                pickup.navurl = dataRows["navurl"].ToString();
                                pickup.navurl2 = dataRows["navurl2"].ToString();
                                pickup.FlightNumberDeparture = dataRows["FlightNumberDeparture"].ToString() == "No FlightNumber" ? "" : dataRows["FlightNumberDeparture"].ToString();
                                if(pickup.FlightNUmber != "")
                                {
                                    // The link is built as FlightTrackingUrl, then navurl, "/",
                                    // the flight number, then year, month and date query values
                                    // taken from Booking_Date as four, two and two digits.
                                    pickup.PickupAirlineUrl = FlightTrackingUrl + pickup.navurl + "/" + pickup.FlightNUmber + "?year=" + Convert.ToDateTime(pickup.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(pickup.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(pickup.Booking_Date).ToString("dd");
                                }
                                else
                                {
                                    pickup.PickupAirlineUrl = "";
                                }
                                if (pickup.FlightNumberDeparture != "")
                                {
                                    // Mirrors the pickup link, but uses navurl2 and the departure
                                    // flight number, and still uses Booking_Date for the date
                                    // parts.
                                    pickup.DropoffAirlineUrl = FlightTrackingUrl + pickup.navurl2 + "/" + pickup.FlightNumberDeparture + "?year=" + Convert.ToDateTime(pickup.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(pickup.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(pickup.Booking_Date).ToString("dd");
                                }
                                else
                                {
                                    pickup.DropoffAirlineUrl = "";
                                }
                                #endregion
                                //Gmap data
                                pickup.FromLocLat = dataRows["FromLocLat"].ToString();
                                pickup.FromLocLong = dataRows["FromLocLong"].ToString();
                                pickup.ToLocLat = dataRows["ToLocLat"].ToString();
                                pickup.ToLocLong = dataRows["ToLocLong"].ToString();
                                pickup.ToLocName = dataRows["ToLocName"].ToString();
                                pickup.FromLocName = dataRows["FromLocName"].ToString();
                                pickup.FromLocPhone = dataRows["FromLocPhone"].ToString();
                                pickup.ToLocPhone = dataRows["ToLocPhone"].ToString();
                                pickup.FromLocUrl = dataRows["FromLocUrl"].ToString();
                                pickup.ToLocUrl = dataRows["ToLocUrl"].ToString();
                                pickup.FromPickupNote = dataRows["FromPickupNote"].ToString();
                                pickup.FromDropOffNote = dataRows["FromDropOffNote"].ToString();
                                pickup.ToPickupNote = dataRows["ToPickupNote"].ToString();
                                pickup.ToDropOffNote = dataRows["ToDropOffNote"].ToString();
                                pickup.CreatedBy = dataRows["CreatedBy"].ToString();
                                pickup.VIP = dataRows["VIP"].ToString();
                                pickup.WheelChair = dataRows["WheelChair"].ToString();
                                pickup.BabySeat = dataRows["BabySeat"].ToString();
                                pickup.Pet = dataRows["Pet"].ToString();
                                // Any non-empty ParkingType text gives true, and empty or null
                                // gives false; the raw text is kept separately as ParkingTypeName.
                                pickup.ParkingType = Convert.ToBoolean(dataRows["ParkingType"].ToString() == "" ? 0 : 1);
                                pickup.ParkingTypeName = dataRows["ParkingType"].ToString();

                                // Read again for each row; it is used as a prefix for each icon's
                                // Image value.
                                string partyIconListUrl = System.Web.Configuration.WebConfigurationManager.AppSettings["IconListPath"];
                                // One data-layer call runs per party, so the database round trips
                                // grow with the number of pickups.
                                dsgetPartyIconList = dal.GetPartyIconList(Convert.ToInt32(dataRows["PartyId_Pk"]));
                                if (dsgetPartyIconList.Tables[0].Rows.Count > 0)
                                {
                                    foreach (DataRow dataRow in dsgetPartyIconList.Tables[0].Rows)
                                    {
                                        IconList IL = new IconList();
                                        IL.IconList_PK = Convert.ToInt32(dataRow["IconList_PK"].ToString());
                                        IL.IconName = dataRow["Name"].ToString();
                                        IL.Image = partyIconListUrl + dataRow["Image"].ToString();
                                        IconList.Add(IL);
                                        // The same list instance is assigned on each pass. When a
                                        // party has no icon rows, IconList is never assigned here
                                        // and keeps whatever the Parties entity defaults to.
                                        pickup.IconList = IconList;
                                    }
                                }
                                pickup.PartySMS = Convert.ToBoolean(dataRows["PartySMS"]);
                               

                                #endregion
                                // The party is added before regrouping, so the grouping below
                                // already counts the current row.
                                partysList.Add(pickup);
                                
                                #region get grouped parties

                                List<Parties> partiesbasedonReservetimeloctofrom = new List<Parties>();
                                List<LocationsFroms> locationsFroms = new List<LocationsFroms>();
                                string LocFromTos = string.Empty;
                                // The grouping is rebuilt from scratch after every row, using all
                                // distinct (ReserveTime, LocFromTo) pairs of the whole table
                                // against the parties mapped so far. Only the pass after the last
                                // row sees every party, and that pass is what fdata finally keeps.
                                foreach (var datalocationfrom in distinctlist1)
                                {
                                    LocationsFroms _datalocation = new LocationsFroms();
                                    _datalocation.ReservedTime = datalocationfrom.Time;
                                    _datalocation.LocFromTo = datalocationfrom.Name;
                                    // This matches on exact string equality of both fields, so two
                                    // pairs that differ only in spacing or case form separate
                                    // groups.
                                    partiesbasedonReservetimeloctofrom = partysList.Where(j => j.ReserveTime == _datalocation.ReservedTime && j.LocFromTo == _datalocation.LocFromTo).ToList();
                                    cnt = partiesbasedonReservetimeloctofrom.Count();
                                    RiderPassengerSizeSumSum = partiesbasedonReservetimeloctofrom.Sum(kk => kk.Size).ToString();
                                    

                                    // Every pass writes the same values, so the result equals a
                                    // single assignment. A pair whose parties have not been mapped
                                    // yet skips this loop and keeps its bare LocFromTo with no
                                    // PartiesList.
                                    foreach (var item in partiesbasedonReservetimeloctofrom)
                                    {
                                       
                                        List<Parties> partiesbasedonReservetimeloctofrom1 = partiesbasedonReservetimeloctofrom;
                                        _datalocation.PartiesList = partiesbasedonReservetimeloctofrom1;
                                        // The label is the route followed by the party count and,
                                        // in parentheses, the sum of adults plus children, not
                                        // Size. For example, two parties with 2+1 and 2+0 on route
                                        // "A-B" give "A-B 2(5)".
                                        _datalocation.LocFromTo = partiesbasedonReservetimeloctofrom1.First().LocFromTo + " " + partiesbasedonReservetimeloctofrom1.Count().ToString() + "(" + partiesbasedonReservetimeloctofrom1.Sum(jj => jj.AdultCount + jj.ChildCount).ToString() + ")";
                                        // The header carries the same text as the label, so both
                                        // show the same label after grouping.
                                        _datalocation.LocFromToheader = partiesbasedonReservetimeloctofrom1.First().LocFromTo + " " + partiesbasedonReservetimeloctofrom1.Count().ToString() + "(" + partiesbasedonReservetimeloctofrom1.Sum(jj => jj.AdultCount + jj.ChildCount).ToString() + ")";
                                    }

                                    locationsFroms.Add(_datalocation);

                                }

                                // Overwritten for each row, so the list from the final row's pass
                                // is the one returned.
                                fdata.LocFromTo = locationsFroms;
                                #endregion
                                // Set again after the loop with the same value; only the final
                                // assignment matters.
                                fdata.PartyAllcounts = total.ToString() + "(" + RiderPassengerSizeSum + ")";
                            }
                        }
                        //Party Messages
                        dsPartyMessages = dal.GetPartyMessages(companyId.ToString(), "123456", "0", "BUTTON");
                        // The DataSet name lookup falls back to a case-insensitive match, so this
                        // finds a table named "Table". If none exists, it yields null and the call
                        // ends in the catch.
                        foreach (DataRow dataRows in dsPartyMessages.Tables["table"].Rows)
                        {
                            PartyMessages partyMessages = new PartyMessages();
                            partyMessages.ButtonMessageId = dataRows["ButtonMessageId_Pk"].ToString();
                            partyMessages.Message = dataRows["Message"].ToString();
                            partyMessages.Code = dataRows["Code"].ToString();
                            partyMessages.MessageType = dataRows["MessageType"].ToString();
                            partyMessages.Status = dataRows["Status"].ToString();
                            partyMessages.ButtonText = dataRows["ButtonText"].ToString();
                            partyMessages.TypeId = dataRows["TypeId"].ToString();
                            partyMessagesList.Add(partyMessages);
                        }
                        fdata.PartyMessageslist = partyMessagesList;
                        // companyId must parse as an integer here, or Convert.ToInt32 throws and
                        // the catch returns an empty response.
                        dsgetMyCounts = dal.GetPickupAndDropoffCounts(Convert.ToInt32(companyId), UserId);
                        // Each counts row adds one PartysCounts entry, so several rows produce
                        // several entries.
                        foreach (DataRow dataRows in dsgetMyCounts.Tables["table"].Rows)
                        {
                            PartysCounts Pcounts = new PartysCounts();
                            // Each figure is formatted as "count(size)". For example, 3 drop-offs
                            // totalling 8 riders give "3(8)".
                            Pcounts.MyDropOff = dataRows["mydropoffcounts"].ToString() + "(" + dataRows["mydropoffsize"].ToString() + ")";
                            Pcounts.MyPickUp = dataRows["mypickupcounts"].ToString() + "(" + dataRows["mypickupfsize"].ToString() + ")";
                            Pcounts.Gmap = dataRows["mygmapcounts"].ToString() + "(" + dataRows["mygmapsize"].ToString() + ")";
                            partiescountslist.Add(Pcounts);
                        }

                        fdata.PickupAndDropoffCounts = partiescountslist;
                        // Uses the row count and the sum of Size across all pickup rows. For
                        // example, 3 rows with sizes 2, 4 and 1 give "3(7)".
                        fdata.PartyAllcounts = total.ToString()+ "(" + RiderPassengerSizeSum + ")";
                        partiesresponse.data = fdata;
                    }
                }
                else
                {
                    // Reached when the pickup table is empty; the code and text are fixed here
                    // rather than read from a status table.
                    partiesresponse.ResposeCode = "117";
                    partiesresponse.Description = "No records found";

                    FinalData fdata = new FinalData();
                    List<PartyMessages> partyMessagesList = new List<PartyMessages>();
                    // The messages and counts are still loaded, so the client gets buttons and
                    // personal counts even with no pickups.
                    dsPartyMessages = dal.GetPartyMessages(companyId.ToString(), "123456", "0", "BUTTON");
                    foreach (DataRow dataRows in dsPartyMessages.Tables["table"].Rows)
                    {
                        PartyMessages partyMessages = new PartyMessages();
                        partyMessages.ButtonMessageId = dataRows["ButtonMessageId_Pk"].ToString();
                        partyMessages.Message = dataRows["Message"].ToString();
                        partyMessages.Code = dataRows["Code"].ToString();
                        partyMessages.MessageType = dataRows["MessageType"].ToString();
                        partyMessages.Status = dataRows["Status"].ToString();
                        partyMessages.ButtonText = dataRows["ButtonText"].ToString();
                        partyMessages.TypeId = dataRows["TypeId"].ToString();
                        partyMessagesList.Add(partyMessages);
                    }
                    fdata.PartyMessageslist = partyMessagesList;
                    // Same integer conversion of companyId as on the found path; a failure here
                    // also empties the response.
                    dsgetMyCounts = dal.GetPickupAndDropoffCounts(Convert.ToInt32(companyId), UserId);
                    foreach (DataRow dataRows in dsgetMyCounts.Tables["table"].Rows)
                    {
                        PartysCounts Pcounts = new PartysCounts();
                        Pcounts.MyDropOff = dataRows["mydropoffcounts"].ToString() + "(" + dataRows["mydropoffsize"].ToString() + ")";
                        Pcounts.MyPickUp = dataRows["mypickupcounts"].ToString() + "(" + dataRows["mypickupfsize"].ToString() + ")";
                        Pcounts.Gmap = dataRows["mygmapcounts"].ToString() + "(" + dataRows["mygmapsize"].ToString() + ")";
                        partiescountslist.Add(Pcounts);
                    }

                    fdata.PickupAndDropoffCounts = partiescountslist;
                    // With no rows, total is 0 and the size sum is still empty, so this produces
                    // "0(0)".
                    fdata.PartyAllcounts = total.ToString()+ "(" + (RiderPassengerSizeSum.ToString() == ""?"0": RiderPassengerSizeSum) + ")";
                    partiesresponse.data = fdata;
                }
            }
            catch (Exception ex)
            {
                // The exception is logged together with the method name and the class's ToString
                // text.
                ExceptionBAL.Exception(ex, methodName, descriptionCallingMethod);
                xmlData = Helper.ErrorXml(ex.Message, descriptionCallingMethod);
                // Replacing the object discards any ResposeCode and Description already set, for
                // example when a row fails to map after the status was read.
                partiesresponse = new PartiesResults();
            }
            // If an exception is caught, the response is returned empty, with no code or data.
            return partiesresponse;
        }

    }
}

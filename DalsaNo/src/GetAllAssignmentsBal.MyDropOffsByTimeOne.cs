/*
 * Builds one driver's drop-off view from the pickup rows that dal.GetAllPickups returns for a
 * company. The rows are filtered to the driver and grouped by ReserveTime. Each row becomes a
 * Parties object, with icons loaded per row through dal.GetPartyIconList. The parties are then
 * regrouped by reserve time and route into LocationsFroms entries with count(headcount) headers.
 * Button messages and pickup, drop-off and map counts are added from further DAL calls, and
 * everything is wrapped in a PartiesResults whose ResposeCode comes from the second result table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.Configuration;
using ShuttleQEntities;
using ShuttleQDAL;

namespace DalsaNo
{
    public partial class GetAllAssignmentsBal
    {
        /// <summary>
        /// Builds one driver's drop-off list. Every exit path returns a PartiesResults. When no
        /// rows match, ResposeCode is "117" and only the counts are filled. An exception is logged
        /// and an empty result is returned.
        /// </summary>
        public PartiesResults GetMyDropOffsByTimeOne(string companyId, string driverId, string deviceType,string setting, string key)
        {

            // The method name and pagename are only used in the catch block, where they are handed
            // to ExceptionBAL.Exception and Helper.ErrorXml.
            string procedurename = System.Reflection.MethodBase.GetCurrentMethod().Name.Trim();
            string pagename = this.ToString();
            string strresult = this.ToString();
            string xmlString = string.Empty;
            // partiescounts and Allsizecounts start at 0 and empty, so both "117" branches can
            // still build a "0(0)" total when no driver rows are counted.
            int partiescounts = 0, totalcounts = 0;
            string Allsizecounts = string.Empty;
            // cnt stays 0, so the response code and description are always read from the first row
            // of Table1.
            int cnt = 0;
            string resourcelocalName = string.Empty;
            DataSet dsPickups = new DataSet();
            DataSet counds = new DataSet();
            List<PartysCounts> _pc = new List<PartysCounts>();
            PartiesResults pr = new PartiesResults();
            try
            {
                // The returned DataSet is expected to hold the party rows in Tables[0] and a
                // respcode/description row in a table named Table1.
                dsPickups = dal.GetAllPickups(companyId,key);
                if (dsPickups.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = new DataTable();
                    DataSet ds = new DataSet();
                    dt = dsPickups.Tables[0];
                    // Groups the driver's rows by ReserveTime; LINQ GroupBy keeps groups in order
                    // of each time's first appearance in the table, and rows inside a group are
                    // sorted by PartyId_Pk. A driverId that is not numeric makes Convert.ToInt32
                    // throw, which lands in the catch block and returns an empty result.
                    List<IOrderedEnumerable<DataRow>> res = (from R in dt.AsEnumerable() where R.Field<int>("DriverId_Fk") == Convert.ToInt32(driverId) group R by new { ReserveTime = R["ReserveTime"] } into g select g.OrderBy(r => r["PartyId_Pk"])).ToList();

                    // The driver's row count and total Size feed the PartyAllcounts text at the
                    // end. Sum over no rows gives 0, so Allsizecounts becomes "0" rather than
                    // empty once this line runs.
                    partiescounts = dt.AsEnumerable().Where(x => x.Field<int>("DriverId_Fk") == Convert.ToInt32(driverId)).Count();
                    Allsizecounts = dt.AsEnumerable().Where(x => x.Field<int>("DriverId_Fk") == Convert.ToInt32(driverId)).Sum(k => k.Field<int>("Size")).ToString();
                    // res is empty when the pickup table has rows but none belong to this driver;
                    // that case takes the "117" branch below.
                    if (res.Count > 0)
                    {

                        // Only a respcode of "1" fills pr.data. Any other code returns just this
                        // code and description, with no data object.
                        string resposecode = dsPickups.Tables["Table1"].Rows[cnt]["respcode"].ToString();
                        string description = dsPickups.Tables["Table1"].Rows[cnt]["description"].ToString();

                        #region Response Success
                        pr.ResposeCode = resposecode;
                        pr.Description = description;
                        // These are the distinct (ReserveTime, LocFromTo) pairs for the driver.
                        // Anonymous types compare by value, so Distinct collapses repeated pairs,
                        // and each pair becomes one LocationsFroms entry further down.
                        var databaselocations = (from dataRow in dsPickups.Tables[0].AsEnumerable().Where(j => j.Field<int>("DriverId_Fk") == Convert.ToInt32(driverId))
                                                 select new { Time = dataRow.Field<string>("ReserveTime"), Name = dataRow.Field<string>("LocFromTo") }).Distinct().ToList();


                        if (resposecode == "1")
                        {
                            List<Parties> _plist = new List<Parties>();
                            FinalData _pfndata = new FinalData();
                            List<PartyMessages> _pml = new List<PartyMessages>();
                            // Each itemRow is one ReserveTime group, so sizetotal and res1 below
                            // are the total Size and the row count for that time slot.
                            foreach (var itemRow in res)
                            {
                                int sizetotal = itemRow.AsEnumerable().Sum(r => r.Field<int>("Size"));
                                int res1 = itemRow.AsEnumerable().Count();

                                
                                foreach (DataRow dataRow in itemRow.AsEnumerable())
                                {
                                    // Parsing Booking_Date here means a row with a date that
                                    // cannot be parsed throws, and the whole call falls into the
                                    // catch block.
                                    DateTime time = Convert.ToDateTime(dataRow["Booking_Date"].ToString());
                                    Parties _partiesdata = new Parties();
                                    List<IconList> _icl = new List<IconList>();
                                    _partiesdata.Booking_Date = dataRow["Booking_Date"].ToString();
                                    _partiesdata.FirstName = dataRow["FirstName"].ToString();
                                    _partiesdata.LastName = dataRow["LastName"].ToString();
                                    _partiesdata.PartyInfo = dataRow["PartyInfo"].ToString();
                                    _partiesdata.Code = dataRow["Code"].ToString();
                                    _partiesdata.DriverName = dataRow["DriverName"].ToString();
                                    // Builds the slot label "ReserveTime count(sizeTotal)". For
                                    // example, two rows at "10:00 AM" with sizes 3 and 2 give
                                    // "10:00 AM 2(5)". The label-hiding logic further down
                                    // compares these labels.
                                    _partiesdata.Counts = dataRow["ReserveTime"].ToString() + " " + res1.ToString() + "(" + sizetotal.ToString() + ")";
                                    _partiesdata.CommonKeyDriver = dataRow["LocFromTo"].ToString();
                                    _partiesdata.CommonKeyTime = dataRow["DriverName"].ToString();
                                    _partiesdata.LOC = dataRow["LOC"].ToString();
                                    _partiesdata.PhoneNumber = dataRow["PhoneNumber"].ToString();
                                    _partiesdata.PartyType = dataRow["PartyType"].ToString();
                                    _partiesdata.LocTo = dataRow["LocTo"].ToString();
                                    _partiesdata.LocFrom = dataRow["LocFrom"].ToString();
                                    _partiesdata.LocFromTo = dataRow["LocFromTo"].ToString();
                                    _partiesdata.FromLocationAddress = dataRow["FromLocationAddress"].ToString();
                                    _partiesdata.ToLocationAddress = dataRow["ToLocationAddress"].ToString();
                                    _partiesdata.ReserveTime = dataRow["ReserveTime"].ToString();
                                    _partiesdata.TripCharge = Convert.ToDouble(dataRow["TripCharge"]);
                                    _partiesdata.Tax = Convert.ToDouble(dataRow["Tax"]);
                                    _partiesdata.ServiceFee = Convert.ToDouble(dataRow["ServiceFee"]);
                                    _partiesdata.Gratuiaty = Convert.ToDouble(dataRow["Gratuiaty"]);
                                    _partiesdata.AddlGratuiaty = Convert.ToDouble(dataRow["AddlGratuiaty"]);
                                    _partiesdata.TotalCharge = Convert.ToDouble(dataRow["TotalCharge"]);
                                    // Example: TotalCharge 50 and AddlGratuiaty 5 give 45.
                                    _partiesdata.TotalChargeWithOutAddlGratuity = (Convert.ToDouble(dataRow["TotalCharge"])- Convert.ToDouble(dataRow["AddlGratuiaty"]));
                                    _partiesdata.Status = Convert.ToInt32(dataRow["Status"].ToString());
                                    _partiesdata.Direction = dataRow["Direction"].ToString();

                                    // An empty Wait, including DBNull, whose ToString is empty, is
                                    // treated as 0 here and in the two calls that follow, so all
                                    // three see the same value.
                                    _partiesdata.Wait = Convert.ToInt32(dataRow["Wait"].ToString() == "" ? "0" : dataRow["Wait"].ToString());
                                    // QuotedWait gets the same empty-to-0 rule. PartyTypeId_Fk and
                                    // TimeWarn are converted directly and must hold convertible
                                    // values.
                                    _partiesdata.WaitingColor = Getwaitingcolor(Convert.ToInt32(dataRow["Wait"].ToString() == "" ? "0" : dataRow["Wait"].ToString()), Convert.ToInt32(dataRow["PartyTypeId_Fk"]), Convert.ToInt32(dataRow["QuotedWait"].ToString() == "" ? "0" : dataRow["QuotedWait"].ToString()), Convert.ToInt32(dataRow["TimeWarn"]));
                                    _partiesdata.WaitHours = GetMintsToHours(dataRow["Wait"].ToString() == "" ? "0" : dataRow["Wait"].ToString());
                                    _partiesdata.DriverId = Convert.ToInt32(dataRow["DriverId_Fk"]);
                                    _partiesdata.DriverStatus = Convert.ToInt32(dataRow["DriverStatus"].ToString() == "" ? "0" : dataRow["DriverStatus"].ToString());
                                    _partiesdata.PartyId = Convert.ToInt32(dataRow["PartyId_Pk"]);

                                    _partiesdata.PaymentOption = Convert.ToInt32(dataRow["PaymentOption"]);
                                    _partiesdata.PartyTypeId = Convert.ToInt32(dataRow["PartyTypeId_Fk"]);
                                    _partiesdata.Size = Convert.ToInt32(dataRow["Size"]);
                                    _partiesdata.ChildCount = Convert.ToInt32(dataRow["ChildCount"]);
                                    _partiesdata.AdultCount = Convert.ToInt32(dataRow["AdultCount"]);
                                    _partiesdata.DriverPhone = dataRow["DriverPhone"].ToString();
                                    _partiesdata.Res_Hours = dataRow["Res_Hours"].ToString();
                                    _partiesdata.Res_Minutes = dataRow["Res_Minutes"].ToString();
                                    _partiesdata.SMSProvider = dataRow["SMSProvider"].ToString();
                                    _partiesdata.PaymentName = dataRow["Name"].ToString();
                                    _partiesdata.RoomNumber = dataRow["RoomNumber"].ToString();
                                    _partiesdata.Notes = dataRow["Notes"].ToString();
                                    _partiesdata.ExternalNotes = dataRow["ExternalNotes"].ToString();
                                    _partiesdata.AlternatePhone = dataRow["AlternatePhone"].ToString();
                                    _partiesdata.PickedupTime = dataRow["PickedupTime"].ToString();
                                    _partiesdata.Reserve_day_format = dataRow["Reserve_day_format"].ToString();
                                    // The literal "No FlightNumber" is mapped to an empty string
                                    // so that the URL check below treats it as having no flight.
                                    _partiesdata.FlightNUmber = dataRow["FlightNUmber"].ToString() == "No FlightNumber" ? "" : dataRow["FlightNUmber"].ToString();
                                    _partiesdata.Email = dataRow["Email"].ToString();
                                    _partiesdata.navurl = dataRow["navurl"].ToString();
                                    _partiesdata.navurl2 = dataRow["navurl2"].ToString();
                                    _partiesdata.FlightNumberDeparture = dataRow["FlightNumberDeparture"].ToString() == "No FlightNumber" ? "" : dataRow["FlightNumberDeparture"].ToString();
                                    if (_partiesdata.FlightNUmber != "")
                                    {
                                        // The tracking link is FlightTrackingUrl + navurl + "/" +
                                        // flight number + "?year=yyyy&month=MM&date=dd", with the
                                        // date parts taken from Booking_Date.
                                        _partiesdata.PickupAirlineUrl = FlightTrackingUrl + _partiesdata.navurl + "/" + _partiesdata.FlightNUmber + "?year=" + Convert.ToDateTime(_partiesdata.Booking_Date).ToString("yyyy") + "&" + "month=" + Convert.ToDateTime(_partiesdata.Booking_Date).ToString("MM") + "&" + "date=" + Convert.ToDateTime(_partiesdata.Booking_Date).ToString("dd");
                                    }
                                    else
                                    {
                                        _partiesdata.PickupAirlineUrl = "";
                                    }
                                    if (_partiesdata.FlightNumberDeparture != "")
                                    {
                                        // Same pattern as the pickup link, but using navurl2 and
                                        // the departure flight number.
                                        _partiesdata.DropoffAirlineUrl = FlightTrackingUrl + _partiesdata.navurl2 + "/" + _partiesdata.FlightNumberDeparture + "?year=" + Convert.ToDateTime(_partiesdata.Booking_Date).ToString("yyyy") + "&" + "month=" + Convert.ToDateTime(_partiesdata.Booking_Date).ToString("MM") + "&" + "date=" + Convert.ToDateTime(_partiesdata.Booking_Date).ToString("dd");
                                    }
                                    else
                                    {
                                        _partiesdata.DropoffAirlineUrl = "";
                                    }
                                    _partiesdata.FromLocLat = dataRow["FromLocLat"].ToString();
                                    _partiesdata.FromLocLong = dataRow["FromLocLong"].ToString();
                                    _partiesdata.ToLocLat = dataRow["ToLocLat"].ToString();
                                    _partiesdata.ToLocLong = dataRow["ToLocLong"].ToString();
                                    _partiesdata.ToLocName = dataRow["ToLocName"].ToString();
                                    _partiesdata.FromLocName = dataRow["FromLocName"].ToString();
                                    _partiesdata.FromLocPhone = dataRow["FromLocPhone"].ToString();
                                    _partiesdata.ToLocPhone = dataRow["ToLocPhone"].ToString();
                                    _partiesdata.FromLocUrl = dataRow["FromLocUrl"].ToString();
                                    _partiesdata.ToLocUrl = dataRow["ToLocUrl"].ToString();
                                    _partiesdata.FromPickupNote = dataRow["FromPickupNote"].ToString();
                                    _partiesdata.FromDropOffNote = dataRow["FromDropOffNote"].ToString();
                                    _partiesdata.ToPickupNote = dataRow["ToPickupNote"].ToString();
                                    _partiesdata.ToDropOffNote = dataRow["ToDropOffNote"].ToString();
                                    _partiesdata.CreatedBy = dataRow["CreatedBy"].ToString(); ;

                                    _partiesdata.VIP = dataRow["VIP"].ToString();
                                    _partiesdata.WheelChair = dataRow["WheelChair"].ToString();
                                    _partiesdata.BabySeat = dataRow["BabySeat"].ToString();
                                    _partiesdata.Pet = dataRow["Pet"].ToString();
                                    // ParkingType is true whenever the column has any text, and
                                    // ParkingTypeName keeps that text.
                                    _partiesdata.ParkingType = Convert.ToBoolean(dataRow["ParkingType"].ToString() == "" ? 0 : 1);
                                    _partiesdata.ParkingTypeName = dataRow["ParkingType"].ToString();
                                    // The icon base path comes from appSettings, and the icons are
                                    // loaded with one DAL call per party row.
                                    string iconpathurl = WebConfigurationManager.AppSettings["IconListPath"];
                                    DataSet iconist = dal.GetPartyIconList(Convert.ToInt32(dataRow["PartyId_Pk"]));
                                    if (iconist.Tables[0].Rows.Count > 0)
                                    {
                                        foreach (DataRow _iconlist in iconist.Tables[0].Rows)
                                        {
                                            IconList _ic = new IconList();
                                            _ic.IconList_PK = Convert.ToInt32(_iconlist["IconList_PK"].ToString());
                                            _ic.IconName = _iconlist["Name"].ToString();
                                            _ic.Image = iconpathurl + _iconlist["Image"].ToString();
                                            _icl.Add(_ic);
                                            // IconList is assigned only when the party has icon
                                            // rows; otherwise the property is left as the Parties
                                            // object sets it.
                                            _partiesdata.IconList = _icl;
                                        }
                                    }
                                    _partiesdata.PartySMS = Convert.ToBoolean(dataRow["PartySMS"]);
                                    // _plist grows across every ReserveTime group, so the location
                                    // rebuild below sees all rows processed so far, not just the
                                    // current group.
                                    _plist.Add(_partiesdata);

                                    // The whole LocationsFroms list is rebuilt after each row is
                                    // added, and _pfndata.LocFromTo is replaced each time. Only
                                    // the rebuild after the last row, when _plist holds every
                                    // driver row, is what the caller receives.
                                    List<Parties> filterParties = new List<Parties>();
                                    List<LocationsFroms> _dn = new List<LocationsFroms>();
                                    string alertmessage = string.Empty;

                                    // Before the last row is processed, a pair whose parties are
                                    // not yet in _plist gets an empty filter. Its entry is then
                                    // added with only the raw ReservedTime and LocFromTo set.
                                    foreach (var locationsFroms in databaselocations)
                                    {
                                        LocationsFroms _datalocation = new LocationsFroms();
                                        _datalocation.ReservedTime = locationsFroms.Time;
                                        _datalocation.LocFromTo = locationsFroms.Name;
                                        // The filter runs with ToList before
                                        // _datalocation.LocFromTo is overwritten with the header
                                        // text below, so it still matches on the raw route value.
                                        filterParties = _plist.Where(j => j.ReserveTime == _datalocation.ReservedTime && j.LocFromTo == _datalocation.LocFromTo).ToList();
                                        // totalcounts is overwritten for each location, so it ends
                                        // up holding the count of the last one.
                                        totalcounts = filterParties.Count();
                                        int countss = filterParties.Count;
                                        foreach (Parties parties in filterParties)
                                        {

                                            List<Parties> lists = filterParties;
                                            _datalocation.PartiesList = lists;
                                            // The header counts heads as AdultCount plus
                                            // ChildCount, not Size. For example, route "A-B" with
                                            // parties of 2+1 and 1+0 gives "A-B 2(4)".
                                            _datalocation.LocFromTo = lists.First().LocFromTo + " " + lists.Count() + "(" + lists.Sum(jj => jj.AdultCount + jj.ChildCount) + ")";
                                            _datalocation.LocFromToheader = lists.First().LocFromTo + " " + lists.Count() + "(" + lists.Sum(jj => jj.AdultCount+jj.ChildCount) + ")";
                                            // ReservedCount is reassigned on every pass, so the
                                            // value from the last party in filterParties is the
                                            // one kept.
                                            _datalocation.ReservedCount = parties.Counts;

                                            // alertmessage starts empty for each row's rebuild, so
                                            // on a first pass the else branch decides the label.
                                            if (countss > 1 && alertmessage != "")
                                            {
                                                resourcelocalName = parties.Counts;
                                                countss =1;
                                                _datalocation.ReservedCount =parties.Counts;
                                                alertmessage = parties.LocFromTo;
                                            }
                                            else
                                            {
                                                // A slot label is shown when it differs from the
                                                // last label stored in resourcelocalName, which
                                                // lives across all locations and rows. Setting
                                                // countss to 3 keeps the label for the rest of this
                                                // location. If a location repeats the previous label
                                                // and its party count is not 3, ReservedCount is
                                                // blanked, so the same slot label is not shown twice
                                                // in a row.
                                                if (resourcelocalName != parties.Counts || countss==3)
                                                {
                                                    resourcelocalName = parties.Counts;
                                                    countss = 3;
                                                    _datalocation.ReservedCount = parties.Counts;
                                                }
                                                else
                                                {
                                                    _datalocation.ReservedCount = "";
                                                }
                                            }
                                        }
                                        _dn.Add(_datalocation);

                                    }
                                    _pfndata.LocFromTo = _dn;


                                }


                            }
                            // Button messages are fetched once, after all rows. Only companyId
                            // varies; the other arguments are fixed values.
                            DataSet _msgdata = new DataSet();
                            _msgdata = dal.GetPartyMessages(companyId.ToString(), "123456", "0", "BUTTON");
                            foreach (DataRow _msgs in _msgdata.Tables["table"].Rows)
                            {
                                PartyMessages _pm = new PartyMessages();
                                _pm.ButtonMessageId = _msgs["ButtonMessageId_Pk"].ToString();
                                _pm.Message = _msgs["Message"].ToString();
                                _pm.Code = _msgs["Code"].ToString();
                                _pm.MessageType = _msgs["MessageType"].ToString();
                                _pm.Status = _msgs["Status"].ToString();
                                _pm.ButtonText = _msgs["ButtonText"].ToString();
                                _pm.TypeId = _msgs["TypeId"].ToString();
                                _pml.Add(_pm);
                            }
                            _pfndata.PartyMessageslist = _pml;
                            // Each counts row becomes "count(size)" strings for drop-offs, pickups
                            // and map entries. For example, 3 drop-offs totaling 7 people give
                            // "3(7)".
                            counds = dal.GetPickupAndDropoffCounts(Convert.ToInt32(companyId), driverId);
                            foreach (DataRow _msgs in counds.Tables["table"].Rows)
                            {
                                PartysCounts pm = new PartysCounts();

                                pm.MyDropOff = _msgs["mydropoffcounts"].ToString() + "(" + _msgs["mydropoffsize"].ToString() + ")";
                                pm.MyPickUp = _msgs["mypickupcounts"].ToString() + "(" + _msgs["mypickupfsize"].ToString() + ")";

                                pm.Gmap = _msgs["mygmapcounts"].ToString() + "(" + _msgs["mygmapsize"].ToString() + ")";

                                _pc.Add(pm);
                            }

                            _pfndata.PickupAndDropoffCounts = _pc;
                            // Example: 4 driver rows with total Size 9 give "4(9)". The empty
                            // check only matters when Allsizecounts was never set.
                            _pfndata.PartyAllcounts = partiescounts.ToString() + "(" + (Allsizecounts.ToString() == "" ? "0" : Allsizecounts.ToString()) + ")";
                            pr.data = _pfndata;

                            #endregion
                        }

                    }
                    else
                    {
                        // The driver has no rows in a non-empty pickup table. The counts are still
                        // fetched so the client can show totals; PartyAllcounts comes out as
                        // "0(0)" because the sum over no rows is 0.
                        pr.ResposeCode = "117";
                        pr.Description = "No Drop off's for you!";
                        List<Parties> _plist1 = new List<Parties>();
                        FinalData _pfndata1 = new FinalData();
                        counds = dal.GetPickupAndDropoffCounts(Convert.ToInt32(companyId), driverId);
                        foreach (DataRow _msgs in counds.Tables["table"].Rows)
                        {
                            PartysCounts pm = new PartysCounts();

                            pm.MyDropOff = _msgs["mydropoffcounts"].ToString() + "(" + _msgs["mydropoffsize"].ToString() + ")";
                            pm.MyPickUp = _msgs["mypickupcounts"].ToString() + "(" + _msgs["mypickupfsize"].ToString() + ")";
                            pm.Gmap = _msgs["mygmapcounts"].ToString() + "(" + _msgs["mygmapsize"].ToString() + ")";
                            _pc.Add(pm);
                        }
                        _pfndata1.PickupAndDropoffCounts = _pc;
                        _pfndata1.PartyAllcounts = partiescounts.ToString() + "(" + (Allsizecounts.ToString() == "" ? "0" : Allsizecounts.ToString()) + ")";
                        pr.data = _pfndata1;
                    }

                }
                else
                {
                    // The pickup table is empty, so Allsizecounts is still empty and the ternary
                    // turns the total into "0(0)".
                    pr.ResposeCode = "117";
                    pr.Description = "No Drop off's for you!";
                    List<Parties> _plist1 = new List<Parties>();
                    FinalData _pfndata1 = new FinalData();
                    counds = dal.GetPickupAndDropoffCounts(Convert.ToInt32(companyId), driverId);
                    foreach (DataRow _msgs in counds.Tables["table"].Rows)
                    {
                        PartysCounts pm = new PartysCounts();

                        pm.MyDropOff = _msgs["mydropoffcounts"].ToString() + "(" + _msgs["mydropoffsize"].ToString() + ")";
                        pm.MyPickUp = _msgs["mypickupcounts"].ToString() + "(" + _msgs["mypickupfsize"].ToString() + ")";
                        pm.Gmap = _msgs["mygmapcounts"].ToString() + "(" + _msgs["mygmapsize"].ToString() + ")";


                        _pc.Add(pm);
                    }

                    _pfndata1.PickupAndDropoffCounts = _pc;
                    _pfndata1.PartyAllcounts = partiescounts.ToString() + "(" + (Allsizecounts.ToString() == "" ? "0" : Allsizecounts.ToString()) + ")";
                    pr.data = _pfndata1;

                }
            }
            catch (Exception err)
            {

                ExceptionBAL.Exception(err, procedurename, pagename);
                // Replacing pr discards any fields set before the failure, such as a ResposeCode
                // already copied from Table1.
                pr = new PartiesResults();
                // xmlString is built but never returned. The caller sees an empty pr, with no
                // ResposeCode.
                xmlString = Helper.ErrorXml(err.Message, pagename);
            }
            // Every path, including the catch, reaches this single return.
            return pr;

        }

    }
}

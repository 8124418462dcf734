/*
 * Serves three driver and desk operations of GetAllAssignmentsBal by calling the data-access
 * objects dal and Userdal and turning the DataSets they return into response models. ChangePending
 * moves a batch of parties to a pending status unless any of them has Status 5. It then reloads
 * the driver's pickup and dropoff counts and records a driver-history entry. ReservationList and
 * AllAssignmentsDashboard each load rows for the given id, read the company row's GMapSetting,
 * sort the rows by Booking_Date and map each row to a model, building flight-tracking links from
 * FlightTrackingUrl. AllAssignmentsDashboard also sets the instance's permission fields from the
 * user's rule rows and filters the rows through a DataView before mapping. Each method catches
 * exceptions from its try block, logs them through ExceptionBAL and returns a result instead of
 * rethrowing.
 */
using System;
using Bandwidth.Standard;
using ShuttleQDAL;
using ShuttleQEntities;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using Twilio.Rest.Conversations.V1.Conversation;
using System.Net.Security;
using System.Net.Mail;
using Twilio.TwiML.Voice;

namespace DalsaNo
{
    public partial class GetAllAssignmentsBal
    {

        #region ChangePending
        /// <summary>
        /// Returns a PartyStatusResult whose ResposeCode and Description come from the first row of
        /// the status-update result, or code 113 when the guard fails. The steps run in a fixed
        /// order: update, then counts, then history. A failure partway leaves the earlier steps
        /// done and returns the model as filled so far, so a caller can see the update's code even
        /// when the counts or the history entry were not completed.
        /// </summary>
        public PartyStatusResult ChangePending(List<Parties> item, string companyId, string driverId, string userName, string longitude, string latitude, string deviceType, string key, string deviceToken)
        {
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name.Trim();
            string classname = this.ToString();
            string exceptionclass = this.ToString();
            string errorXml = string.Empty;
            DataSet ds111 = new DataSet();
            DataSet dv = new DataSet();
            // Collects one PartysCounts per row of the counts table; it becomes
            // PickupAndDropoffCounts only on the update path.
            List<PartysCounts> modelpc = new List<PartysCounts>();
            int index = 0;
            PartyStatusResult model = new PartyStatusResult();
            try
            {
                // The string KeyValues returns for the PartyId_Pk key and these items is passed to
                // the update and, twice, to the history entry.
                string partyid = KeyValues("PartyId_Pk", item);
                // The guard covers the whole batch: a single item with Status 5 blocks the update
                // for every item, so no partial batch is written. An empty list passes the guard,
                // because Any on an empty list is false.
                if (!item.Any(p => p.Status == 5))
                {
                    ds111 = dal.UpdatePartyStatus(key, driverId, "PENDING", partyid, userName, "59");
                    // Only the first row of the table named Table is read; if the update returns
                    // no rows, the indexing throws and the catch returns the model with no code
                    // set.
                    string respCode = ds111.Tables["Table"].Rows[index]["respcode"].ToString();
                    string desp = ds111.Tables["Table"].Rows[index]["description"].ToString();
                    model.ResposeCode = respCode;
                    model.Description = desp;
                    // Counts are fetched after the update. companyId must parse as an integer or
                    // Convert throws into the catch, after the status change has already been
                    // made.
                    dv = dal.GetPickupAndDropoffCounts(Convert.ToInt32(companyId), driverId);
                    foreach (DataRow row in dv.Tables["table"].Rows)
                    {
                        PartysCounts mdel = new PartysCounts();

                        // Each field pairs a count with its size in parentheses: a count of 3 and
                        // a size of 7 give "3(7)". A null column prints as an empty string, so
                        // both null gives "()".
                        mdel.MyDropOff = row["mydropoffcounts"].ToString() + "(" + row["mydropoffsize"].ToString() + ")";
                        mdel.MyPickUp = row["mypickupcounts"].ToString() + "(" + row["mypickupfsize"].ToString() + ")";
                        mdel.Gmap = row["mygmapcounts"].ToString() + "(" + row["mygmapsize"].ToString() + ")";
                        modelpc.Add(mdel);
                    }
                    model.PickupAndDropoffCounts = modelpc;
                    // History is written last with the literal "Pending", so it is skipped if any
                    // earlier step throws; driverId must also parse as an integer here.
                    CreateDriverHistory(Convert.ToInt32(driverId), "Pending", partyid, Convert.ToInt32(companyId), key, partyid, longitude, latitude, deviceToken);
                }
                else
                {
                    // The 113 path leaves PickupAndDropoffCounts unset and writes no history
                    // entry.
                    model.ResposeCode = "113";
                    model.Description = "Some of the parties have already picked up";
                }
                return model;
            }
            catch (Exception ex)
            {
                // Logging happens before the return; the model may already hold the update's code
                // and description from the try block.
                ExceptionBAL.Exception(ex, methodName, classname);
                errorXml = Helper.ErrorXml(ex.Message, classname);
                return model;
            }
        }
        #endregion

        #region ReservationList
        /// <summary>
        /// Returns a ReservationResult for the rows dal.ReservationList yields for id, fromDate and
        /// toDate, sorted by Booking_Date. The result is code "1" with data when rows exist and
        /// "117" when there are none. On any exception the method returns a fresh
        /// ReservationResult, so one row that fails to convert empties the whole response.
        /// </summary>
        public ReservationResult ReservationList(int id, string fromDate, string toDate, string deviceType, string key)
        {
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name.Trim();
            string classname = this.ToString();
            string exceptionclass = this.ToString();
            string errorXml = string.Empty, query1 = string.Empty, query2 = string.Empty;
            DataSet ds11 = new DataSet();
            DataSet ds12 = new DataSet();
            DataSet ds13 = new DataSet();
            DataSet ds111 = new DataSet();
            List<Reservation> model11 = new List<Reservation>();
            int index = 0;


            ReservationResult model = new ReservationResult();

            try
            {
                ds11 = dal.ReservationList(id, fromDate, toDate);
                // resposecode is fixed to "1", so this branch is always entered.
                string resposecode = "1";
                if (resposecode == "1")
                {
                    if (ds11.Tables[0].Rows.Count > 0)
                    {

                        // The company row is read before mapping. An empty company table makes
                        // Rows[0] throw, which sends the call to the catch and its empty result
                        // even when reservations exist.
                        DataSet dscompany = dal.GetCompanymaster(id);
                        DataTable companyTable = new DataTable();
                        companyTable = dscompany.Tables[0];
                        var gmapsetting = companyTable.Rows[0]["GMapSetting"];


                        // The default view is copied into ds12 with ToTable. Unlike the dashboard,
                        // this method sets no RowFilter, so every loaded row is kept.
                        DataView x = ds11.Tables[0].DefaultView;
                        if (x != null)
                        {
                            ds12.Tables.Add(x.ToTable());
                        }

                        if (x != null && ds12.Tables[0].Rows.Count > 0)
                        {

                            DataTable orderTable = new DataTable();
                            orderTable = ds12.Tables[0];
                            // Sorting compares the boxed column values, so the order follows the
                            // column's data type: a date column sorts chronologically, while a
                            // text column would sort as text.
                            var rows = (from r in orderTable.AsEnumerable()
                                        orderby r["Booking_Date"]
                                        select r).ToList();

                            if (rows.Count > 0)
                            {
                                // The success fields are set before mapping. If a row later
                                // throws, the catch replaces the whole model, so a partial list
                                // never reaches the caller.
                                string finalresposecode = "1";
                                model.ResposeCode = finalresposecode;
                                model.Description = "Sucess";
                                if (finalresposecode == "1")
                                {
                                    // One sub-result holds the shared model11 list. Assigning
                                    // PartiesList on each pass points at the same list, so after
                                    // the loop it holds every mapped row in sorted order.
                                    ReservationsubResult subModel = new ReservationsubResult();
                                    foreach (DataRow row in rows)
                                    {
                                        Reservation model1 = new Reservation();
                                        model1.Booking_Date = row["Booking_Date"].ToString();
                                        model1.FirstName = row["FirstName"].ToString();
                                        model1.LastName = row["LastName"].ToString();
                                        model1.PartyName = row["PartyName"].ToString();
                                        model1.Code = row["Code"].ToString();
                                        model1.CommonId = row["CommonId"].ToString();
                                        model1.PhoneNumber = row["PhoneNumber"].ToString();
                                        model1.PartyType = row["PartyType"].ToString();
                                        model1.LocTo = row["LocTo"].ToString();
                                        model1.LocFrom = row["LocFrom"].ToString();
                                        model1.LocFromTo = row["LocFromTo"].ToString();
                                        // Numeric columns go through Convert, which throws on
                                        // DBNull or unparsable text and so fails the whole call;
                                        // only Res_Hours and Res_Minutes get a default.
                                        model1.TotalCharge = Convert.ToDouble(row["TotalCharge"]);
                                        model1.Status = Convert.ToInt32(row["Status"].ToString());
                                        model1.DriverId_Fk = Convert.ToInt32(row["DriverId_Fk"]);
                                        model1.PartyId_Pk = Convert.ToInt32(row["PartyId_Pk"]);
                                        model1.PaymentOption = Convert.ToInt32(row["PaymentOption"]);
                                        model1.Size = Convert.ToInt32(row["Size"]);
                                        model1.ChildCount = Convert.ToInt32(row["ChildCount"]);
                                        model1.AdultCount = Convert.ToInt32(row["AdultCount"]);
                                        // An empty or null value becomes 0: DBNull.ToString() is
                                        // empty, so it is replaced by "0" before Convert.ToInt32.
                                        model1.Res_Hours = Convert.ToInt32(row["Res_Hours"].ToString() == "" ? "0" : row["Res_Hours"].ToString());
                                        model1.Res_Minutes = Convert.ToInt32(row["Res_Minutes"].ToString() == "" ? "0" : row["Res_Minutes"].ToString());
                                        model1.Notes = row["Notes"].ToString();

                                        model1.ExternalNotes = row["ExternalNotes"].ToString();
                                        model1.PartyTypeId_Fk = Convert.ToInt32(row["PartyTypeId_Fk"]);
                                        model1.AlternatePhone = row["AlternatePhone"].ToString();
                                        model1.PickedupTime = row["PickedupTime"].ToString();
                                        model1.Reserve_day_format = row["Reserve_day_format"].ToString();
                                        // The text "No FlightNumber" means there is no flight and
                                        // becomes an empty string, which the link step below
                                        // checks.
                                        model1.FlightNUmber = row["FlightNUmber"].ToString() == "No FlightNumber" ? "" : row["FlightNUmber"].ToString();
                                        model1.navurl = row["navurl"].ToString();
                                        model1.navurl2 = row["navurl2"].ToString();
                                        model1.FlightNumberDeparture = row["FlightNumberDeparture"].ToString() == "No FlightNumber" ? "" : row["FlightNumberDeparture"].ToString();
                                        if (model1.FlightNUmber != "")
                                        {
                                            // The link is FlightTrackingUrl, navurl, a slash, the
                                            // flight number, then year, month and day from
                                            // Booking_Date formatted as yyyy, MM and dd. For
                                            // example, flight AB12 with navurl X in month 3 on day
                                            // 7 ends in X/AB12?year=<yyyy>&month=03&date=07.
                                            // Booking_Date is parsed with the current culture, so
                                            // an unparsable date throws.
                                            model1.PickupAirlineUrl = FlightTrackingUrl + model1.navurl + "/" + model1.FlightNUmber + "?year=" + Convert.ToDateTime(model1.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(model1.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(model1.Booking_Date).ToString("dd");

                                        }
                                        else
                                        {
                                            model1.PickupAirlineUrl = "";

                                        }


                                        if (model1.FlightNumberDeparture != "")
                                        {
                                            // The departure link uses navurl2 and
                                            // FlightNumberDeparture but still takes its date parts
                                            // from Booking_Date.
                                            model1.DropoffAirlineUrl = FlightTrackingUrl + model1.navurl2 + "/" + model1.FlightNumberDeparture + "?year=" + Convert.ToDateTime(model1.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(model1.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(model1.Booking_Date).ToString("dd");
                                        }
                                        else
                                        {
                                            model1.DropoffAirlineUrl = "";
                                        }

                                        // Convert.ToBoolean on text accepts only "True" or
                                        // "False", ignoring case and surrounding spaces. A bit
                                        // column prints as one of these, but a null prints empty,
                                        // which throws a FormatException.
                                        model1.VIP = Convert.ToBoolean(row["VIP"].ToString());

                                        model1.WheelChair = Convert.ToBoolean(row["WheelChair"].ToString());
                                        model1.BabySeat = Convert.ToBoolean(row["BabySeat"].ToString());
                                        model1.Pet = Convert.ToBoolean(row["Pet"].ToString());
                                        model1.PartyTypeId_Fk = Convert.ToInt32(row["PartyTypeId_Fk"].ToString());
                                        model1.TransportationType = row["TransportationType"].ToString();
                                        model1.QuotedWait = row["QuotedWait"].ToString();
                                        model1.Activity = row["Activity"].ToString();
                                        model1.PickedupTime = row["PickedupTime"].ToString();
                                        // ParkingType is filled from the ParkingTypeName column
                                        // here, whereas the dashboard reads a column named
                                        // ParkingType.
                                        model1.ParkingType = row["ParkingTypeName"].ToString();
                                        model1.Email = row["Email"].ToString();
                                        model1.Driver = row["Driver"].ToString();
                                        model11.Add(model1);
                                        subModel.PartiesList = model11;
                                    }
                                    model.data = subModel;
                                }
                            }
                        }
                        else
                        {
                            // This 117 covers a copied table with no rows; the outer else below
                            // covers a first query that returned no rows.
                            model.ResposeCode = "117";
                            model.Description = "No assignments found";
                        }
                    }
                    else
                    {
                        model.ResposeCode = "117";
                        model.Description = "No assignments found";
                    }

                }
                return model;
            }
            catch (Exception ex)
            {
                ExceptionBAL.Exception(ex, methodName, classname);
                errorXml = Helper.ErrorXml(ex.Message, classname);
                // The new result drops any success fields set earlier, so an error reaches the
                // caller as a result without the code, description or data this method sets.
                model = new ReservationResult();
                return model;
            }

        }
        #endregion

        #region AllAssignmentsDashboard
        /// <summary>
        /// Builds the desk dashboard for id in four steps. It loads the user's rule rows into the
        /// instance permission fields and loads the desk rows. It then drops the rows hidden by the
        /// company's GMapSetting and maps the rest, sorted by Booking_Date, to DeskParties with a
        /// waiting colour. The result codes match ReservationList: "1", "117", or a fresh
        /// DashboardResult on any exception.
        /// </summary>
        public DashboardResult AllAssignmentsDashboard(int id, string userId, string deviceType, string key)
        {
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name.Trim();
            string classname = this.ToString();
            string exceptionclass = this.ToString();
            string errorXml = string.Empty, query1 = string.Empty, query2 = string.Empty;
            DataSet ds11 = new DataSet();
            DataSet ds12 = new DataSet();
            DataSet ds13 = new DataSet();
            DataSet ds111 = new DataSet();
            List<DeskParties> model11 = new List<DeskParties>();
            int index = 0;


            DashboardResult model = new DashboardResult();

            try
            {
                // userId must parse as an int; otherwise Convert throws before any desk data is
                // loaded.
                ds13 = Userdal.GetUserRuleAccess(Convert.ToInt32(userId));
                if (ds13 != null)
                {
                    // Each rule row sets at most one field, matched by its RuleId_Fk against
                    // UserRules. Nothing resets the fields here, so a field whose rule has no row
                    // keeps the value the instance already held. If a rule has duplicate rows, the
                    // last one wins.
                    foreach (DataRow row in ds13.Tables[0].Rows)
                    {

                        if (Convert.ToInt32(row["RuleId_Fk"]) == (int)UserRules.SeeAssigned)
                        {
                            _seeAssigned = Convert.ToBoolean(row["Access"]);
                        }
                        else if (Convert.ToInt32(row["RuleId_Fk"]) == (int)UserRules.SeeUnassigned)
                        {
                            _seeUnassigned = Convert.ToBoolean(row["Access"]);
                        }
                        else if (Convert.ToInt32(row["RuleId_Fk"]) == (int)UserRules.SeeOthers)
                        {
                            _seeOthers = Convert.ToBoolean(row["Access"]);
                        }

                        else if (Convert.ToInt32(row["RuleId_Fk"]) == (int)UserRules.IsDirectDropOff)
                        {
                            _isDirectDropOff = Convert.ToBoolean(row["Access"]);
                        }
                        else if (Convert.ToInt32(row["RuleId_Fk"]) == (int)UserRules.Remove)
                        {
                            _remove = Convert.ToBoolean(row["Access"]);
                        }
                        else if (Convert.ToInt32(row["RuleId_Fk"]) == (int)UserRules.Edit)
                        {
                            _edit = Convert.ToBoolean(row["Access"]);
                        }

                    }


                }
                // The desk query takes only id; the rule fields set above are not among its
                // arguments.
                ds11 = dal.AllDashBoardDesk(id);
                string resposecode = "1";
                if (resposecode == "1")
                {
                    if (ds11.Tables[0].Rows.Count > 0)
                    {

                        DataSet dscompany = dal.GetCompanymaster(id);
                        DataTable companyTable = new DataTable();
                        companyTable = dscompany.Tables[0];
                        var gmapsetting = companyTable.Rows[0]["GMapSetting"];


                        DataView x = ds11.Tables[0].DefaultView;
                        // The filter keeps a row if its Status is not 24, or timeDisappearfromGmap
                        // is null, or that value is below the company's GMapSetting. Only
                        // Status-24 rows whose value reaches the setting are dropped: with a
                        // setting of 30, a Status-24 row at 45 is removed and one at 10 is kept.
                        // The setting is inserted into the filter expression as text.
                        if (x != null) x.RowFilter = "Status<>24 or timeDisappearfromGmap is null or timeDisappearfromGmap < " + gmapsetting + "";
                        if (x != null)
                        {
                            // ToTable copies only the rows that pass the filter, in view order.
                            ds12.Tables.Add(x.ToTable());
                        }

                        // If the filter removes every row, the result is 117 even though the query
                        // returned data.
                        if (x != null && ds12.Tables[0].Rows.Count > 0)
                        {

                            DataTable orderTable = new DataTable();
                            orderTable = ds12.Tables[0];
                            var rows = (from r in orderTable.AsEnumerable()
                                        orderby r["Booking_Date"]
                                        select r).ToList();

                            if (rows.Count > 0)
                            {
                                string finalresposecode = "1";
                                model.ResposeCode = finalresposecode;
                                model.Description = "Sucess";
                                if (finalresposecode == "1")
                                {
                                    DashbordsubResult subModel = new DashbordsubResult();
                                    foreach (DataRow row in rows)
                                    {
                                        DeskParties model1 = new DeskParties();
                                        model1.Booking_Date = row["Booking_Date"].ToString();
                                        model1.FirstName = row["FirstName"].ToString();
                                        model1.LastName = row["LastName"].ToString();
                                        model1.PartyName = row["PartyName"].ToString();
                                        model1.Code = row["Code"].ToString();
                                        model1.DriverName = row["DriverName"].ToString();
                                        model1.LOC = row["LOC"].ToString();
                                        model1.PhoneNumber = row["PhoneNumber"].ToString();
                                        model1.PartyType = row["PartyType"].ToString();
                                        model1.LocTo = row["LocTo"].ToString();
                                        model1.LocFrom = row["LocFrom"].ToString();
                                        model1.LocFromTo = row["LocFromTo"].ToString();
                                        model1.ReserveTime = row["ReserveTime"].ToString();
                                        model1.TotalCharge = Convert.ToDouble(row["TotalCharge"]);
                                        model1.Status = Convert.ToInt32(row["Status"].ToString());
                                        model1.Wait = Convert.ToInt32(row["Wait"]);
                                        // Getwaitingcolor receives Wait, PartyTypeId_Fk,
                                        // QuotedWait with empty treated as 0, and TimeWarn. Wait
                                        // and TimeWarn have no default, so a null in either throws
                                        // and fails the whole call.
                                        model1.WaitingColor = Getwaitingcolor(Convert.ToInt32(row["Wait"]), Convert.ToInt32(row["PartyTypeId_Fk"]), Convert.ToInt32(row["QuotedWait"].ToString() == "" ? "0" : row["QuotedWait"].ToString()), Convert.ToInt32(row["TimeWarn"]));
                                        model1.Direction = row["Direction"].ToString();
                                        model1.DriverId_Fk = Convert.ToInt32(row["DriverId_Fk"]);
                                        // An empty or null DriverStatus becomes 0.
                                        model1.DriverStatus = Convert.ToInt32(row["DriverStatus"].ToString() == "" ? "0" : row["DriverStatus"].ToString());
                                        model1.PartyId_Pk = Convert.ToInt32(row["PartyId_Pk"]);
                                        model1.PaymentOption = Convert.ToInt32(row["PaymentOption"]);
                                        model1.Size = Convert.ToInt32(row["Size"]);
                                        model1.ChildCount = Convert.ToInt32(row["ChildCount"]);
                                        model1.AdultCount = Convert.ToInt32(row["AdultCount"]);
                                        model1.DriverPhone = row["DriverPhone"].ToString();
                                        // Res_Hours and Res_Minutes stay as text here, so empty
                                        // values pass through unchanged; ReservationList converts
                                        // them to numbers instead.
                                        model1.Res_Hours = row["Res_Hours"].ToString();
                                        model1.Res_Minutes = row["Res_Minutes"].ToString();
                                        model1.SMSProvider = row["SMSProvider"].ToString();
                                        model1.Name = row["Name"].ToString();
                                        model1.RoomNumber = row["RoomNumber"].ToString();
                                        model1.Notes = row["Notes"].ToString();

                                        model1.ExternalNotes = row["ExternalNotes"].ToString();
                                        model1.PartyTypeId_Fk = Convert.ToInt32(row["PartyTypeId_Fk"]);
                                        model1.AlternatePhone = row["AlternatePhone"].ToString();
                                        model1.PickedupTime = row["PickedupTime"].ToString();
                                        model1.Reserve_day_format = row["Reserve_day_format"].ToString();
                                        model1.FlightNUmber = row["FlightNUmber"].ToString() == "No FlightNumber" ? "" : row["FlightNUmber"].ToString();
                                        model1.navurl = row["navurl"].ToString();
                                        model1.navurl2 = row["navurl2"].ToString();
                                        // Either way, the text "No FlightNumber" ends up as an
                                        // empty string and any other value is kept.
                                        model1.FlightNumberDeparture = row["FlightNumberDeparture"].ToString() == "No FlightNumber" ? "" : row["FlightNumberDeparture"].ToString() == "No FlightNumber" ? "" : row["FlightNumberDeparture"].ToString();
                                        if (model1.FlightNUmber != "")
                                        {
                                            model1.PickupAirlineUrl = FlightTrackingUrl + model1.navurl + "/" + model1.FlightNUmber + "?year=" + Convert.ToDateTime(model1.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(model1.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(model1.Booking_Date).ToString("dd");

                                        }
                                        else
                                        {
                                            model1.PickupAirlineUrl = "";
                                        }


                                        if (model1.FlightNumberDeparture != "")
                                        {
                                            // Like the pickup link, this one takes its year, month
                                            // and day from Booking_Date, not from
                                            // ReservationDateTime.
                                            model1.DropoffAirlineUrl = FlightTrackingUrl + model1.navurl2 + "/" + model1.FlightNumberDeparture + "?year=" + Convert.ToDateTime(model1.Booking_Date).ToString("yyyy") + "&month=" + Convert.ToDateTime(model1.Booking_Date).ToString("MM") + "&date=" + Convert.ToDateTime(model1.Booking_Date).ToString("dd");
                                        }
                                        else
                                        {
                                            model1.DropoffAirlineUrl = "";
                                        }

                                        model1.VIP = Convert.ToBoolean(row["VIP"].ToString());

                                        model1.WheelChair = Convert.ToBoolean(row["WheelChair"].ToString());
                                        model1.BabySeat = Convert.ToBoolean(row["BabySeat"].ToString());
                                        model1.Pet = Convert.ToBoolean(row["Pet"].ToString());
                                        model1.PartyTypeId_Fk = Convert.ToInt32(row["PartyTypeId_Fk"].ToString());
                                        model1.TransportationType = row["TransportationType"].ToString();
                                        model1.ReservationDateTime = row["ReservationDateTime"].ToString();
                                        model1.QuotedWait = row["QuotedWait"].ToString();
                                        model1.Activity = row["Activity"].ToString();
                                        model1.PickedupTime = row["PickedupTime"].ToString();
                                        model1.TimeWarn = Convert.ToInt32(row["TimeWarn"].ToString());
                                        model1.DriverPhone = row["DriverPhone"].ToString();
                                        model1.ParkingType = row["ParkingType"].ToString();
                                        model1.AccountRefNumber = row["AccountRefNumber"].ToString();
                                        model1.Email = row["Email"].ToString();
                                        model1.DriverName = row["DriverName"].ToString();
                                        model1.Driver = row["Driver"].ToString();
                                        model1.SMSProvider = row["SMSProvider"].ToString();
                                        model1.FreeSMSEmail = row["FreeSMSEmail"].ToString();

                                        // An empty or null UserId_Pk maps to 0.
                                        model1.UserId_Pk = Convert.ToInt32(row["UserId_Pk"].ToString() == "" ? "0" : row["UserId_Pk"].ToString());
                                        model1.WaitDHM = row["WaitDHM"].ToString();
                                        model11.Add(model1);
                                        subModel.PartiesList = model11;
                                    }
                                    // data is attached only when at least one row survives the
                                    // filter; otherwise it stays unset.
                                    model.data = subModel;
                                }
                            }
                        }
                        else
                        {
                            model.ResposeCode = "117";
                            model.Description = "No assignments found";
                        }
                    }
                    else
                    {
                        model.ResposeCode = "117";
                        model.Description = "No assignments found";
                    }

                }
                return model;
            }
            catch (Exception ex)
            {
                ExceptionBAL.Exception(ex, methodName, classname);
                errorXml = Helper.ErrorXml(ex.Message, classname);
                // A fresh DashboardResult drops any success fields set earlier. The permission
                // fields set from the rule rows keep their new values even when the call fails
                // later.
                model = new DashboardResult();
                return model;
            }

        }
        #endregion

    }
}

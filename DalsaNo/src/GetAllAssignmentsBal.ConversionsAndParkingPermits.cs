/*
 * Checks whether a set of parties may be converted to dispatch or reservation, sends
 * template-based notifications to an earlier driver and to the current drivers, looks up country
 * dial codes from an XML file, and lists a company's parking permits between two dates. Each
 * method reads its data through the dal and Userdal objects. The notification code fills one
 * template per recipient group with Helper, then sends it by push, text, SMS email or plain email
 * according to each employee's flags. GetParkingPermitsBetweenDates writes the user's rule flags
 * into instance fields, so those values stay on the object after the call. The two public
 * result-returning methods log failures through ExceptionBAL and return a result object instead of
 * rethrowing.
 */
using ShuttleQDAL;
using ShuttleQEntities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Net; 
using System.Xml;
using System.Web.Hosting;

namespace DalsaNo
{
    public partial class GetAllAssignmentsBal
    {
        /// <summary>
        /// Checks each non-blank id in the comma-separated partyIds against the first row returned
        /// for that party. A rejected party returns code 101 with a message at once. For Dispatch,
        /// status 59 or 24 returns code 2 at once. Otherwise each passing party sets code 1 and the
        /// loop goes on, so the returned value is the one set by the last party checked. If
        /// partyIds holds no ids, or commandType is neither Dispatch nor Reservation, the
        /// Convertions object comes back untouched. deviceType and Key are not read.
        /// </summary>
        public Convertions AllowActiveConversions(string partyIds, string commandType, string deviceType, string Key)
        {
            //
            // writing method name for errors
            //
            string Method = MethodBase.GetCurrentMethod().Name.Trim();
            // XMLString is what the catch block hands to the error logger and to the error XML
            // builder.
            string XMLString = this.ToString();
            string InQueryAfterParsing = this.ToString();
            string OutQueryAfterExecution = this.ToString();
            string XML = string.Empty;
            DataSet ds = new DataSet();
            // Splitting "12,,15," yields "12", "", "15" and "", and the blank check below skips
            // the empty entries.
            string[] keyvalues = partyIds.Split(',');
            Convertions result = new Convertions();
            try
            {
                foreach (string partyId in keyvalues)
                {
                    if (partyId != "")
                    {
                        // Only the first row of the first table is read. An empty result or a
                        // non-numeric id throws and lands in the catch block, which turns it into
                        // code 101.
                        ds = dal.GetPartyInfoByPartyID(Convert.ToInt32(partyId));
                        if (commandType == "Dispatch")
                        {
                            // For party type 11, statuses 5, 6, 7 and 8 block the conversion. Both
                            // type checks run before the 59/24 check, so a blocked party never
                            // reaches it.
                            if (((ds.Tables[0].Rows[0]["PartyTypeId_Fk"].ToString() == "11") && (((ds.Tables[0].Rows[0]["Status"].ToString() == "5" || ds.Tables[0].Rows[0]["Status"].ToString() == "6") || ds.Tables[0].Rows[0]["Status"].ToString() == "7" || ds.Tables[0].Rows[0]["Status"].ToString() == "8"))))
                            {
                                result.ResposeCode = "101";
                                result.Description = "Dispatch Active/Completed/Cancelled/Pick-Up Parties can't be Convert to Dispatch";
                                return result;
                            }
                            // Party type 12 is blocked for statuses 4, 5, 6 and 8, while status 7
                            // passes here. For example, type 12 with status 7 falls through to the
                            // 59/24 test, fails it, and gets code 1.
                            if (((ds.Tables[0].Rows[0]["PartyTypeId_Fk"].ToString() == "12" && ((ds.Tables[0].Rows[0]["Status"].ToString() == "5" || ds.Tables[0].Rows[0]["Status"].ToString() == "6" || ds.Tables[0].Rows[0]["Status"].ToString() == "4" || ds.Tables[0].Rows[0]["Status"].ToString() == "8")))))
                            {
                                result.ResposeCode = "101";
                                result.Description = "Completed/Cancelled/Pick-Up/WillCall Parties can't be Convert to Dispatch";
                                return result;
                            }
                            // Statuses 59 and 24 end the whole check with code 2, so parties later
                            // in the list are not examined.
                            if (ds.Tables[0].Rows[0]["Status"].ToString() == "59" || ds.Tables[0].Rows[0]["Status"].ToString() == "24")
                            {
                                result.ResposeCode = "2";
                                result.Description = "success";
                                return result;
                            }
                            else
                            {
                                // Code 1 holds only for now: a later party in the list can still
                                // overwrite it or return early.
                                result.ResposeCode = "1";
                                result.Description = "Success";
                            }
                        }
                        else if (commandType == "Reservation")
                        {
                            // Reservation conversion ignores party type and rejects only statuses
                            // 5, 6 and 8. For example, status 7 passes with code 1, and so does
                            // status 59.
                            if (ds.Tables[0].Rows[0]["Status"].ToString() != "5" && ds.Tables[0].Rows[0]["Status"].ToString() != "6" && ds.Tables[0].Rows[0]["Status"].ToString() != "8")
                            {
                                result.ResposeCode = "1";
                                result.Description = "Success";
                            }
                            else
                            {
                                result.ResposeCode = "101";
                                result.Description = "Completed/Cancelled/Pick-Up Parties can't be Convert to Reservations";
                                return result;
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Any failure, including a missing row or a bad id, is logged and reported as code
                // 101 with the text Authorization failed. This replaces whatever an earlier party
                // had set.
                ExceptionBAL.Exception(ex, Method, XMLString);
                XML = Helper.ErrorXml(ex.Message, XMLString);
                result.ResposeCode = "101";
                result.Description = "Authorization failed ";
            }

            return result;
        }

        /// <summary>
        /// For each party row in the first table of prevdriverDetails, fills notification template
        /// 18 and sends it to the driver in DriverId_Fk, then fills template 17 and sends it to the
        /// employees found for currentDriverIds. Templates are looked up per row by company, so
        /// rows from different companies use their own texts. Nothing here catches exceptions, so a
        /// failed lookup or send, or a flag that Convert.ToBoolean cannot parse, ends the loop and
        /// reaches the caller. keyvalues and Key are not read.
        /// </summary>
        private void ReservationMessages(string keyvalues, DataSet prevdriverDetails, string currentDriverIds, string Key)

        {


            DataTable dt = prevdriverDetails.Tables[0];
            foreach (DataRow dr in dt.Rows)
            {
                // The company row is used only for its companyName, which the SMS and email sends
                // pass along. Only the first row is read, and only when one of those sends runs.
                DataSet dsCompanyNameResult = dal.GetCompanymaster(Convert.ToInt32(dr["CompanyId_Fk"].ToString()));
                // Only the first template row is used. If there is no row for type 18, the earlier
                // driver gets nothing and the code moves straight on to template 17.
                DataSet smsRequestDATA = dal.GetNotificationsByType(Convert.ToString(dr["CompanyId_Fk"].ToString()), "18");
                //
                // send sms and email
                //

                if (smsRequestDATA.Tables[0].Rows.Count > 0)
                {
                    string Message = smsRequestDATA.Tables[0].Rows[0]["Message"].ToString();
                    string emailsubject = smsRequestDATA.Tables[0].Rows[0]["EmailSubject"].ToString();
                    // An empty template text also sends nothing to the earlier driver. The
                    // template 17 block below has no such check.
                    if (Message != "")
                    {
                        // Fills the template with this row's party, booking and driver fields. A
                        // blank ChildCount is passed as "0".
                        string OriginalMessage = Helper.GetOriginalMessageFromEncodedMessageDataset(Message,
                            dr["FirstName"].ToString(), dr["LastName"].ToString(), dr["PhoneNumber"].ToString(), dr["Res_Hours"].ToString(), dr["Res_Minutes"] == null ? "0" : dr["Res_Minutes"].ToString(),
                            dr["Reserve_day_format"].ToString(), dr["Booking_Date"].ToString(), dr["AdultCount"].ToString(), dr["ChildCount"].ToString() == "" ? "0" : dr["ChildCount"].ToString(), dr["LocFrom"].ToString(), dr["LocTo"].ToString(), "", "", dr["Driver"].ToString(),
                            dr["DriverPhone"].ToString(),
                            dr["Code"].ToString(), dr["TotalCharge"].ToString(), dr["Name"].ToString(), dr["PartyId_PK"].ToString(), "", "", "", dr["ToLocationAddress"].ToString(), dr["ToLocationPhone"].ToString(), false);


                        // Driver ids -1 and -2 skip every message to the earlier driver, including
                        // push notifications.
                        if (dr["DriverId_Fk"].ToString() != "-1" && dr["DriverId_Fk"].ToString() != "-2")
                        {
                            // Employee details are looked up within the party's company, passing
                            // the driver id as a string.
                            DataSet previousDriverDetails = dal.GetEmployeeDetailsById(Convert.ToInt32(dr["CompanyId_Fk"].ToString()), dr["DriverId_Fk"].ToString());

                            if (previousDriverDetails.Tables[0].Rows.Count > 0)
                            {
                                // Every employee row with a non-empty DeviceToken gets a push.
                                // DeviceType Android goes through Andriodnotification, and any
                                // other value, including an empty one, goes through
                                // notification.sendMsg.
                                foreach (DataRow dr2 in previousDriverDetails.Tables[0].Rows)
                                {
                                    string deviceToken = dr2["DeviceToken"].ToString();
                                    string deviceType = dr2["DeviceType"].ToString();
                                    if (deviceToken != null && deviceToken != "")
                                    {
                                        if (deviceType == "Android")
                                        {
                                            Andriodnotification.SendNotification(deviceToken, dr["PartyId_PK"].ToString(), OriginalMessage);
                                        }
                                        else
                                        {
                                            notification.sendMsg(deviceToken, dr["PartyId_PK"].ToString(), OriginalMessage);
                                        }
                                    }
                                }



                                // A blank DailCode is replaced by "0" before the lookup. A country
                                // id with no entry in the XML yields an empty code.
                                string countrycode = GetCountryDailCode(previousDriverDetails.Tables[0].Rows[0]["DailCode"].ToString() == "" ? "0" : previousDriverDetails.Tables[0].Rows[0]["DailCode"].ToString());

                                // The recipient is the dial code, then the phone number, then a
                                // comma, all taken from the first employee row. The send below
                                // appends one more comma.
                                string to = GetCountryDailCode(previousDriverDetails.Tables[0].Rows[0]["DailCode"].ToString()) + previousDriverDetails.Tables[0].Rows[0]["Phone"] + ",";
                                // The Text, SMS and EmailComm flags on the first employee row each
                                // switch on one channel by themselves, so a driver can get all
                                // three. Convert.ToBoolean accepts only True or False, in any
                                // letter case, so any other text throws.
                                if (Convert.ToBoolean(previousDriverDetails.Tables[0].Rows[0]["Text"].ToString()))
                                {
                                    Helper.SendMessageBandWidth(to + ",", OriginalMessage, Convert.ToInt32(dr["PartyId_Pk"].ToString()), "18", Convert.ToString(dr["CompanyId_Fk"].ToString()), dr["CreatedBy"].ToString(), "TEXT", "MESSAGE");
                                }

                                // The SMS channel sends to the trimmed FreeSMSEmail address, with
                                // the company name and the template's email subject.
                                if (Convert.ToBoolean(previousDriverDetails.Tables[0].Rows[0]["SMS"].ToString()))
                                {
                                    Helper.SendSmsEmail(previousDriverDetails.Tables[0].Rows[0]["FreeSMSEmail"].ToString().Trim(), OriginalMessage, Convert.ToInt32(dr["PartyId_Pk"].ToString()), Convert.ToString(dr["CompanyId_Fk"].ToString()), dsCompanyNameResult.Tables[0].Rows[0]["companyName"].ToString(), dr["CreatedBy"].ToString(), "18", "SMS", "MESSAGE", emailsubject);
                                }

                                // A driver id of -3 still gets push, text and SMS, but no email.
                                if (dr["DriverId_Fk"].ToString() != "-3")
                                {
                                    if (Convert.ToBoolean(previousDriverDetails.Tables[0].Rows[0]["EmailComm"].ToString()))
                                    {
                                        Helper.SendSmsEmail(previousDriverDetails.Tables[0].Rows[0]["Email"].ToString().Trim(), OriginalMessage, Convert.ToInt32(dr["PartyId_Pk"].ToString()), Convert.ToString(dr["CompanyId_Fk"].ToString()), dsCompanyNameResult.Tables[0].Rows[0]["companyName"].ToString(), dr["CreatedBy"].ToString(), "18", "EMAIL", "MESSAGE", emailsubject);
                                    }
                                }
                            }
                        }

                    }
                }

                // Template 17 is looked up for every row, whether or not template 18 existed or
                // was sent.
                DataSet smsRequestDATA2 = dal.GetNotificationsByType(Convert.ToString(dr["CompanyId_Fk"].ToString()), "17");

                //
                //Sends message to currentAssignee
                //
                if (smsRequestDATA2.Tables[0].Rows.Count > 0)
                {
                    string Message = smsRequestDATA2.Tables[0].Rows[0]["Message"].ToString();
                    string emailsubject = smsRequestDATA2.Tables[0].Rows[0]["EmailSubject"].ToString();
                    // Filled from the same row fields as the earlier message, so only the template
                    // text differs.
                    string OriginalMessage = Helper.GetOriginalMessageFromEncodedMessageDataset(Message,
                        dr["FirstName"].ToString(), dr["LastName"].ToString(), dr["PhoneNumber"].ToString(), dr["Res_Hours"].ToString(), dr["Res_Minutes"] == null ? "0" : dr["Res_Minutes"].ToString(),
                        dr["Reserve_day_format"].ToString(), dr["Booking_Date"].ToString(), dr["AdultCount"].ToString(), dr["ChildCount"].ToString() == "" ? "0" : dr["ChildCount"].ToString(), dr["LocFrom"].ToString(), dr["LocTo"].ToString(), "", "", dr["Driver"].ToString(),
                        dr["DriverPhone"].ToString(),
                        dr["Code"].ToString(), dr["TotalCharge"].ToString(), dr["Name"].ToString(), dr["PartyId_PK"].ToString(), "", "", "", dr["ToLocationAddress"].ToString(), dr["ToLocationPhone"].ToString(), false);


                    // currentDriverIds is passed as one string to the same lookup used for the
                    // earlier driver. Every row it returns is a push target.
                    DataSet currentDriverDetails = dal.GetEmployeeDetailsById(Convert.ToInt32(dr["CompanyId_Fk"].ToString()), currentDriverIds);
                    if (currentDriverDetails.Tables[0].Rows.Count > 0)
                    {
                        foreach (DataRow dr2 in currentDriverDetails.Tables[0].Rows)
                        {

                            string deviceToken = dr2["DeviceToken"].ToString();
                            string deviceType = dr2["DeviceType"].ToString();
                            if (deviceToken != null && deviceToken != "")
                            {
                                if (deviceType == "Android")
                                {
                                    Andriodnotification.SendNotification(deviceToken, dr["PartyId_PK"].ToString(), OriginalMessage);
                                }
                                else
                                {
                                    notification.sendMsg(deviceToken, dr["PartyId_PK"].ToString(), OriginalMessage);
                                }
                            }
                        }

                        // Ids -1 and -2 block only the text, SMS and email sends here. The push
                        // notifications above have already gone out to any rows returned.
                        if (currentDriverIds != "-1" && currentDriverIds != "-2")
                        {
                            // Text, SMS and email all read the first returned employee row. When
                            // several rows come back, only that employee gets these channels.
                            string countrycode = GetCountryDailCode(currentDriverDetails.Tables[0].Rows[0]["DailCode"].ToString() == "" ? "0" : currentDriverDetails.Tables[0].Rows[0]["DailCode"].ToString());

                            string to = GetCountryDailCode(currentDriverDetails.Tables[0].Rows[0]["DailCode"].ToString()) + currentDriverDetails.Tables[0].Rows[0]["Phone"] + ",";
                            if (Convert.ToBoolean(currentDriverDetails.Tables[0].Rows[0]["Text"].ToString()))
                            {
                                Helper.SendMessageBandWidth(to + ",", OriginalMessage, Convert.ToInt32(dr["PartyId_Pk"].ToString()), "17", Convert.ToString(dr["CompanyId_Fk"].ToString()), dr["CreatedBy"].ToString(), "TEXT", "MESSAGE");

                            }

                            if (Convert.ToBoolean(currentDriverDetails.Tables[0].Rows[0]["SMS"].ToString()))
                            {
                                string emailto = currentDriverDetails.Tables[0].Rows[0]["FreeSMSEmail"].ToString(); ;

                                Helper.SendSmsEmail(emailto, OriginalMessage, Convert.ToInt32(dr["PartyId_Pk"].ToString()), Convert.ToString(dr["CompanyId_Fk"].ToString()), dsCompanyNameResult.Tables[0].Rows[0]["companyName"].ToString(), dr["CreatedBy"].ToString(), "18", "SMS", "MESSAGE", emailsubject);
                            }

                            // Unlike the earlier-driver branch, this email has no -3 exception.
                            if (Convert.ToBoolean(currentDriverDetails.Tables[0].Rows[0]["EmailComm"].ToString()))
                            {
                                Helper.SendSmsEmail(currentDriverDetails.Tables[0].Rows[0]["Email"].ToString().Trim(), OriginalMessage, Convert.ToInt32(dr["PartyId_Pk"].ToString()), Convert.ToString(dr["CompanyId_Fk"].ToString()), dsCompanyNameResult.Tables[0].Rows[0]["companyName"].ToString(), dr["CreatedBy"].ToString(), "18", "EMAIL", "MESSAGE", emailsubject);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the dial code for a country id by loading App_Data/CountryDailCodes.xml again on
        /// every call, so each call pays for a file read and parse.
        /// </summary>
        public string GetCountryDailCode(string countryId)
        {
            string OutputValue = "";
            string appPath = HostingEnvironment.ApplicationPhysicalPath;
            var doc = new XmlDocument();
            doc.Load(appPath + "/App_Data/CountryDailCodes.xml");
            var nodeReader = new XmlNodeReader(doc);
            DataSet RestrictedtimesDataSet = new DataSet();
            // ReadXml infers tables from the document's element layout, and inferred columns are
            // strings. That is what the Field<string> calls below expect.
            RestrictedtimesDataSet.ReadXml(nodeReader);
            nodeReader.Close();
            // The comparison is an exact string match, so "1" and "01" differ. SingleOrDefault
            // throws if two rows share the same CountryId_Pk.
            OutputValue = (from r in RestrictedtimesDataSet.Tables[0].AsEnumerable()
                           where r.Field<string>("CountryId_Pk") == countryId
                           select r.Field<string>("DailCode")).SingleOrDefault();
            // No match returns an empty string instead of null, so callers can concatenate the
            // result directly.
            return OutputValue == null ? "" : OutputValue;
        }

        /// <summary>
        /// Loads the user's rule flags, asks the data layer for a company's permits between two
        /// dates, and on response code 1 maps every returned row to a ParkingEntity. The result
        /// carries the code and description from Table1, a single ParkingType holding all permits,
        /// and a count label. If an exception occurs, it is logged and the result comes back with
        /// no code or data set.
        /// </summary>
        public ParkingEntityResult GetParkingPermitsBetweenDates(string companyId, string startDate, string endDate, string userId, string commandType, string key)
        {
            //
            // writing method name for errors
            //
            string Method = MethodBase.GetCurrentMethod().Name.Trim();
            string XMLString = this.ToString();
            string InQueryAfterParsing = this.ToString();
            string OutQueryAfterExecution = this.ToString();
            string XML = string.Empty;
            int permitCount = 0;
            int totalSize = 0;
            string checkedInCount = string.Empty;
            string totalVechilesOnlot = string.Empty;
            DataSet dsCompanyResult = new DataSet();
            DataSet ds = new DataSet();
            DataSet GetUserRules;
            DataSet Userds;
            List<PartysCounts> partyCounts = new List<PartysCounts>();
            int i = 0;
            ParkingEntityResult result = new ParkingEntityResult();
            try
            {
                // Userds is checked for null, but its first table is read without checking for
                // rows. A non-numeric userId throws before any rules are read.
                Userds = Userdal.GetUserRuleAccess(Convert.ToInt32(userId));
                if (Userds != null)
                {
                    // Each known rule id sets its matching instance field to the row's Access
                    // value, and unknown rule ids are ignored. A rule with no row keeps whatever
                    // value the field already held, which may come from an earlier call on the
                    // same object.
                    foreach (DataRow dr in Userds.Tables[0].Rows)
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
                // The dates arrive with | in place of spaces, so "day|time" becomes "day time"
                // before the query. The literal 7,54 is passed through unchanged.
                ds = dal.GetParkingPermitsBetweenDates(Convert.ToInt32(companyId), startDate.Replace('|', ' '), endDate.Replace('|', ' '), commandType, key, "7,54");
                // The response code and description come from the first row of the table named
                // Table1. That table must exist even when no permits are found; i stays 0.
                string respCode = ds.Tables["Table1"].Rows[i]["respcode"].ToString();
                string respdescription = ds.Tables["Table1"].Rows[i]["description"].ToString();
                // Any code other than 1 is copied into the result with its description and no
                // data.
                if (respCode == "1")
                {
                    DataSet dscompany = dal.GetCompanymaster(Convert.ToInt32(companyId));

                    // With code 1 but no permit rows, the result gets neither a code nor data.
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        DataTable dt = new DataTable();
                        dt = ds.Tables[0];
                        List<DataRow> rows = dt.AsEnumerable().ToList();
                        permitCount = ds.Tables[0].Rows.Count;
                        // permitCount counts permit rows and totalSize sums their Size column. For example,
                        // sizes 2, 1 and 4 give permitCount = 3 and totalSize = 7. Field<int> throws if Size is
                        // null or not an int.
                        totalSize = dt.AsEnumerable().Sum(k => k.Field<int>("Size"));
                        // checkedInCount holds the summed Size as text for the count label built
                        // below.
                        checkedInCount = totalSize.ToString();
                        if (respCode == "1")
                        {
                            List<ParkingEntity> assignees = new List<ParkingEntity>();

                            foreach (DataRow row in rows)
                            {
                                ParkingEntity assignee = new ParkingEntity();

                                assignee.ParkingPermitId = Convert.ToInt32(row["ParkingPermitId"]);
                                assignee.FolioNo = row["FolioNo"].ToString();
                                // Dates use month/day/year with a 12-hour clock and an AM/PM
                                // marker. For example, 14:05 prints as 02:05 PM.
                                assignee.FromDate = Convert.ToDateTime(row["FromDate"]).ToString("MM/dd/yyyy hh:mm tt");
                                assignee.ToDate = Convert.ToDateTime(row["ToDate"]).ToString("MM/dd/yyyy hh:mm tt");
                                assignee.Make = row["Make"].ToString();
                                assignee.Model = row["Model"].ToString();
                                assignee.Color = row["Color"].ToString();
                                assignee.Charged = Convert.ToDouble(row["Charged"]);
                                assignee.ParkingSpaceNo = row["ParkingSpaceNo"].ToString();
                                assignee.Notes = row["Notes"].ToString();
                                assignee.Status = Convert.ToInt32(row["Status"]);
                                assignee.CreatedBy = row["CreatedBy"].ToString();
                                assignee.CreatedDate = Convert.ToDateTime(row["CreatedDate"]).ToString("MM/dd/yyyy hh:mm tt");
                                assignee.ModifiedBy = row["ModifiedBy"].ToString();
                                assignee.ModifiedDate = Convert.ToDateTime(row["ModifiedDate"]).ToString("MM/dd/yyyy hh:mm tt");
                                assignee.FirstName = row["FirstName"].ToString();
                                assignee.LastName = row["LastName"].ToString();
                                assignee.Email = row["Email"].ToString();
                                assignee.Phone = row["Phone"].ToString();
                                assignee.Barcode = row["Barcode"].ToString();
                                assignee.CommonId = row["commonId"].ToString();
                                assignee.CompanyId = Convert.ToInt32(row["CompanyId"]);
                                assignee.InternalNotes = row["InternalNotes"].ToString();
                                assignee.ParkingTypeId = Convert.ToInt32(row["ParkingTypeId"]);
                                assignee.PaymentOption = row["PaymentOption"].ToString();
                                assignee.TagNumber = row["TagNumber"].ToString();
                                assignee.Size = Convert.ToInt32(row["Size"]);
                                assignee.adultCount = Convert.ToInt32(row["adultCount"]);
                                // childCount goes through ToString first, so a null becomes an
                                // empty string, and Convert.ToInt32 then throws a FormatException.
                                assignee.childCount = Convert.ToInt32(row["childCount"].ToString());
                                assignee.luggageCount = Convert.ToInt32(row["luggageCount"]);
                                assignee.keyTagNumber = row["keyTagNumber"].ToString();
                                assignee.TransportTypeId = Convert.ToInt32(row["TransportTypeId"]);
                                assignee.ParkingLocationId = Convert.ToInt32(row["ParkingLocationId"]);
                                // A blank IsVechileDetails counts as false. Any other value goes
                                // to Convert.ToBoolean, which takes a number or a True/False
                                // string.
                                assignee.IsVechileDetails = Convert.ToBoolean(row["IsVechileDetails"].ToString() == "" ? 0 : row["IsVechileDetails"]);
                                assignee.taxAmount = Convert.ToDecimal(row["taxAmount"]);
                                assignee.AccountRefNumber = row["AccountRefNumber"].ToString();
                                assignee.ServiceTaxAmount = Convert.ToDecimal(row["ServiceTaxAmount"]);
                                assignee.discounttype = Convert.ToInt32(row["discounttype"]);
                                assignee.discountamount = Convert.ToDecimal(row["discountamount"]);
                                assignee.luggagecost = Convert.ToDecimal(row["luggagecost"]);
                                assignee.passengercost = Convert.ToDecimal(row["passengercost"]);
                                assignee.parkingcost = Convert.ToDecimal(row["parkingcost"]);
                                assignee.CommonId = row["CommonId"].ToString();
                                assignee.DailCode = row["DailCode"].ToString();

                                assignee.TotalCharge = Convert.ToDecimal(row["TotalCharge"]);
                                assignee.ParkingTypeName = row["ParkingTypeName"].ToString();
                                assignee.Cost = Convert.ToDecimal(row["Cost"]);
                                assignee.CostTypeId = Convert.ToInt32(row["CostTypeId"]);
                                assignee.CostTypeName = row["CostTypeName"].ToString();
                                assignee.TotalDays = row["TotalDays"].ToString();
                                assignee.LocationName = row["LocationName"].ToString();
                                assignee.TDays = Convert.ToInt32(row["TDays"]);
                                assignee.THours = Convert.ToInt32(row["THours"]);
                                assignee.Checkscan = Convert.ToBoolean(row["Checkscan"]);
                                assignee.Activity = row["Activity"].ToString();
                                assignee.couponCode = row["couponCode"].ToString();
                                assignee.couponAmount = Convert.ToDecimal(row["couponAmount"]);

                                assignees.Add(assignee);
                            };
                            result.ResposeCode = respCode;
                            result.Description = respdescription;
                            // PartyAllcounts shows the permit count, then the total size in
                            // parentheses. For example, two permits of sizes 3 and 5 give "2(8)".
                            result.data = new ParkingPackageEntity { ParkingType = new List<ParkingType> { new ParkingType { ParkingList = assignees } }, PartyAllcounts = permitCount + "(" + checkedInCount + ")" };
                        }
                    }
                }
                else
                {
                    result.ResposeCode = respCode;
                    result.Description = respdescription;
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and wrapped in error XML, but neither reaches the
                // caller. The returned result has no code or data.
                string msge = ex.Message.ToString();
                ExceptionBAL.Exception(ex, Method, XMLString);
                XML = Helper.ErrorXml(ex.Message, XMLString);
            }
            return result;
        }
    }
}

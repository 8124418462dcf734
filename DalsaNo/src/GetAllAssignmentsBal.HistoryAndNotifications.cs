/*
 * Sends driver and customer notifications about party assignments, writes party and driver history
 * records, and turns status, waiting-time and saved-filter data into display values. The
 * notification methods fetch a message template by type code through `dal`, fill it in per party
 * with `Helper.GetOriginalMessageFromEncodedMessage`, then send it by push, text, SMS email or
 * email. The driver's contact choices come from the `driverinfo` DataSet. The filled-in message
 * goes into the shared `assignedMessage` field, so each send within a loop reads the value just
 * written for that party. The filter methods pass `FilterData` fields to the data layer and copy
 * its `respcode`/`description` reply into a `Result`.
 */
using ShuttleQDAL;
using ShuttleQEntities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Mail;
using System.Web;

namespace DalsaNo
{
    public partial class GetAllAssignmentsBal
    {
        /// <summary>
        /// Uses notification template type "18". The driver's phone, emails and Text/SMS/EmailComm
        /// flags come from the first row of `driverinfo`, so that table needs at least one row.
        /// Every row is scanned for device tokens, which lets one driver receive pushes on several
        /// devices. Text, SMS and email are sent only inside the device-token branch, so nothing
        /// goes out when the first row has no token.
        /// </summary>
        private void SendUnassignedNotificationToDriver(List<Parties> partlist, DataSet driverinfo, string companyId, string username)
        {
            string companyName = "";
            DataSet dsNotification = dal.GetNotificationsByType(companyId, "18");
            if (dsNotification.Tables[0].Rows.Count > 0)
            {
                string msg = dsNotification.Tables[0].Rows[0]["Message"].ToString();
                string mailsubject = dsNotification.Tables[0].Rows[0]["EmailSubject"].ToString();
                string PhoneNo = driverinfo.Tables[0].Rows[0]["Phone"].ToString();
                string deviceToken = driverinfo.Tables[0].Rows[0]["DeviceToken"].ToString();
                string text = driverinfo.Tables[0].Rows[0]["Text"].ToString();
                string sms = driverinfo.Tables[0].Rows[0]["SMS"].ToString();
                string freesmsmail = driverinfo.Tables[0].Rows[0]["FreeSMSEmail"].ToString();
                string emailcomm = driverinfo.Tables[0].Rows[0]["EmailComm"].ToString();
                string email = driverinfo.Tables[0].Rows[0]["Email"].ToString();
                if (msg != "")
                {
                    if (deviceToken != "" && deviceToken != null)
                    {
                        PushNotification objNotification = new PushNotification();
                        foreach (Parties customer in partlist)
                        {
                            // Written to the shared field, so the later Bandwidth and email calls
                            // in this loop pass this party's message.
                            assignedMessage = Helper.GetOriginalMessageFromEncodedMessage(msg, customer, companyId);
                            foreach (DataRow dr in driverinfo.Tables[0].Rows)
                            {
                                string driverdeviceToken = dr["DeviceToken"].ToString();
                                string driverdeviceType = dr["DeviceType"].ToString();

                                if (driverdeviceToken != null && driverdeviceToken != "")
                                {
                                    // Any device type other than exactly "Android" is routed to
                                    // `PushNotification.sendMsg`.
                                    if (driverdeviceType == "Android")
                                    {
                                        Andriodnotification.SendNotification(driverdeviceToken, customer.PartyId.ToString(), assignedMessage);
                                    }
                                    else
                                    {
                                        objNotification.sendMsg(driverdeviceToken, customer.PartyId.ToString(), assignedMessage);
                                    }
                                }
                            }

                            // The flag columns must read "True" or "False" (case-insensitive). An
                            // empty value makes Convert.ToBoolean throw a FormatException.
                            if (System.Convert.ToBoolean(text))
                            {
                                if (PhoneNo != "") Helper.SendMessageBandWidth(PhoneNo + ",", assignedMessage, customer.PartyId, "18", companyId, username, "TEXT", "MESSAGE");
                            }
                            if (System.Convert.ToBoolean(sms))
                            {
                                if (freesmsmail != "") Helper.SendSmsEmail(freesmsmail.Trim(), assignedMessage.Trim(), Convert.ToInt32(customer.PartyId), companyId, companyName.Replace("%20", " "), username, "18", "SMS", "MESSAGE", mailsubject);
                            }
                            if (System.Convert.ToBoolean(emailcomm))
                            {
                                if (email != "") Helper.SendSmsEmail(email.Trim(), assignedMessage.Trim(), Convert.ToInt32(customer.PartyId), companyId, companyName.Replace("%20", " "), username, "18", "EMAIL", "MESSAGE", mailsubject);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Writes two driver location log entries per party: one with the given message and one
        /// with "AutoRefresh". Each takes the same coordinates and device token. An empty
        /// `partyIds` writes nothing.
        /// </summary>
        public void CreateDriverHistory(int UserId, string message, string modifiedBy, int companyId, string key, string partyIds, string longitude, string latitude, string DeviceToken)
        {
            if (partyIds != "")
            {
                // A trailing comma is trimmed first, so "12,15," yields 12 and 15. An inner empty
                // or non-numeric piece such as "12,,15" makes int.Parse throw before any log is
                // written, because the query is enumerated by the loop.
                IEnumerable<int> keyvalsofParty = partyIds.TrimEnd(',').Split(',').Select(val => int.Parse(val));
                foreach (int partyId in keyvalsofParty)
                {
                    gps.GetDriverLatLog(companyId.ToString(), key, UserId.ToString(), longitude, latitude, partyId.ToString(), message, "New Record", DeviceToken);
                    gps.GetDriverLatLog(companyId.ToString(), key, UserId.ToString(), longitude, latitude, partyId.ToString(), "AutoRefresh", "New Record", DeviceToken);
                }
            }
        }
        /// <summary>
        /// Returns a CSS-like state: "overdue", "warn" or the default "active". Only party types 11
        /// and 12 are examined, and every other type stays "active".
        /// </summary>
        private string Getwaitingcolor(int Wait, int PartyTypeId, int QuotedWait, int TimeWarn)
        {
            string waiting = "active";

            // For type 11 the warning compares time already used against the quote. For example,
            // with QuotedWait 30, Wait 25 and TimeWarn 10, the difference is 5, which is not above
            // 10, so the result is "warn". With Wait 15 the difference is 15 and the result stays
            // "active".
            if (PartyTypeId == 11)
            {
                int quotedwait = QuotedWait;
                int currentwaiting = Wait;

                if (Wait.ToString() != "")
                {
                    if (System.Convert.ToInt32(Wait) < 0)
                    {
                        waiting = "overdue";
                    }
                    else if (!(quotedwait - currentwaiting > System.Convert.ToInt32(TimeWarn)))
                    {
                        waiting = "warn";
                    }
                }
            }
            // For type 12 `Wait` itself is the remaining time. For example, Wait 5 with TimeWarn
            // 10 gives "warn", Wait 20 gives "active", and any negative Wait gives "overdue".
            if (PartyTypeId == 12)
            {
                if (System.Convert.ToInt32(Wait) < 0)
                {
                    waiting = "overdue";
                }
                else if (!(System.Convert.ToInt32(Wait) > System.Convert.ToInt32(TimeWarn)))
                {
                    waiting = "warn";
                }
            }


            return waiting;
        }
        /// <summary>
        /// Adds one party history record per id in the comma-separated list, with the user name
        /// appended to the message. For example, "Assigned" by "admin" is stored as "Assigned by
        /// admin". Parsing follows the same rules as CreateDriverHistory, and an empty list writes
        /// nothing.
        /// </summary>
        private void CrearePartyHistory(string keyValParty, string message, string userName, int Companyid)
        {
            if (keyValParty != "")
            {
                IEnumerable<int> keyvalsofParty = keyValParty.TrimEnd(',').Split(',').Select(val => int.Parse(val));
                foreach (int partyId in keyvalsofParty)
                {
                    string historyMessage = message + " by " + userName;
                    DataSet ds1 = dal.CreatePartyHistory(partyId, Companyid, "", "", historyMessage, userName, "New Record", "", " ");


                }
            }
        }
        /// <summary>
        /// Texts each party's own phone number with template type "67", rather than messaging a
        /// driver. The template is fetched again for every party. A party is skipped when no
        /// template row exists or its message is empty.
        /// </summary>
        private void SendGmapNotification(List<Parties> item, string companyId, string userName)
        {
            foreach (Parties pr in item)
            {

                DataSet dsNotification = dal.GetNotificationsByType(companyId, "67");

                if (dsNotification.Tables[0].Rows.Count > 0)
                {
                    string msg = dsNotification.Tables[0].Rows[0]["Message"].ToString();

                    if (msg != "")
                    {
                        string assignedMessage = Helper.GetOriginalMessageFromEncodedMessage(msg, pr, companyId);
                        // The phone number gets a trailing comma, the same form every
                        // SendMessageBandWidth call in this file uses.
                        Helper.SendMessageBandWidth(pr.PhoneNumber + ",", assignedMessage, Convert.ToInt32(pr.PartyId), "67", companyId, userName, "TEXT", "MESSAGE");
                    }
                }
            }
        }
        /// <summary>
        /// Uses template type "15" and sends text, SMS email and email only, with no push
        /// notification. Driver contact fields come from the first row of `driverinfo`. Unlike the
        /// unassigned variant, the sends do not depend on a device token or a non-empty template
        /// message.
        /// </summary>
        private void SendDriverNotificattionByPermisstion(List<Parties> item, DataSet driverinfo, string companyId, string username)
        {
            string companyName = "";
            DataSet dsNotification = dal.GetNotificationsByType(companyId, "15");
            if (dsNotification.Tables[0].Rows.Count > 0)
            {

                string msg = dsNotification.Tables[0].Rows[0]["Message"].ToString();
                string mailsubject = dsNotification.Tables[0].Rows[0]["EmailSubject"].ToString();
                string PhoneNo = driverinfo.Tables[0].Rows[0]["Phone"].ToString();
                string deviceToken = driverinfo.Tables[0].Rows[0]["DeviceToken"].ToString();
                string text = driverinfo.Tables[0].Rows[0]["Text"].ToString();
                string sms = driverinfo.Tables[0].Rows[0]["SMS"].ToString();
                string freesmsmail = driverinfo.Tables[0].Rows[0]["FreeSMSEmail"].ToString();
                string emailcomm = driverinfo.Tables[0].Rows[0]["EmailComm"].ToString();
                string email = driverinfo.Tables[0].Rows[0]["Email"].ToString();

                foreach (Parties customer in item)
                {
                    assignedMessage = Helper.GetOriginalMessageFromEncodedMessage(msg, customer, companyId);

                    if (System.Convert.ToBoolean(text))
                    {
                        // An empty DailCode column is replaced by "0" before the lookup. The
                        // returned dial code is prefixed directly onto the stored phone number.
                        string driverCountryCode = GetCountryDailCode(((driverinfo.Tables[0].Rows[0]["DailCode"].ToString() == "") ? "0" : driverinfo.Tables[0].Rows[0]["DailCode"].ToString()));
                        string phone = driverCountryCode + PhoneNo;
                        if (PhoneNo != "") Helper.SendMessageBandWidth(phone + ",", assignedMessage, customer.PartyId, "15", companyId, username, "TEXT", "MESSAGE");
                    }
                    if (System.Convert.ToBoolean(sms))
                    {
                        if (freesmsmail != "") Helper.SendSmsEmail(freesmsmail.Trim(), assignedMessage.Trim(), Convert.ToInt32(customer.PartyId), companyId, companyName.Replace("%20", " "), username, "15", "SMS", "MESSAGE", mailsubject);

                    }
                    if (System.Convert.ToBoolean(emailcomm))
                    {
                        if (email != "") Helper.SendSmsEmail(email.Trim(), assignedMessage.Trim(), Convert.ToInt32(customer.PartyId), companyId, companyName.Replace("%20", " "), username, "15", "EMAIL", "MESSAGE", mailsubject);
                    }
                }
            }
        }
        /// <summary>
        /// Formats a minute count as days, hours and minutes. Any minus sign is stripped, so
        /// negative waits print as their absolute value. For example, "-1505" gives 1 day
        /// (1505/1440), 1 hour (65/60) and 5 minutes, printed as "1D,1H,5M". Zero days or hours are
        /// left out, while minutes always appear, so "60" prints "1H,0M". A non-numeric string
        /// makes Convert.ToInt32 throw.
        /// </summary>
        private string GetMintsToHours(string Wait)
        {
            int mints = (System.Convert.ToInt32(Wait.Replace("-", "")));
            int day = mints / 1440;
            int hour = (mints % 1440) / 60;
            int minutes = mints % 60;
            string Wait1 =
                (day == 0 ? "" : day.ToString() + "D,")
               + (hour == 0 ? "" : hour.ToString() + "H,")
               + minutes.ToString() + "M";
            return Wait1.ToString();
        }
        /// <summary>
        /// Pushes template type "15" to every device row of the driver and texts each party's phone
        /// number. The party's `CreatedBy` is passed as the sending user. Returns "1" whenever a
        /// template row exists. When none exists it returns whatever `assignedMessage` already
        /// holds from an earlier call.
        /// </summary>
        public string SendMultiPushNotification(List<Parties> item, string driverId, string companyId)
        {
            // This local instance hides the class-level `dal` for the rest of the method.
            AllParities dal = new AllParities();
            DataSet dsNotification = dal.GetNotificationsByType(companyId, "15");
            if (dsNotification.Tables[0].Rows.Count > 0)
            {
                string msg = dsNotification.Tables[0].Rows[0]["Message"].ToString();
                string mailsubject = dsNotification.Tables[0].Rows[0]["EmailSubject"].ToString();

                // An empty driver id is sent to the lookup as "0".
                DataSet driverinfo = dal.GetEmployeeDetailsById(System.Convert.ToInt32(companyId), (driverId.ToString() == "") ? "0" : driverId.ToString());
                if (driverId != null)
                {
                    PushNotification objNotification = new PushNotification();
                    foreach (Parties customer in item)
                    {
                        assignedMessage = Helper.GetOriginalMessageFromEncodedMessage(msg, customer, companyId);
                        foreach (DataRow dr in driverinfo.Tables[0].Rows)
                        {
                            string deviceToken = dr["DeviceToken"].ToString();
                            string deviceType = dr["DeviceType"].ToString();
                            if (deviceToken != null && deviceToken != "")
                            {
                                if (deviceType == "Android")
                                {
                                    Andriodnotification.SendNotification(deviceToken, customer.PartyId.ToString(), assignedMessage);
                                }
                                else
                                {
                                    objNotification.sendMsg(deviceToken, customer.PartyId.ToString(), assignedMessage);
                                }
                            }
                        }
                        Helper.SendMessageBandWidth(customer.PhoneNumber + ",", assignedMessage, Convert.ToInt32(customer.PartyId), "15", companyId, customer.CreatedBy, "TEXT", "MESSAGE");
                    }
                }

                assignedMessage = "1";
            }
            return assignedMessage.ToString();
        }
        /// <summary>
        /// Maps status ids to display labels. Ids not listed here, including 0, return an empty
        /// string.
        /// </summary>
        public static string GetStatusText(int statusId)
        {
            if (statusId == 5)
                return "Picked Up";
            if (statusId == 6)
                return "Dropped Off";
            if (statusId == 7)
                return "Active";
            if (statusId == 8)
                return "Removed";
            if (statusId == 24)
                return "Gmap";
            if (statusId == 54)
                return "Deleted";
            if (statusId == 59)
                return "Pending";
            if (statusId == 68)
                return "Ready";
            if (statusId == 69)
                return "Completed";
            if (statusId == 70)
                return "Cancelled";
            if (statusId == 4)
                return "Will Call";
            return string.Empty;
        }

        /// <summary>
        /// Saves a new filter built from the checkbox flags in `FilterData`. The caller sees the
        /// data layer's reply code and text from the first row of the returned "Table". If that
        /// table has no rows, the row access throws.
        /// </summary>
        public Result InsertFilterLookUp(FilterData FilterData, string Key)
        {
            Result result = new Result();
            DataSet ds = dal.InsertFilterData(FilterData.UserId, FilterData.Companyid, FilterData.FilterName, FilterData.FromLocation, FilterData.ToLocation, FilterData.CreatedBy, FilterData.Active, FilterData.Gmap, FilterData.Pickup, FilterData.Pending, FilterData.Complete, FilterData.Cancel, FilterData.Willcall, Key);

            string Respcode = ds.Tables["Table"].Rows[0]["respcode"].ToString();
            string Description = ds.Tables["Table"].Rows[0]["description"].ToString();
            result.ResposeCode = Respcode;
            result.Description = Description;

            return result;
        }

        /// <summary>
        /// Takes the same arguments and gives the same reply as InsertFilterLookUp, but calls the
        /// update procedure. The filter is identified by the user, company and name values passed
        /// through.
        /// </summary>
        public Result UpdateFilterLookUp(FilterData FilterData, string Key)
        {
            Result result = new Result();
            DataSet ds = dal.UpdateFilterData(FilterData.UserId, FilterData.Companyid, FilterData.FilterName, FilterData.FromLocation, FilterData.ToLocation, FilterData.CreatedBy, FilterData.Active, FilterData.Gmap, FilterData.Pickup, FilterData.Pending, FilterData.Complete, FilterData.Cancel, FilterData.Willcall, Key);

            string Respcode = ds.Tables["Table"].Rows[0]["respcode"].ToString();
            string Description = ds.Tables["Table"].Rows[0]["description"].ToString();
            result.ResposeCode = Respcode;
            result.Description = Description;

            return result;
        }

        /// <summary>
        /// Deletes by user, company and filter name only. The location and status flags in
        /// `FilterData` are ignored.
        /// </summary>
        public Result DeleteFilterLookUp(FilterData FilterData, string Key)
        {
            Result result = new Result();
            DataSet ds = dal.DeleteFilterData(FilterData.UserId, FilterData.Companyid, FilterData.FilterName, Key);
            string Respcode = ds.Tables["Table"].Rows[0]["respcode"].ToString();
            string Description = ds.Tables["Table"].Rows[0]["description"].ToString();
            result.ResposeCode = Respcode;
            result.Description = Description;

            return result;
        }

        /// <summary>
        /// Loads the saved filters of one user. A respcode of "1" with rows in "Table1" fills
        /// `FilterData` and echoes the reply. A respcode of "1" with no rows turns into "117" / "No
        /// Records found", and any other respcode is passed through unchanged.
        /// </summary>
        public FilterResult GetFilterLookUpData(int CompanyId, string Key, int UserId)
        {

            string MethodName = System.Reflection.MethodBase.GetCurrentMethod().Name.Trim();
            string className = this.ToString();
            string error = string.Empty;

            FilterResult result = new FilterResult();
            List<FilterData> listFilterData = new List<FilterData>();
            // Any exception, such as a missing column or a flag that is not "True"/"False", is
            // logged through ExceptionBAL. The method then returns the partly filled result
            // instead of rethrowing.
            try
            {
                DataSet ds = dal.GetFilterLookUpData(CompanyId, Key, UserId);


                string Respcode = ds.Tables["Table"].Rows[0]["respcode"].ToString();
                string Description = ds.Tables["Table"].Rows[0]["description"].ToString();

                if (Respcode == "1")
                {
                    if (ds.Tables["Table1"].Rows.Count > 0)
                    {
                        foreach (DataRow dr in ds.Tables["Table1"].Rows)
                        {
                            FilterData data = new FilterData();
                            // Values are converted through ToString, so a DBNull column gives an
                            // empty string and makes the conversion throw into the catch block.
                            data.UserId = Convert.ToInt32(dr["Userid_Fk"].ToString());
                            data.Companyid = Convert.ToInt32(dr["CompanyId_Fk"].ToString());
                            data.FilterName = dr["FilterName"].ToString();
                            data.FromLocation = dr["FromLocation"].ToString();
                            data.ToLocation = dr["ToLocation"].ToString();
                            data.CreatedBy = dr["CreatedBy"].ToString();
                            data.Active = Convert.ToBoolean(dr["Active"].ToString());
                            data.Gmap = Convert.ToBoolean(dr["Gmap"].ToString());
                            data.Pickup = Convert.ToBoolean(dr["PickUp"].ToString());
                            data.Pending = Convert.ToBoolean(dr["Pending"].ToString());
                            data.Complete = Convert.ToBoolean(dr["Complete"].ToString());
                            data.Cancel = Convert.ToBoolean(dr["Cancel"].ToString());
                            data.Willcall = Convert.ToBoolean(dr["WillCall"].ToString());

                            listFilterData.Add(data);
                        }
                        result.FilterData = listFilterData;
                        result.ResposeCode = Respcode;
                        result.Description = Description;
                    }
                    else
                    {
                        // The data layer reports success without rows, so the empty case is mapped
                        // to this code here.
                        result.ResposeCode = "117";
                        result.Description = "No Records found";
                    }
                }
                else
                {
                    result.ResposeCode = Respcode;
                    result.Description = Description;
                }
            }
            catch (Exception ex)
            {
                ExceptionBAL.Exception(ex, MethodName, className);
                error = Helper.ErrorXml(ex.Message, className);
            }

            return result;
        }
    }
}

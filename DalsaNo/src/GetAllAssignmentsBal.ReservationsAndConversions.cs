/*
 * Handles bulk changes to parties and the messages that follow them. Cancel notices go to the
 * guest and to company managers. Bulk updates and G-Map or WillCall conversions check every party
 * first and then make one data-layer call for the gathered ids. Active conversions also send guest
 * notices and write party history. Each public method loads party rows one id at a time through
 * dal.GetPartyInfoByPartyID and reads everything from Tables[0].Rows[0]. SendBulkMessage is the
 * shared step that turns a comma-separated id list into templated texts and emails.
 */
using Microsoft.IdentityModel.Tokens;
using ShuttleQDAL;
using ShuttleQEntities;
using System;
using System.Collections.Generic;
using System.Data;

namespace DalsaNo
{
    public partial class GetAllAssignmentsBal
    {
        /// <summary>
        /// For each party id it sends a cancel text to the guest, then a cancel alert to every user
        /// in the company's manager role, through each channel that user has turned on. The
        /// cancelNotes argument is not read here.
        /// </summary>
        public void SendCancelNotificationForGuest(string keyValRes, string cancelNotes)
        {
            // keyValRes is a comma-separated list of party ids, and each entry must parse as an
            // Int32.
            string[] partyids = keyValRes.Split(',');
            // The bound Length - 1 skips the last element of the split, so a list like "12,15,"
            // yields ["12","15",""] and only 12 and 15 are processed.
            for (int i = 0; i < partyids.Length - 1; i++)
            {
                // Every later read indexes Rows[0] of the first table, so each id needs a matching
                // party row, or the loop throws.
                DataSet ds2 = dal.GetPartyInfoByPartyID(Convert.ToInt32(partyids[i]));


                // The guest text is skipped when the party is flagged NoPhone, but the manager
                // alerts below are still sent.
                bool noPhone = Convert.ToBoolean(ds2.Tables[0].Rows[0]["NoPhone"]);
                if (!noPhone)
                {

                    // Looks up the company's guest template by notification type "82". An empty
                    // result or an empty Message means no guest text is sent.
                    DataSet ds3 = dal.GetNotificationsByType(ds2.Tables[0].Rows[0]["CompanyId_Fk"].ToString(), "82");
                    if (ds3.Tables[0].Rows.Count > 0)
                    {
                        // The template holds encoded tokens, and the Helper call below replaces
                        // them with the party's values.
                        string messageTemplate = ds3.Tables[0].Rows[0]["Message"].ToString();
                        if (messageTemplate != "")
                        {

                            // The card header gives the company contact phone and name. If it has
                            // no rows, both values are passed as empty strings.
                            DataSet cardHeaddataset = dal.GetConfirmationCardHeaderDetails(Convert.ToInt32(partyids[i]), Convert.ToInt32(ds2.Tables[0].Rows[0]["CompanyId_Fk"].ToString()));
                            // The phone argument here is the raw dial code joined to the phone
                            // number. The number that is actually texted is built separately
                            // below, through GetCountryDailCode.
                            string messageBodyGuest3 = Helper.GetOriginalMessageFromEncodedMessageManage(messageTemplate, ds2.Tables[0].Rows[0]["LastName"].ToString(), ds2.Tables[0].Rows[0]["FirstName"].ToString(),
                            ds2.Tables[0].Rows[0]["DailCode"].ToString() + ds2.Tables[0].Rows[0]["PhoneNumber"]?.ToString(), ds2.Tables[0].Rows[0]["Res_Hours"].ToString(), ds2.Tables[0].Rows[0]["Res_Minutes"].ToString(), ds2.Tables[0].Rows[0]["Reserve_day_format"].ToString(), ds2.Tables[0].Rows[0]["Booking_Date"].ToString(),
                            ds2.Tables[0].Rows[0]["AdultCount"].ToString(), ds2.Tables[0].Rows[0]["ChildCount"].ToString(), ds2.Tables[0].Rows[0]["LocFrom"].ToString(), ds2.Tables[0].Rows[0]["LocTo"].ToString(), ds2.Tables[0].Rows[0]["PartyDirection"].ToString(),
                            ds2.Tables[0].Rows[0]["QuotedWait"].ToString(), "", "", ds2.Tables[0].Rows[0]["Code"].ToString(), ds2.Tables[0].Rows[0]["TotalCharge"].ToString(), ds2.Tables[0].Rows[0]["PaymentOption"].ToString(), partyids[i], "",
                             cardHeaddataset.Tables[0].Rows.Count == 0 ? "" : cardHeaddataset.Tables[0].Rows[0]["ContactPhone"].ToString(), cardHeaddataset.Tables[0].Rows.Count == 0 ? "" : cardHeaddataset.Tables[0].Rows[0]["CompanyName"].ToString(),
                                ds2.Tables[0].Rows[0]["ToLocationAddress"].ToString(), ds2.Tables[0].Rows[0]["ToLocationPhone"].ToString(), false);

                            // The destination is the country dial code from GetCountryDailCode,
                            // followed by the phone number and a trailing comma.
                            string pho = GetCountryDailCode(ds2.Tables[0].Rows[0]["DailCode"].ToString()) + ds2.Tables[0].Rows[0]["PhoneNumber"]?.ToString() + ",";


                            // The guest text goes out through SendMessageBandWidth with type "81",
                            // and the party's Name field is passed as the sender value.
                            Helper.SendMessageBandWidth(pho, messageBodyGuest3, Convert.ToInt32(partyids[i]), "81", ds2.Tables[0].Rows[0]["CompanyId_Fk"].ToString(), ds2.Tables[0].Rows[0]["Name"].ToString(), "TEXT", "MESSAGE");
                        }
                    }
                }

                string reslist = "";
                // A first GetManagerDetails call in "GetRole" mode finds the company's Manager
                // role id. Only the first row's RoleId_Pk is used.
                DataSet constatus = dal.GetManagerDetails(Convert.ToInt32(ds2.Tables[0].Rows[0]["CompanyId_Fk"].ToString()), "Manager", 0, "GetRole");
                string messageBodyGuest1 = "";
                if (constatus != null)
                {
                    if (constatus.Tables[0].Rows.Count > 0)
                    {
                        // If no role row comes back, reslist stays empty and no manager alerts are
                        // sent for this party.
                        reslist = constatus.Tables[0].Rows[0]["RoleId_Pk"].ToString();
                    }
                }
                string messageBody2 = "";
                string Subject = "";
                // The role id is passed back to GetManagerDetails in "GetManagerDetails" mode,
                // which returns the users who are alerted.
                if (reslist != "")
                {
                    // The company id is taken from the party row, so the alerts go to managers of
                    // the party's own company.
                    DataSet ds = dal.GetManagerDetails(Convert.ToInt32(ds2.Tables[0].Rows[0]["CompanyId_Fk"].ToString()), "Manager", Convert.ToInt32(reslist), "GetManagerDetails");
                    if (ds != null)
                    {

                        if (ds.Tables[0].Rows.Count > 0)
                        {

                            // Each manager row is handled on its own: load the user, build the
                            // phone number, render the message, then send through each enabled
                            // channel.
                            foreach (DataRow dr in ds.Tables[0].Rows)
                            {

                                string useridpk = dr["UserId_Pk"].ToString();
                                // The user's first row supplies the dial code, phone, channel
                                // flags, SMS gateway address and email.
                                DataSet dslast = dal.GetuserDetailsByUserId(Convert.ToInt32(useridpk));

                                // A blank dial code is replaced with "0" before the country
                                // lookup, so GetCountryDailCode always gets a non-empty value.
                                String DailCode1 = GetCountryDailCode(dslast.Tables[0].Rows[0]["DailCode"].ToString() == "" ? "0" : dslast.Tables[0].Rows[0]["DailCode"].ToString());
                                // If the lookup returns empty, the phone number is used alone. A
                                // comma is always appended.
                                string pho = (DailCode1.ToString() == "" ? string.Empty : DailCode1.ToString()) + dslast.Tables[0].Rows[0]["Phone"]?.ToString() + ",";
                                DataSet cardHeadDataset = dal.GetConfirmationCardHeaderDetails(Convert.ToInt32(partyids[i]), Convert.ToInt32(ds2.Tables[0].Rows[0]["CompanyId_Fk"].ToString()));


                                // Party type "11" uses template "1069" and the
                                // GetEncodedMessageInManagerAlertCancel formatter. Every other
                                // type uses template "1070" and the same formatter as the guest
                                // text.
                                if (ds2.Tables[0].Rows[0]["PartyTypeId_Fk"].ToString() != "11")
                                {
                                    DataSet ds4 = dal.GetNotificationsByType(ds2.Tables[0].Rows[0]["CompanyId_Fk"].ToString(), "1070");
                                    if (ds4.Tables[0].Rows.Count > 0)
                                    {
                                        messageBody2 = ds4.Tables[0].Rows[0]["Message"].ToString();
                                        Subject = ds4.Tables[0].Rows[0]["EmailSubject"].ToString();
                                        string status = ds2.Tables[0].Rows[0]["Status"].ToString().Trim();

                                        // The amount passed in is TotalCharge plus taxAmount,
                                        // ServiceTaxAmount and Gratuiaty, with blank values
                                        // counted as 0. For example, 50, 4, "" and 10 give "64".
                                        // The manager's own phone is passed where the guest call
                                        // passes an empty string.
                                        messageBodyGuest1 = Helper.GetOriginalMessageFromEncodedMessageManage(messageBody2, ds2.Tables[0].Rows[0]["FirstName"].ToString() == null ? "" : ds2.Tables[0].Rows[0]["FirstName"].ToString(), ds2.Tables[0].Rows[0]["LastName"].ToString(),
                                         ds2.Tables[0].Rows[0]["PhoneNumber"].ToString(), ds2.Tables[0].Rows[0]["Res_Hours"].ToString(), ds2.Tables[0].Rows[0]["Res_Minutes"].ToString(), ds2.Tables[0].Rows[0]["Reserve_day_format"].ToString(), ds2.Tables[0].Rows[0]["Booking_Date"].ToString(),
                                         ds2.Tables[0].Rows[0]["AdultCount"].ToString(), ds2.Tables[0].Rows[0]["ChildCount"].ToString(), ds2.Tables[0].Rows[0]["LocFrom"].ToString(), ds2.Tables[0].Rows[0]["LocTo"].ToString(),
                                         ds2.Tables[0].Rows[0]["PartyDirection"].ToString(), ds2.Tables[0].Rows[0]["QuotedWait"].ToString(), "", dslast.Tables[0].Rows[0]["Phone"].ToString(), ds2.Tables[0].Rows[0]["Code"].ToString(),
                                         (Convert.ToDecimal(ds2.Tables[0].Rows[0]["TotalCharge"].ToString() == "" ? "0" : ds2.Tables[0].Rows[0]["TotalCharge"].ToString()) + Convert.ToDecimal(ds2.Tables[0].Rows[0]["taxAmount"].ToString() == "" ? "0" : ds2.Tables[0].Rows[0]["taxAmount"].ToString()) + Convert.ToDecimal(ds2.Tables[0].Rows[0]["ServiceTaxAmount"].ToString() == "" ? "0" : ds2.Tables[0].Rows[0]["ServiceTaxAmount"].ToString()) + Convert.ToDecimal(ds2.Tables[0].Rows[0]["Gratuiaty"].ToString() == "" ? "0" : ds2.Tables[0].Rows[0]["Gratuiaty"].ToString())).ToString(),
                                         ds2.Tables[0].Rows[0]["PaymentOption"].ToString(), partyids[i], "", cardHeadDataset.Tables[0].Rows.Count == 0 ? "" : cardHeadDataset.Tables[0].Rows[0]["ContactPhone"].ToString(),
                                         cardHeadDataset.Tables[0].Rows.Count == 0 ? "" : cardHeadDataset.Tables[0].Rows[0]["CompanyName"].ToString(),
                                         ds2.Tables[0].Rows[0]["ToLocationAddress"].ToString(), ds2.Tables[0].Rows[0]["ToLocationPhone"].ToString(), false);

                                    }
                                }
                                else
                                {
                                    // messageBodyGuest1 and Subject are declared outside the
                                    // manager loop. If the template lookup returns no rows, they
                                    // keep whatever values they already had.
                                    DataSet ds4 = dal.GetNotificationsByType(ds2.Tables[0].Rows[0]["CompanyId_Fk"].ToString(), "1069");
                                    if (ds4.Tables[0].Rows.Count > 0)
                                    {
                                        messageBody2 = ds4.Tables[0].Rows[0]["Message"].ToString();
                                        Subject = ds4.Tables[0].Rows[0]["EmailSubject"].ToString();
                                        // This uses the same arguments and the same summed amount
                                        // as the other branch, but sends them through the manager
                                        // cancel-alert formatter.
                                        messageBodyGuest1 = Helper.GetEncodedMessageInManagerAlertCancel(messageBody2, ds2.Tables[0].Rows[0]["FirstName"].ToString() == null ? "" : ds2.Tables[0].Rows[0]["FirstName"].ToString(), ds2.Tables[0].Rows[0]["LastName"].ToString(),
                                         ds2.Tables[0].Rows[0]["PhoneNumber"].ToString(), ds2.Tables[0].Rows[0]["Res_Hours"].ToString(), ds2.Tables[0].Rows[0]["Res_Minutes"].ToString(), ds2.Tables[0].Rows[0]["Reserve_day_format"].ToString(), ds2.Tables[0].Rows[0]["Booking_Date"].ToString(),
                                         ds2.Tables[0].Rows[0]["AdultCount"].ToString(), ds2.Tables[0].Rows[0]["ChildCount"].ToString(), ds2.Tables[0].Rows[0]["LocFrom"].ToString(), ds2.Tables[0].Rows[0]["LocTo"].ToString(),
                                         ds2.Tables[0].Rows[0]["PartyDirection"].ToString(), ds2.Tables[0].Rows[0]["QuotedWait"].ToString(), "", dslast.Tables[0].Rows[0]["Phone"].ToString(), ds2.Tables[0].Rows[0]["Code"].ToString(),
                                               (Convert.ToDecimal(ds2.Tables[0].Rows[0]["TotalCharge"].ToString() == "" ? "0" : ds2.Tables[0].Rows[0]["TotalCharge"].ToString()) + Convert.ToDecimal(ds2.Tables[0].Rows[0]["taxAmount"].ToString() == "" ? "0" : ds2.Tables[0].Rows[0]["taxAmount"].ToString()) + Convert.ToDecimal(ds2.Tables[0].Rows[0]["ServiceTaxAmount"].ToString() == "" ? "0" : ds2.Tables[0].Rows[0]["ServiceTaxAmount"].ToString()) + Convert.ToDecimal(ds2.Tables[0].Rows[0]["Gratuiaty"].ToString() == "" ? "0" : ds2.Tables[0].Rows[0]["Gratuiaty"].ToString())).ToString(),
                                         ds2.Tables[0].Rows[0]["PaymentOption"].ToString(), partyids[i], "", cardHeadDataset.Tables[0].Rows.Count == 0 ? "" : cardHeadDataset.Tables[0].Rows[0]["ContactPhone"].ToString(),
                                         cardHeadDataset.Tables[0].Rows.Count == 0 ? "" : cardHeadDataset.Tables[0].Rows[0]["CompanyName"].ToString(),
                                         ds2.Tables[0].Rows[0]["ToLocationAddress"].ToString(), ds2.Tables[0].Rows[0]["ToLocationPhone"].ToString(), false);
                                    }
                                }

                                // The SMS, Text and EmailComm flags are checked separately, so one
                                // manager can get the alert through more than one channel. Each
                                // flag must parse as a boolean.
                                if (Convert.ToBoolean(dslast.Tables[0].Rows[0]["SMS"].ToString()))
                                {
                                    string freeSmsEmail = dslast.Tables[0].Rows[0]["FreeSMSEmail"].ToString();
                                    // The SMS channel sends the message as email to the user's
                                    // FreeSMSEmail address, with type "17", the party's CreatedBy
                                    // value and the template subject.
                                    Helper.SendSmsEmail(freeSmsEmail, messageBodyGuest1, Convert.ToInt32(partyids[i]), ds2.Tables[0].Rows[0]["CompanyId_Fk"].ToString(), "", ds2.Tables[0].Rows[0]["CreatedBy"].ToString(), "17", "SMS", "MESSAGE", Subject);
                                }
                                // The Text channel adds another comma to pho, which already ends
                                // in one.
                                if (Convert.ToBoolean(dslast.Tables[0].Rows[0]["Text"].ToString()))
                                {
                                    Helper.SendMessageBandWidth(pho + ",", messageBodyGuest1, Convert.ToInt32(partyids[i]), "15", ds2.Tables[0].Rows[0]["CompanyId_Fk"].ToString(), ds2.Tables[0].Rows[0]["CreatedBy"].ToString(), "TEXT", "MESSAGE");
                                }
                                // The email address is trimmed before sending. Both the email and
                                // Text channels use type "15".
                                if (Convert.ToBoolean(dslast.Tables[0].Rows[0]["EmailComm"].ToString()))
                                {
                                    Helper.SendSmsEmail(dslast.Tables[0].Rows[0]["Email"].ToString().Trim(), messageBodyGuest1, Convert.ToInt32(partyids[i]), ds2.Tables[0].Rows[0]["CompanyId_Fk"].ToString(), "", ds2.Tables[0].Rows[0]["CreatedBy"].ToString(), "15", "EMAIL", "MESSAGE", Subject);
                                }


                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies each ResBulkUpdate group as one DAL bulk update over that group's party ids. For
        /// each group it first rejects locked statuses and matching pick-up and drop-off locations.
        /// It then sends guest messages, writes history, and notifies the driver if asked. Groups
        /// are committed one at a time, so a later group that fails validation returns 101 after
        /// the earlier groups have been saved.
        /// </summary>
        public ReservationBulkUpdateResult ReservationBulkUpdate(List<ResBulkUpdate> bulkUpdate, string deviceType, string key)
        {
            // methodName and filePath are only used by the exception logging in the catch block.
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name.Trim();
            string filePath = GetType().ToString();
            string token = GetType().ToString();
            string refreshToken = GetType().ToString();
            string errorMessage = string.Empty;
            DataSet ds4 = new DataSet();
            ReservationBulkUpdateResult result = new ReservationBulkUpdateResult();
            string ids = "";
            try
            {
                // ids is reset for each group, so every DAL and message call below only sees that
                // group's parties.
                foreach (ResBulkUpdate partyInput in bulkUpdate)
                {
                    ids = "";
                    string[] partyids = partyInput.partyIds.Split(',');
                    DataSet ds14 = null;
                    bool validationPassed = false;


                    // This first pass checks every party in the group before anything is written.
                    // A status of "5", "6" or "8" on any party stops the whole call.
                    foreach (string id in partyids)
                    {
                        if (id != "")
                        {
                            ds4 = dal.GetPartyInfoByPartyID(Convert.ToInt32(id));


                            // The early return leaves this group's parties unchanged, but groups
                            // already processed in this call stay updated.
                            if (ds4.Tables[0].Rows[0]["Status"].ToString() == "5" || ds4.Tables[0].Rows[0]["Status"].ToString() == "6" || ds4.Tables[0].Rows[0]["Status"].ToString() == "8") // completed
                            {

                                result.ResposeCode = "101";
                                result.Description = "Completed/Cancelled/Pick-Up Parties can't be Updated";

                                return result;


                            }




                        }
                    }
                    // This second pass rebuilds the id list as normalized integers with a trailing
                    // comma, for example "12,15,". Success is set only when a non-empty id is
                    // found.
                    foreach (string id in partyids)
                    {
                        if (id != "")
                        {
                            // Convert.ToInt32 turns " 12" into "12", so stray spaces in the input
                            // do not reach the DAL list.
                            ids = ids + Convert.ToInt32(id) + ",";

                            result.ResposeCode = "1";
                            result.Description = "Success";

                        }
                    }
                    // ds14 is loaded before the update runs, so ReservationMessages receives the
                    // parties as they were before this change.
                    ds14 = dal.GetPartyInfoByPartyIdList(ids);
                    bool flag = false;




                    // The success code set in the second pass is what allows the field mapping and
                    // update to run.
                    if (result.ResposeCode == "1" && result.Description == "Success")
                    {
                        // Each field is sent only when its chk flag is set. Otherwise it becomes
                        // an empty string. The date falls back to the literal "1/1/0001" when it
                        // is unchecked or blank.
                        string resDate = (partyInput.chkDate ? (partyInput.ReservationDate == "" ? "1/1/0001" : partyInput.ReservationDate) : "1/1/0001");
                        string resTime = (partyInput.chkTime ? partyInput.ReservationTime : "");
                        string toLoc = (partyInput.chkTo ? partyInput.toLocation : "");
                        string fromLoc = (partyInput.chkFrom ? partyInput.FromLocation : "");
                        string driver = (partyInput.chkDriver ? partyInput.Driver : "");
                        string guestPhone = (partyInput.chkPhnNnum ? partyInput.PhoneNumber : "");
                        string rNum = (partyInput.chkRoom ? partyInput.RoomNumber : "");
                        string internalNotes = (partyInput.chkIntNotes ? partyInput.InternalNote : "");
                        string externalNotes = (partyInput.chkExtNotes ? partyInput.ExternalNote : "");
                        string quotedWait = (partyInput.chkquoted ? partyInput.QuotedWait : "");
                        // Locations are compared only when both are sent. Changing only one side,
                        // such as to "Airport" with no from location, skips the comparison.
                        if (toLoc == "" || fromLoc == "")
                        {

                            validationPassed = true;
                            result.ResposeCode = "1";
                            result.Description = "Success";

                        }
                        else
                        {
                            // Identical pick-up and drop-off values, such as "Hotel" and "Hotel",
                            // return 101 before this group is updated.
                            if (toLoc == fromLoc)
                            {
                                result.ResposeCode = "101";
                                result.Description = "Please check PickUp and DropOff locations can not be same!!";

                                return result;

                            }
                            validationPassed = true;
                            result.ResposeCode = "1";
                            result.Description = "Success";
                        }
                        // validationPassed is true on every path that reaches this point, so the
                        // result code is the real gate.
                        if (validationPassed && result.ResposeCode == "1" && result.Description == "Success")
                        {
                            // One DAL call applies all the selected fields to every id in the
                            // list. The returned DataSet is not read.
                            DataSet checkemail = dal.ReservationBulkUpdate(partyInput.companyId.ToString(), ids, resDate, resTime, fromLoc, toLoc, driver, guestPhone, quotedWait, rNum, internalNotes, externalNotes, partyInput.ModifiedBy);

                            // Guest notices use message type "79". Text and email are controlled
                            // by the group's chkSendText and chkSendEmail flags.
                            SendBulkMessage(ids, partyInput.chkSendText, partyInput.chkSendEmail, "79");
                            // One history entry covers the whole id list. The note records who
                            // made the change and the deviceType argument.
                            DataSet ds9 = dal.InsertPartyHistory(ids, "AddToParty", "", "", " Party bulkupdate is done by " + partyInput.ModifiedBy + " Form " + deviceType + " Mobile ", partyInput.ModifiedBy, "New Record",
                            Convert.ToInt32(partyInput.companyId.ToString()), "", "");
                            // The driver is notified only when chkNotifyDriver is set and a driver
                            // value was supplied. The driver is not taken from the
                            // chkDriver-filtered field.
                            if (partyInput.chkNotifyDriver && partyInput.Driver != "")
                            {
                                ReservationMessages(ids, ds14, partyInput.Driver, key);
                            }
                        }
                    }
                }
                // After every group succeeds, the final description is "Success " with a trailing
                // space, which differs from the per-group "Success".
                result.ResposeCode = "1";
                result.Description = "Success ";

            }
            catch (Exception ex)
            {
                // Any exception is logged and reported as code 101 with "Authorization failed ",
                // whatever the cause. Groups committed before the exception are not rolled back.
                ExceptionBAL.Exception(ex, methodName, filePath);
                errorMessage = Helper.ErrorXml(ex.Message, filePath);
                result.ResposeCode = "101";
                result.Description = "Authorization failed ";

            }


            return result;
        }

        /// <summary>
        /// Renders the company template for messageType once per party id and sends it by text or
        /// email as the flags ask. Parties with no template, or an empty template, are skipped
        /// without an error.
        /// </summary>
        private void SendBulkMessage(string keyVal, bool sendText, bool sendEmail, string messageType)
        {
            // RemoveEmptyEntries lets callers pass lists with a trailing comma, such as "12,15,",
            // without an empty id reaching Convert.ToInt32.
            string[] partyids = keyVal.Split(new String[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string p in partyids)
            {
                DataSet ds2 = dal.GetPartyInfoByPartyID(Convert.ToInt32(p));
                // The template is looked up separately for each party, using that party's company,
                // so mixed-company lists still get each company's own wording.
                DataSet ds3 = dal.GetNotificationsByType(Convert.ToString(ds2.Tables[0].Rows[0]["companyId_FK"]), messageType);
                // This checks that the template table exists before reading its rows.
                if (ds3.Tables.Count > 0)
                {
                    if (ds3.Tables[0].Rows.Count > 0)
                    {
                        string messageTemplate = ds3.Tables[0].Rows[0]["Message"].ToString();
                        string subject = ds3.Tables[0].Rows[0]["EmailSubject"].ToString();
                        // An empty Message means the party gets nothing on either channel.
                        if (messageTemplate != "")
                        {

                            // Blank money fields count as zero so that Convert.ToDecimal does not
                            // throw on "".
                            decimal luggagecost = Convert.ToDecimal((ds2.Tables[0].Rows[0]["luggagecost"].ToString() == "") ? "0" : ds2.Tables[0].Rows[0]["luggagecost"].ToString());
                            decimal tax = Convert.ToDecimal((ds2.Tables[0].Rows[0]["taxAmount"].ToString() == "") ? "0" : ds2.Tables[0].Rows[0]["taxAmount"].ToString());
                            decimal servicetax = Convert.ToDecimal((ds2.Tables[0].Rows[0]["ServiceTaxAmount"].ToString() == "") ? "0" : ds2.Tables[0].Rows[0]["ServiceTaxAmount"].ToString());
                            decimal Total = Convert.ToDecimal((ds2.Tables[0].Rows[0]["TotalCharge"].ToString() == "") ? "0" : ds2.Tables[0].Rows[0]["TotalCharge"].ToString());
                            String pho = GetCountryDailCode(ds2.Tables[0].Rows[0]["DailCode"].ToString()) + ds2.Tables[0].Rows[0]["PhoneNumber"]?.ToString();
                            String emailid = ds2.Tables[0].Rows[0]["Email"].ToString();
                            DataSet cardHeadDataset = dal.GetConfirmationCardHeaderDetails(Convert.ToInt32(p), Convert.ToInt32(ds2.Tables[0].Rows[0]["companyId_FK"]));


                            // The total passed in is TotalCharge plus tax, service tax and
                            // luggage, formatted to two decimals. For example, 40 + 3.2 + 1.5 + 0
                            // gives "44.70". A blank ChildCount is sent as "0".
                            string messageBodyGuest = Helper.GetOriginalMessageFromEncodedMessageDataset(messageTemplate, ds2.Tables[0].Rows[0]["FirstName"].ToString(), ds2.Tables[0].Rows[0]["LastName"].ToString(),
                             ds2.Tables[0].Rows[0]["PhoneNumber"].ToString(), ds2.Tables[0].Rows[0]["Res_Hours"].ToString(), ds2.Tables[0].Rows[0]["Res_Minutes"] == null ? "0" : ds2.Tables[0].Rows[0]["Res_Minutes"].ToString(), ds2.Tables[0].Rows[0]["Reserve_day_format"].ToString(), ds2.Tables[0].Rows[0]["Booking_Date"].ToString(),
                             ds2.Tables[0].Rows[0]["AdultCount"].ToString(), ds2.Tables[0].Rows[0]["ChildCount"].ToString() == "" ? "0" : ds2.Tables[0].Rows[0]["ChildCount"].ToString(), ds2.Tables[0].Rows[0]["LocFrom"].ToString(), ds2.Tables[0].Rows[0]["LocTo"].ToString(), "", "", "", "",
                            "", (Total + tax + servicetax + luggagecost).ToString("0.00"), "56", p, "", cardHeadDataset.Tables[0].Rows.Count == 0 ? "" : cardHeadDataset.Tables[0].Rows[0]["ContactPhone"].ToString(), cardHeadDataset.Tables[0].Rows.Count == 0 ? "" : cardHeadDataset.Tables[0].Rows[0]["CompanyName"].ToString(), ds2.Tables[0].Rows[0]["ToLocationAddress"].ToString(), ds2.Tables[0].Rows[0]["ToLocationPhone"].ToString(), false);

                            // Texts go to the dial-code-prefixed phone with a trailing comma,
                            // using type "79" whatever the messageType is.
                            if (sendText)
                                Helper.SendMessageBandWidth(pho + ",", messageBodyGuest, Convert.ToInt32(p), "79", ds2.Tables[0].Rows[0]["companyId_FK"].ToString(), ds2.Tables[0].Rows[0]["CreatedBy"].ToString(), "TEXT", "MESSAGE");
                            // Email needs both the sendEmail flag and a non-empty address on the
                            // party row. It uses type "21".
                            if (sendEmail)
                                if (emailid != "")
                                    Helper.SendSmsEmail(emailid, messageBodyGuest, Convert.ToInt32(p), ds2.Tables[0].Rows[0]["companyId_FK"].ToString(), "", "", "21", "EMAIL", "MESSAGE", subject);
                        }

                    }
                }
            }
        }
        /// <summary>
        /// Loads a company's note entries and splits them into internal notes from the first result
        /// table and external notes from the second. Each list is mapped row by row with the same
        /// column layout.
        /// </summary>
        public Notes GetnternalAndExtrenalNotes(int companyId, int status, int noteType, string deviceType, string key)
        {
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name.Trim();
            string filePath = GetType().ToString();
            string token = GetType().ToString();
            string refreshToken = GetType().ToString();
            string errorMessage = string.Empty;
            DataSet ds4 = new DataSet();
            int intStatus = 0;
            Notes result = new Notes();
            List<InternalNotes> list1 = new List<InternalNotes>();
            List<ExternalNotes> list2 = new List<ExternalNotes>();
            DataSet ds9 = new DataSet();
            try
            {
                // The DAL returns a two-table DataSet. The code reads the internal entries from
                // "table" and the external entries from "table1".
                ds9 = dal.GetnternalAndExtrenalNotes(companyId, status, noteType);
                if (ds9 != null)
                {
                    // Internal notes are read only when Tables[0] has rows. Otherwise list1 stays
                    // empty but is still returned if external notes exist.
                    if (ds9.Tables[0].Rows.Count > 0)
                    {
                        // CompanyId, NoteId_Pk and status must parse as Int32 and boolean, or the
                        // mapping throws and the catch returns the result without a code.
                        foreach (DataRow dr1 in ds9.Tables["table"].Rows)
                        {
                            InternalNotes internalNote = new InternalNotes();
                            internalNote.NoteId_Pk = Convert.ToInt32(dr1["NoteId_Pk"].ToString());
                            internalNote.NotesName = dr1["NotesName"].ToString();
                            internalNote.NotesDescription = dr1["NotesDescription"].ToString();
                            internalNote.IntNotes = dr1["InternalNotes"].ToString();
                            internalNote.ExtNotes = dr1["ExternalNotes"].ToString();
                            internalNote.status = Convert.ToBoolean(dr1["status"].ToString());
                            internalNote.CompanyId_Fk = Convert.ToInt32(dr1["CompanyId"].ToString());
                            internalNote.CreatedDate = dr1["CreatedDate"].ToString();
                            internalNote.CreatedBy = dr1["CreatedBy"].ToString();
                            internalNote.ModifiedBy = dr1["ModifiedBy"].ToString();
                            internalNote.ModifiedDate = dr1["ModifiedDate"].ToString();
                            list1.Add(internalNote);
                        }
                    }
                }
                // The call succeeds when either table has rows. Both lists are always set on
                // success, and one of them may be empty.
                if (ds9 != null && (ds9.Tables[0].Rows.Count > 0 || ds9.Tables[1].Rows.Count > 0))
                {
                    foreach (DataRow dr1 in ds9.Tables["table1"].Rows)
                    {
                        ExternalNotes externalNote = new ExternalNotes();
                        externalNote.NoteId_Pk = Convert.ToInt32(dr1["NoteId_Pk"].ToString());
                        externalNote.NotesName = dr1["NotesName"].ToString();
                        externalNote.NotesDescription = dr1["NotesDescription"].ToString();
                        externalNote.IntNotes = dr1["InternalNotes"].ToString();
                        externalNote.ExtNotes = dr1["ExternalNotes"].ToString();
                        externalNote.status = Convert.ToBoolean(dr1["status"].ToString());
                        externalNote.CompanyId_Fk = Convert.ToInt32(dr1["CompanyId"].ToString());
                        externalNote.CreatedDate = dr1["CreatedDate"].ToString();
                        externalNote.CreatedBy = dr1["CreatedBy"].ToString();
                        externalNote.ModifiedBy = dr1["ModifiedBy"].ToString();
                        externalNote.ModifiedDate = dr1["ModifiedDate"].ToString();
                        list2.Add(externalNote);
                    }
                    // The success code and both lists are set together only in this branch.
                    result.ResposeCode = "1";
                    result.Description = "Success";
                    result.InternalNotes = list1;
                    result.ExternalNotes = list2;
                }
                else
                {
                    // When both tables are empty, the call returns 101 "NodataFound" with null
                    // lists.
                    result.ResposeCode = "101";
                    result.Description = "NodataFound";
                }
            }
            catch (Exception ex)
            {
                // The catch only logs the error. ResposeCode and Description stay unset on
                // failure, unlike the other methods here.
                ExceptionBAL.Exception(ex, methodName, filePath);
                errorMessage = Helper.ErrorXml(ex.Message, filePath);
            }

            return result;
        }

        /// <summary>
        /// Converts a comma-separated set of parties to G-Map or WillCall status. Every id is
        /// checked first, and the whole request stops at the first party that fails. Only after all
        /// ids pass does one DAL call and one history entry run. Any other commandType leaves the
        /// result empty and writes nothing.
        /// </summary>
        public ShuttleQEntities.ChangestatusToGmapResult ConverttoGmapPending(string PartyIds, int status, string ModifiedBy,
           string commandType, bool notifyGuest, string DeviceType, string Key)
        {
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name.Trim();
            string filePath = GetType().ToString();
            string token = GetType().ToString();
            string refreshToken = GetType().ToString();
            string errorMessage = string.Empty;
            DataSet ds4 = new DataSet();
            ChangestatusToGmapResult list1 = new ChangestatusToGmapResult();
            DataSet ds = new DataSet();
            // Empty entries, such as the one after a trailing comma, are skipped inside the loop.
            string[] str = PartyIds.Split(',');
            try
            {
                string partyid = "";
                // partyid builds up as a normalized list like "12,15,". Nothing is written until
                // the loop finishes, so a rejection leaves every party unchanged.
                foreach (string p in str)
                {
                    if (p != "")
                    {

                        ds4 = dal.GetPartyInfoByPartyID(Convert.ToInt32(p));
                        // The G-Map check rejects statuses "5", "6" and "8", as the bulk update
                        // does.
                        if (commandType == "Gmap")
                        {
                            if (ds4.Tables[0].Rows[0]["Status"].ToString() == "5" || ds4.Tables[0].Rows[0]["Status"].ToString() == "6" || ds4.Tables[0].Rows[0]["Status"].ToString() == "8") // completed
                            {
                                list1.ResposeCode = "101";
                                list1.Description = "Completed/ Cancelled/ Pick-Up Partys can't be Convert to G-Map";

                                return list1;
                            }
                            // A DriverId_Fk of "-1" blocks G-Map conversion, so every party needs
                            // an assigned driver.
                            if (ds4.Tables[0].Rows[0]["DriverId_Fk"].ToString() == "-1")
                            {
                                list1.ResposeCode = "101";
                                list1.Description = "Please check some of the party is not assigned driver";

                                return list1;
                            }
                            // The success code is set for each accepted party, and the check after
                            // the loop depends on it.
                            partyid = partyid + Convert.ToInt32(p) + ",";
                            list1.ResposeCode = "1";
                            list1.Description = "Success";
                        }
                        else if (commandType == "WillCall")
                        {
                            // WillCall is allowed only for party type "12" with payment option
                            // "58" or "-1". Any other combination ends the request.
                            if (ds4.Tables[0].Rows[0]["PartyTypeId_Fk"].ToString() == "12" && (ds4.Tables[0].Rows[0]["PaymentOptionId"].ToString() == "58" || ds4.Tables[0].Rows[0]["PaymentOptionId"].ToString() == "-1"))
                            {
                                partyid = partyid + Convert.ToInt32(p) + ",";
                                list1.ResposeCode = "1";
                                list1.Description = "Success";
                            }
                            else
                            {
                                // Rejected parties get one of two messages: a type "11" party gets
                                // the dispatch message, and every other party gets the paid
                                // message.
                                if (ds4.Tables[0].Rows[0]["PartyTypeId_Fk"].ToString() == "11")
                                {
                                    list1.ResposeCode = "101";
                                    list1.Description = "Dispatch parties Cannot Convert to Willcall ";

                                    return list1;
                                }
                                else
                                {
                                    list1.ResposeCode = "101";
                                    list1.Description = "Some of parties are Paid Cannot Convert to Willcall ";

                                    return list1;
                                }




                            }
                        }
                    }



                }
                // The update runs only if at least one party passed. An id list made of empty
                // entries leaves the code unset and skips it.
                if (list1.ResposeCode == "1" && list1.Description == "Success")
                {
                    // The status argument, the device and the key are passed straight to the DAL.
                    // The returned DataSet is not read.
                    ds = dal.ConverttoGmapPending(partyid, status, ModifiedBy, DeviceType, Key);
                    if (commandType == "Gmap")
                    {
                        // The company id for the history entry comes from ds4, which holds the
                        // last party loaded in the loop.
                        dal.InsertPartyHistory(partyid, "AddToParty", "", "", " Party converted into G-Map is done by " + ModifiedBy + " Form " + DeviceType + " Mobile ", ModifiedBy, "New Record", Convert.ToInt32(ds4.Tables[0].Rows[0]["CompanyId_Fk"].ToString()), "", "");
                    }
                    else if (commandType == "WillCall")
                    {
                        dal.InsertPartyHistory(partyid, "AddToParty", "", "", " Party converted into WillCall is done by " + ModifiedBy + " Form " + DeviceType + " Mobile ", ModifiedBy, "New Record", Convert.ToInt32(ds4.Tables[0].Rows[0]["CompanyId_Fk"].ToString()), "", "");
                    }

                }
            }
            catch (Exception ex)
            {
                // Exceptions, including parse errors on ids, are logged and returned as 101
                // "Authorization failed ".
                ExceptionBAL.Exception(ex, methodName, filePath);
                errorMessage = Helper.ErrorXml(ex.Message, filePath);
                list1.ResposeCode = "101";
                list1.Description = "Authorization failed ";

            }


            return list1;
        }

        /// <summary>
        /// Applies each ConvertionInputs entry through dal.ActiveConversions, then sends the guest
        /// notice and writes the history entry that match its commandType and Status. Entries are
        /// committed one at a time, so an exception partway through leaves the earlier entries
        /// converted.
        /// </summary>
        public Convertions ActiveConversions(List<ConvertionInputs> partyInputs, string deviceType, string Key)
        {
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name.Trim();
            string filePath = GetType().ToString();
            string token = GetType().ToString();
            string refreshToken = GetType().ToString();
            string errorMessage = string.Empty;
            DataSet ds = new DataSet();
            Convertions result = new Convertions();
            try
            {
                string DriverId = "-1";
                // The result is set to success after each entry, so it reflects the last entry
                // that finished.
                foreach (ConvertionInputs partyInput in partyInputs)
                {
                    string[] partyids = partyInput.PartyIds.Split(',');
                    // Only the first id in the list is loaded, so the first entry must be a valid
                    // party id.
                    string onePartyid = partyInput.PartyIds.Split(',')[0];
                    DataSet ds1 = dal.GetPartyInfoByPartyID(Convert.ToInt32(onePartyid));
                    DriverId = ds1.Tables[0].Rows[0]["DriverId_Fk"].ToString();


                    // For Reservation commands the time is added to BookingDate on the input
                    // object before the DAL call, for example "3/4/2024" and "10:30" give
                    // "3/4/2024 10:30".
                    if (partyInput.commandType == "Reservation")
                        partyInput.BookingDate = partyInput.BookingDate + " " + partyInput.Time;
                    // A blank QuotedWait becomes 0. The device argument to the DAL is fixed as
                    // "iOS", while deviceType is only used in the history note.
                    ds = dal.ActiveConversions(partyInput.CompanyId, partyInput.PartyIds, partyInput.ModifiedBy, partyInput.Status, partyInput.CompanyKey, partyInput.QuotedWait == "" ? 0 : Convert.ToInt32(partyInput.QuotedWait), partyInput.commandType, Convert.ToInt32(partyInput.PartyTypeId), partyInput.BookingDate, "iOS");
                    // Reservation with status "59" is matched first, so it sends message type "61"
                    // and never reaches the plain Reservation branch.
                    if (partyInput.Status == "59" && partyInput.commandType == "Reservation")
                    {
                        SendBulkMessage(partyInput.PartyIds, partyInput.notifyGuest, false, "61");
                        dal.InsertPartyHistory(partyInput.PartyIds, "AddToParty", "", "", " Party converted into Pending is done by " + partyInput.ModifiedBy + " Form " + deviceType + " Mobile ", partyInput.ModifiedBy, "New Record", Convert.ToInt32(partyInput.CompanyId), "", "");
                    }
                    else if (partyInput.commandType == "Dispatch")
                    {
                        // Dispatch sends type "21" to the guest by text only. The email flag is
                        // false in every branch.
                        SendBulkMessage(partyInput.PartyIds, partyInput.notifyGuest, false, "21");
                        // The driver is assigned only when DriverId is non-empty, and this happens
                        // after the conversion call.
                        if (partyInput.DriverId != "")
                            dal.AssignDriverToParty(partyInput.PartyIds, partyInput.DriverId, partyInput.ModifiedBy);
                        dal.InsertPartyHistory(partyInput.PartyIds, "AddToParty", "", "", " Party converted into Dispatch is done by " + partyInput.ModifiedBy + " Form " + deviceType + " Mobile ", partyInput.ModifiedBy, "New Record", Convert.ToInt32(partyInput.CompanyId), "", "");
                    }
                    else if (partyInput.commandType == "Reservation")
                    {
                        // A plain Reservation conversion sends type "20". Command types that match
                        // no branch still get converted and reported as success.
                        SendBulkMessage(partyInput.PartyIds, partyInput.notifyGuest, false, "20");
                        dal.InsertPartyHistory(partyInput.PartyIds, "AddToParty", "", "", " Party converted into Reservation is done by " + partyInput.ModifiedBy + " Form " + deviceType + " Mobile ", partyInput.ModifiedBy, "New Record", Convert.ToInt32(partyInput.CompanyId), "", "");
                    }

                    // Success is written after each entry, and a later exception replaces it with
                    // 101.
                    result.ResposeCode = "1";
                    result.Description = "Success";
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and the result becomes 101 "Authorization failed ", but
                // entries converted before the failure stay converted.
                ExceptionBAL.Exception(ex, methodName, filePath);
                errorMessage = Helper.ErrorXml(ex.Message, filePath);
                result.ResposeCode = "101";
                result.Description = "Authorization failed ";

            }


            return result;
        }
    }
}

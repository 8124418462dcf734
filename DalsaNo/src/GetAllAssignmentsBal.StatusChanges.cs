/*
 * Handles driver-app actions on a batch of parties: pickup and drop-off status changes, texts and
 * emails, driver assignment and un-assignment, cancellation, undoing a pickup, and moving pending
 * parties to active. Most methods turn the party list into an id string with KeyValues or
 * KeyValue, run the shared Check helpers where the action has preconditions, call dal, and copy
 * respcode and description from row 0 of its "Table" result into the reply. History rows, pickup
 * and drop-off counts, texts, emails and push notifications follow that database call. Each method
 * logs and swallows exceptions through ExceptionBAL, then returns its reply object. The assigned
 * member is written by two methods, so its value carries between calls on the same instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using ShuttleQEntities;
using ShuttleQDAL;
using System.Data;
using System.Web.Script.Serialization;
using Stripe;
namespace DalsaNo
{
    public partial class GetAllAssignmentsBal
    {
        #region Methods

        /// <summary>
        /// Applies a DROPOFF or PICKUP to every party in item and returns the database reply plus
        /// refreshed counts for the company and driverId. DROPOFF must pass three gates and a
        /// driver check in order, and stops at the first that fails. PICKUP has no gates. The type
        /// match is case-sensitive, so any other value, including lowercase, returns an empty
        /// reply.
        /// </summary>
        public PartyStatusResult UpdatePartyStatus(List<Parties> item, string deviceType, string key, string CompanyId, string driverId, string type, string longitude, string latitude, string modifiedBy, string status, string DeviceToken)
        {
            // The method name and class text are used only in the catch block, to tag the logged
            // exception.
            var functionName = System.Reflection.MethodBase.GetCurrentMethod().Name.Trim();
            string className = base.ToString();
            string returnResult = string.Empty;
            DataSet result = new DataSet();
            DataSet dt = new DataSet();
            List<PartysCounts> counts = new List<PartysCounts>();
            // rowIndex stays 0: each reply reads only the first row of the "Table" result.
            int rowIndex = 0;
            PartyStatusResult Response = new PartyStatusResult();
            try
            {
                // One id string covers every party in item. The same string goes to the checks,
                // the update and the history calls, so the parties are handled as one batch.
                string partyIds = KeyValues("PartyId_Pk", item);
                if (type == "DROPOFF")
                {
                    // A true result lets the drop-off continue. Each failed gate answers 116 with
                    // its own description, so callers can tell the three failures apart only by
                    // text.
                    if(CheckPartyIsAlreadyCancelled(partyIds, item))
                    {
                        if(CheckPartyIsAlreadyDroppedOff(partyIds, item))
                        {
                            if (CheckPartyIsAlreadyPaid(partyIds, item))
                            {
                                // assigned is a class member, not a local, so this write is
                                // visible to other methods on the same instance.
                                // AssignDriverToParty also sets it.
                                assigned = CheckPartyIsAssignedDriver(partyIds, item, driverId);
                                if (!assigned)
                                {
                                    // 111 asks the app to confirm an override. Nothing is updated,
                                    // no counts are returned and no history is written.
                                    Response.ResposeCode = "111";
                                    Response.Description = "Do you want override the existing driver?";
                                }
                                else
                                {
                                    // The update's respcode and description are passed back
                                    // unchanged even when the code is not 1. The counts and driver
                                    // history below are produced regardless of that code.
                                    result = dal.UpdatePartyStatus(key, driverId, type, partyIds, modifiedBy, status);
                                    string rspcode = result.Tables["Table"].Rows[rowIndex]["respcode"].ToString();
                                    string desc = result.Tables["Table"].Rows[rowIndex]["description"].ToString();
                                    Response.ResposeCode = rspcode;
                                    Response.Description = desc;
                                    // Counts are for the driverId passed in. A non-numeric
                                    // CompanyId throws here after the status update is saved, so
                                    // the reply keeps the database code but carries no counts.
                                    dt = dal.GetPickupAndDropoffCounts(Convert.ToInt32(CompanyId), driverId);
                                    // Each row becomes one entry, and each field is a count
                                    // followed by a size in brackets. For example, mydropoffcounts
                                    // 3 and mydropoffsize 12 give "3(12)".
                                    foreach (DataRow dr in dt.Tables["table"].Rows)
                                    {
                                        PartysCounts count = new PartysCounts
                                        {
                                            MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"].ToString() + ")",
                                            MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")",
                                            Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")"
                                        };
                                        counts.Add(count);
                                    }
                                    Response.PickupAndDropoffCounts = counts;
                                    // Drop-off writes only a driver history entry; the pickup
                                    // branch also writes a party history entry.
                                    CreateDriverHistory(Convert.ToInt32(driverId), "Dropped Off", modifiedBy, Convert.ToInt32(CompanyId), key, partyIds, longitude, latitude, DeviceToken);
                                }
                            }
                            else
                            {
                                Response.ResposeCode = "116";
                                Response.Description = "One or more parties not paid the amount!!";
                            }
                        }
                        else
                        {
                            Response.ResposeCode = "116";
                            Response.Description = "Completed parties can not be dropped off!!";
                        }
                    }
                    else
                    {
                        Response.ResposeCode = "116";
                        Response.Description = "Cancelled parties can not be dropped off!!";
                    }
                }
                // The two type blocks are separate ifs, but a single type string can match only
                // one of them.
                if (type == "PICKUP")
                {
                    // Pickup calls the update with no checks in this method, and whatever the DAL
                    // returns is passed back as it is.
                    result = dal.UpdatePartyStatus(key, driverId, type, partyIds, modifiedBy, status);
                    string rspcode = result.Tables["Table"].Rows[rowIndex]["respcode"].ToString();
                    string desc = result.Tables["Table"].Rows[rowIndex]["description"].ToString();
                    Response.ResposeCode = rspcode;
                    Response.Description = desc;
                    dt = dal.GetPickupAndDropoffCounts(Convert.ToInt32(CompanyId), driverId);
                    foreach (DataRow dr in dt.Tables["table"].Rows)
                    {
                        PartysCounts count = new PartysCounts
                        {
                            MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"].ToString() + ")",
                            MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")",
                            Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")"
                        };
                        counts.Add(count);
                    }
                    Response.PickupAndDropoffCounts = counts;
                    // Party history is written whatever respcode the update returned. deviceType
                    // is joined directly to "Mobile", so "iOS" gives "iOSMobile".
                    CrearePartyHistory(partyIds, "Party Pickup is done by " + modifiedBy + " From " + deviceType + "Mobile", modifiedBy, Convert.ToInt32(CompanyId));
                    // Driver id -3 gets no driver history. Any other value must parse as an
                    // integer, or Convert.ToInt32 throws into the catch after the update and party
                    // history are saved.
                    if (driverId != "-3")
                        CreateDriverHistory(Convert.ToInt32(driverId), "Picked up", modifiedBy, Convert.ToInt32(CompanyId), key, partyIds, longitude, latitude, DeviceToken);
                }
            }
            catch (Exception e)
            {
                // The exception is logged and not rethrown. Response goes back with whatever was
                // set before the throw, so a failure in the first DAL call yields a reply with no
                // code.
                ExceptionBAL.Exception(e,functionName,className);
                returnResult = Helper.ErrorXml(e.Message, className);
            }
            return Response;
        }
        /// <summary>
        /// Sends a text, an email, or both. With typeofMessage "party", placeholders are filled
        /// separately for each party; with "custom", the message goes as written to drivers,
        /// parties or both. IsText and IsEmail must each be exactly "1" to enable their channel.
        /// Any other typeofMessage returns an empty reply.
        /// </summary>
        public PartymessageResult SendMessage(List<Parties> item, string message, string companyId, string deviceType, string key, string typeofMessage, string typeId, string userName, string custommessageType, string IsText, string IsEmail)
        {
    
            var functionName = System.Reflection.MethodBase.GetCurrentMethod().Name.Trim();
            string className = base.ToString();
            string returnResult = string.Empty;
            string orgMessage = "";
            DataSet result = new DataSet();
            PartymessageResult Response = new PartymessageResult();
            try
            {
                // Only the %20 escape is decoded; any other percent escape stays in the text.
                message = message.Replace("%20", " ");
                if (typeofMessage == "party")
                {

                    #region Text Send
                    if (IsText == "1")
                    {
                        foreach (var p in item)
                        {
                            // Placeholders are resolved per party, so each recipient gets their
                            // own values. The caller's typeId is passed through to the sender.
                            orgMessage = Helper.GetOriginalMessageFromEncodedMessage(message, p, companyId);
                            // The number is sent with a trailing comma, the recipient form every
                            // SendMessageBandWidth call in this file uses.
                            Helper.SendMessageBandWidth(p.PhoneNumber + ",", orgMessage, Convert.ToInt32(p.PartyId), typeId, companyId, userName, "TEXT","MESSAGE");
                        }
                    }
                    #endregion
                    #region email send
                    if (IsEmail == "1")
                    {
                        foreach (var p in item)
                        {
                            // Parties with an empty email are skipped. The text loop above has no
                            // matching check on phone numbers.
                            if (p.Email.ToString() != "")
                            {
                                orgMessage = Helper.GetOriginalMessageFromEncodedMessage(message, p, companyId);
                                Helper.SendSmsEmail(p.Email, orgMessage, Convert.ToInt32(p.PartyId), companyId, "", userName, typeId, "EMAIL", "MESSAGE", "Email Notification from ShuttleQ");
                            }
                        }
                    }
                    #endregion
                    // The reply becomes 1 once the loops finish. The senders' results are not
                    // read, so the code means the sends were attempted, not that they were
                    // delivered.
                    Response.ResposeCode = "1";
                    Response.Description = "Message sent successfully";
                }
                else if (typeofMessage == "custom")
                {
                    // custommessageType 1 targets drivers, 2 targets parties and 3 targets both.
                    // Any other value leaves the reply without a code. Custom messages skip
                    // placeholder filling and use typeId "0".
                    if (custommessageType == "1")
                    {

                        #region Text Msg to Drivers
                        if (IsText == "1")
                        {
                            foreach (var p in item)
                            {
                                // Driver texts go only to parties whose SMSProvider is "Text", and
                                // the number used is the DriverPhone carried on the party.
                                if (p.SMSProvider == "Text")
                                {
                                    Helper.SendMessageBandWidth(p.DriverPhone + ",", message, p.PartyId, "0", companyId, userName, "TEXT","MESSAGE");
                                }
                            }
                        }
                        #endregion
                        #region Email to Drivers
                        if (IsEmail == "1")
                        {
                            foreach (var p in item)
                            {
                                var driverID = Convert.ToInt32(p.DriverId);
                                // Ids -1, -2 and -3 are excluded from employee lookups throughout
                                // this file. Every other id is looked up to find the driver's
                                // email.
                                if (driverID != -1 && driverID != -2 && driverID != -3)
                                {
                                    DataSet dr = dal.GetEmployeeDetailsById(Convert.ToInt32(companyId), driverID.ToString() == "" ? "0" : driverID.ToString());
                                    // Rows[0] is read without a row count check. An id with no
                                    // employee row throws, ends the whole send in the catch, and
                                    // leaves the reply without a code.
                                    var driveremail = dr.Tables[0].Rows[0]["Email"].ToString();
                                    if (driveremail.ToString() != "")
                                    {
                                        // A driver who appears on several parties receives one
                                        // email per party.
                                        Helper.SendSmsEmail(driveremail, message, Convert.ToInt32(p.PartyId), companyId, "", userName, "0", "EMAIL", "MESSAGE", "Email Notification from ShuttleQ");
                                    }
                                }
                            }
                        }
                        #endregion
                        Response.ResposeCode = "1";
                        Response.Description = "Message sent successfully";
                    }
                    else if (custommessageType == "2")
                    {
                        #region Text Msg to Party
                        if (IsText == "1")
                        {
                            foreach (var p in item)
                            {
                                // Party texts go to every party in item, with no check for an
                                // empty number.
                                Helper.SendMessageBandWidth(p.PhoneNumber + ",", message, p.PartyId, "0", companyId, userName, "TEXT", "MESSAGE");
                            }
                        }
                        #endregion
                        #region Email to Party
                        if (IsEmail == "1")
                        {
                            foreach (var p in item)
                            {
                                if (p.Email.ToString() != "")
                                {
                                    Helper.SendSmsEmail(p.Email, message, Convert.ToInt32(p.PartyId), companyId, "", userName, "0", "EMAIL", "MESSAGE", "Email Notification from ShuttleQ");
                                }
                            }
                        }
                        #endregion
                        Response.ResposeCode = "1";
                        Response.Description = "Message sent successfully";
                    }
                    else if (custommessageType == "3")
                    {
                        #region Text Msg to driver and party
                        if (IsText == "1")
                        {
                            foreach (var p in item)
                            {
                                if (p.SMSProvider == "Text")
                                {
                                    // In mode 3 the driver text still depends on SMSProvider,
                                    // while the party text below is sent for every party.
                                    Helper.SendMessageBandWidth(p.DriverPhone + ",", message, p.PartyId, "0", companyId, userName, "TEXT","MESSAGE");
                                }
                                Helper.SendMessageBandWidth(p.PhoneNumber + ",", message, p.PartyId, "0", companyId, userName, "TEXT", "MESSAGE");
                            }
                        }
                        #endregion
                        #region Email to driver and party
                        if (IsEmail == "1")
                        {
                            foreach (var p in item)
                            {
                                if (p.Email.ToString() != "")
                                {
                                    Helper.SendSmsEmail(p.Email, message, Convert.ToInt32(p.PartyId), companyId, "", userName, "0", "EMAIL", "MESSAGE", "Email Notification from ShuttleQ");
                                }
                                // The driver email here uses the same id filter and unchecked
                                // Rows[0] lookup as mode 1.
                                int drid = Convert.ToInt32(p.DriverId);
                                if (drid != -1 && drid != -2 && drid != -3)
                                {
                                    DataSet dr = dal.GetEmployeeDetailsById(Convert.ToInt32(companyId), drid.ToString() == "" ? "0" : drid.ToString());
                                    var driveremail = dr.Tables[0].Rows[0]["Email"].ToString();
                                    if (driveremail.ToString() != "")
                                    {
                                        Helper.SendSmsEmail(driveremail, message, Convert.ToInt32(p.PartyId), companyId, "", userName, "0", "EMAIL", "MESSAGE", "Email Notification from ShuttleQ");
                                    }
                                }
                            }
                        }
                        #endregion
                        Response.ResposeCode = "1";
                        Response.Description = "Message sent successfully";
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionBAL.Exception(e, functionName, className);
                returnResult = Helper.ErrorXml(e.Message, className);
            }
            return Response;
        }
        /// <summary>
        /// Assigns driverId to every party, un-assigns when it is -1, or hands the parties to the
        /// pool the messages call "any available driver" when it is -2. notifydriver decides only
        /// whether drivers are notified; the database write happens either way. Picked-up parties
        /// are refused. When the driver check fails, the reply 111 asks for confirmation.
        /// </summary>
        public AssignDriverResult AssignDriverToParty(List<Parties> item, string driverId, string deviceTocken, bool notifydriver, string companyId, string deviceType, string key, string userName)
        {
            var functionName = System.Reflection.MethodBase.GetCurrentMethod().Name.Trim();
            string className = base.ToString();
            string returnResult = string.Empty;
            DataSet result = new DataSet();
            int rowIndex = 0;
            AssignDriverResult Response = new AssignDriverResult();
            try
            {
                string partyIds = KeyValues("PartyId_Pk", item);

                // CheckPartyIsPickedUp runs up to three times with the same arguments. True means
                // the parties are picked up, the same reading PartyUndopickup relies on.
                if (CheckPartyIsPickedUp(partyIds, item))
                {
                    assigned = CheckPartyIsAssignedDriver(partyIds, item, driverId);
                    // For picked-up parties, -2 forces assigned to true, so the flow skips the
                    // override prompt and reaches the picked-up branch below.
                    if (driverId == "-2")
                    {
                        Response.ResposeCode = "118";
                        Response.Description = "Cannot assign any available driver for the picked up record";
                        assigned = true;
                    }
                }
                else
                {
                    assigned = CheckPartyIsAssignedDriver(partyIds, item, driverId);

                }
                // With the driver check failed, picked-up parties get 119 and others get the 111
                // override prompt. Neither changes data.
                if (!assigned)
                {
                    if (CheckPartyIsPickedUp(partyIds, item))
                    {
                        Response.ResposeCode = "119";
                        Response.Description = "Cannot assign driver for picked up parties";
                    }
                    else
                    {
                        Response.ResposeCode = "111";
                        Response.Description = "Do you want override the existing driver?";
                    }
                }
                else
                {
                    // Picked-up parties that reach this point always end with 120 and the last
                    // description set here. This also replaces the 118 set above for -2, and
                    // nothing is written.
                    if (CheckPartyIsPickedUp(partyIds, item))
                    {
                        if (driverId == "-1")
                        {
                            Response.ResposeCode = "120";
                            Response.Description = "can not un-assign driver for the record which is already in pickups";
                        }
                        Response.ResposeCode = "120";
                        Response.Description = "Cannot un-assign driver for the records which are already picked up";
                    }
                    else
                    {
                        // Only parties that are not picked up reach the write. The code is copied
                        // before the branches, but Description is set only in the -1 and
                        // named-driver branches. A non-1 code, or the -2 branch, therefore returns
                        // a code with no text.
                        result = dal.AssignDriverToParty(partyIds, driverId, userName);
                        string rspcode = result.Tables["Table"].Rows[rowIndex]["respcode"].ToString();
                        string desc = result.Tables["Table"].Rows[rowIndex]["description"].ToString();
                        Response.ResposeCode = rspcode;
                        if (rspcode == "1")
                        {
                            if (driverId == "-2")
                            {

                                // GetPartyInfoByPartyID takes one integer, so KeyValue's string
                                // must parse as a single number. Otherwise the throw lands in the
                                // catch after the assignment is saved, and the reply keeps code 1.
                                partyIds = KeyValue("PartyId_Pk", item);
                                result = dal.GetPartyInfoByPartyID(Convert.ToInt32(partyIds));
                                var drid = Convert.ToInt32(result.Tables["table"].Rows[rowIndex]["DriverId_Fk"]);
                                var dtTemplate = dal.GetNotificationsByType(companyId, "15");
                                var data = user.GetDriversList(companyId, "1", key);
                                if (data != null && data.Tables[0].Rows.Count > 0)
                                {
                                    // The view keeps drivers whose ShiftIn is false. Both the full
                                    // list and the view go to SendShiftInDriverNotifications.
                                    DataView view = data.Tables[0].DefaultView;
                                    view.RowFilter = "ShiftIn=false";
                                    if (notifydriver)
                                    {
                                        SendShiftInDriverNotifications(item, data, view, companyId, userName);
                                    }
                                }
                            }
                            else if (driverId == "-1")
                            {
                                string drids = KeyDriver("DriverId_Fk", item);
                                foreach (var party in item)
                                {
                                    // Each party's previous driver comes from the DriverId carried
                                    // in item, not from the database. Parties whose previous id is
                                    // -1, -2 or -3 get no history entry and no notice.
                                    var driverID = Convert.ToInt32(party.DriverId);
                                    if (driverID != -1 && driverID != -2 && driverID != -3)
                                    {
                                        DataSet dr = dal.GetEmployeeDetailsById(Convert.ToInt32(companyId), driverID.ToString() == "" ? "0" : driverID.ToString());
                                        // History is written for each party with a real previous
                                        // driver, even when the employee lookup finds no row.
                                        dal.CreatePartyHistory(party.PartyId, Convert.ToInt32(companyId), "", "", "Driver Un-Assigned is done by " + userName + " From " + deviceType + "Mobile", userName, "New Record", "", " ");
                                        if (dr != null && dr.Tables[0].Rows.Count > 0)
                                            if (notifydriver)
                                            {
                                                // Notices are sent one party at a time, so a driver
                                                // who held several of the parties receives one
                                                // notice per party.
                                                var filterd = item.Where(jj => jj.PartyId == party.PartyId).ToList();
                                                SendUnassignedNotificationToDriver(filterd, dr, companyId, userName);
                                            }
                                    }
                                }
                                Response.ResposeCode = rspcode;
                                Response.Description = "Successfully assigned";
                            }
                            else
                            {
                                if (notifydriver)
                                {
                                    // With notifydriver set, the push helper's return value
                                    // replaces the database code; without it the code is 1. An
                                    // empty string from the helper is turned back into 1 below.
                                    rspcode = SendMultiPushNotification(item,driverId, companyId);
                                }
                                else
                                {
                                    rspcode = "1";
                                }
                                // This lookup of the new driver only gates the permission-based
                                // notification. Party history is written even when no employee row
                                // is found.
                                DataSet drEmployee = dal.GetEmployeeDetailsById(Convert.ToInt32(companyId), driverId.ToString() == "" ? "0" : driverId.ToString());
                                CrearePartyHistory(partyIds, "Driver Assigned is done by " + userName + " From " + deviceType + "Mobile", userName, Convert.ToInt32(companyId));
                                if (drEmployee != null && drEmployee.Tables[0].Rows.Count > 0)
                                    if (notifydriver)
                                    {
                                        SendDriverNotificattionByPermisstion(item, drEmployee, companyId, userName);
                                    }
                                Response.ResposeCode = rspcode == "" ? "1" : rspcode;
                                Response.Description = "Successfully assigned";
                            }
                        }
                        // A successful write returns here. The final return serves the refusal
                        // paths and the catch.
                        return Response;
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionBAL.Exception(e, functionName, className);
                returnResult = Helper.ErrorXml(e.Message, className);
            }
            return Response;
        }

        /// <summary>
        /// Cancels without refund. The guest notification is sent only when respcode is "1". The
        /// history does not depend on the returned respcode.
        /// </summary>
        public PartyCancelResult PartyCancel(List<Parties> item, string companyId, string deviceType, string key, string userName)
        {
            var functionName = System.Reflection.MethodBase.GetCurrentMethod().Name.Trim();
            string className = base.ToString();
            string returnResult = string.Empty;
            DataSet result = new DataSet();
            int rowIndex = 0;
            PartyCancelResult Response = new PartyCancelResult();
            try
            {
                string partyIds = KeyValues("PartyId_Pk", item);
                // One DAL call cancels every id together, and its first row decides both the reply
                // and whether guests are notified.
                result = dal.PartyCancel(partyIds, companyId, deviceType, key, userName);
                string rspcode = result.Tables["Table"].Rows[rowIndex]["respcode"].ToString();
                string desc = result.Tables["Table"].Rows[rowIndex]["description"].ToString();
                // Guests are notified only when the cancel is accepted.
                if (rspcode == "1")
                    SendCancelNotificationForGuest(partyIds, "");
                // Response is filled only after this call. A non-numeric companyId therefore
                // throws here, and the caller gets an empty reply even though the cancel was
                // saved.
                CrearePartyHistory(partyIds, "Party Cancelled without Refund is done by " + userName + " From " + deviceType + "Mobile", userName, Convert.ToInt32(companyId));

                Response.ResposeCode = rspcode;
                Response.Description = desc;
            }
            catch (Exception e)
            {
                ExceptionBAL.Exception(e, functionName, className);
                returnResult = Helper.ErrorXml(e.Message, className);
            }
            return Response;
        }

        /// <summary>
        /// Assigns driverId to the parties. With type "pickup" or "dropoff" it also records the
        /// status change in the same call. The type values are lowercase here, unlike
        /// UpdatePartyStatus, and any other type yields an empty reply.
        /// </summary>
        public ChangeDriverResult ChangeAssignedDriver(List<Parties> item, string companyId, string deviceType, string key, string userName, string driverId, string devicetocken, string type, string longitude, string latitude)
        {
            var functionName = System.Reflection.MethodBase.GetCurrentMethod().Name.Trim();
            string className = base.ToString();
            string returnResult = string.Empty;
            DataSet result = new DataSet();
            DataSet result1 = new DataSet();
            int rowIndex = 0;
            ChangeDriverResult Response = new ChangeDriverResult();
            try
            {
                if (type == "assigndriver")
                {
                    string partyIds = KeyValues("PartyId_Pk", item);
                    // AssignDriver's result becomes the reply code, and the description is
                    // "Success" whatever that code is.
                    string rp = AssignDriver(item, partyIds, driverId, companyId, key, userName, devicetocken);
                    Response.ResposeCode = rp;
                    Response.Description = "Success";
                }
                else if (type == "pickup")
                {
                    string partyIds = KeyValues("PartyId_Pk", item);
                    // The status update runs whatever AssignDriver returned, and the reply comes
                    // from the update alone.
                    string rd = AssignDriver(item, partyIds, driverId, companyId, key, userName, devicetocken);
                    result = dal.UpdatePartyStatus(key, driverId, type, partyIds, userName, "5");
                    string rspcode = result.Tables["Table"].Rows[rowIndex]["respcode"].ToString();
                    string desc = result.Tables["Table"].Rows[rowIndex]["description"].ToString();
                    // Party and driver history follow whatever code the update returned. A
                    // non-numeric driverId throws at the driver history call, after both writes
                    // are saved, and the reply stays empty.
                    CrearePartyHistory(partyIds, "Party pickup is done by " + userName + " From " + deviceType + "Mobile", userName, Convert.ToInt32(companyId));
                    CreateDriverHistory(Convert.ToInt32(driverId), "Picked up", userName, Convert.ToInt32(companyId), key, partyIds, longitude, latitude, devicetocken);

                    Response.ResposeCode = rspcode;
                    Response.Description = desc;
                }
                else if (type == "dropoff")
                {
                    string partyIds = KeyValues("PartyId_Pk", item);
                    string rd = AssignDriver(item, partyIds, driverId, companyId, key, userName, devicetocken);
                    // Status 5, the value the pickup branch writes, is saved before 6. Both
                    // updates run before either code is checked.
                    result = dal.UpdatePartyStatus(key, driverId, type, partyIds, userName, "5");
                    result1 = dal.UpdatePartyStatus(key, driverId, type, partyIds, userName, "6");
                    // This branch writes driver history only, with no party history entry.
                    CreateDriverHistory(Convert.ToInt32(driverId), "Dropped Off", userName, Convert.ToInt32(companyId), key, partyIds, longitude, latitude, devicetocken);

                    string rspcode = result.Tables["Table"].Rows[rowIndex]["respcode"].ToString();
                    string desc = result.Tables["Table"].Rows[rowIndex]["description"].ToString();
                    // The first update's code wins unless it is 1. For example, codes 1 and 3
                    // reply 3, while codes 2 and 1 reply 2 even though the second update also ran.
                    if (rspcode == "1")
                    {
                        rspcode = result1.Tables["Table"].Rows[rowIndex]["respcode"].ToString();
                        desc = result1.Tables["Table"].Rows[rowIndex]["description"].ToString();
                    }
                    Response.ResposeCode = rspcode;
                    Response.Description = desc;
                }
            }
            catch (Exception e)
            {
                ExceptionBAL.Exception(e, functionName, className);
                returnResult = Helper.ErrorXml(e.Message, className);
            }
            return Response;
        }

        /// <summary>
        /// Works like ChangeAssignedDriver, except that for pickup and dropoff each party keeps the
        /// driver carried in item. Only parties whose id is -1, -2 or -3 get driverId. The pickup
        /// and dropoff replies are fixed success values whatever the database returned, and any
        /// other type returns an empty reply.
        /// </summary>
        public ChangeDriverResult KeepAssignedDriver(List<Parties> item, string companyId, string deviceType, string key, string userName, string driverId, string deviceTocken, string type, string longitude, string latitude)
        {
            var functionName = System.Reflection.MethodBase.GetCurrentMethod().Name.Trim();
            string className = base.ToString();
            string returnResult = string.Empty;
            DataSet result = new DataSet();
            DataSet result1 = new DataSet();
            DataSet result2 = new DataSet();
            int rowIndex = 0;
            string rd = "";
            ChangeDriverResult Response = new ChangeDriverResult();
            try
            {
                if (type == "assigndriver")
                {
                    string partyIds = KeyValues("PartyId_Pk", item);
                    string rpdr = AssignDriver(item, partyIds, driverId, companyId, key, userName, deviceTocken);
                    Response.ResposeCode = rpdr;
                    Response.Description = "Success";
                }
                else if (type == "pickup")
                {
                    string partyIds = KeyValues("PartyId_Pk", item);
                    foreach (var p in item)
                    {
                        string driverids = p.DriverId.ToString();
                        // A party with a real driver is updated on its own, under type KEEPPICKUP,
                        // with its existing driver id and status 5. AssignDriver is not called for
                        // it.
                        if (driverids != "-1" && driverids != "-2" && driverids != "-3")
                        {
                            result = dal.UpdatePartyStatus(key, driverids, "KEEPPICKUP", p.PartyId.ToString(), userName, "5");
                            // partyIds is the whole list, so every pass writes a history entry for
                            // all parties. With three parties, each party receives three entries.
                            CrearePartyHistory(partyIds, "Party pickup is done by " + userName + " From " + deviceType + "Mobile", userName, Convert.ToInt32(companyId));
                            CreateDriverHistory(Convert.ToInt32(driverids), "Picked up", userName, Convert.ToInt32(companyId), key, p.PartyId.ToString(), longitude, latitude, deviceTocken);
                        }
                        else
                        {
                            // Assigns and updates only this party, so the kept drivers of the
                            // other parties stay as they are.
                            var single = item.Where(jj => jj.PartyId == p.PartyId).ToList();
                            string singleId = KeyValues("PartyId_Pk", single);
                            // AssignDriver and this update use the one-party list, while the
                            // history calls that follow use the full partyIds.
                            rd = AssignDriver(single, singleId, driverId, companyId, key, userName, deviceTocken);
                            // This update passes type as received ("pickup") together with the new
                            // driverId, instead of KEEPPICKUP.
                            result = dal.UpdatePartyStatus(key, driverId, type, singleId, userName, "5");
                            CrearePartyHistory(partyIds, "Party pickup is done by " + userName + " From " + deviceType + "Mobile", userName, Convert.ToInt32(companyId));
                            CreateDriverHistory(Convert.ToInt32(driverId), "Picked up", userName, Convert.ToInt32(companyId), key, partyIds, longitude, latitude, deviceTocken);
                        }
                    }

                    // The reply is fixed at 1; no result from the loop is read.
                    Response.ResposeCode = "1";
                    Response.Description = "Party picked up successfully";
                }
                else if (type == "dropoff")
                {

                    string partyIds = KeyValues("PartyId_Pk", item);
                    foreach (var p in item)
                    {
                        string driverids = p.DriverId.ToString();
                        if (driverids != "-1" && driverids != "-2" && driverids != "-3")
                        {
                            // Kept drivers in the drop-off loop also go through type KEEPPICKUP,
                            // now with status 6. No party history is written in this branch.
                            result = dal.UpdatePartyStatus(key, driverids, "KEEPPICKUP", p.PartyId.ToString(), userName, "6");
                            CreateDriverHistory(Convert.ToInt32(driverids), "Dropped Off", userName, Convert.ToInt32(companyId), key, p.PartyId.ToString(), longitude, latitude, deviceTocken);
                        }
                        else
                        {
                            var single = item.Where(jj => jj.PartyId == p.PartyId).ToList();
                            string singleId = KeyValues("PartyId_Pk", single);
                            rd = AssignDriver(single, singleId, driverId, companyId, key, userName, deviceTocken);
                            // Only status 6 is written for each party here. ChangeAssignedDriver's
                            // drop-off writes 5 and then 6.
                            result = dal.UpdatePartyStatus(key, driverId, type, singleId, userName, "6");
                            CreateDriverHistory(Convert.ToInt32(driverId), "Dropped Off", userName, Convert.ToInt32(companyId), key, partyIds, longitude, latitude, deviceTocken);
                        }
                    }

                    Response.ResposeCode = "1";
                    Response.Description = "Success";
                }
            }
            catch (Exception e)
            {
                ExceptionBAL.Exception(e, functionName, className);
                returnResult = Helper.ErrorXml(e.Message, className);
            }
            return Response;
        }

        /// <summary>
        /// Reverses the pickup for all parties at once, but only when CheckPartyIsPickedUp is true
        /// for the whole set. Otherwise it replies 116 and changes nothing.
        /// </summary>
        public PartyUndoPickupResult PartyUndopickup(List<Parties> item, string companyId, string deviceType, string key, string userName)
        {
            var functionName = System.Reflection.MethodBase.GetCurrentMethod().Name.Trim();
            string className = base.ToString();
            string returnResult = string.Empty;
            DataSet result = new DataSet();
            int rowIndex = 0;
            PartyUndoPickupResult Response = new PartyUndoPickupResult();
            try
            {
                string partyIds = KeyValues("PartyId_Pk", item);
                if (CheckPartyIsPickedUp(partyIds, item))
                {
                    result = dal.PartyUndopickup(partyIds, companyId, key, userName);
                    string rspcode = result.Tables["Table"].Rows[rowIndex]["respcode"].ToString();
                    string desc = result.Tables["Table"].Rows[rowIndex]["description"].ToString();
                    Response.ResposeCode = rspcode;
                    Response.Description = desc;
                    // Party history is written after the reply is filled. A non-numeric companyId
                    // throws here, and the reply keeps the database code.
                    CrearePartyHistory(partyIds, "Party Undo-Pickup is done by " + userName + " From " + deviceType + "Mobile", userName, Convert.ToInt32(companyId));
                }

                else
                {
                    Response.ResposeCode = "116";
                    Response.Description = "Please check some of the parties are not picked up";
                }


            }
            catch (Exception e)
            {
                ExceptionBAL.Exception(e, functionName, className);
                returnResult = Helper.ErrorXml(e.Message, className);
            }
            return Response;
        }

        /// <summary>
        /// Activates pending parties and then reassigns them. All of them are un-assigned, each
        /// party receives template 21 by text, and driverId is then assigned with driver notices.
        /// The reply code is the activation's, and counts are returned whether or not activation
        /// succeeded. Any exception replies 101 with its message.
        /// </summary>
        public PendingToActiveResult PendingToActiveParties(List<Parties> item, string companyId, string driverId, string Wait, string username, string type, string deviceType, string key)
        {
            var functionName = System.Reflection.MethodBase.GetCurrentMethod().Name.Trim();
            string className = base.ToString();
            string returnResult = string.Empty;
            DataSet result = new DataSet();
            int rowIndex = 0;
            PendingToActiveResult Response = new PendingToActiveResult();
            DataSet Partycounts = new DataSet();
            List<ShuttleQEntities.PartysCounts> pcounts = new List<ShuttleQEntities.PartysCounts>();
            try
            {
                // KeyValue and KeyDriver must each yield one value, and driverIdnew must parse as
                // an integer. Otherwise the throw comes before ConvertPendingToActive runs, and
                // the reply is 101.
                string partyIds = KeyValue("PartyId_Pk", item);
                string driverIdnew = KeyDriver("DriverId_Fk", item);
                var drId = Convert.ToInt32(driverIdnew);
                // Template 15 is read here, but Rows[0] is indexed only in the assign branch
                // further down. An empty template table throws there, after the activation and
                // driver changes are already saved, and the reply answers 101.
                var dtTemplate = dal.GetNotificationsByType(companyId, "15");
                DataSet drEmployee = dal.GetEmployeeDetailsById(Convert.ToInt32(companyId), drId.ToString() == "" ? "0" : drId.ToString());
                // Wait is passed to the activation unchanged.
                result = dal.ConvertPendingToActive(partyIds, companyId, Wait, username, key);
                string rspcode = result.Tables["Table"].Rows[rowIndex]["respcode"].ToString();
                string desc = result.Tables["Table"].Rows[rowIndex]["description"].ToString();
                Response.ResposeCode = rspcode;
                Response.Description = desc;
                // Counts are fetched for the driverId argument before rspcode is checked.
                Partycounts = dal.GetPickupAndDropoffCounts(Convert.ToInt32(companyId), driverId);
                foreach (DataRow dr in Partycounts.Tables["table"].Rows)
                {
                    PartysCounts count = new PartysCounts
                    {
                        MyDropOff = dr["mydropoffcounts"].ToString() + "(" + dr["mydropoffsize"].ToString() + ")",
                        MyPickUp = dr["mypickupcounts"].ToString() + "(" + dr["mypickupfsize"].ToString() + ")",
                        Gmap = dr["mygmapcounts"].ToString() + "(" + dr["mygmapsize"].ToString() + ")"
                    };
                    pcounts.Add(count);
                }
                Response.PickupAndDropoffCounts = pcounts;
                if (rspcode == "1")
                {
                    // The parties are un-assigned and then assigned to driverId below. Drivers
                    // carried in item are notified of the un-assignment even when driverId names
                    // the same driver, and this method has no notifydriver flag.
                    dal.AssignDriverToParty(partyIds + ",", "-1", username);
                    CrearePartyHistory(partyIds, "Driver Un-Assigned is done by " + username + " From " + deviceType + "Mobile", username, Convert.ToInt32(companyId));
                    foreach (var party in item)
                    {
                        var driverID = Convert.ToInt32(party.DriverId);
                        if (driverID != -1 && driverID != -2 && driverID != -3)
                        {
                            DataSet dr = dal.GetEmployeeDetailsById(Convert.ToInt32(companyId), driverID.ToString() == "" ? "0" : driverID.ToString());
                            if (dr != null && dr.Tables[0].Rows.Count > 0)
                            {
                                var filterd = item.Where(jj => jj.PartyId == party.PartyId).ToList();
                                SendUnassignedNotificationToDriver(filterd, dr, companyId, username);
                            }
                        }
                    }
                    foreach (var p in item)
                    {
                        // Template 21 is fetched inside the loop, once per party. An empty table
                        // or empty message skips the text for that party only.
                        DataSet dtTemplate4 = dal.GetNotificationsByType(companyId, "21");
                        if (dtTemplate4.Tables[0].Rows.Count > 0)
                        {
                            var templateText = dtTemplate4.Tables[0].Rows[0]["Message"].ToString();
                            if (templateText != "")
                            {
                                string orgMessage = Helper.GetOriginalMessageFromEncodedMessage(templateText, p, companyId);
                                Helper.SendMessageBandWidth(p.PhoneNumber + ",", orgMessage, Convert.ToInt32(p.PartyId), "21", companyId, username, "TEXT","MESSAGE");
                            }
                        }
                    }

                    dal.AssignDriverToParty(partyIds + ",", driverId, username);
                    // The history text says "any Available" whatever driverId is.
                    CrearePartyHistory(partyIds, "Driver Assigned With any Available is done by " + username + " From " + deviceType + "Mobile", username, Convert.ToInt32(companyId));

                    // For -2, shift-in notices always go out, filtered to drivers whose ShiftIn is
                    // false.
                    if (driverId == "-2")
                    {
                        var data = user.GetDriversList(companyId, "1", key);
                        if (data != null && data.Tables[0].Rows.Count > 0)
                        {
                            DataView view = data.Tables[0].DefaultView;
                            view.RowFilter = "ShiftIn=false";
                            SendShiftInDriverNotifications(item, data, view, companyId, username);

                        }
                    }
                    else
                    {
                        // The driver is read back from the stored party after assignment, so
                        // notices use the stored driver's phone and device token. Convert.ToInt32
                        // here needs a single id.
                        result = dal.GetPartyInfoByPartyID(Convert.ToInt32(partyIds));
                        var drid = Convert.ToInt32(result.Tables["table"].Rows[rowIndex]["DriverId_Fk"]);
                        drEmployee = dal.GetEmployeeDetailsById(Convert.ToInt32(companyId), drid.ToString() == "" ? "0" : drid.ToString());
                        // With -1, or when no employee row matches the stored driver, no driver
                        // notice is sent.
                        if (driverId != "-1" && drEmployee.Tables[0].Rows.Count > 0)
                        {
                            DataSet dr = dal.GetEmployeeDetailsById(Convert.ToInt32(companyId), driverId);

                            var templateText = dtTemplate.Tables[0].Rows[0]["Message"].ToString();
                            var templateName = dtTemplate.Tables[0].Rows[0]["EmailSubject"].ToString();
                            string MobileNumber = drEmployee.Tables[0].Rows[0]["Phone"].ToString();
                            var deviceTocken = drEmployee.Tables[0].Rows[0]["DeviceToken"].ToString();
                            if (driverId != null && deviceTocken != null)
                            {
                                PushNotification pd = new PushNotification();
                                foreach (var p in item)
                                {
                                    string orgMessage = Helper.GetOriginalMessageFromEncodedMessage(templateText, p, companyId);
                                    // Each party produces one push and, when the stored driver has
                                    // a phone, one text with type id 15.
                                    pd.sendMsg(deviceTocken, p.PartyId.ToString(), orgMessage);
                                    if (MobileNumber != "")
                                    {
                                        Helper.SendMessageBandWidth(MobileNumber + ",", orgMessage, Convert.ToInt32(p.PartyId), "15", companyId, username, "TEXT","MESSAGE");
                                    }

                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionBAL.Exception(e, functionName, className);
                returnResult = Helper.ErrorXml(e.Message, className);
                // Unlike the other methods, this catch writes 101 and the exception text. That
                // replaces the activation's code even when the activation and driver changes are
                // already saved.
                Response.ResposeCode = "101";
                Response.Description = e.Message;
            }
            return Response;
        }
        #endregion
    }
}

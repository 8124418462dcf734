/*
 * Business-layer operations on a caller-supplied list of parties. They change a party's driver or
 * trip status, undo drop-offs and cancellations, fetch message conversations, locations and
 * payment types, assign a driver, and notify parties and drivers. Most methods turn the party list
 * into a comma-terminated id string with the Key* helpers, pass it to the data layer `dal`, and
 * read `respcode` and `description` from row 0 of the returned "Table" into a result object. The
 * Check* helpers test the statuses, payment options or driver ids carried on the incoming list,
 * not values re-read from the database. Instance members `dal`, `assigned`, `assignedMessage` and
 * the notification senders are shared across calls on the same object.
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
        /// Branches on `type`, which must be exactly "Otherassign", "Otherpickup", "Otherdropoff"
        /// or "Otherintransit". Any other value skips every branch and returns a result whose code
        /// and description were never set. Each branch takes its response from the first row of the
        /// first data-layer call. The follow-up `dal.ChangeOtherDriverStatus` call's outcome never
        /// reaches the result.
        /// </summary>
        public OtherDriverListResult ChangeOtherDriverStatus(List<Parties> item, string deviceType, string companyId, string driverId, string drivername, string type, string longitude, string latitude, string modifiedBy, string status, string key)
        {
            var methodName = System.Reflection.MethodBase.GetCurrentMethod().Name.Trim();
            var className = this.GetType().ToString();
            string errorStr = string.Empty;
            string responseCode, responseDescription;
            DataSet resultData = new DataSet();
            int rowIndex = 0;
            OtherDriverListResult result = new OtherDriverListResult();
            try
            {
                // Holds the party ids joined with a trailing comma, for example parties 12 and 15
                // give "12,15,". Every data-layer call below receives this string.
                var keyVal = KeyValues("PartyId_Pk", item);
                // Otherassign Code
                if (type == "Otherassign")
                {
                    // Takes this path only when every party on the incoming list has status "5".
                    // An empty list also passes, because the status check then loops zero times.
                    if (CheckPartyIsPickedUp(keyVal, item))
                    {

                        // `assigned` is an instance field, not a local, so its value stays on the
                        // object after the call returns.
                        assigned = CheckPartyIsAssignedDriver(keyVal, item, driverId);
                        // A driver id of "-2" forces `assigned` to true, so control goes to the
                        // assigned branch below.
                        if (driverId == "-2")
                        {
                            result.ResposeCode = "118";
                            result.Description = "Cannot assign any available driver for the picked up record";
                            assigned = true;
                        }
                    }
                    else
                    {
                        assigned = CheckPartyIsAssignedDriver(keyVal, item, driverId);
                    }
                    // A false `assigned` means some party on the list is held by a driver other
                    // than `driverId`. The values "-1" and "-2" are not counted as holding a
                    // party.
                    if (!assigned)
                    {
                        // This repeats the same status check on the same list, so it yields the
                        // same answer as the check above. It only chooses between response 119 and
                        // response 111.
                        if (CheckPartyIsPickedUp(keyVal, item))
                        {
                            result.ResposeCode = "119";
                            result.Description = "Cannot assign driver for picked up parties";
                        }
                        else
                        {
                            result.ResposeCode = "111";
                            result.Description = "Over Ride drivers";
                        }
                    }
                    else
                    {
                        // When the parties are in the "5" state, no data-layer call is made and
                        // the response is 120.
                        if (CheckPartyIsPickedUp(keyVal, item))
                        {
                            if (driverId == "-1")
                            {
                                result.ResposeCode = "120";
                                result.Description = "can not un-assign driver for the record which is already in pickups";
                            }
                            result.ResposeCode = "120";
                            result.Description = "Cannot un-assign driver for the records which are already picked up";
                        }
                        else
                        {
                            // The assignment response is copied into the result first. If "Table"
                            // has no rows, indexing row 0 throws and the exception handler below
                            // returns the partly filled result.
                            resultData = dal.AssignDriverToParty(keyVal, driverId, modifiedBy);
                            responseCode = resultData.Tables["Table"].Rows[rowIndex]["respcode"].ToString();
                            responseDescription = resultData.Tables["Table"].Rows[rowIndex]["description"].ToString();
                            result.ResposeCode = responseCode;
                            result.Description = responseDescription;
                            // Only a successful assignment ("1") goes on to the status change.
                            // That call's code and description are read but never copied into the
                            // result.
                            if (responseCode == "1")
                            {
                                resultData = dal.ChangeOtherDriverStatus(keyVal, companyId, drivername, drivername, key);
                                responseCode = resultData.Tables["Table"].Rows[rowIndex]["respcode"].ToString();
                                responseDescription = resultData.Tables["Table"].Rows[rowIndex]["description"].ToString();
                            }
                        }
                    }
                }
                // Otherpickup Code
                else if (type == "Otherpickup")
                {
                    // Pickup runs no assignment check, unlike the drop-off and in-transit
                    // branches. It sends the literal status "PICKUP" together with the caller's
                    // `status` value.
                    resultData = dal.UpdatePartyStatus(key, driverId, "PICKUP", keyVal, modifiedBy, status);
                    responseCode = resultData.Tables["Table"].Rows[rowIndex]["respcode"].ToString();
                    responseDescription = resultData.Tables["Table"].Rows[rowIndex]["description"].ToString();
                    // This call's returned DataSet replaces `resultData` but is not inspected. The
                    // result reports only the UpdatePartyStatus response read just above.
                    resultData = dal.ChangeOtherDriverStatus(keyVal, companyId, drivername, drivername, key);
                    result.ResposeCode = responseCode;
                    result.Description = responseDescription;
                }
                // Otherdropoff Code
                else if (type == "Otherdropoff")
                {
                    // Drop-off requires every party to be free or already held by `driverId`, as
                    // decided by CheckPartyIsAssignedDriver. Otherwise it returns 111 without
                    // touching the data layer.
                    assigned = CheckPartyIsAssignedDriver(keyVal, item, driverId);
                    if (!assigned)
                    {
                        // return fail
                        result.ResposeCode = "111";
                        result.Description = "Over Ride drivers";
                    }
                    else
                    {
                        resultData = dal.UpdatePartyStatus(key, driverId, "DROPOFF", keyVal, modifiedBy, status);
                        responseCode = resultData.Tables["Table"].Rows[rowIndex]["respcode"].ToString();
                        responseDescription = resultData.Tables["Table"].Rows[rowIndex]["description"].ToString();
                        resultData = dal.ChangeOtherDriverStatus(keyVal, companyId, drivername, drivername, key);
                        result.ResposeCode = responseCode;
                        result.Description = responseDescription;
                    }
                }
                //Otherintransit Code
                else if (type == "Otherintransit")
                {
                    // Uses the same assignment gate as drop-off, with response 111 when the gate
                    // fails.
                    assigned = CheckPartyIsAssignedDriver(keyVal, item, driverId);
                    if (!assigned)
                    {
                        // return fail
                        result.ResposeCode = "111";
                        result.Description = "Over Ride drivers";
                    }
                    else
                    {
                        // The status literal "INTRANIST" is passed exactly as written, so the data
                        // layer has to recognise this spelling.
                        resultData = dal.UpdatePartyStatus(key, driverId, "INTRANIST", keyVal, modifiedBy, status);
                        responseCode = resultData.Tables["Table"].Rows[rowIndex]["respcode"].ToString();
                        responseDescription = resultData.Tables["Table"].Rows[rowIndex]["description"].ToString();
                        resultData = dal.ChangeOtherDriverStatus(keyVal, companyId, drivername, drivername, key);
                        result.ResposeCode = responseCode;
                        result.Description = responseDescription;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged here, including a missing "Table", an empty row set or a
                // null list. The caller then gets whatever fields were already set, with no
                // exception raised.
                ExceptionBAL.Exception(ex, methodName, className);
                errorStr = Helper.ErrorXml(ex.Message, className);
            }
            return result;
        }

        /// <summary>
        /// Loads the notification template for `typeId`, uses only its first row's "Message", and
        /// sends one personalised text per party. If no template row exists, nothing is sent. There
        /// is no try/catch, so a failure while sending propagates to the caller, for example
        /// AssignDriver.
        /// </summary>
        public void SendPartyMessage(List<Parties> item, string companyId, string typeId, string userName)
        {
            DataSet dsMessageText = dal.GetNotificationsByType(companyId, typeId);
            if (dsMessageText.Tables[0].Rows.Count > 0)
            {
                string messageText = dsMessageText.Tables[0].Rows[0]["Message"].ToString();
                string emailSubject = dsMessageText.Tables[0].Rows[0]["EmailSubject"].ToString();
                foreach (var party in item)
                {
                    // Builds the outgoing text per party, because the decoded message is produced
                    // from the template together with that party's data.
                    string origanalMessage = Helper.GetOriginalMessageFromEncodedMessage(messageText, party, companyId);
                    Helper.SendMessageBandWidth(party.PhoneNumber + ",", origanalMessage, Convert.ToInt32(party.PartyId), typeId, companyId, userName, "TEXT", "MESSAGE");
                }
            }
        }

        /// <summary>
        /// Passes the caller's `type` and `status` straight to UpdatePartyStatus and copies its
        /// first-row response into the result. History is written whether the response code is "1"
        /// or not. History is skipped only if reading the response threw.
        /// </summary>
        public UndoDroppedOffResult UndoDroppedOff(List<Parties> item, string deviceType, string key, string companyId, string driverId, string type, string longitude, string latitude, string modifiedBy, string status)
        {
            var methodName = System.Reflection.MethodBase.GetCurrentMethod().Name.Trim();
            var className = this.GetType().ToString();
            string errorStr = string.Empty;
            DataSet resultData = new DataSet();
            int i = 0;
            UndoDroppedOffResult result = new UndoDroppedOffResult();
            try
            {
                var keyVal = KeyValues("PartyId_Pk", item);
                resultData = dal.UpdatePartyStatus(key, driverId, type, keyVal, modifiedBy, status);
                string responseCode = resultData.Tables["Table"].Rows[i]["respcode"].ToString();
                string responseDescription = resultData.Tables["Table"].Rows[i]["description"].ToString();
                result.ResposeCode = responseCode;
                result.Description = responseDescription;
                // The device type is concatenated directly before "Mobile" with no space, so
                // "Android" produces "...From AndroidMobile".
                CrearePartyHistory(keyVal, "Party Undo-Dropoff is done by " + modifiedBy + " From " + deviceType + "Mobile", modifiedBy, Convert.ToInt32(companyId));

            }
            catch (Exception ex)
            {
                ExceptionBAL.Exception(ex, methodName, className);
                errorStr = Helper.ErrorXml(ex.Message, className);
            }
            return result;
        }

        /// <summary>
        /// Follows the same pattern as UndoDroppedOff and differs only in the history text and
        /// result type. The status change and history entry both run without checking the response
        /// code.
        /// </summary>
        public UndoCancelledResult UndoCancelled(List<Parties> item, string deviceType, string key, string companyId, string driverId, string type, string longitude, string latitude, string modifiedBy, string status)
        {
            var methodName = System.Reflection.MethodBase.GetCurrentMethod().Name.Trim();
            var className = this.GetType().ToString();
            string errorStr = string.Empty;
            DataSet resultData = new DataSet();
            int i = 0;
            UndoCancelledResult result = new UndoCancelledResult();
            try
            {
                var keyVal = KeyValues("PartyId_Pk", item);
                resultData = dal.UpdatePartyStatus(key, driverId, type, keyVal, modifiedBy, status);
                string responseCode = resultData.Tables["Table"].Rows[i]["respcode"].ToString();
                string responseDescription = resultData.Tables["Table"].Rows[i]["description"].ToString();
                result.ResposeCode = responseCode;
                result.Description = responseDescription;
                // As in UndoDroppedOff, `deviceType` runs straight into "Mobile", for example
                // "iOS" gives "From iOSMobile".
                CrearePartyHistory(keyVal, "Party Undo-Cancelled is done by " + modifiedBy + " From " + deviceType + "Mobile", modifiedBy, Convert.ToInt32(companyId));

            }
            catch (Exception ex)
            {
                ExceptionBAL.Exception(ex, methodName, className);
                errorStr = Helper.ErrorXml(ex.Message, className);
            }
            return result;
        }

        /// <summary>
        /// Sends the new message first, when there is one, and then loads the party's whole
        /// conversation. So when the message text is not blank, the returned list includes the
        /// message that was just sent. A null `messageText` throws on Trim and is caught, so
        /// nothing is sent or loaded.
        /// </summary>
        public MessageConverationResult PartyMsgConvergation(int companyId, int partyId, string partyPhoneNumber, string messageText, string username, string deviceType, string key)
        {
            var methodName = System.Reflection.MethodBase.GetCurrentMethod().Name.Trim();
            var className = this.GetType().ToString();
            string errorStr = string.Empty;
            string responseCode = string.Empty;
            string responseDescription = string.Empty;
            DataSet resultData = new DataSet();
            DataSet resultData1 = new DataSet();
            int i = 0;
            MessageConverationResult result = new MessageConverationResult();
            try
            {
                // Whitespace-only text and the literal string "null" are treated as "no message".
                // In those cases the call only reads the conversation.
                if (messageText.Trim() != "" && messageText.Trim() != "null")
                {
                    // Passes the phone number with a trailing comma and uses the fixed
                    // notification type "0" for a free-form message.
                    Helper.SendMessageBandWidth(partyPhoneNumber + ",", messageText.Trim(), Convert.ToInt32(partyId), "0", companyId.ToString(), username, "TEXT", "MESSAGE");
                }
                resultData = dal.PartyMsgConvergation(companyId, partyId, key);
                // Checks row count on Tables[0] but reads from Tables["Table"]; both must refer to
                // the same table. When no rows come back, the result is returned with code and
                // description unset.
                if (resultData != null && resultData.Tables[0].Rows.Count > 0)
                {
                    responseCode = resultData.Tables["Table"].Rows[i]["respcode"].ToString();
                    responseDescription = resultData.Tables["Table"].Rows[i]["description"].ToString();
                    List<MessageConveration> data = new List<MessageConveration>();
                    // Every row in "Table" is treated as a message row. The same table therefore
                    // carries both `respcode` and the message columns.
                    if (responseCode == "1")
                    {
                        foreach (DataRow _dr in resultData.Tables["Table"].Rows)
                        {
                            MessageConveration _list = new MessageConveration();
                            // A null or non-numeric MessageId_Pk throws here. Because the result
                            // fields are assigned after the loop, the caller then gets an empty
                            // result rather than a partial list.
                            _list.MessageId_Pk = Convert.ToInt32(_dr["MessageId_Pk"].ToString());
                            _list.From = _dr["From"].ToString();
                            _list.To = _dr["To"].ToString();
                            _list.Status = _dr["Status"].ToString();
                            _list.Message = _dr["Message"].ToString();
                            _list.PartyId_Fk = _dr["PartyId_Fk"].ToString();
                            _list.CreatedDate = _dr["CreatedDate"].ToString();
                            _list.CreatedBy = _dr["CreatedBy"].ToString();
                            _list.ModifiedBy = _dr["ModifiedBy"].ToString();
                            _list.CompanyName = _dr["CompanyName"].ToString();
                            data.Add(_list);
                        }
                        result.ResposeCode = responseCode;
                        result.Description = responseDescription;
                        result.data = data;
                    }
                    else
                    {
                        // A non-"1" response code is replaced by the fixed code 117. The data
                        // layer's own description is discarded.
                        result.ResposeCode = "117";
                        result.Description = "No data found";

                    }


                }


            }
            catch (Exception ex)
            {
                ExceptionBAL.Exception(ex, methodName, className);
                errorStr = Helper.ErrorXml(ex.Message, className);
            }
            return result;
        }

        /// <summary>
        /// Maps every location row into a FromToLocations object. It returns "1" with the list, or
        /// "101" when the data layer returns null or no rows.
        /// </summary>
        public FromToLactionResult GetFromToLocations(int companyId, string deviceType, string key)
        {
            var methodName = System.Reflection.MethodBase.GetCurrentMethod().Name.Trim();
            var className = this.GetType().ToString();
            string errorStr = string.Empty;
            DataSet resultData = new DataSet();
            int i = 0;
            FromToLactionResult partyResult = new FromToLactionResult();
            List<FromToLocations> locationList = new List<FromToLocations>();
            DataSet resultData1 = new DataSet();

            try
            {
                resultData1 = dal.GetFromToLocations(companyId, deviceType, key);

                if (resultData1 != null && resultData1.Tables[0].Rows.Count > 0)
                {
                    // Looks the table up as "table" while the row count above used Tables[0].
                    // DataTableCollection falls back to case-insensitive name matching when there
                    // is no exact match.
                    foreach (DataRow item in resultData1.Tables["table"].Rows)
                    {
                        FromToLocations list = new FromToLocations();
                        list.CatCode = item["CatCode"].ToString();
                        list.Code = item["Code"].ToString();
                        list.CompanyId_Fk = Convert.ToInt32(item["CompanyId_Fk"].ToString());
                        list.CreatedBy = item["CreatedBy"].ToString();
                        // Convert.ToBoolean throws on a DBNull IsAirline or IsDefault value. The
                        // handler below then returns a result with no code set, because the codes
                        // are assigned after the loop.
                        list.IsAirline = Convert.ToBoolean(item["IsAirline"]);
                        list.IsDefault = Convert.ToBoolean(item["IsDefault"]);
                        list.Location = item["Location"].ToString();
                        list.LocationId_Pk = Convert.ToInt32(item["LocationId_Pk"].ToString());
                        list.LPoint = item["LPoint"].ToString();
                        list.ModifiedBy = item["ModifiedBy"].ToString();
                        list.SubLocation = item["SubLocation"].ToString();
                        list.SubLocationCategory = item["SubLocationCategory"].ToString();
                        list.SubLocationId_Pk = Convert.ToInt32(item["SubLocationId_Pk"].ToString());
                        list.SubLocDropoffNotes = item["SubLocDropoffNotes"].ToString();
                        list.SubLocNotes = item["SubLocNotes"].ToString();
                        locationList.Add(list);
                    }
                    partyResult.ResposeCode = "1";
                    partyResult.Description = "Sucess";
                    partyResult.FromToLocations = locationList;
                }
                else
                {
                    partyResult.ResposeCode = "101";
                    partyResult.Description = "NodataFound";
                }
            }
            catch (Exception ex)
            {
                ExceptionBAL.Exception(ex, methodName, className);
                errorStr = Helper.ErrorXml(ex.Message, className);
            }
            return partyResult;
        }


        /// <summary>
        /// Builds the payment-type list from the data layer and attaches a fixed list of tip
        /// options. It returns "1" whenever the raw table has at least one row, even if the filter
        /// below removes every row. An empty raw table gives "117".
        /// </summary>
        public PaymentResult GetPayments(int CompanyId, string Key)
        {
            var methodName = System.Reflection.MethodBase.GetCurrentMethod().Name.Trim();
            var className = this.GetType().ToString();
            string errorStr = string.Empty;
            DataSet resultData = new DataSet();
            DataSet dataSet = new DataSet();
            PaymentResult result = new PaymentResult();
            Paydata dataTypes = new Paydata();
            List<PaymetTypes> paymetTypes = new List<PaymetTypes>();
            List<Gratuiaty> gratuiatyList = new List<Gratuiaty>();
            DataSet dsds = new DataSet();


            try
            {
                dsds = dal.GetPayments(CompanyId);
                if (dsds.Tables[0].Rows.Count > 0)
                {

                    DataView dv = dsds.Tables[0].DefaultView;
                    if (dv != null)
                    {
                        // Keeps only rows with a non-zero Status whose Id is not 58. For example,
                        // rows (Id 3, Status 1), (Id 58, Status 1) and (Id 7, Status 0) leave only
                        // Id 3.
                        dv.RowFilter = "Status<>0 AND Id <> 58";
                        // ToTable copies the filtered rows into a new table that keeps the source
                        // table's name, which the "table" lookup below relies on.
                        dataSet.Tables.Add(dv.ToTable());
                    }
                    foreach (DataRow item in dataSet.Tables["table"].Rows)
                    {
                        PaymetTypes _pd = new PaymetTypes();
                        _pd.Id = Convert.ToInt32(item["Id"]);
                        _pd.Name = item["Name"].ToString();
                        paymetTypes.Add(_pd);
                    }
                    // Payment types are returned sorted by Name with the default string ordering,
                    // not in database order.
                    dataTypes.PaymentTypelist = (from s in paymetTypes orderby s.Name select s).ToList();
                    result.data = dataTypes;


                    // The tip choices are hard-coded, not read from the database. They are
                    // returned in this exact order.
                    string[] tipOptions = new string[] { "No Tip", "5%", "10%", "15%", "Others" };

                    foreach (var tipOption in tipOptions)
                    {
                        Gratuiaty obj = new Gratuiaty();
                        obj.GratuiatyPercent = tipOption.ToString();
                        gratuiatyList.Add(obj);
                    }
                    dataTypes.GratuiatyList = gratuiatyList;

                    result.data = dataTypes;
                    result.ResposeCode = "1";
                    result.Description = "Sucess";
                }
                else
                {
                    result.ResposeCode = "117";
                    result.Description = "No Records Found";
                }
            }
            catch (Exception ex)
            {
                ExceptionBAL.Exception(ex, methodName, className);
                errorStr = Helper.ErrorXml(ex.Message, className);
            }
            return result;
        }

        /// <summary>
        /// Assigns `driverId` to every party in `keyValParty`. It returns the data layer's response
        /// code, which is "1" on success. On success it also notifies the previous driver of each
        /// party, texts the parties with template "16", writes history, and pushes to the new
        /// driver if that driver's details are found. No exceptions are caught here, so they go to
        /// the caller.
        /// </summary>
        private string AssignDriver(List<Parties> item, string keyValParty, string driverId, string companyId, string key, string userName, string deviceTocken)
        {
            ChangeDriverResult result = new ChangeDriverResult();
            DataSet dataSet = new DataSet();
            int i = 0;

            // pass party Id's and driver Id
            dataSet = dal.AssignDriverToParty(keyValParty, driverId, userName);
            string responseCode = dataSet.Tables["Table"].Rows[i]["respcode"].ToString();
            string responseDescription = dataSet.Tables["Table"].Rows[i]["description"].ToString();

            if (responseCode == "1") // true
            {
                // An empty driver id is replaced with "0" for the employee lookup.
                var dataSetAssignedDriver = dal.GetEmployeeDetailsById(Convert.ToInt32(companyId), driverId.ToString() == "" ? "0" : driverId.ToString());
                var driverList = KeyDriver("DriverId_Fk", item);
                foreach (Parties party in item)
                {
                    // Reads each party's DriverId from the incoming list, which holds the driver
                    // the party had before this assignment. Previous-driver handling is skipped
                    // when that value is "-1", "-2" or "-3".
                    int driverId1 = Convert.ToInt32(party.DriverId);
                    if (driverId1 != -1 && driverId1 != -2 && driverId1 != -3)
                    {
                        var dataSetOtherAssignedDriver = dal.GetEmployeeDetailsById(Convert.ToInt32(companyId), driverId1.ToString() == "" ? "0" : driverId1.ToString());
                        // The un-assign history entry is written for every such party, whether or
                        // not the previous driver's details are found.
                        dal.CreatePartyHistory(party.PartyId, Convert.ToInt32(companyId), "", "", "Driver Un-Assigned is done by " + userName + " From Mobile", userName, "New Record", "", " ");
                        if (dataSetOtherAssignedDriver != null && dataSetOtherAssignedDriver.Tables[0].Rows.Count > 0)
                        {
                            // Narrows the list to this one party, so the previous driver is told
                            // only about the party taken from them.
                            var singlePartyList = item.Where(jj => jj.PartyId == party.PartyId).ToList();
                            this.SendUnassignedNotificationToDriver(singlePartyList, dataSetOtherAssignedDriver, companyId, userName);
                        }
                    }
                }
                // All parties are texted with template "16" before the assignment history is
                // written.
                SendPartyMessage(item, companyId, "16", userName);
                CrearePartyHistory(keyValParty, "Driver Assigned is done by " + userName + " From Mobile", userName, Convert.ToInt32(companyId));
                if (dataSetAssignedDriver != null && dataSetAssignedDriver.Tables[0].Rows.Count > 0)
                {
                    var driverView = dataSetAssignedDriver.Tables[0].DefaultView;
                    driverView.RowFilter = "ShiftIn=false";
                    // The push to the new driver is sent only when the lookup returned at least
                    // one row for `driverId`.
                    string pushResult = SendMultiPushNotification(item, driverId, companyId);
                }
                responseCode = "1";
            }
            else
            {
                responseCode = responseCode;
            }
            return responseCode;
        }

        /// <summary>
        /// The local `dal` hides the class's `dal` field inside this method. Template "15" is
        /// loaded, and when both `driverId` and `deviceTocken` are non-null, one personalised push
        /// per party is sent to that single token. When a template exists the method returns "1".
        /// When none exists it returns whatever `assignedMessage` already held on the instance.
        /// </summary>
        public string SendPushNotification(List<Parties> item, string driverId, string deviceTocken, string companyId)
        {
            AllParities dal = new AllParities();
            DataSet dsMessageText = dal.GetNotificationsByType(companyId, "15");
            if (dsMessageText.Tables[0].Rows.Count > 0)
            {
                string messageText = dsMessageText.Tables[0].Rows[0]["Message"].ToString();
                string emailSubject = dsMessageText.Tables[0].Rows[0]["EmailSubject"].ToString();
                if (driverId != null && deviceTocken != null)
                {
                    PushNotification not = new PushNotification();
                    foreach (var party in item)
                    {
                        // `assignedMessage` is an instance field. It is overwritten for each party
                        // and finally set to "1", so callers never receive the message text.
                        assignedMessage = Helper.GetOriginalMessageFromEncodedMessage(messageText, party, companyId);
                        not.sendMsg(deviceTocken, party.PartyId.ToString(), assignedMessage);
                    }
                }
                assignedMessage = "1";
            }
            return assignedMessage.ToString();
        }

        #region

        /// <summary>
        /// Joins PartyIds with a comma after each one, for example [12, 15] gives "12,15,". An
        /// empty list gives "". The `Key` argument does not affect the output.
        /// </summary>
        public string KeyValues(string Key, List<Parties> item)
        {
            // Get Party Ids 
            var keyVal = (from kvp in item
                          select kvp.PartyId).ToList();

            return keyVal.Aggregate("", (current, t) => current + t.ToString().Trim() + ",");
        }

        /// <summary>
        /// Joins PartyIds with no separator, for example [12, 15] gives "1215". The result is only
        /// unambiguous for a single party.
        /// </summary>
        public string KeyValue(string Key, List<Parties> item)
        {
            // Get Party Ids 
            var keyVal = (from kvp in item
                          select kvp.PartyId).ToList();

            return keyVal.Aggregate("", (current, t) => current + t.ToString().Trim());
        }

        /// <summary>
        /// Joins DriverIds in list order with a trailing comma after each, for example drivers 9
        /// and -1 give "9,-1,". This keeps the positions aligned with KeyValues for
        /// CheckPartyIsAssignedDriver.
        /// </summary>
        public string KeyDriverValues(string Key, List<Parties> item)
        {
            // Get Driver Ids 
            var keyVal = (from kvp in item
                          select kvp.DriverId).ToList();

            return keyVal.Aggregate("", (current, t) => current + t.ToString().Trim() + ",");
        }

        /// <summary>
        /// Joins DriverIds with no separator, for example 9 and 4 give "94".
        /// </summary>
        public string KeyDriver(string Key, List<Parties> item)
        {
            // Get Driver Ids 
            var keyVal = (from kvp in item
                          select kvp.DriverId).ToList();

            return keyVal.Aggregate("", (current, t) => current + t.ToString().Trim());
        }

        /// <summary>
        /// Joins each party's Status with a trailing comma. All the status Check* methods split
        /// this string.
        /// </summary>
        private string KeyValuesStatus(string key, List<Parties> item)
        {
            // Get Party Statuses 
            var keyVal = (from kvp in item
                          select kvp.Status).ToList();

            return keyVal.Aggregate("", (current, t) => current + t.ToString().Trim() + ",");
        }

        /// <summary>
        /// Joins each party's PaymentOption with a trailing comma for CheckPartyIsAlreadyPaid.
        /// </summary>
        private string KeyValuesPayment(string key, List<Parties> item)
        {
            // Get Payment Options 
            var keyVal = (from kvp in item
                          select kvp.PaymentOption).ToList();

            return keyVal.Aggregate("", (current, t) => current + t.ToString().Trim() + ",");
        }

        /// <summary>
        /// Returns true only if every party's status is "5". The trailing comma makes Split end
        /// with an empty element, which the `Length - 1` bound skips. For example, "5,5," splits to
        /// ["5","5",""] and two entries are checked. An empty list yields [""], so nothing is
        /// checked and the method returns true.
        /// </summary>
        private bool CheckPartyIsPickedUp(string keyValParty, List<Parties> item)
        {
            var keyValPartyStatus = KeyValuesStatus("Status", item);
            string[] statusList = keyValPartyStatus.Split(',');
            for (int j = 0; j < statusList.Length - 1; j++)
            {
                if (statusList[j] != "5")
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns true only if every status is "6". As with the other checks, an empty list
        /// returns true.
        /// </summary>
        private bool CheckPartyIsCompleted(string keyValParty, List<Parties> item)
        {
            var keyValPartyStatus = KeyValuesStatus("Status", item);

            string[] statusList = keyValPartyStatus.Split(',');
            for (int j = 0; j < statusList.Length - 1; j++)
            {
                if (statusList[j] != "6")
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns true only if every status is "8", and also for an empty list.
        /// </summary>
        private bool CheckPartyIsCancel(string keyValParty, List<Parties> item)
        {
            var keyValPartyStatus = KeyValuesStatus("Status", item);

            string[] statusList = keyValPartyStatus.Split(',');
            for (int j = 0; j < statusList.Length - 1; j++)
            {
                if (statusList[j] != "8")
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The sense is inverted compared with CheckPartyIsCancel. It returns false as soon as any
        /// party has status "8", and true when none does.
        /// </summary>
        private bool CheckPartyIsAlreadyCancelled(string keyValParty, List<Parties> item)
        {
            var keyValPartyStatus = KeyValuesStatus("Status", item);

            string[] statusList = keyValPartyStatus.Split(',');
            for (int j = 0; j < statusList.Length - 1; j++)
            {
                if (statusList[j] == "8")
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns false if any party has status "6", and true otherwise, including for an empty
        /// list.
        /// </summary>
        private bool CheckPartyIsAlreadyDroppedOff(string keyValParty, List<Parties> item)
        {
            var keyValPartyStatus = KeyValuesStatus("Status", item);

            string[] statusList = keyValPartyStatus.Split(',');
            for (int j = 0; j < statusList.Length - 1; j++)
            {
                if (statusList[j] == "6")
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns false if any party's PaymentOption is "58". Otherwise it returns true.
        /// </summary>
        private bool CheckPartyIsAlreadyPaid(string keyValParty, List<Parties> item)
        {
            var keyValPartyPayments = KeyValuesPayment("PaymentOption", item);

            string[] paymentList = keyValPartyPayments.Split(',');
            for (int j = 0; j < paymentList.Length - 1; j++)
            {
                if (paymentList[j] == "58")
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns true when `driverId` is null or "-1". Otherwise every party with a non-empty id
        /// whose driver is not "-1" must have driver `driverId` or "-2". For example, with
        /// `driverId` "9", drivers ["9","-1","-2"] give true and ["9","4"] give false at the second
        /// entry.
        /// </summary>
        private bool CheckPartyIsAssignedDriver(string keyValParty, List<Parties> item, string driverId)
        {
            var keyValPartyIds = KeyValues("PartyId_Pk", item);
            var keyValDriver = KeyDriverValues("DriverId_Fk", item);
            bool resPonse = true;
            var did = (driverId == null) ? "-1" : driverId;

            string[] partyIdList = keyValPartyIds.Split(',');
            string[] driverIds = keyValDriver.Split(',');

            if (did == "-1")
            {
                return true;
            }
            // `j` and `k` always advance together, so `driverIds[j]` and `driverIds[k]` are the
            // same element. The positions line up with `partyIdList` because both strings are
            // built from the list in the same order.
            for (int j = 0, k = 0; j < partyIdList.Length - 1 && k < driverIds.Length - 1; k++, j++)
            {
                if (partyIdList[j] != "" && driverIds[k] != "-1")
                {
                    if (driverIds[j] != did)
                    {
                        if (driverIds[j] != "-2")
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Sends template "73" once for every party paired with every driver row in `dvDrivers`.
        /// Each pairing gets a push to each device token returned for that driver, then a text, an
        /// SMS email and an email according to the driver's flags. No template row means nothing is
        /// sent. Nothing is caught here, so a failure stops all remaining sends.
        /// </summary>
        private void SendShiftInDriverNotifications(List<Parties> item, DataSet dsDrivers, DataView dvDrivers, string companyId, string username)
        {
            string messageDone;
            string companyName = "";
            DataSet dsMessageText1 = dal.GetNotificationsByType(companyId, "73");
            if (dsMessageText1.Tables[0].Rows.Count > 0)
            {
                string messageText = dsMessageText1.Tables[0].Rows[0]["Message"].ToString();
                string emailSubject = dsMessageText1.Tables[0].Rows[0]["EmailSubject"].ToString();

                foreach (var party in item) // for get partyId 
                {
                    foreach (DataRowView drv1 in dvDrivers)
                    {
                        // The message depends only on the template and the party. The same text is
                        // built again for each driver.
                        messageDone = Helper.GetOriginalMessageFromEncodedMessage(messageText, party, companyId);
                        var driverUserId = drv1["UserId_Pk"].ToString();
                        // Device tokens come from a fresh employee lookup by the view row's
                        // UserId_Pk, not from the view. An empty id is looked up as "0".
                        var dataDriverDetails = dal.GetEmployeeDetailsById(Convert.ToInt32(companyId), driverUserId.ToString() == "" ? "0" : driverUserId.ToString());
                        if (dataDriverDetails != null && dataDriverDetails.Tables[0].Rows.Count > 0)
                        {
                            foreach (DataRow _dr in dataDriverDetails.Tables[0].Rows)
                            {
                                var deviceTockenVal = _dr["DeviceToken"].ToString();
                                var deviceTypeVal = _dr["DeviceType"].ToString();
                                if (deviceTockenVal != null && deviceTockenVal != "")
                                {
                                    // Only the exact DeviceType "Android" uses the Android sender.
                                    // Any other non-empty token goes through `notification`.
                                    if (deviceTypeVal == "Android")
                                    {
                                        Andriodnotification.SendNotification(deviceTockenVal, party.PartyId.ToString(), messageDone);
                                    }
                                    else
                                    {
                                        notification.sendMsg(deviceTockenVal, party.PartyId.ToString(), messageDone);
                                    }
                                }
                            }
                        }

                        var driverPhone = drv1.Row["Phone"].ToString();
                        var driverText = drv1.Row["Text"].ToString();
                        var driverSMS = drv1.Row["SMS"].ToString();
                        var driverFreeSMSEmail = drv1.Row["FreeSMSEmail"].ToString();
                        var driverEmailCom = drv1.Row["EmailComm"].ToString();
                        var driverEmail = drv1.Row["Email"].ToString();
                        // The Text, SMS and EmailComm flags must hold strings that
                        // Convert.ToBoolean accepts, such as "True" or "False". An empty value
                        // throws FormatException, and that ends the loop.
                        if (Convert.ToBoolean(driverText))      // send text to driver
                        {
                            if (driverPhone != "")
                                Helper.SendMessageBandWidth(driverPhone + ",", messageDone.Trim(), party.PartyId, "73", companyId, username, "TEXT", "MESSAGE");
                        }
                        // The SMS email goes to the driver's FreeSMSEmail address, only when that
                        // address is non-empty. It passes type "73" and channel "SMS" with the
                        // template subject.
                        if (Convert.ToBoolean(driverSMS))     // send SMS Email To Driver
                        {
                            if (driverFreeSMSEmail != "")
                                Helper.SendSmsEmail(driverFreeSMSEmail.Trim(), messageDone.Trim(), Convert.ToInt32(party.PartyId), companyId, companyName.Replace("%20", " "), username, "73", "SMS", "MESSAGE", emailSubject);
                        }
                        if (Convert.ToBoolean(driverEmailCom))    // send Email To Driver
                        {
                            if (driverEmail != "")
                                Helper.SendSmsEmail(driverEmail.Trim(), messageDone.Trim(), Convert.ToInt32(party.PartyId), companyId, companyName.Replace("%20", " "), username, "73", "EMAIL", "MESSAGE", emailSubject);
                        }
                    }
                }
            }

        }





        #endregion
    }




}

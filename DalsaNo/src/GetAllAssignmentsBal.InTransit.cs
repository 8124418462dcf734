/*
 * Moves shuttle parties into an in-transit state and reassigns them to drivers for a mobile
 * request. Each public method follows one pattern: it reduces the party list to an id string with
 * KeyValues, sometimes calls AssignDriver first, and then asks the class's dal field for a status
 * change through UpdatePartyStatus. It copies respcode and description from row 0 of the returned
 * "Table" into a result object, and a respcode of "1" from the in-transit updates triggers
 * SendPartyMessage. Every method catches any exception, logs it through ExceptionBAL and still
 * returns its result object, whose fields stay unset if the failure came before they were
 * assigned.
 */
namespace DalsaNo
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;
    using System.Reflection;
    using System.Data;
    using System.Linq.Expressions;
    using System.Reflection.Emit;
    using ShuttleQEntities;
    using System.Data.SqlClient;
    using System.Dynamic;
    using ShuttleQDAL;

    /// <summary>
    /// GetAllAssignmentsBAL class
    /// </summary>
    public partial class GetAllAssignmentsBal
    {
        #region Keep Driver to Intransit
        /// <summary>
        /// KeepDrivertoInTransit method
        /// </summary>
        /// <param name="item">item</param>
        /// <param name="deviceType">deviceType</param>
        /// <param name="key">key</param>
        /// <param name="companyId">companyId</param>
        /// <param name="driverId">driverId</param>
        /// <param name="longitude">longitude</param>
        /// <param name="latitude">latitude</param>
        /// <param name="modifiedBy">modifiedBy</param>
        /// <param name="status">status</param>
        /// <returns>Reponse</returns>
        public  ChangeDriverResult KeepDrivertoInTransit(List<Parties> item, string deviceType, string key, string companyId, string driverId,string longitude,string latitude, string modifiedBy, string status)
        {
            // The method and class names are gathered by reflection only so the catch block can
            // pass them to ExceptionBAL.Exception for logging.
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name.Trim();
            var classnameFromReflection = MethodBase.GetCurrentMethod().DeclaringType;
            string className = classnameFromReflection.ToString();
            var classname = this.GetType().Name;
            string results = string.Empty;
            DataSet drivingInfo = new DataSet();
            DataSet driverstatus = new DataSet();
            List<PartysCounts> partysCountslst = new List<PartysCounts>();
            int row = 0;
            // Created before the try so that a result object is returned even when an exception is
            // caught; in that case ResposeCode and Description keep their defaults unless they
            // were set before the failure.
            ChangeDriverResult objChangeDriverRes = new ChangeDriverResult();
            try
            {
                // The full party list is turned into one id string with the "PartyId_Pk" key; that
                // string, not the list, is what the status update below receives.
                string partyId = KeyValues("PartyId_Pk", item);
                // Only parties whose DriverId equals -1, -2 or -3 are sent to AssignDriver; any
                // other party in the list goes straight to the status update. For example,
                // DriverIds 5, -1 and -3 give a sub-list of two parties.
                var partiesAssignDriver = item.Where(jj => jj.DriverId == -1 || jj.DriverId == -2 || jj.DriverId == -3).ToList();
                // With an empty filtered list AssignDriver is skipped entirely, and the ids are
                // built again from the sub-list only, so they can differ from partyId.
                if (partiesAssignDriver.Count > 0)
                {
                    string partiesIds = KeyValues("PartyId_Pk", partiesAssignDriver);
                    string assignDriver = AssignDriver(partiesAssignDriver, partiesIds, driverId, companyId, key, modifiedBy,"");
                }
                
                // Runs after any assignment so the status change applies once the selected parties
                // have the new driver; the "KEEPINTRANIST" action and the caller's status string
                // are passed through unchanged.
                drivingInfo = dal.UpdatePartyStatus(key, driverId, "KEEPINTRANIST", partyId, modifiedBy, status);
                // Assumes the returned data set has a table named "Table" with at least one row;
                // if either is missing, the lookup throws and control goes to the catch block with
                // the result still empty.
                string respone = drivingInfo.Tables["Table"].Rows[row]["respcode"].ToString();
                string description = drivingInfo.Tables["Table"].Rows[row]["description"].ToString();
                objChangeDriverRes.ResposeCode = respone;
                objChangeDriverRes.Description = description;
                // Only an exact respcode of "1" sends the party message with the literal "80"; any
                // other code, including one with spaces, returns without a message.
                if (respone == "1")
                {
                    SendPartyMessage(item, companyId, "80", modifiedBy);
                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so the caller gets no exception. The error
                // text built on the next line is kept in a local and is not returned.
                ExceptionBAL.Exception(ex, methodName, className);
                results = Helper.ErrorXml(ex.Message, className);
            }
            return objChangeDriverRes;
        }
        #endregion 
        #region Change Driver to Intransit
        /// <summary>
        /// ChangeDrivertoInTransit
        /// </summary>
        /// <param name="item">item</param>
        /// <param name="deviceType">deviceType</param>
        /// <param name="key">key</param>
        /// <param name="companyId">companyId</param>
        /// <param name="driverId">driverId</param>
        /// <param name="longitude">longitude</param>
        /// <param name="latitude">latitude</param>
        /// <param name="modifiedBy">modifiedBy</param>
        /// <param name="status">status</param>
        /// <returns>Reponse</returns>
        public ChangeDriverResult ChangeDrivertoInTransit(List<Parties> item, string deviceType, string key, string companyId, string driverId, string longitude, string latitude, string modifiedBy, string status)
        {
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name.Trim();
            var classnameFromReflection = MethodBase.GetCurrentMethod().DeclaringType;
            string className = classnameFromReflection.ToString();
            var classname = this.GetType().Name;
            string results = string.Empty;
            DataSet drivingInfo = new DataSet();
            DataSet driverstatus = new DataSet();
            List<PartysCounts> partysCountslst = new List<PartysCounts>();
            int row = 0;
            ChangeDriverResult objChangeDriverRes = new ChangeDriverResult();
            try
            {
                // Unlike KeepDrivertoInTransit, every party in the list is reassigned to driverId,
                // whatever its current DriverId.
                string partyId = KeyValues("PartyId_Pk", item);

                // The string returned by AssignDriver is not used; the result codes come from the
                // status update that follows.
                string assignDriver = AssignDriver(item, partyId, driverId, companyId, key, modifiedBy, "");
                //update driver info  CHANGEINTRANIST
                drivingInfo = dal.UpdatePartyStatus(key, driverId, "CHANGEINTRANIST", partyId, modifiedBy, status);
                string respone = drivingInfo.Tables["Table"].Rows[row]["respcode"].ToString();
                string description = drivingInfo.Tables["Table"].Rows[row]["description"].ToString();
                objChangeDriverRes.ResposeCode = respone;
                objChangeDriverRes.Description = description;
                if (respone == "1")
                {
                    SendPartyMessage(item, companyId, "80", modifiedBy);
                }
                // History is written whether or not respcode was "1". The note is built by plain
                // concatenation, so deviceType "Android" gives "... From AndroidMobile".
                // Convert.ToInt32 throws on a non-numeric companyId, but only after the status
                // update has run, so the update stays while the history entry is missing.
                CrearePartyHistory(partyId, "Driver Assigned is done by " + modifiedBy + " From " + deviceType + "Mobile", modifiedBy, Convert.ToInt32(companyId));

            }
            catch (Exception ex)
            {
                ExceptionBAL.Exception(ex, methodName, className);
                results = Helper.ErrorXml(ex.Message, className);
            }
            return objChangeDriverRes;
        }
        #endregion
        #region ChangePartytoInTransit
        /// <summary>
        /// ChangePartytoInTransit
        /// </summary>
        public PartytoInTransitResult ChangePartytoInTransit(List<Parties> item, string deviceType, string key, string companyId, string driverId, string longitude, string latitude, string modifiedBy, string status, string DeviceToken)
        {
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name.Trim();
            var classnameFromReflection = MethodBase.GetCurrentMethod().DeclaringType;
            string className = classnameFromReflection.ToString();
            var classname = this.GetType().Name;
            string results = string.Empty;
            DataSet drivingInfo = new DataSet();
            DataSet driverstatus = new DataSet();
            List<PartysCounts> partysCountslst = new List<PartysCounts>();
            int row = 0;
            PartytoInTransitResult objChangeDriverRes = new PartytoInTransitResult();
            try
            {
                string partyId = KeyValues("PartyId_Pk", item);
                // The party is only moved to in-transit when this check returns true; on false
                // nothing is updated and the caller gets code "111" with a question asking whether
                // to override the existing driver.
                bool driverAssignChecking = CheckPartyIsAssignedDriver(partyId, item, driverId);
                if (driverAssignChecking == false)
                {
                    // "111" is the only code this method sets itself; every other code comes from
                    // the status update row.
                    objChangeDriverRes.ResposeCode = "111";
                    objChangeDriverRes.Description = "Do you want override the existing driver?";
                }
                else
                {
                    // Unlike the other two in-transit methods, this path never calls AssignDriver,
                    // so it only changes the status of parties that passed the driver check.
                    drivingInfo = dal.UpdatePartyStatus(key, driverId, "INTRANIST", partyId, modifiedBy, status);
                    string respone = drivingInfo.Tables["Table"].Rows[row]["respcode"].ToString();
                    string description = drivingInfo.Tables["Table"].Rows[row]["description"].ToString();
                    objChangeDriverRes.ResposeCode = respone;
                    objChangeDriverRes.Description = description;
                    if (respone == "1")
                    {
                        SendPartyMessage(item, companyId, "80", modifiedBy);
                    }
                    // Party history and driver history are written in this order after the status
                    // update, whatever respcode it returned. driverId and companyId must be
                    // numeric strings, or Convert.ToInt32 throws and the driver history is
                    // skipped.
                    CrearePartyHistory(partyId, "Party In-Transit is done by " + modifiedBy + " From " + deviceType + "Mobile", modifiedBy, Convert.ToInt32(companyId));
                    // Passes the key, party ids, coordinates and device token through unchanged;
                    // longitude and latitude are used only here in this method.
                    CreateDriverHistory(Convert.ToInt32(driverId), "In-Transit", modifiedBy, Convert.ToInt32(companyId),key, partyId, longitude, latitude, DeviceToken); 
                }
                
            }
            catch (Exception ex)
            {
                ExceptionBAL.Exception(ex, methodName, className);
                results = Helper.ErrorXml(ex.Message, className);
            }
            return objChangeDriverRes;
        }
        #endregion
        #region Assign Drivers
        /// <summary>
        /// KeepOtherAssignedDriver method
        /// </summary>
        /// <param name="item">item</param>
        /// <param name="companyId">companyId</param>
        /// <param name="deviceType">deviceType</param>
        /// <param name="key">key</param>
        /// <param name="userName">userName</param>
        /// <param name="driverId">driverId</param>
        /// <param name="drivername">drivername</param>
        /// <param name="type">type</param>
        /// <returns>Reponse</returns>
        public  ChangeDriverResult KeepOtherAssignedDriver(List<Parties> item, string companyId, string deviceType, string key, string userName, string driverId, string drivername, string type)
        {
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name.Trim();
            var classnameFromReflection = MethodBase.GetCurrentMethod().DeclaringType;
            string className = classnameFromReflection.ToString();
            var classname = this.GetType().Name;
            string results = string.Empty;
            DataSet drivingInfo = new DataSet();
            DataSet driverstatus = new DataSet();
            DataSet sysTempTable = new DataSet();
            int row = 0;
            ChangeDriverResult objChangeDriverRes = new ChangeDriverResult();
            try
            {
                // Branches on exact, case-sensitive matches of type. Any other value, such as
                // "otherassign", leaves every step out and returns a result with no code or
                // description.
                if (type == "Otherassign")
                {
                    string partyId = KeyValues("PartyId_Pk", item);
                    // AssignDriver runs before ChangeOtherDriverStatus in every branch, so the
                    // reassignment is in place before the other driver's status is changed.
                    // drivername is passed for two parameters of that call.
                    string assignDriver = AssignDriver(item, partyId, driverId, companyId, key, userName,"");
                    sysTempTable = dal.ChangeOtherDriverStatus(partyId, companyId, drivername, drivername, key);
                    // In this branch the response code is whatever string AssignDriver returned,
                    // and the description is the fixed text "Success ".
                    objChangeDriverRes.ResposeCode = assignDriver;
                    objChangeDriverRes.Description = "Success ";
                }
                else if (type == "Otherpickup")
                {
                    string partyId = KeyValues("PartyId_Pk", item);
                    string assignDriver = AssignDriver(item, partyId, driverId, companyId, key, userName, "");
                    sysTempTable = dal.ChangeOtherDriverStatus(partyId, companyId, drivername, drivername, key);
                    // Pickup is recorded with the status "5" and the action "PICKUP", and only
                    // this branch reads its code and description from the update's first row.
                    drivingInfo = dal.UpdatePartyStatus(key, driverId, "PICKUP", partyId, userName, "5");
                    string respone = drivingInfo.Tables["Table"].Rows[row]["respcode"].ToString();
                    string description = drivingInfo.Tables["Table"].Rows[row]["description"].ToString();
                    objChangeDriverRes.ResposeCode = respone;
                    objChangeDriverRes.Description = description;
                    
                }
                else if (type == "Otherdropoff")
                {
                    string partyId = KeyValues("PartyId_Pk", item);
                    string assignDriver = AssignDriver(item, partyId, driverId, companyId, key, userName, "");
                    sysTempTable = dal.ChangeOtherDriverStatus(partyId, companyId, drivername, drivername, key);
                    // Two updates run in order: "DROPOFF" with status "5", then the type string
                    // itself ("Otherdropoff") with status "6".
                    drivingInfo = dal.UpdatePartyStatus(key, driverId, "DROPOFF", partyId, userName, "5");
                    driverstatus = dal.UpdatePartyStatus(key, driverId, type, partyId, userName, "6");
                    // The code is fixed at "1" without reading either update's result; a failing
                    // update only changes the outcome if it throws.
                    objChangeDriverRes.ResposeCode = "1";
                    objChangeDriverRes.Description = "Success ";
                }
            }
            catch (Exception ex)
            {
                ExceptionBAL.Exception(ex, methodName, className);
                results = Helper.ErrorXml(ex.Message, className);
            }
            return objChangeDriverRes;
        }
        /// <summary>
        /// ChangeOtherAssignedDriver method
        /// </summary>
        /// <param name="item">item</param>
        /// <param name="companyId">companyId</param>
        /// <param name="deviceType">deviceType</param>
        /// <param name="key">key</param>
        /// <param name="userName">userName</param>
        /// <param name="driverId">driverId</param>
        /// <param name="drivername">drivername</param>
        /// <param name="type">type</param>
        /// <returns>Reponse</returns>
        public  ChangeDriverResult ChangeOtherAssignedDriver(List<Parties> item, string companyId, string deviceType, string key, string userName, string driverId, string drivername, string type)
        {
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name.Trim();
            var classnameFromReflection = MethodBase.GetCurrentMethod().DeclaringType;
            string className = classnameFromReflection.ToString();
            var classname = this.GetType().Name;
            string results = string.Empty;
            DataSet drivingInfo = new DataSet();
            DataSet driverstatus = new DataSet();
            DataSet sysTempTable = new DataSet();
            int row = 0;
            ChangeDriverResult objChangeDriverRes = new ChangeDriverResult();
            try
            {
                // The first three branches repeat KeepOtherAssignedDriver, except that the pickup
                // code is read from driverstatus because that is where its update result is
                // stored.
                if (type == "Otherassign")
                {
                    string partyId = KeyValues("PartyId_Pk", item);
                    string assignDriver = AssignDriver(item, partyId, driverId, companyId, key, userName, "");
                    drivingInfo = dal.ChangeOtherDriverStatus(partyId, companyId, drivername, drivername, key);
                    objChangeDriverRes.ResposeCode = assignDriver;
                    objChangeDriverRes.Description = "Success ";
                }
                else if (type == "Otherpickup")
                {
                    string partyId = KeyValues("PartyId_Pk", item);
                    string assignDriver = AssignDriver(item, partyId, driverId, companyId, key, userName, "");
                    drivingInfo = dal.ChangeOtherDriverStatus(partyId, companyId, drivername, drivername, key);
                    driverstatus = dal.UpdatePartyStatus(key, driverId, "PICKUP", partyId, userName, "5");
                    // Reads the pickup update's own result, not the data set returned by
                    // ChangeOtherDriverStatus, which is held in drivingInfo.
                    string respone = driverstatus.Tables["Table"].Rows[row]["respcode"].ToString();
                    string description = driverstatus.Tables["Table"].Rows[row]["description"].ToString();
                    objChangeDriverRes.ResposeCode = respone;
                    objChangeDriverRes.Description = description;
                    
                }
                else if (type == "Otherdropoff")
                {
                    string partyId = KeyValues("PartyId_Pk", item);
                    string assignDriver = AssignDriver(item, partyId, driverId, companyId, key, userName, "");
                    drivingInfo = dal.ChangeOtherDriverStatus(partyId, companyId, drivername, drivername, key);
                    driverstatus = dal.UpdatePartyStatus(key, driverId, "DROPOFF", partyId, userName, "5");
                    // Drop-off again runs "DROPOFF" with status "5" and then the type string with
                    // status "6", and returns the fixed code "1".
                    sysTempTable = dal.UpdatePartyStatus(key, driverId, type, partyId, userName, "6");
                    objChangeDriverRes.ResposeCode = "1";
                    objChangeDriverRes.Description = "Success ";
                }
                else if (type == "Otherintransit")
                {
                    // Unlike the other branches, in-transit does not call AssignDriver; it keeps
                    // the party's current assignment and only changes statuses.
                    string partyId = KeyValues("PartyId_Pk", item);
                    // The in-transit update uses status "74" and runs before
                    // ChangeOtherDriverStatus, the reverse of the other branches' order.
                    drivingInfo = dal.UpdatePartyStatus(key, driverId, "INTRANIST", partyId, userName, "74");
                    // respcode and description must be copied out here, because drivingInfo is
                    // replaced two lines below by the ChangeOtherDriverStatus result; reading it
                    // later would use the wrong data set.
                    string respone = drivingInfo.Tables["Table"].Rows[row]["respcode"].ToString();
                    string description = drivingInfo.Tables["Table"].Rows[row]["description"].ToString();
                    drivingInfo = dal.ChangeOtherDriverStatus(partyId, companyId, drivername, drivername, key);
                    objChangeDriverRes.ResposeCode = respone;
                    objChangeDriverRes.Description = description;
                }
            }
            catch (Exception ex)
            {
                // As in the other methods, the exception is logged and not rethrown. Any updates
                // that finished before the failure are not undone here.
                ExceptionBAL.Exception(ex, methodName, className);
                results = Helper.ErrorXml(ex.Message, className);
            }
            return objChangeDriverRes;
        }
        #endregion        
    }
}

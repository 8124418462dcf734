/*
 * Runs the application's data reads and writes through stored procedures. Each public method of
 * AllParities builds a Hashtable that maps a parameter name, with its leading @, to an argument
 * value. It then passes a procedure name and that table to ExecuteDataSet, inherited from
 * Utilities, and returns the resulting DataSet unchanged. The class holds no fields, so no call
 * depends on an earlier one and methods can be called in any order. The procedures cover parties,
 * pickups, payments, saved filters, parking permits and vehicle lookups, and some procedures are
 * shared by several methods that send different parameters.
 */
using ShuttleQEntities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace ShuttleQDAL
{
    /// <summary>
    /// AllParities declares no fields or constructors of its own. Every method relies on the
    /// inherited ExecuteDataSet, so connection, command and error behaviour come from Utilities.
    /// Because Hashtable.Add throws ArgumentException on a duplicate key, adding the same parameter
    /// name twice in one method fails before any database call.
    /// </summary>
    public class AllParities : Utilities
    {

        /// <summary>
        /// To Get All Assignments
        /// </summary>
        /// <param name="id"></param>
        /// <param name="Key"></param>
        /// <returns></returns>
        public DataSet AllAssignments(int id, string Key)
        {

            // Value types such as this int id are boxed as object when added. Strings such as Key
            // are stored as given, and Hashtable accepts a null value, so a null key is not
            // rejected here.
            Hashtable htable = new Hashtable();
            htable.Add("@CompanyID", id);
            htable.Add("@CompanyKey", Key);
            // The DataSet is returned exactly as ExecuteDataSet produces it. There is no check on
            // tables or rows, so callers must handle an empty result themselves.
            return ExecuteDataSet("USP_Mobile_Get_All_Assignments", htable);
        }

        /// <summary>
        /// To Get PartyInfo By BarCode
        /// </summary>
        /// <param name="CompanyId"></param>
        /// <param name="code"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public DataSet PartyInfoByCode(string CompanyId, string code, string key)
        {

            // Unlike AllAssignments, the company id arrives as a string and is stored as one. The
            // boxed type under the @CompanyID key therefore depends on which method is called.
            Hashtable htable = new Hashtable();
            htable.Add("@CompanyID", CompanyId);

            // The scanned code is sent untrimmed and unvalidated under @Code.
            htable.Add("@Code", code);
            htable.Add("@CompanyKey", key);
            return ExecuteDataSet("USP_Mobile_GET_PartyInfoBy_code", htable);


        }

        /// <summary>
        /// To Get Counts
        /// </summary>
        /// <param name="companyId"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public DataSet GetPartyCounts(string companyId, int userId, string key)
        {

            // Only userId is an int here. The company id and key stay strings, matching
            // PartyInfoByCode rather than AllAssignments.
            Hashtable htable = new Hashtable();
            htable.Add("@CompanyID", companyId);
            htable.Add("@UserId", userId);
            htable.Add("@CompanyKey", key);
            return ExecuteDataSet("USP_Mobile_Get_Counts_For_Dashboard", htable);
        }

        /// <summary>
        /// To Update Party Using BarCode
        /// </summary>
        /// <param name="data"></param>
        /// <param name="companyId"></param>
        /// <param name="key"></param>
        /// <param name="driverID"></param>
        /// <returns></returns>
        public DataSet UpdateParty(BarCode data, string companyId, string key, string driverID, string longitude, string latitude)
        {
            // data is dereferenced on the next two lines, so a null BarCode throws
            // NullReferenceException before ExecuteDataSet is reached and nothing is sent.
            Hashtable htable = new Hashtable();
            htable.Add("@Type", data.Type);
            // The UniqueCode property goes under the key @Unicode. The key text is the parameter
            // name that is sent, so keep it exactly as written.
            htable.Add("@Unicode", data.UniqueCode);

            htable.Add("@CompanyID", companyId);
            htable.Add("@CompanyKey", key);
            htable.Add("@DriverID", driverID);
            // Coordinates are strings and are forwarded untouched. Nothing here parses them,
            // range-checks them or formats them.
            htable.Add("@Longitude", longitude);
            htable.Add("@Latitude", latitude);
            return ExecuteDataSet("USP_Mobile_UpdatePartyStatus", htable);

        }

        /// <summary>
        /// To Update the party payment status
        /// </summary>
        /// <param name="paymentOption"></param>
        /// <param name="uniqueCode"></param>
        /// <param name="partyStatus"></param>
        /// <param name="accountnumber"></param>
        /// <param name="companyId"></param>
        /// <param name="UserName"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public DataSet UpdatePartyPaymentStatus(string paymentOption, string uniqueCode, string partyStatus, string accountnumber, string companyId, string UserName, string AddlGratuiaty, string key)
        {
            Hashtable htable = new Hashtable();
            htable.Add("@PaymentOption", paymentOption);
            htable.Add("@UniqueCode", uniqueCode);
            // The partyStatus argument is sent under the name @WillCall. Whatever status text the
            // caller passes is what that parameter receives.
            htable.Add("@WillCall", partyStatus);
            htable.Add("@AccountNumber", accountnumber);
            htable.Add("@CompanyID", companyId);
            htable.Add("@UserName", UserName);
            htable.Add("@CompanyKey", key);
            // AddlGratuiaty is a string here, while InsertPaymentTransactionHistory adds a decimal
            // under the same key name.
            htable.Add("@AddlGratuiaty", AddlGratuiaty);
            return ExecuteDataSet("USP_Mobile_UpdatePartyPaymentStatus", htable);
        }

        /// <summary>
        /// Sends driver, type, party id, modifier and the new status, all as strings, to
        /// USP_Mobile_ChangePartyStatus. The company is identified only by its key, with no company
        /// id.
        /// </summary>
        public DataSet UpdatePartyStatus(string key, string driverId, string type, string partyId, string modifiedBy,string status)
        {
            Hashtable htable = new Hashtable();
            htable.Add("@CompanyKey", key);
            htable.Add("@DriverID", driverId);
            htable.Add("@Type", type);
            htable.Add("@PartyID", partyId);
            htable.Add("@ModifiedBy", modifiedBy);
            htable.Add("@Status", status);
            return ExecuteDataSet("USP_Mobile_ChangePartyStatus", htable);
        }

        /// <summary>
        /// Fetches company details by numeric id alone. Unlike most methods here, it sends no
        /// company key.
        /// </summary>
        public DataSet GetCompanymaster(int companyId)
        {
            Hashtable htable = new Hashtable();
            htable.Add("@CompanyID", companyId);
            return ExecuteDataSet("Usp_Mobile_Get_Company_Deatils", htable);
        }

        public DataSet GetCurrentPackageUsage(int CompanyId)
        {
            Hashtable htable = new Hashtable();

            htable.Add("@CompanyID", CompanyId);
            return ExecuteDataSet("Usp_GetCurrentPackageUsageByCompany", htable);
        }

        /// <summary>
        /// To Get Party Messages
        /// </summary>
        /// <param name="companyId"></param>
        /// <param name="key"></param>
        /// <param name="status"></param>
        /// <param name="messagetype"></param>
        /// <returns></returns>
        public DataSet GetPartyMessages(string companyId, string key, string status, string messagetype)
        {
            // Status and message type are free strings. Their allowed values are agreed between
            // callers and the procedure, and this method does not validate them.
            Hashtable htable = new Hashtable();
            htable.Add("@CompanyID", companyId);
            htable.Add("@CompanyKey", key);
            htable.Add("@Status", status);
            htable.Add("@MessageType", messagetype);
            // Bracketed procedure names such as this one are passed with the brackets inside the
            // string. Plain and bracketed names both appear in this class.
            return ExecuteDataSet("[USP_Mobile_Get_Messages_ByType]", htable);
        }

        public DataSet AssignDriverToParty(string keyValParty, string driverId, string userName)
        {
            Hashtable htable = new Hashtable();
            htable.Add("@PartyID", keyValParty);
            htable.Add("@DriverId", driverId);
            htable.Add("@ModifiedBy", userName);
            return ExecuteDataSet("[Usp_Mobile_AssignDriver]", htable);
        }

        public DataSet GetNotificationsByType(string companyId, string typeid)
        {
            Hashtable htable = new Hashtable();
            htable.Add("@CompanyId", companyId);
            htable.Add("@TypeId", typeid);
            return ExecuteDataSet("[Usp_GetNotificationByType]", htable);
        }

        public DataSet PartyCancel(string partiesId, string companyId, string deviceType, string key, string userName)
        {
            Hashtable htable = new Hashtable();
            htable.Add("@CompanyId", companyId);
            htable.Add("@PartyID", partiesId);
            htable.Add("@CompanyKey", key);
            htable.Add("@ModifiedBy", userName);
            return ExecuteDataSet("[USP_Mobile_Cancel_Parties]", htable);
        }
        /// <summary>
        /// Sends the same four values under the same four keys as PartyCancel. The two methods
        /// differ only in the procedure they call.
        /// </summary>
        public DataSet PartyUndopickup(string partiesId, string companyId, string key, string userName)
        {
            Hashtable htable = new Hashtable();
            htable.Add("@CompanyId", companyId);
            htable.Add("@PartyID", partiesId);
            htable.Add("@CompanyKey", key);
            htable.Add("@ModifiedBy", userName);            
            return ExecuteDataSet("[USP_Mobile_PartyStatusToUnDoPickup]", htable);
        }

        /// <summary>
        /// To Get All Pickups
        /// </summary>
        /// <param name="companyId"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public DataSet GetAllPickups(string companyId, string key)
        {
            // This key is @CompanyId, not @CompanyID. A default Hashtable compares string keys
            // case-sensitively, so the two spellings are distinct keys and must each match what
            // the procedure is given.
            Hashtable htable = new Hashtable();
            htable.Add("@CompanyId", companyId);

            htable.Add("@CompanyKey", key);
            return ExecuteDataSet("[USP_Mobile_Get_All_Pickedup_Assignments]", htable);
        }

        /// <summary>
        /// Looks up one party by its numeric id. GetPartyInfoByPartyIdList handles a string of
        /// party ids through a separate procedure.
        /// </summary>
        public DataSet GetPartyInfoByPartyID(int PartyId)
        {

            Hashtable htable = new Hashtable();
            htable.Add("@PartyId", PartyId);
            return ExecuteDataSet("[Get_PartyInfoBy_PartyId]", htable);
        }

        /// <summary>
        /// To Get Employee Info
        /// </summary>
        /// <param name="driverid"></param>
        /// <returns></returns>
        public DataSet GetEmployeeDetailsById(int companyId, string driverid)
        {
            // The driver id is sent under @UserId, so the driver is looked up through the
            // user-details procedure. The id stays a string while companyId is an int.
            Hashtable htable = new Hashtable();
            htable.Add("@CompanyId", companyId);
            htable.Add("@UserId", driverid);
            return ExecuteDataSet("[USP_Mobile_GetUserDetailsById]", htable);
        }

        /// <summary>
        /// To Change Pending To Active
        /// </summary>
        /// <param name="partyId"></param>
        /// <param name="companyId"></param>
        /// <param name="wait"></param>
        /// <param name="modifiedby"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public DataSet ConvertPendingToActive(string partyId, string companyId, string wait, string modifiedby, string key)
        {
            Hashtable htable = new Hashtable();
            htable.Add("@CompanyId", companyId);
            htable.Add("@PartyId", partyId);
            // wait is a string here, but ActiveConversions boxes an int under the same @QuotedWait
            // key. Callers of the two methods supply different types for the same name.
            htable.Add("@QuotedWait", wait);
            htable.Add("@CompanyKey", key);
            htable.Add("@ModifiedBy", modifiedby);


            return ExecuteDataSet("[USP_Mobile_ChangePendingToActive]", htable);
        }

        public DataSet ChangeOtherDriverStatus(string keyValParty, string companyId, string drivername, string driverdesc, string key)
        {
            Hashtable htable = new Hashtable();
            htable.Add("@CompanyId", companyId);
            htable.Add("@PartyID", keyValParty);           
            htable.Add("@CompanyKey", key);
            htable.Add("@OtherDriverName", drivername);
            htable.Add("@OtherDriverDescription", driverdesc);

            return ExecuteDataSet("[Usp_Mobile_Assign_OtherDriver]", htable);            
        }

        /// <summary>
        /// Sends history values for a single numeric party id. InsertPartyHistory sends a string of
        /// party ids with an extra options value to a different procedure.
        /// </summary>
        public DataSet CreatePartyHistory(int item, int companyid, string oldValue, string newValue, string message, string username, string fieldname, string longitude, string latitude)
        {
            Hashtable htable = new Hashtable();
            htable.Add("@CompanyId", companyid);
            htable.Add("@PartyId", item);
            htable.Add("@OldValue", oldValue);
            htable.Add("@NewValue", newValue);
            htable.Add("@Message", message);
            // The key is spelled @UseName, and InsertPartyHistory uses the same spelling. Renaming
            // it changes the parameter name that is sent.
            htable.Add("@UseName", username);
            htable.Add("@FieldName", fieldname);
            htable.Add("@Longitude", longitude);
            htable.Add("@Latitude", latitude);
            return ExecuteDataSet("[Usp_CreatePartyHistory]", htable);
        }

        public DataSet GetPickupAndDropoffCounts(int companyId, string userid)
        {
            Hashtable htable = new Hashtable();
            htable.Add("@CompanyId", companyId);
            htable.Add("@DriverId", userid);
            return ExecuteDataSet("[USP_Mobile_Get_Counts_For_Allassingments]", htable);
        }

        public DataSet AllAssignmentsByDate(int companyId, string type, string date, string key)
        {

            Hashtable htable = new Hashtable();
            htable.Add("@CompanyID", companyId);
            htable.Add("@CompanyKey", key);
            htable.Add("@Type", type);
            htable.Add("@BookingDate", date);
            return ExecuteDataSet("USP_Mobile_Get_All_Assignments_new", htable);
        }

        /// <summary>
        /// The dates and filterQry are forwarded as strings without parsing. Parameter order in the
        /// signature differs from the order of the Add calls, which carries no meaning in a
        /// Hashtable.
        /// </summary>
        public DataSet AllAssignmentsBetweenDate(string fromdate, string todate, int companyId,string type,string filterQry,string key)
        {

            Hashtable htable = new Hashtable();
            htable.Add("@CompanyID", companyId);
            htable.Add("@CompanyKey", key);
            htable.Add("@Type", type);
            htable.Add("@FromDate", fromdate);
            htable.Add("@ToDate", todate);
            htable.Add("@FilterQry", filterQry);
            return ExecuteDataSet("USP_Mobile_Get_All_Assignments_BetweenDates", htable);
        }

        /// <summary>
        /// Takes the same three inputs as MyCompletedParties, sent under the same keys, but calls a
        /// counts procedure instead.
        /// </summary>
        public DataSet RecordManagementCounts(int companyId, string date, string key)
        {

            Hashtable htable = new Hashtable();
            htable.Add("@CompanyID", companyId);
            htable.Add("@CompanyKey", key);
            htable.Add("@BookingDate", date);
            return ExecuteDataSet("USP_Mobile_Get_All_RecordManagement_Counts_ByDate", htable);
        }

        public DataSet MyCompletedParties(int id, string date, string key)
        {

            Hashtable htable = new Hashtable();
            htable.Add("@CompanyID", id);
            htable.Add("@CompanyKey", key);
            htable.Add("@BookingDate", date);
            return ExecuteDataSet("USP_Mobile_Get_Reservation_List_ByDate", htable);
        }

        /// <summary>
        /// FromDate and ToDate are sent as given. Nothing here checks that FromDate comes before
        /// ToDate.
        /// </summary>
        public DataSet CompletedCancelAllPickupsBetweenDates(int id, string FromDate, string ToDate, string key)
        {

            Hashtable htable = new Hashtable();
            htable.Add("@CompanyID", id);
            htable.Add("@CompanyKey", key);
            htable.Add("@FromDate", FromDate);
            htable.Add("@ToDate", ToDate);
            return ExecuteDataSet("USP_Mobile_Get_CompletedCancelAllPickups_BetweenDate", htable);
        }
        /// <summary>
        /// Sends only the company id and key, with no date filter.
        /// </summary>
        public DataSet GetAllWillCalls(int id, string key)
        {

            Hashtable htable = new Hashtable();
            htable.Add("@CompanyID", id);
            htable.Add("@CompanyKey", key);
            return ExecuteDataSet("USP_Mobile_Get_AllWillCalls", htable);
        }

        /// <summary>
        /// Sends only the numeric company id, with no company key, for the dashboard listing.
        /// </summary>
        public DataSet AllDashBoardDesk(int id)
        {

            Hashtable htable = new Hashtable();
            htable.Add("@CompanyID", id);

            return ExecuteDataSet("USP_Get_All_Parties_DashBoard", htable);
        }

        /// <summary>
        /// Both ids are ints here, while GetPartyMessages takes the company id as a string. The
        /// party id narrows the result to a single party.
        /// </summary>
        public DataSet PartyMsgConvergation(int companyId, int partyId, string key)
        {
            Hashtable htable = new Hashtable();
            htable.Add("@CompanyID", companyId);
            htable.Add("@CompanyKey", key);
            htable.Add("@PartyId", partyId);
            return ExecuteDataSet("USP_Mobile_Party_Messages", htable);
        }

        /// <summary>
        /// To Get Reservation List which are Active,Pickedup,Pending,will Call
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public DataSet ReservationList(int id,string fromDate,string toDate)
        {

            // Sends the company id with two date strings. As the summary says, the statuses
            // returned are decided by the procedure, not filtered here.
            Hashtable htable = new Hashtable();
            htable.Add("@CompanyID", id);
            htable.Add("@FromDate", fromDate);
            htable.Add("@ToDate", toDate);
            return ExecuteDataSet("USP_GET_Transactions_BetweenDates ", htable);
        }
        public DataSet GetFromToLocations(int companyId, string deviceType, string key)
        {


            Hashtable htable = new Hashtable();
            htable.Add("@CompanyID", companyId);
            
            return ExecuteDataSet("USP_Get_From_OR_To_Locations", htable);
        }

        /// <summary>
        /// The company id is the only parameter sent for the payment options list.
        /// </summary>
        public DataSet GetPayments(int companyId)
        {


            Hashtable htable = new Hashtable();
            htable.Add("@CompanyID", companyId);
            return ExecuteDataSet("USP_Mobile_Get_PaymentOptions", htable);
        }

        public DataSet GetParkingInfoByBarcode(string uniqueCode, string companyId, string driverID, string key)
        {


            // uniqueCode is sent under @Code, the same key PartyInfoByCode uses for its scanned
            // value.
            Hashtable htable = new Hashtable();
            htable.Add("@CompanyID", companyId);
            htable.Add("@Code", uniqueCode);
            htable.Add("@CompanyKey", key);
            htable.Add("DriverId", driverID);
            return ExecuteDataSet("USP_Mobile_GET_ParkingInfoBy_Barcode", htable);
        }

        /// <summary>
        /// To Get Partyconfirmation icons information
        /// </summary>
        /// <param name="partyId"></param>
        /// <returns></returns>
        public DataSet GetPartyIconList(int partyId)
        {
            // A single numeric party id is the only parameter. There is no company check at this
            // level.
            Hashtable htable = new Hashtable();
            htable.Add("@PartyId", partyId);

            return ExecuteDataSet("Get_PartyIconList", htable);
        }

        /// <summary>
        /// To Get App Settings
        /// </summary>
        /// <param name="companyId"></param>
        /// <returns></returns>
        public DataSet GetAppSettings(int companyId, string type)
        {
            Hashtable htable = new Hashtable();
            htable.Add("@CompanyId", companyId);
            // The type string is passed through unchanged, so one procedure can return different
            // settings per type value.
            htable.Add("@Type", type);

            return ExecuteDataSet("USP_Mobile_AppSettings", htable);
        }

        /// <summary>
        /// To Insert Payment Details
        /// </summary>
        /// <param name="partyId"></param>
        /// <param name="paymentOptionId"></param>
        /// <param name="amount"></param>
        /// <param name="companyId"></param>
        /// <param name="createdBy"></param>
        /// <param name="firstName"></param>
        /// <param name="lastName"></param>
        /// <param name="phone"></param>
        /// <param name="email"></param>
        /// <param name="cardnumber"></param>
        /// <param name="chargeid"></param>
        /// <param name="commonId"></param>
        /// <returns></returns>
        public DataSet InsertPaymentDetails(int partyId, int paymentOptionId, decimal amount, int companyId, string createdBy, string firstName, string lastName, string phone, string email, string cardnumber, string chargeid, string commonId,int parkingid)
        {
            // The party id goes under @PartyId_Fk, and thirteen arguments map to thirteen distinct
            // keys. Card number and charge id are stored as the strings supplied, without masking
            // or checks.
            Hashtable htable = new Hashtable();
            htable.Add("@PartyId_Fk", partyId);
            htable.Add("@PaymentOptionId", paymentOptionId);
            // amount stays a decimal when boxed, so this method performs no floating-point
            // conversion or rounding.
            htable.Add("@Amount", amount);
            htable.Add("@CompanyId", companyId);
            htable.Add("@CreatedBy", createdBy);
            htable.Add("@FirstName", firstName);
            htable.Add("@LastName", lastName);
            htable.Add("@Phone", phone);
            htable.Add("@Email", email);
            htable.Add("@cardnumber", cardnumber);
            htable.Add("@chargeid", chargeid);
            htable.Add("@commonid", commonId);
            htable.Add("@parkingid", parkingid);
            return ExecuteDataSet("[USP_Mobile_InsertPaymentDetails]", htable);

        }

        /// <summary>
        /// To Insert Payment Transaction
        /// </summary>
        /// <param name="partyId"></param>
        /// <param name="OperatedBy"></param>
        /// <param name="RecordType"></param>
        /// <param name="PaymentOption"></param>
        /// <param name="companyId"></param>
        /// <param name="AccountRefNumber"></param>
        /// <returns></returns>
        public DataSet InsertPaymentTransactionHistory(int partyId, string OperatedBy, string RecordType, string PaymentOption, int companyId, string AccountRefNumber, string discounttype, decimal OriginalCharge, int PaymentOptionId, decimal luggagecost, decimal taxAmount, decimal ServiceTaxAmount, decimal GratuiatyAmount, decimal PassengerCost, decimal AddlGratuiaty,int parkingId)
        {
            // Sixteen arguments map to sixteen keys. parkingId is added second though it is
            // declared last, which has no effect because a Hashtable keeps no insertion order.
            Hashtable htable = new Hashtable();
            htable.Add("@PartyId_Fk", partyId);
            htable.Add("@ParkingId", parkingId);
            htable.Add("@OperatedBy", OperatedBy);
            htable.Add("@RecordType", RecordType);
            htable.Add("@CompanyId_Fk", companyId);
            htable.Add("@PaymentOption", PaymentOption);
            htable.Add("@AccountRefNumber", AccountRefNumber);
            htable.Add("@discounttype", discounttype);
            // The monetary values are sent separately, and no arithmetic is done on them here. For
            // example, an original charge of 20.00 and tax of 1.60 arrive as two decimals, not as
            // 21.60.
            htable.Add("@OriginalCharge", OriginalCharge);
            htable.Add("@PaymentOptionId", PaymentOptionId);
            htable.Add("@luggagecost", luggagecost);
            htable.Add("@taxAmount", taxAmount);
            htable.Add("@ServiceTaxAmount", ServiceTaxAmount);
            // GratuiatyAmount is sent under @Gratuiaty, without the Amount suffix, while
            // AddlGratuiaty keeps its own key.
            htable.Add("@Gratuiaty", GratuiatyAmount);
            htable.Add("@PassengerCost", PassengerCost);
            htable.Add("@AddlGratuiaty", AddlGratuiaty);
            return ExecuteDataSet("[USP_Mobile_InsertPaymentTransactionHistory]", htable);
        }

        /// <summary>
        /// Each status flag is a bool boxed under its own key. Insert, update and delete all
        /// identify a filter by user id, company id, filter name and company key.
        /// </summary>
        public DataSet InsertFilterData(int Userid, int CompanyId, string FilterName, string FromLocation, string ToLocation, string CreatedBy, bool Active, bool Gmap, bool PickUp, bool Pending, bool Complete, bool Cancel, bool WillCall, string CompanyKey)
        {
            Hashtable htable = new Hashtable();
            htable.Add("@Userid_Fk", Userid);
            htable.Add("@CompanyId_Fk", CompanyId);
            htable.Add("@FilterName", FilterName);
            htable.Add("@FromLocation", FromLocation);
            htable.Add("@ToLocation", ToLocation);
            htable.Add("@CreatedBy", CreatedBy);
            htable.Add("@Active", Active);
            htable.Add("@Gmap", Gmap);
            htable.Add("@PickUp", PickUp);
            htable.Add("@Pending", Pending);
            htable.Add("@Complete", Complete);
            htable.Add("@Cancel", Cancel);
            htable.Add("@WillCall", WillCall);
            htable.Add("@CompanyKey", CompanyKey);
            return ExecuteDataSet("[USP_Mobile_InsertFilterLookUpData]", htable);
        }
        public DataSet UpdateFilterData(int Userid, int CompanyId, string FilterName, string FromLocation, string ToLocation, string CreatedBy, bool Active, bool Gmap, bool PickUp, bool Pending, bool Complete, bool Cancel, bool WillCall, string CompanyKey)
        {
            Hashtable htable = new Hashtable();
            htable.Add("@Userid_Fk", Userid);
            htable.Add("@CompanyId_Fk", CompanyId);
            htable.Add("@FilterName", FilterName);
            htable.Add("@FromLocation", FromLocation);
            htable.Add("@ToLocation", ToLocation);
            // The parameter named CreatedBy supplies the modifier here, so callers pass the
            // editing user in that position.
            htable.Add("@ModifiedBy", CreatedBy);
            htable.Add("@Active", Active);
            htable.Add("@Gmap", Gmap);
            htable.Add("@PickUp", PickUp);
            htable.Add("@Pending", Pending);
            htable.Add("@Complete", Complete);
            htable.Add("@Cancel", Cancel);
            htable.Add("@WillCall", WillCall);
            htable.Add("@CompanyKey", CompanyKey);
            return ExecuteDataSet("[USP_Mobile_UpdateFilterLookUpData]", htable);
        }

        /// <summary>
        /// Sends only the four identifying values, so a filter is picked by user, company and name.
        /// </summary>
        public DataSet DeleteFilterData(int Userid, int CompanyId, string FilterName, string CompanyKey)
        {
            Hashtable htable = new Hashtable();
            htable.Add("@Userid_Fk", Userid);
            htable.Add("@CompanyId_Fk", CompanyId);
            htable.Add("@FilterName", FilterName);
            htable.Add("@CompanyKey", CompanyKey);
            return ExecuteDataSet("[USP_Mobile_DeleteFilterLookUpDataByFilterName]", htable);
        }
        public DataSet GetFilterLookUpData(int companyId, string Key, int Userid)
        {


            Hashtable htable = new Hashtable();
            htable.Add("@CompanyID", companyId);
            htable.Add("@CompanyKey", Key);
            htable.Add("@Userid_Fk", Userid);
            return ExecuteDataSet("Mobile_GetFilterLookUpData", htable);
        }

        /// <summary>
        /// To Get PARTY Confirmation Card Header Details Based On partyId and CompanyId
        /// </summary>
        /// <param name="partyId"></param>
        /// <param name="companyId"></param>
        /// <returns></returns>
        public DataSet GetConfirmationCardHeaderDetails(int partyId, int companyId)
        {
            // These keys are lower-case @partyId and @companyId. They are distinct Hashtable keys
            // from @PartyId and @CompanyId.
            Hashtable htable = new Hashtable();
            htable.Add("@partyId", partyId);
            htable.Add("@companyId", companyId);

            return ExecuteDataSet("Get_ConfirmationCardHeaderDetails", htable);
        }

        /// <summary>
        /// Role name, role id and command name are all sent together. This method does not check
        /// that the role name and role id agree.
        /// </summary>
        public DataSet GetManagerDetails(int companyId, string rolename, int roleId, string commandName)
        {

            Hashtable htable = new Hashtable();
            htable.Add("@rolename", rolename);
            htable.Add("@companyId", companyId);
            htable.Add("@roleId", roleId);
            htable.Add("@commandName", commandName);
            return ExecuteDataSet("USP_Mobile_GetManagerDetailsById", htable);
        }

        public DataSet GetuserDetailsByUserId(int driverid)
        {
            Hashtable htable = new Hashtable();
            // The driver id is sent under @UserId with no company id, unlike
            // GetEmployeeDetailsById.
            htable.Add("@UserId", driverid);
            return ExecuteDataSet("[USP_Get_User]", htable);
        }

        public DataSet ReservationBulkUpdate(string companyId, string partyId, string ReservationDate, string ReservationTime, string PickupLocation, string DropOffLoc, string Driver, string PhoneNumber, string QuotedWait, string RoomNumber, string InternalNote, string ExternalNote, string ModifiedBy)
        {
            Hashtable htable = new Hashtable();
            htable.Add("@CompanyId", companyId);
            htable.Add("@PartyIds", partyId);
            htable.Add("@ReservationDate", ReservationDate);
            htable.Add("@ReservationTime", ReservationTime);
            htable.Add("@PickupLocation", PickupLocation);
            // DropOffLoc is sent under @DrpOffLocation. Keep the key text exactly as written.
            htable.Add("@DrpOffLocation", DropOffLoc);
            htable.Add("@Driver", Driver);
            htable.Add("@phoneNumber", PhoneNumber);
            htable.Add("@QuotedWait", QuotedWait);
            htable.Add("@RoomNumber", RoomNumber);
            htable.Add("@InternalNotes", InternalNote);
            htable.Add("@ExternalNotes", ExternalNote);
            htable.Add("@ModifiedBy", ModifiedBy);
            return ExecuteDataSet("USP_BulkUpdate_Reservations", htable);
        }

        public DataSet GetnternalAndExtrenalNotes(int companyId, int status, int noteType )
        {
            Hashtable htable = new Hashtable();
            htable.Add("@CompanyId", companyId);
            htable.Add("@status", status);
            htable.Add("@Type", noteType);
            return ExecuteDataSet("Usp_Get_InternalNotes_OR_ExternalNotes_WithFilter", htable);
        }

        public DataSet ConverttoGmapPending(string PartyIds, int status, string ModifiedBy, string DeviceType, string Key)
        {
            Hashtable htable = new Hashtable();
            htable.Add("@PartyID", PartyIds);
            htable.Add("@Status", status);
            htable.Add("@ModifiedBy", ModifiedBy);
            
            return ExecuteDataSet("USP_ChangePartyStatus", htable);
        }
        public DataSet ActiveConversions(int CompanyId, string PartyIds, string ModifiedBy, string Status, string CompanyKey, int QuotedWait, string commandType, int PartyTypeId, string BookingDate,string deviceType)
        {
            Hashtable htable = new Hashtable();
            htable.Add("@CompanyID", CompanyId);
            htable.Add("@PartyId", PartyIds);
            htable.Add("@ModifiedBy", ModifiedBy);
            htable.Add("@Status", Status);
            htable.Add("@CompanyKey", CompanyKey);
            htable.Add("@QuotedWait", QuotedWait);
            htable.Add("@commandType", commandType);
            htable.Add("@PartyTypeId", PartyTypeId);
            htable.Add("@BookingDate", BookingDate);
           
            return ExecuteDataSet("USP_Mobile_ActiveToConvertion", htable);
        }

        public DataSet InsertPartyHistory(string partyIds, string options, string OldValue, string NewValue, string Message, string UseName, string FieldName, int CompanyId, string Longitude, string Latitude)
        {
            Hashtable htable = new Hashtable();
            htable.Add("@PartyIds", partyIds);
            htable.Add("@options", options);
            htable.Add("@OldValue", OldValue);
            htable.Add("@NewValue", NewValue);
            htable.Add("@Message", Message);
            htable.Add("@UseName", UseName);
            htable.Add("@FieldName", FieldName);
            htable.Add("@CompanyId", CompanyId);
            htable.Add("@Longitude", Longitude);
            htable.Add("@Latitude", Latitude);
            return ExecuteDataSet("Usp_Insert_Tx_Party_History", htable);
        }

        public DataSet GetPartyInfoByPartyIdList(string PartyIds)
        {
            Hashtable htable = new Hashtable();
            htable.Add("@PartyId", PartyIds);
            return ExecuteDataSet("[Get_PartyInfoBy_PartyId_List]", htable);
        }

      
        public DataSet GetParkingPermitsBetweenDates(int companyId,string startDate, string endDate,string commandType,string key,string filterQuery)
        {
            Hashtable htable = new Hashtable();
            htable.Add("@CompanyID", companyId);
            htable.Add("@StartDate", startDate);
            htable.Add("@EndDate", endDate);
            htable.Add("@CommandType", commandType);
            htable.Add("@CompanyKey", key);
            htable.Add("@FilterQry", filterQuery);
            return ExecuteDataSet("USP_Mobile_GetParkingPermitsBetweenDates", htable);
        }

        public DataSet ParkingBulkUpdate(int companyId, string parkingIds, string parkingTypeId, string parkingLocId, string fromDate, string toDate,
            string keyTag, string parkingSpace, string confirmationNo, string internalNotes, string externalNotes, string carMake, string carModel, string carColor, string carTagNumber
            , string modifiedBy, string key)
        {
            Hashtable htable = new Hashtable();
            htable.Add("@CompanyID", companyId);
            htable.Add("@ParkingIds", parkingIds);
            htable.Add("@ParkingTypeId", parkingTypeId);
            htable.Add("@ParkingLocId", parkingLocId);
            // The key is lower-case @fromDate, while the end date uses @ToDate. Keep each casing
            // as written.
            htable.Add("@fromDate", fromDate);
            htable.Add("@ToDate", toDate);
            htable.Add("@keytag", keyTag);
            htable.Add("@ParkingSpace", parkingSpace);
            htable.Add("@ConfirmationNo", confirmationNo);
            htable.Add("@InternalNotes", internalNotes);
            htable.Add("@ExternalNotes", externalNotes);
            htable.Add("@CarMake", carMake);
            htable.Add("@carModel", carModel);
            htable.Add("@CarColor", carColor);
            htable.Add("@CarTagNumber", carTagNumber);
            htable.Add("@ModifiedBy", modifiedBy);
            htable.Add("@CompanyKey", key);
            return ExecuteDataSet("USP_Mobile_BulkUpdate_Parkings", htable);
        }

        /// <summary>
        /// status is an int and commandType a string, both sent. This method does not decide
        /// between cancel and delete.
        /// </summary>
        public DataSet ParkingCancelOrDelete(string parkingIds, int companyId, int status, string userName,string commandType,string key)
        {
            Hashtable htable = new Hashtable();
            htable.Add("@ParkingIds", parkingIds);
            htable.Add("@CompanyID", companyId);
            htable.Add("@Status", status);

            htable.Add("@UserName", userName);
            htable.Add("@CommandType", commandType);
            htable.Add("@CompanyKey", key);
            return ExecuteDataSet("USP_Mobile_CancelOrDeleteParkings", htable);
        }


        /// <summary>
        /// Sends only the company id to list parking packages.
        /// </summary>
        public DataSet GetParkingPackages(int companyId)
        {
            Hashtable htable = new Hashtable();
            htable.Add("@CompanyId", companyId);           
            return ExecuteDataSet("USP_Mobile_Get_Parkingpackages", htable);
        }
        /// <summary>
        /// Takes only a package id, with no company id or key.
        /// </summary>
        public DataSet GetParkingLocationsByPackageId(int packageId)
        {
            Hashtable htable = new Hashtable();
            htable.Add("@ParkingPackageId", packageId);
            return ExecuteDataSet("Usp_Mobile_GetParkingLocationsByParkingPackage", htable);
        }


        public DataSet GetVehicleMakes(string commandType)
        {
            Hashtable htable = new Hashtable();
            htable.Add("@CommandType", commandType);
            return ExecuteDataSet("Usp_Mobile_GetvehicleMakeModel", htable);
        }

        public DataSet GetVehicleModels(int makeId, string commandType)
        {
            Hashtable htable = new Hashtable();
            htable.Add("@MakeId", makeId);
            htable.Add("@CommandType", commandType);
            return ExecuteDataSet("Usp_Mobile_GetvehicleMakeModel", htable);
        }

        /// <summary>
        /// Sends a name string instead of an id, alongside the command type.
        /// </summary>
        public DataSet GetVehicleDetailsByName(string name, string commandType)
        {
            Hashtable htable = new Hashtable();
            htable.Add("@Name", name);
            htable.Add("@CommandType", commandType);
            return ExecuteDataSet("Usp_Mobile_GetvehicleMakeModel", htable);
        }

        /// <summary>
        /// This mirrors GetFilterLookUpData with the same three keys but calls the parking filter
        /// procedure.
        /// </summary>
        public DataSet GetParkingFilterLookUpData(int companyId, string Key, int Userid)
        {


            Hashtable htable = new Hashtable();
            htable.Add("@CompanyID", companyId);
            htable.Add("@CompanyKey", Key);
            htable.Add("@Userid_Fk", Userid);
            return ExecuteDataSet("Mobile_Parking_GetFilterLookUpData", htable);
        }
        /// <summary>
        /// Parking filters carry only three flags, active, cancel and will-call, compared with
        /// seven in InsertFilterData.
        /// </summary>
        public DataSet InsertParkingFilterData(int userId, int companyId, string filterName, string createdBy, bool active, bool cancel, bool willCall, string companyKey)
        {
            Hashtable htable = new Hashtable();
            htable.Add("@Userid_Fk", userId);
            htable.Add("@CompanyId_Fk", companyId);
            htable.Add("@FilterName", filterName);           
            htable.Add("@CreatedBy", createdBy);
            htable.Add("@Active", active);            
            htable.Add("@Cancel", cancel);
            htable.Add("@WillCall", willCall);
            htable.Add("@CompanyKey", companyKey);
            return ExecuteDataSet("[USP_Mobile_Parking_InsertFilterLookUpData]", htable);
        }
        public DataSet UpdateParkingFilterData(int userId, int companyId, string filterName, string modifiedBy, bool active, bool cancel, bool willCall, string companyKey)
        {
            Hashtable htable = new Hashtable();
            htable.Add("@Userid_Fk", userId);
            htable.Add("@CompanyId_Fk", companyId);
            htable.Add("@FilterName", filterName);           
            htable.Add("@ModifiedBy", modifiedBy);
            htable.Add("@Active", active);
            htable.Add("@Cancel", cancel);
            htable.Add("@WillCall", willCall);
            htable.Add("@CompanyKey", companyKey);
            return ExecuteDataSet("[USP_Mobile_Parking_UpdateFilterLookUpData]", htable);
        }

        /// <summary>
        /// A parking filter is deleted by user, company, name and key, like DeleteFilterData.
        /// </summary>
        public DataSet DeleteParkingFilterData(int userid, int companyId, string filterName, string companyKey)
        {
            Hashtable htable = new Hashtable();
            htable.Add("@Userid_Fk", userid);
            htable.Add("@CompanyId_Fk", companyId);
            htable.Add("@FilterName", filterName);
            htable.Add("@CompanyKey", companyKey);
            return ExecuteDataSet("[USP_Mobile_Parking_DeleteFilterLookUpDataByFilterName]", htable);
        }

        /// <summary>
        /// Sends code, company id and key to USP_Mobile_GETParkingInfoByBarcode, a procedure
        /// distinct from the one GetParkingInfoByBarcode calls.
        /// </summary>
        public DataSet GetParkingPemritByBarcode(string uniqueCode, string companyId, string key)
        {
            Hashtable htable = new Hashtable();
            htable.Add("@CompanyId", companyId);
            htable.Add("@Code", uniqueCode);
            htable.Add("@CompanyKey", key);
            return ExecuteDataSet("USP_Mobile_GETParkingInfoByBarcode", htable);
        }

        public DataSet UpdateParkingPaymentStatus(string paymentOption, string uniqueCode, string partyStatus, string accountNumber, string companyId, string userName, string key)
        {
            Hashtable htable = new Hashtable();
            htable.Add("@PaymentOption", paymentOption);
            htable.Add("@UniqueCode", uniqueCode);
            htable.Add("@WillCall", partyStatus);
            htable.Add("@AccountNumber", accountNumber);
            htable.Add("@CompanyID", companyId);
            htable.Add("@UserName", userName);
            htable.Add("@CompanyKey", key);
            return ExecuteDataSet("USP_Mobile_UpdateParkingPaymentStatus", htable);
        }

        public DataSet GetParkingPermitsByIds(int companyId, string parkingIds, string key)
        {
            Hashtable htable = new Hashtable();
            htable.Add("@CompanyId", companyId);
            // parkingIds is sent whole under @Ids, as a single string.
            htable.Add("@Ids", parkingIds);
            htable.Add("@CompanyKey", key);
            return ExecuteDataSet("USP_Mobile_GetParkingPermitsByIds", htable);
        }
    }

}

/*
 * Declares the WCF web contract behind the party, assignment, payment, reservation, filter and
 * parking calls, all answering in JSON with no wrapper object. A WebGet operation has no template,
 * so it is reached at its own name. Its query values bind to parameters by name, and a missing
 * value binds as null, 0 or false. Each WebInvoke operation is a POST whose template names its
 * query keys, while the one parameter absent from the template is the JSON body. Because binding
 * goes by name, the order of keys in a template need not match the parameter order. An int or bool
 * query value that cannot be converted fails the request before the operation runs.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;
using ShuttleQEntities;

namespace DalsaNo.Services.AllAssignments
{
    /// <summary>
    /// JSON over HTTP. An operation that takes a list or an object reads it as the bare request body,
    /// with its other arguments in the query string; the others take every argument from the query string.
    /// </summary>
    [ServiceContract]
    public interface IAllAssignments
    {
        /// <summary>
        /// Reached as AllAssignments?id=…&amp;UserId=…&amp;DeviceType=…&amp;setting=…&amp;Key=….
        /// The id is converted to int, so a missing id arrives as 0 and non-numeric text fails the
        /// request.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        PartiesResult AllAssignments(int id, string UserId, string DeviceType, string setting, string Key);

        /// <summary>
        /// Takes the same query values as AllAssignments minus setting, and answers with
        /// AllAssignmentsResult rather than PartiesResult.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        AllAssignmentsResult AllAssignmentsByTime(int id, string UserId, string DeviceType, string Key);

        /// <summary>
        /// The code travels as a plain query value, unlike UpdateParty's BarCode body, so
        /// characters such as &amp; or + in it must be percent-encoded.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        PartiesCodeResult GetPartyInfoByCode(string CompanyId, string Code, string DeviceType, string Key);

        /// <summary>
        /// Every argument is a string, so nothing here fails conversion, and an absent value
        /// reaches the operation as null.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        PartiesCountResult GetPartiesCount(string CompanyId, string UserId, string DeviceType, string Key);

        /// <summary>
        /// The BarCode is the POST body, being the only parameter absent from the template. The
        /// query key is driverID, spelled as the parameter is.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "UpdateParty?CompanyId={CompanyId}&DeviceType={DeviceType}&Key={Key}&driverID={driverID}&Longitude={Longitude}&Latitude={Latitude}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        PartiesCodeResult UpdateParty(BarCode data, string CompanyId, string DeviceType, string Key, string driverID, string Longitude, string Latitude);

        /// <summary>
        /// All seven values come from the query string of a GET, and companyId and paymentOption
        /// start lowercase, unlike the POST payment operations.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        PaymentStatusResult UpdatePartyPaymentStatus(string paymentOption, string uniqueCode, string companyId, string AccountNumber, string DeviceType, string UserName, string Key);

        /// <summary>
        /// The body is a JSON array of Parties, and the ten other values come from the query. Any
        /// value left out of the URL arrives as null.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "UpdatePartyStatus?DeviceType={DeviceType}&Key={Key}&CompanyId={CompanyId}&DriverId={DriverId}&Type={Type}&Longitude={Longitude}&Latitude={Latitude}&ModifiedBy={ModifiedBy}&Status={Status}&DeviceToken={DeviceToken}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        PartyStatusResult UpdatePartyStatus(List<Parties> Item, string DeviceType, string Key, string CompanyId, string DriverId, string Type, string Longitude, string Latitude, string ModifiedBy, string Status, string DeviceToken);

        /// <summary>
        /// The message text rides in the query rather than the body, so multi-line or long text
        /// must be percent-encoded and is bounded by the host's URL length limit. IsText and
        /// IsEmail stay strings.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SendMessage?Message={Message}&CompanyId={CompanyId}&DeviceType={DeviceType}&Key={Key}&TypeofMessage={TypeofMessage}&TypeId={TypeId}&UserName={UserName}&CustomMessageType={CustomMessageType}&IsText={IsText}&IsEmail={IsEmail}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        PartymessageResult SendMessage(List<Parties> Item, string Message, string CompanyId, string DeviceType, string Key, string TypeofMessage, string TypeId, string UserName, string CustomMessageType, string IsText, string IsEmail);

        /// <summary>
        /// NotifyDriver is the only non-string query value among the POST operations. A value that
        /// is not a boolean fails the request, and an omitted one binds as false. DeviceTocken is
        /// the key exactly as spelled.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "AssignDriver?DriverId={DriverId}&DeviceTocken={DeviceTocken}&NotifyDriver={NotifyDriver}&CompanyId={CompanyId}&DeviceType={DeviceType}&Key={Key}&UserName={UserName}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        AssignDriverResult AssignDriver(List<Parties> Item, string DriverId, string DeviceTocken, Boolean NotifyDriver, string CompanyId, string DeviceType, string Key, string UserName);

        /// <summary>
        /// Carries the parties as the array body, with only company, device, key and user in the
        /// query.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "PartyCancel?CompanyId={CompanyId}&DeviceType={DeviceType}&Key={Key}&UserName={UserName}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        PartyCancelResult PartyCancel(List<Parties> Item, string CompanyId, string DeviceType, string Key, string UserName);

        /// <summary>
        /// Shares PartyUndoPickupResult with UndoInTransit, so a change to that type alters both
        /// replies.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "UndoPickup?CompanyId={CompanyId}&DeviceType={DeviceType}&Key={Key}&UserName={UserName}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        PartyUndoPickupResult UndoPickup(List<Parties> Item, string CompanyId, string DeviceType, string Key, string UserName);

        /// <summary>
        /// Its template matches KeepAssignedDriver's key for key and differs only in the path
        /// segment. Both answer with ChangeDriverResult.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "ChangeAssignedDriver?CompanyId={CompanyId}&DeviceType={DeviceType}&Key={Key}&UserName={UserName}&DriverId={DriverId}&DeviceTocken={DeviceTocken}&Type={Type}&Longitude={Longitude}&Latitude={Latitude}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        ChangeDriverResult ChangeAssignedDriver(List<Parties> Item, string CompanyId, string DeviceType, string Key, string UserName, string DriverId, string DeviceTocken, string Type, string Longitude, string Latitude);

        /// <summary>
        /// Key is declared as String, the same type as string, so binding is unchanged.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        PartiesResult GetAllPickups(string CompanyId, string UserId, string DeviceType, string setting, String Key);

        /// <summary>
        /// Takes DriverId where GetAllPickups takes UserId; both are plain query strings.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        PartiesResult GetMyDropOffs(string CompanyId, string DriverId, string DeviceType, string setting, string Key);

        /// <summary>
        /// Uses the same array body and query keys as ChangeAssignedDriver.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "KeepAssignedDriver?CompanyId={CompanyId}&DeviceType={DeviceType}&Key={Key}&UserName={UserName}&DriverId={DriverId}&DeviceTocken={DeviceTocken}&Type={Type}&Longitude={Longitude}&Latitude={Latitude}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        ChangeDriverResult KeepAssignedDriver(List<Parties> Item, string CompanyId, string DeviceType, string Key, string UserName, string DriverId, string DeviceTocken, string Type, string Longitude, string Latitude);

        /// <summary>
        /// Wait arrives as query text, not as a number or bool, so its meaning is left to the
        /// implementation. The template lists keys in a different order from the parameters, which
        /// binding by name allows.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "PendingToActive?CompanyId={CompanyId}&DriverId={DriverId}&Wait={Wait}&UserName={UserName}&Type={Type}&DeviceType={DeviceType}&Key={Key}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        PendingToActiveResult PendingToActive(List<Parties> Item, string CompanyId, string DriverId, string Wait, string UserName, string Type, string DeviceType, string Key);

        /// <summary>
        /// Answers with GmapResult, and DeviceToken comes last in both the template and the
        /// parameters.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "ChangeGmap?CompanyId={CompanyId}&DriverId={DriverId}&UserName={UserName}&Longitude={Longitude}&Latitude={Latitude}&DeviceType={DeviceType}&Key={Key}&DeviceToken={DeviceToken}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        GmapResult ChangeGmap(List<Parties> Item, string CompanyId, string DriverId, string UserName, string Longitude, string Latitude, string DeviceType, string Key, string DeviceToken);

        /// <summary>
        /// Takes the same query values as GetMyDropOffs.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        PartiesResult GetMyPickUps(string CompanyId, string DriverId, string DeviceType, string setting, string Key);

        /// <summary>
        /// Drivername travels as a query value, so spaces and other reserved characters in a name
        /// must be percent-encoded.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "ChangeOtherDriverStatus?DeviceType={DeviceType}&CompanyId={CompanyId}&DriverId={DriverId}&Drivername={Drivername}&Type={Type}&Longitude={Longitude}&Latitude={Latitude}&ModifiedBy={ModifiedBy}&Status={Status}&Key={Key}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        OtherDriverListResult ChangeOtherDriverStatus(List<Parties> Item, string DeviceType, string CompanyId, string DriverId, string Drivername, string Type, string Longitude, string Latitude, string ModifiedBy, string Status, string Key);

        /// <summary>
        /// Unlike ChangeAssignedDriver, it takes no DeviceTocken or coordinates; Drivername is
        /// passed instead.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "ChangeOtherAssignedDriver?CompanyId={CompanyId}&DeviceType={DeviceType}&Key={Key}&UserName={UserName}&DriverId={DriverId}&Drivername={Drivername}&Type={Type}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        ChangeDriverResult ChangeOtherAssignedDriver(List<Parties> Item, string CompanyId, string DeviceType, string Key, string UserName, string DriverId, string Drivername, string Type);

        /// <summary>
        /// Mirrors ChangeOtherAssignedDriver key for key, with the same result type.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "KeepOtherAssignedDriver?CompanyId={CompanyId}&DeviceType={DeviceType}&Key={Key}&UserName={UserName}&DriverId={DriverId}&Drivername={Drivername}&Type={Type}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        ChangeDriverResult KeepOtherAssignedDriver(List<Parties> Item, string CompanyId, string DeviceType, string Key, string UserName, string DriverId, string Drivername, string Type);

        /// <summary>
        /// Returns PartytoInTransitResult, while the two driver-level in-transit operations below
        /// return ChangeDriverResult.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "ChangePartytoInTransit?DeviceType={DeviceType}&Key={Key}&CompanyId={CompanyId}&DriverId={DriverId}&Longitude={Longitude}&Latitude={Latitude}&ModifiedBy={ModifiedBy}&Status={Status}&DeviceToken={DeviceToken}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        PartytoInTransitResult ChangePartytoInTransit(List<Parties> Item, string DeviceType, string Key, string CompanyId, string DriverId, string Longitude, string Latitude, string ModifiedBy, string Status, string DeviceToken);

        /// <summary>
        /// Has no DeviceToken or Type in its query, unlike ChangePartytoInTransit and
        /// UpdatePartyStatus.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "ChangeDrivertoInTransit?DeviceType={DeviceType}&Key={Key}&CompanyId={CompanyId}&DriverId={DriverId}&Longitude={Longitude}&Latitude={Latitude}&ModifiedBy={ModifiedBy}&Status={Status}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        ChangeDriverResult ChangeDrivertoInTransit(List<Parties> Item, string DeviceType, string Key, string CompanyId, string DriverId, string Longitude, string Latitude, string ModifiedBy, string Status);

        /// <summary>
        /// Uses the same template shape and result type as ChangeDrivertoInTransit.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "KeepDrivertoInTransit?DeviceType={DeviceType}&Key={Key}&CompanyId={CompanyId}&DriverId={DriverId}&Longitude={Longitude}&Latitude={Latitude}&ModifiedBy={ModifiedBy}&Status={Status}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        ChangeDriverResult KeepDrivertoInTransit(List<Parties> Item, string DeviceType, string Key, string CompanyId, string DriverId, string Longitude, string Latitude, string ModifiedBy, string Status);

        /// <summary>
        /// Its query keys match ChangeGmap's, and the body is again the array of affected parties.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "UndoInTransit?CompanyId={CompanyId}&DriverId={DriverId}&UserName={UserName}&Longitude={Longitude}&Latitude={Latitude}&DeviceType={DeviceType}&Key={Key}&DeviceToken={DeviceToken}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        PartyUndoPickupResult UndoInTransit(List<Parties> Item, string CompanyId, string DriverId, string UserName, string Longitude, string Latitude, string DeviceType, string Key, string DeviceToken);

        /// <summary>
        /// Date is raw query text whose parsing is left to the implementation, so a malformed date
        /// does not fail binding.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        PartiesResult AllAssignmentsByDate(string CompanyId, string UserId, string Date, string Type, string DeviceType, string Key);

        /// <summary>
        /// All eleven values are strings, so an empty filterQry or an omitted date binds as null
        /// rather than failing the request.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        PartiesResult AllAssignmentsBetweenDate(string FromDate, string ToDate, string FilterType, string FromId, string ToId, string CompanyId, string UserId, string Type, string DeviceType, string filterQry, string Key);

        /// <summary>
        /// Takes the same values as AllAssignmentsBetweenDate but answers with PartyResult, a
        /// different type from PartiesResult.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        PartyResult AllAssignmentsBetweenDateByTime(string FromDate, string ToDate, string FilterType, string FromId, string ToId, string CompanyId, string UserId, string Type, string DeviceType, string filterQry, string Key);

        /// <summary>
        /// PartyId is a string here but an int in PartyMsgConvergation.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        PartyHistoryResult PartyHistory(string CompanyId, string PartyId, string Message, string UserName, string DeviceType, string Key);

        /// <summary>
        /// The id is an int, so an omitted id binds as 0, and Date is a single-day string.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        PartiesResult MyCompletedParties(int id, string UserId, string Date, string DeviceType, string setting, string Key);

        /// <summary>
        /// Replaces Date with FromDate and ToDate; both stay strings.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        PartiesResult MyCompletedPartiesBetweenDates(int id, string UserId, string FromDate, string ToDate, string DeviceType, string setting, string Key);

        /// <summary>
        /// Takes the same values as MyCompletedPartiesBetweenDates and answers with the same result
        /// type.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        PartiesResult MyCancelledPartiesBetweenDates(int id, string UserId, string FromDate, string ToDate, string DeviceType, string setting, string Key);

        /// <summary>
        /// Takes the same query values as AllAssignments.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        PartiesResult GetAllWillCallParties(int id, string UserId, string DeviceType, string setting, string Key);

        /// <summary>
        /// Has the same shape as MyCompletedPartiesBetweenDates.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        PartiesResult GetAllPickUpsBetweenDates(int id, string UserId, string FromDate, string ToDate, string DeviceType, string setting, string Key);

        /// <summary>
        /// The array body carries the parties to restore, and the query keys match UndoCancelled's.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "UndoDroppedOff?DeviceType={DeviceType}&Key={Key}&CompanyId={CompanyId}&DriverId={DriverId}&Type={Type}&Longitude={Longitude}&Latitude={Latitude}&ModifiedBy={ModifiedBy}&Status={Status}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        UndoDroppedOffResult UndoDroppedOff(List<Parties> Item, string DeviceType, string Key, string CompanyId, string DriverId, string Type, string Longitude, string Latitude, string ModifiedBy, string Status);

        /// <summary>
        /// Takes the same values as MyCompletedParties.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        PartiesResult CancelledParties(int id, string UserId, string Date, string DeviceType, string setting, string Key);

        /// <summary>
        /// Mirrors UndoDroppedOff key for key but answers with UndoCancelledResult.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "UndoCancelled?DeviceType={DeviceType}&Key={Key}&CompanyId={CompanyId}&DriverId={DriverId}&Type={Type}&Longitude={Longitude}&Latitude={Latitude}&ModifiedBy={ModifiedBy}&Status={Status}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        UndoCancelledResult UndoCancelled(List<Parties> Item, string DeviceType, string Key, string CompanyId, string DriverId, string Type, string Longitude, string Latitude, string ModifiedBy, string Status);

        /// <summary>
        /// Takes the same values as AllAssignmentsByTime but answers with DashboardResult.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        DashboardResult AllAssignmentsDashboard(int id, string UserId, string DeviceType, string Key);

        /// <summary>
        /// CompanyId and PartyId are ints here. MessageText goes in the query, so it needs
        /// percent-encoding and is bounded by URL length.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        MessageConverationResult PartyMsgConvergation(int CompanyId, int PartyId, string PartyPhoneNumber, string MessageText, string UserName, string DeviceType, string Key);

        /// <summary>
        /// The id is an int, and the date range is passed as text.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        ReservationResult ReservationList(int id, string FromDate, string ToDate, string DeviceType, string Key);

        /// <summary>
        /// CompanyId is an int, so an omitted value binds as 0.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        FromToLactionResult GetFromToLocations(int CompanyId, string DeviceType, string Key);

        /// <summary>
        /// Takes only the company and Key, with no DeviceType.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        PaymentResult GetPayments(int CompanyId, string Key);

        /// <summary>
        /// Answers with PartyStatusResult, the same type as UpdatePartyStatus, and its query keys
        /// match UndoInTransit's.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "ChangePending?CompanyId={CompanyId}&DriverId={DriverId}&UserName={UserName}&Longitude={Longitude}&Latitude={Latitude}&DeviceType={DeviceType}&Key={Key}&DeviceToken={DeviceToken}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        PartyStatusResult ChangePending(List<Parties> Item, string CompanyId, string DriverId, string UserName, string Longitude, string Latitude, string DeviceType, string Key, string DeviceToken);

        /// <summary>
        /// Reads the BarCode from the POST body, as UpdateParty does, but takes no coordinates.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GetParkingInfoByBarcode?CompanyId={CompanyId}&DeviceType={DeviceType}&Key={Key}&driverID={driverID}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        ParkingInfoResult GetParkingInfoByBarcode(BarCode data, string CompanyId, string DeviceType, string Key, string driverID);

        /// <summary>
        /// StripePayodj is the JSON body, being the only parameter absent from the template, even
        /// though it is second in the parameter list.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "CreditCardPayment?PaymentOption={PaymentOption}&UniqueCode={UniqueCode}&CompanyId={CompanyId}&DeviceType={DeviceType}&UserName={UserName}&Key={Key}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        CreditCardPaymentResult CreditCardPayment(string PaymentOption, StripePaymentDetails StripePayodj, string UniqueCode, string CompanyId, string DeviceType, string UserName, string Key);

        /// <summary>
        /// Insert, update and delete each post one FilterData object as the body, with only Key in
        /// the query.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "InsertFilterLookUp?Key={Key}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        Result InsertFilterLookUp(FilterData FilterData, string Key);

        /// <summary>
        /// Uses the same binding as InsertFilterLookUp.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "UpdateFilterLookUp?Key={Key}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        Result UpdateFilterLookUp(FilterData FilterData, string Key);

        /// <summary>
        /// Uses the same binding as InsertFilterLookUp.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "DeleteFilterLookUp?Key={Key}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        Result DeleteFilterLookUp(FilterData FilterData, string Key);

        /// <summary>
        /// CompanyId and UserId are ints here, so omitted values bind as 0.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        FilterResult GetFilterLookUpData(int CompanyId, string Key, int UserId);

        /// <summary>
        /// Takes the values of AllAssignmentsBetweenDateByTime minus FilterType, and answers with
        /// PartiesResults.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        PartiesResults AllAssignmentsBetweenDateByTimeOne(string FromDate, string ToDate, string FromId, string ToId, string CompanyId, string UserId, string Type, string DeviceType, string filterQry, string Key);

        /// <summary>
        /// The query key is Userid, spelled with a lowercase i.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        PartiesResults GetAllAssignmentsByTimeOne(int id, string Userid, string DeviceType, string setting, string Key);

        /// <summary>
        /// Takes the same values as MyCompletedParties but answers with PartiesResults.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        PartiesResults MyCompletedPartiesByTimeOne(int id, string UserId, string Date, string DeviceType, string setting, string Key);

        /// <summary>
        /// Takes the same values as MyCompletedPartiesByTimeOne.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        PartiesResults MyCancelledPartiesByTimeOne(int id, string UserId, string Date, string DeviceType, string setting, string Key);

        /// <summary>
        /// Takes the same values as GetMyDropOffs but answers with PartiesResults.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        PartiesResults GetMyDropOffsByTimeOne(string CompanyId, string DriverId, string DeviceType, string setting, string Key);

        /// <summary>
        /// Takes the same values as GetMyPickUps but answers with PartiesResults.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        PartiesResults GetMyPickUpsByTimeOne(string CompanyId, string DriverId, string DeviceType, string setting, string Key);

        /// <summary>
        /// Takes DriverId where GetAllPickups takes UserId.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        PartiesResults GetAllPickupsByTimeOne(string CompanyId, string DriverId, string DeviceType, string setting, string Key);

        /// <summary>
        /// The body is an array of ResBulkUpdate, and deviceType starts lowercase in both the
        /// template and the parameter.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "ReservationBulkUpdate?deviceType={deviceType}&Key={Key}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        ReservationBulkUpdateResult ReservationBulkUpdate(List<ResBulkUpdate> bulkUpdate, string deviceType, string Key);

        /// <summary>
        /// status and noteType are ints, converted from query text before the call.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        Notes GetnternalAndExtrenalNotes(int companyId, int status, int noteType, string deviceType, string key);

        /// <summary>
        /// notifyGuest is a bool and status is an int, both converted from query text; PartyIds
        /// arrives as one string.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        ChangestatusToGmapResult ConverttoGmapPending(string PartyIds, int status, string ModifiedBy, string commandType, bool notifyGuest, string DeviceType, string Key);

        /// <summary>
        /// The body is an array of ConvertionInputs, and the reply uses the same Convertions type
        /// as AllowActiveConversions.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "ActiveConversions?deviceType={deviceType}&Key={Key}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        Convertions ActiveConversions(List<ConvertionInputs> partyInputs, string deviceType, string Key);

        /// <summary>
        /// partyIds arrives as one query string.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        Convertions AllowActiveConversions(string partyIds, string commandType, string deviceType, string Key);

        /// <summary>
        /// All values are strings, including the dates and userId.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        ParkingEntityResult GetParkingPermitsBetweenDates(string companyId, string startDate, string endDate, string userId, string commandType, string Key);

        /// <summary>
        /// Adds filterQuery after Key; the query key is filterQuery, unlike filterQry in the party
        /// searches.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        ParkingEntityResult GetParkingPermitsBetweenDatesParkingType(string companyId, string startDate, string endDate, string userId, string commandType, string Key, string filterQuery);

        /// <summary>
        /// Takes the same values as the ParkingType variant but answers with ParkingLocationResult.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        ParkingLocationResult GetParkingPermitsBetweenDatesParkingLocation(string companyId, string startDate, string endDate, string userId, string commandType, string Key, string filterQuery);

        /// <summary>
        /// Unlike ReservationBulkUpdate, the body is a single ParkBulkUpdate object, not an array.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "ParkingBulkUpdate?deviceType={deviceType}&Key={Key}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        ParkingBulkUpdateResult ParkingBulkUpdate(ParkBulkUpdate bulkUpdate, string deviceType, string Key);

        /// <summary>
        /// parkingIds arrives as one string, while companyId and status are ints.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        ParkingDeleteResult ParkingDelete(string parkingIds, int companyId, int status, string userName, string commandType, string key);

        /// <summary>
        /// Takes the same values and answers with the same result type as ParkingDelete.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        ParkingDeleteResult ParkingCancel(string parkingIds, int companyId, int status, string userName, string commandType, string key);

        /// <summary>
        /// CompanyId is an int, so an omitted value binds as 0.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        ParkingPackage GetParkingPackages(int CompanyId, string Key);

        /// <summary>
        /// packageId is an int converted from query text.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        ParkingPackageLocation GetParkingLocation(int packageId, string Key);

        /// <summary>
        /// makeId is an int converted from query text.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        ParkingModel GetvehicleModels(int makeId, string commandType, string Key);

        /// <summary>
        /// Takes only commandType and Key.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        ParkingMake GetvehicleMakes(string commandType, string Key);

        /// <summary>
        /// Takes only a lowercase key.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        ParkingvechileColors GetvehicleColors(string key);

        /// <summary>
        /// The body is an array of ParkingRequest, and all query keys are lowercase, matching the
        /// parameters. It answers with the same PartymessageResult as SendMessage.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SendParkngMessage?message={message}&companyId={companyId}&deviceType={deviceType}&key={key}&userName={userName}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        PartymessageResult SendParkngMessage(List<ParkingRequest> parkingRequest, string message, string companyId, string deviceType, string key, string userName);

        /// <summary>
        /// CompanyId and UserId are ints, as in GetFilterLookUpData.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        ParkingFilterResult GetParkingFilterLookUpData(int CompanyId, string Key, int UserId);

        /// <summary>
        /// Insert, update and delete each post one ParkingFilterData object as the body, with only
        /// Key in the query.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "InsertParkingFilterLookUp?Key={Key}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        Result InsertParkingFilterLookUp(ParkingFilterData FilterData, string Key);

        /// <summary>
        /// Uses the same binding as InsertParkingFilterLookUp.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "UpdateParkingFilterLookUp?Key={Key}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        Result UpdateParkingFilterLookUp(ParkingFilterData FilterData, string Key);

        /// <summary>
        /// Uses the same binding as InsertParkingFilterLookUp.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "DeleteParkingFilterLookUp?Key={Key}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        Result DeleteParkingFilterLookUp(ParkingFilterData FilterData, string Key);

        /// <summary>
        /// Uses the same template keys and body binding as CreditCardPayment, reached at its own
        /// path.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "ParkingCreditCardPayment?PaymentOption={PaymentOption}&UniqueCode={UniqueCode}&CompanyId={CompanyId}&DeviceType={DeviceType}&UserName={UserName}&Key={Key}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        CreditCardPaymentResult ParkingCreditCardPayment(string PaymentOption, StripePaymentDetails StripePayodj, string UniqueCode, string CompanyId, string DeviceType, string UserName, string Key);

        /// <summary>
        /// Mirrors UpdatePartyPaymentStatus, with type in the place of DeviceType and a lowercase
        /// key.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        PaymentStatusResult UpdateParkingPaymentStatus(string paymentOption, string uniqueCode, string companyId, string AccountNumber, string type, string UserName, string key);
    }
}

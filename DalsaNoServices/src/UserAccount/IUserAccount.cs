/*
 * Declares the service contract a WCF web host exposes for driver-side account work: logging in
 * and out, listing drivers, their vehicles and notifications, changing shift status and vehicle,
 * and reading location categories or adding a location. Each method here only declares a call, and
 * the implementing class does the work.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;
using ShuttleQEntities;

namespace DalsaNo.Services.UserAccount
{
    /// <summary>
    /// JSON over HTTP. An operation that takes a list or an object reads it as the bare request body,
    /// with its other arguments in the query string; the others take every argument from the query string.
    /// </summary>
    [ServiceContract]
    public interface IUserAccount
    {
        /// <summary>
        /// With no UriTemplate, WebGet exposes the operation at its method name, and the
        /// query-string keys match these parameter names, so renaming a parameter changes the URL
        /// that clients must send.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        UserAccountResult UserLogin(string UserName, string Password, string Longitude, string Latitude, string DeviceType, string Key, string DeviceToken);

        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        DriversListResult GetDriversList(string CompanyId, string Status, string DeviceType, string Key, string UserId);

        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        NotificationResult GetNotifications(string CompanyId, string UserId, string Key);

        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        DriverVehicleDataResult GetDriverVehicleData(string CompanyId, string Status, string DeviceType, string Key, string UserId);

        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        ShiftInStatusResult UpdateShiftInStatus(string UserId, string CompanyId, string Status, string modstatus, string DeviceType, string Key);

        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        DriverVehicleResult UpdateDriverVehicle(string UserId, string CompanyId, string vehicleid, string DeviceType, string Key);

        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        ShiftInStatusResult UserLogOut(string UserId, string CompanyId, string Status, string Longitude, string Latitude, string ModifiedBy, string DeviceToken, string DeviceType, string Key);

        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        LocationCategoryResult GetLocationCategory(string CompanyId, string Status);

        /// <summary>
        /// With a bare body style, the single Location parameter is read straight from the JSON
        /// body as the object itself, not from a wrapper property named Location.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "AddSubLocation", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        LocationResult AddSubLocation(Location Location);
    }
}

using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;
using ShuttleQEntities;

namespace DalsaNo.Services.gps
{
    /// <summary>
    /// JSON over HTTP. An operation that takes a list or an object reads it as the bare request body,
    /// with its other arguments in the query string; the others take every argument from the query string.
    /// </summary>
    [ServiceContract]
    public interface IGpsManage
    {
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        GpsResult GetDriverLatLog(string CompanyId, string DeviceType, string Key, string UserId, string Longitude, string Latitude, string PartyId, string Message, string RecordType, string DeviceToken);

        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        GpsResult GetDriverHistory(string ComapanyId, string DeviceType, string Key, string UserId, string Date, string Status);

        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        GpsAndriodResult DriverHistory(string CompanyId, string DeviceType, string Key, string UserId, string Date, string Status);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GetDriverLatLogList?CompanyId={CompanyId}&DeviceType={DeviceType}&Key={Key}&UserId={UserId}&DeviceToken={DeviceToken}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        GpsListResult GetDriverLatLogList(List<GpsList> GpsList, string CompanyId, string DeviceType, string Key, string UserId, string DeviceToken);
    }
}

/*
 * Wraps the stored procedures behind the mobile app's login, driver, vehicle, message, shift and
 * location data. Each method packs its arguments into a Hashtable keyed by SQL parameter name and
 * hands it, with a procedure name, to the inherited ExecuteDataSet. That method creates a new
 * connection for each call and returns the procedure's result sets unchanged. Parameters are bound
 * by name, so the Hashtable's unordered enumeration does not matter, and the brackets around some
 * procedure names are plain SQL identifier quoting.
 */
using System;
using System.Data;
using System.Collections;
using System.Data.SqlClient;
using ShuttleQEntities;

namespace ShuttleQDAL
{
  public class GetUserAccount : Utilities
  {
    /// <summary>
    /// Sends the credentials, company key, device type and device token in one call; any login
    /// check happens inside the procedure, and the DataSet comes back as is.
    /// </summary>
    public DataSet UserLogin(string UserName, string Password, string DeviceType, string Key, string DeviceToken)
    {
      Hashtable htUserDetails = new Hashtable
      {
        { "@DeviceType", DeviceType },
        { "@UserName", UserName },
        { "@Password", Password },
        { "@CompanyKey", Key },
        { "@DeviceToken", DeviceToken }
      };
      return ExecuteDataSet("USP_Mobile_GetLoginDetails", htUserDetails);
    }
    /// <summary>
    /// Both ids are ints, so AddWithValue sends them as SQL int parameters rather than text.
    /// </summary>
    public DataSet SelectedAndAvailableVehicleData(Int32 companyId, int userId)
    {
      Hashtable htVehicle = new Hashtable
      {
        { "@CompanyId", companyId },
        { "@UserId", userId }
      };
      return ExecuteDataSet("USP_Mobile_SelectedAndAvailableVehicleData", htVehicle);
    }
    public DataSet GetUserRuleAccess(int userId)
    {
      Hashtable htRuleAccess = new Hashtable
      {
        { "@UserId", userId }
      };
      return ExecuteDataSet("Usp_GetUserRuleAccess", htRuleAccess);
    }
    /// <summary>
    /// Uses the same procedure and company filter as the USP_Mobile_Get_PaymentOptions function
    /// import on the entity context, but returns an untyped DataSet instead of typed rows.
    /// </summary>
    public DataSet GetPaymetType(int CompanyId)
    {
      Hashtable htgetpay = new Hashtable
              {
                 {"@CompanyId",CompanyId}
              };
      return ExecuteDataSet("[USP_Mobile_Get_PaymentOptions]", htgetpay);
    }

    /// <summary>
    /// Company id and status arrive as strings, so AddWithValue sends them as text parameters and
    /// any conversion is left to SQL Server.
    /// </summary>
    public DataSet GetDriversList(string companyId, string status, string key)
    {
      Hashtable driverlist = new Hashtable
      {
        { "@CompanyID", companyId },
        { "@Status", status },
        {"@CompanyKey", key }
      };
      return ExecuteDataSet("[USP_Mobile_GetDriverList]", driverlist);
    }

    /// <summary>
    /// Both dates stay strings, so how they are parsed depends on SQL Server converting those text
    /// values to the procedure's parameter types.
    /// </summary>
    public DataSet GetNotificationHistory(string CompanyId, string FromDate, string ToDate)
    {
      Hashtable htNotificationHistory = new Hashtable
      {
        { "@companyId", CompanyId },
        { "@fromDate", FromDate },
        {"@toDate", ToDate }
      };
      return ExecuteDataSet("[Usp_Mobile_Get_NotificationCountHistory_Between_Dates]", htNotificationHistory);
    }
    /// <summary>
    /// Sends only the company, the user and the company key; no date range is passed from here.
    /// </summary>
    public DataSet GetNotificationMessage(string CompanyId, int UserId, string Key)
    {
      Hashtable htNotificationMessage = new Hashtable
      {
        { "@CompanyId", CompanyId },
        { "@UserId", UserId },
        {"@CompanyKey", Key }
      };
      return ExecuteDataSet("[Usp_Mobile_Get_MessageHistory_Between_Dates]", htNotificationMessage);
    }

    public DataSet GetDriverDataById(string companyId, string status, string userId, string key)
    {
      Hashtable htDriverData = new Hashtable
      {
        { "@CompanyID", companyId },
        { "@Status", status },
        { "@UserId", userId },
        { "@CompanyKey", key }
      };
      return ExecuteDataSet("[USP_Mobile_GetDriverDataById]", htDriverData);
    }
    public DataSet GetPartyMessages(string companyId, string key, string status, string messagetype)
    {
      Hashtable htPartyMessages = new Hashtable
      {
        { "@CompanyID", companyId },
        { "@CompanyKey", key },
        { "@Status", status },
        { "@MessageType", messagetype }
      };
      return ExecuteDataSet("[USP_Mobile_Get_Messages_ByType]", htPartyMessages);
    }

    public DataSet UpdateShiftInStatus(string userId, string companyId, string status, string modstatus, string deviceType, string key)
    {
      Hashtable getshiftDetails = new Hashtable
      {
        { "@CompanyID", companyId },
        { "@CompanyKey", key },
        { "@Status", status },
        {"@ModStatus", modstatus },
        {"@UserId", userId }
      };
      return ExecuteDataSet("[USP_Mobile_UpdateShiftStatus]", getshiftDetails);
    }

    public DataSet UpdateDriverVehicleById(string userId, string companyId, string vehicleId, string deviceType, string key)
    {
      Hashtable htDriverVehicle = new Hashtable
      {
        { "@CompanyID", companyId },
        { "@CompanyKey", key },
        { "@Vehicleid", vehicleId },
        {"@UserId", userId }
      };
      return ExecuteDataSet("[USP_Mobile_UpdateDriverVehicleData]", htDriverVehicle);
    }

    public DataSet OtherDriversList(string companyId, string status, string key)
    {
      Hashtable getdriverlist = new Hashtable
      {
        { "@CompanyID", companyId },
        {"@CompanyKey", key },
        { "@Status", status }
      };
      return ExecuteDataSet("[USP_Mobile_Other_DriverList]", getdriverlist);
    }

    /// <summary>
    /// Unlike the shift update, this call sends the device token and device type along with the
    /// status and user.
    /// </summary>
    public DataSet DriverLogOut(string userId, string companyId, string status, string deviceTocken, string deviceType, string key)
    {
      Hashtable getshiftDetails = new Hashtable
      {
        { "@CompanyID", companyId },
        { "@CompanyKey", key },
        { "@Status", status },
        {"@UserId", userId },
        {"@DeviceToken", deviceTocken },
        {"@DeviceType", deviceType }
      };
      return ExecuteDataSet("[USP_Mobile_LogOut]", getshiftDetails);
    }

    /// <summary>
    /// Takes ints here, while most methods in this class pass ids as strings.
    /// </summary>
    public DataSet GetLocationCategory(int companyId, int status)
    {
      Hashtable getlocationlist = new Hashtable
      {
        { "@CompanyID", companyId },
        {"@Status", status }
      };
      return ExecuteDataSet("[USP_Get_Locations_List]", getlocationlist);
    }

    public DataSet AddSubLocation(Location location)
    {
      Hashtable addlocation = new Hashtable
      {
        { "@LocationId", location.LocationId_Fk },
        { "@CompanyId", location.CompanyId_Fk },
        { "@SubLocation", location.LocationName },
        { "@Code", location.Code },
        { "@Address", location.Address },
        { "@LPoint", location.LocationPoint },
        { "@SubLocNotes", location.PickupNotes },
        { "@SubLocDropoffNotes", location.DropOffNotes },
        { "@Phone", location.Phone },
        { "@Url", location.Url },
        { "@Latitude", location.Latitude },
        { "@Longitude", location.Longitude }
      };
      return ExecuteDataSet("[USP_Mobile_AddSubLocation]", addlocation);
    }
  }
}

/*
 * Wraps the stored procedures behind driver GPS tracking. One call records a driver's position
 * together with party, message and record type, while the others read back driver history or the
 * company's time zone. Every method builds a name-keyed Hashtable and passes it to the inherited
 * ExecuteDataSet, which creates its own connection for each call.
 */
using System;
using System.Collections;
using System.Data;

namespace ShuttleQDAL
{
  public class GpsDAL : Utilities
  {
    /// <summary>
    /// Despite the read-style name, this sends a full location record; the coordinates stay
    /// strings, so any conversion to numbers happens in SQL.
    /// </summary>
    public DataSet GetDriverLatLog(string companyId, string key, string userId, string longitude, string latitude, string partyId, string message, string recordtype, string devicetoken)
    {
      Hashtable gpsdt = new Hashtable
      {
        { "@CompanyID", companyId },
        { "@CompanyKey", key },
        { "@UserId", userId },
        { "@Longitude", longitude },
        { "@Latitude", latitude },
        { "@PartyId", partyId },
        { "@Message", message },
        { "@RecordType", recordtype },
        { "@DeviceToken", devicetoken }
      };
      return ExecuteDataSet("Usp_Mobile_DriverHistory", gpsdt);
    }

    /// <summary>
    /// The date is a DateTime, so AddWithValue sends it as a SQL datetime parameter rather than
    /// text.
    /// </summary>
    public DataSet GetDriverhistory(string comapanyId, string key, string userId, DateTime date, string status)
    {
      Hashtable dt = new Hashtable
      {
        { "@CompanyID", comapanyId },
        {"@CompanyKey", key },
        { "@UserId", userId },
        {"@date", date },
        {"@status", status }
      };
      return ExecuteDataSet("Usp_Mobile_Get_DriverHistory", dt);
    }
    public DataSet GetCompanyTimeZone(int comapanyId)
    {
      Hashtable comptz = new Hashtable
      {
        { "@CompanyID", comapanyId }
      };
      return ExecuteDataSet("Usp_Get_Mobile_TimeZone", comptz);
    }
    public DataSet GetTopDriverhistory(string comapanyId, string key, string userId, string status)
    {
      Hashtable dt = new Hashtable
      {
        { "@CompanyID", comapanyId },
        {"@CompanyKey", key },
        { "@UserId", userId },
        {"@status", status }
      };
      return ExecuteDataSet("Usp_Mobile_Get_Top1_DriverHistoryById", dt);
    }
    /// <summary>
    /// Calls the same procedure as GetDriverhistory, but the company id is an object, so its SQL
    /// parameter type follows the runtime type the caller passes, such as int or string.
    /// </summary>
    public DataSet Driverhistory(object comapanyId, string key, string userId, DateTime date, string status)
    {
      Hashtable dt = new Hashtable
      {
        { "@CompanyID", comapanyId },
        {"@CompanyKey", key },
        { "@UserId", userId },
        {"@date", date },
        {"@status", status }
      };
      return ExecuteDataSet("Usp_Mobile_Get_DriverHistory", dt);
    }

    public DataSet GetDriverHistoryNewForIos(string comapanyId, string key, string userId, DateTime date, string status)
    {
      Hashtable dt = new Hashtable
      {
        { "@CompanyID", comapanyId },
        {"@CompanyKey", key },
        { "@UserId", userId },
        {"@date", date },
        {"@status", status }
      };
      return ExecuteDataSet("Usp_Mobile_Get_DriverHistoryNewIos", dt);
    }
  }
}

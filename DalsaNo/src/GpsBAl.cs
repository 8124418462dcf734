/*
 * Wraps GpsDAL for driver positions: it records one position or a list of them, and returns a
 * driver's day of positions in one of two shapes. The first shape is a chronological list in which
 * each point links to the one before it. The second groups the same day by event message into
 * named slots. Each public method copies respcode and description from the first row of a status
 * table and fills data only on a "1" reply. Exceptions are logged through ExceptionBAL and never
 * rethrown. HistoryDate supplies the day for both history queries by turning a company-zone date
 * into server-local time.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using ShuttleQDAL;
using ShuttleQEntities;

namespace DalsaNo
{
    /// <summary>
    /// Each instance owns its own GpsDAL, and the static slot table is shared by all instances.
    /// </summary>
    public class GpsBAl
    {
        /// <summary>
        /// Shared by every method of the instance; HistoryDate also uses it to read the company's
        /// time-zone row before each history query.
        /// </summary>
        GpsDAL gps = new GpsDAL();

        /// <summary>
        /// The history messages that DriverHistory sorts into their own slot; the first position of
        /// the day is the starting point.
        /// </summary>
        static readonly Dictionary<string, Action<GpsAndriod, GpsMessage>> Slots = new Dictionary<string, Action<GpsAndriod, GpsMessage>>
        {
            { "AutoRefresh", (d, m) => d.AutoRefresh = m },
            { "DriverLogout", (d, m) => d.DriverLogout = m },
            { "Picked up", (d, m) => d.PickedUp = m },
            { "Dropped Off", (d, m) => d.DroppedOff = m },
            { "GMap", (d, m) => d.Gmap = m },
            { "In-Transit", (d, m) => d.InTransit = m },
            { "Undo In-Transit", (d, m) => d.UndoInTransit = m },
            { "User LoggedIn", (d, m) => d.UserLoggedIn = m }
        };

        /// <summary>
        /// Records one position and reports only the procedure's status, without setting data.
        /// </summary>
        public GpsResult GetDriverLatLog(string CompanyId, string DeviceType, string Key, string UserId, string Longitude, string Latitude, string PartyId, string Message, string RecordType, string DeviceToken)
        {
            string CurMethodName = MethodInfo.GetCurrentMethod().Name.Trim();
            string CurClassName = ToString();
            string baseErrMsg = string.Empty;
            DataSet ds = new DataSet();
            int retCode = 0;
            GpsResult response = new GpsResult();

            try
            {
                ds = gps.GetDriverLatLog(CompanyId, Key, UserId, Longitude, Latitude, PartyId, Message, RecordType, DeviceToken);
                // retCode is 0 and serves as a row index, so the status comes from the first row
                // of "Table". A result with no rows throws IndexOutOfRangeException and ends in
                // the catch.
                string respCode = ds.Tables["Table"].Rows[retCode]["respcode"].ToString(); string description = ds.Tables["Table"].Rows[retCode]["description"].ToString();
                response.ResposeCode = respCode; response.Description = description;
            }
            catch (Exception ex)
            {
                // After logging, the response is returned with whatever was set before the
                // failure, so a failed data call gives a null ResposeCode rather than an
                // exception.
                ExceptionBAL.Exception(ex, CurMethodName, CurClassName);
                baseErrMsg = Helper.ErrorXml(ex.InnerException == null ? ex.Message : ex.Message + "--" + ex.InnerException?.ToString(), CurClassName);
            }
            return response;
        }

        /// <summary>
        /// The driver's positions of one day, oldest first, each with the position before it. With
        /// no date, the day is today in the company's time zone.
        /// </summary>
        public GpsResult GetDriverhistory(string ComapanyId, string DeviceType, string Key, string UserId, string Date, string Status)
        {
            string CurMethodName = MethodInfo.GetCurrentMethod().Name.Trim();
            string CurClassName = ToString();
            string baseErrMsg = string.Empty;
            DataSet ds = new DataSet();
            int retCode = 0;
            GpsResult response = new GpsResult();
            List<Gps> gpsList = new List<Gps>();

            try
            {
                // Here the status is in "Table1" and the positions are in "Table", unlike
                // GetDriverLatLog, where the status sits in "Table".
                ds = gps.GetDriverhistory(ComapanyId, Key, UserId, HistoryDate(ComapanyId, Date), Status);
                string respCode = ds.Tables["Table1"].Rows[retCode]["respcode"].ToString();
                string description = ds.Tables["Table1"].Rows[retCode]["description"].ToString();
                response.ResposeCode = respCode;
                response.Description = description;
                // Positions are read only on success; any other code leaves data null.
                if (respCode == "1")
                {
                    // previous chains each point to the one before it, and the first point uses
                    // its own coordinates as its previous ones. For rows A, B and C, A's previous
                    // is A, B's is A and C's is B, and only C gets LastRecord "true".
                    Gps previous = null;
                    foreach (DataRow dr in ds.Tables["Table"].Rows)
                    {
                        Gps point = ToGps(dr);
                        point.PrevLongitude = previous == null ? point.Longitude : previous.Longitude;
                        point.PrevLatitude = previous == null ? point.Latitude : previous.Latitude;
                        point.LastRecord = "false";
                        gpsList.Add(point);
                        previous = point;
                    }
                    // Only a non-empty day has a last record; an empty day returns respcode "1"
                    // with an empty list.
                    if (previous != null)
                    {
                        previous.LastRecord = "true";
                    }
                    response.data = gpsList;
                }
            }
            catch (Exception ex)
            {
                ExceptionBAL.Exception(ex, CurMethodName, CurClassName);
                baseErrMsg = Helper.ErrorXml(ex.InnerException == null ? ex.Message : ex.Message + "--" + ex.InnerException?.ToString(), CurClassName);
            }
            return response;
        }

        /// <summary>
        /// The same day's history as GetDriverhistory, sorted by message into one slot per event;
        /// a slot with no position stays empty and is left out of the reply.
        /// </summary>
        public GpsAndriodResult DriverHistory(string CompanyId, string DeviceType, string Key, string UserId, string Date, string Status)
        {
            string CurMethodName = MethodInfo.GetCurrentMethod().Name.Trim();
            string CurClassName = ToString();
            string baseErrMsg = string.Empty;
            DataSet ds = new DataSet();
            int retCode = 0;
            GpsAndriodResult response = new GpsAndriodResult();

            try
            {
                // This DAL call takes the company as an int, so a non-numeric CompanyId throws
                // FormatException here and ends in the catch.
                ds = gps.Driverhistory(Convert.ToInt32(CompanyId), Key, UserId, HistoryDate(CompanyId, Date), Status);
                string respCode = ds.Tables["Table1"].Rows[retCode]["respcode"].ToString();
                string description = ds.Tables["Table1"].Rows[retCode]["description"].ToString();
                response.ResposeCode = respCode;
                response.Description = description;
                if (respCode == "1")
                {
                    GpsAndriod data = new GpsAndriod();
                    // Points keep the row order the procedure returns; the first row becomes the
                    // starting point.
                    List<Gps> points = ds.Tables["Table"].Rows.Cast<DataRow>().Select(ToGps).ToList();
                    if (points.Count > 0)
                    {
                        // StartingPoint holds just that one position, under its own message.
                        data.StartingPoint = ToMessage(points[0].Message, points.Take(1));
                    }
                    // GroupBy keeps points in row order within each message, and messages without
                    // a slot are dropped. Rows "Picked up", "GMap", "Picked up" give PickedUp two
                    // points and Gmap one, and every other slot stays at its default.
                    foreach (var group in points.GroupBy(jj => jj.Message))
                    {
                        if (Slots.ContainsKey(group.Key))
                        {
                            Slots[group.Key](data, ToMessage(group.Key, group));
                        }
                    }
                    response.data = data;
                }
            }
            catch (Exception ex)
            {
                ExceptionBAL.Exception(ex, CurMethodName, CurClassName);
                baseErrMsg = Helper.ErrorXml(ex.InnerException == null ? ex.Message : ex.Message + "--" + ex.InnerException?.ToString(), CurClassName);
            }
            return response;
        }

        /// <summary>
        /// Records each position of the list, in order, as GetDriverLatLog does for one.
        /// </summary>
        public GpsListResult GetDriverLatLogList(List<GpsList> GpsList, string CompanyId, string DeviceType, string Key, string UserId, string DeviceToken)
        {
            string CurMethodName = MethodInfo.GetCurrentMethod().Name.Trim();
            string CurClassName = ToString();
            string baseErrMsg = string.Empty;
            DataSet ds = new DataSet();
            int retCode = 0;
            GpsListResult response = new GpsListResult();

            try
            {
                // An empty or missing list returns "117" without calling the database.
                if (GpsList == null || GpsList.Count == 0)
                {
                    response.ResposeCode = "117";
                    response.Description = "No records found";
                    return response;
                }
                // Positions are sent one at a time in list order, and the first reply other than
                // "1" stops the loop and is returned. If the second of three fails, the first
                // stays recorded, the third is never sent and data stays null.
                foreach (GpsList item in GpsList)
                {
                    ds = gps.GetDriverLatLog(CompanyId, Key, UserId, item.Longitude.ToString(), item.Latitude.ToString(), item.PartyId, item.Message, item.RecordType, DeviceToken);
                    string respCode = ds.Tables["Table"].Rows[retCode]["respcode"].ToString(); string description = ds.Tables["Table"].Rows[retCode]["description"].ToString();
                    response.ResposeCode = respCode; response.Description = description;
                    if (respCode != "1")
                    {
                        return response;
                    }
                }
                // The input list is echoed back only when every position returned "1".
                response.data = GpsList;
            }
            catch (Exception ex)
            {
                ExceptionBAL.Exception(ex, CurMethodName, CurClassName);
                baseErrMsg = Helper.ErrorXml(ex.InnerException == null ? ex.Message : ex.Message + "--" + ex.InnerException?.ToString(), CurClassName);
            }
            return response;
        }

        /// <summary>
        /// The company's midnight starting the day (today there when no date is given), in the
        /// server's time, which stamps each position.
        /// </summary>
        DateTime HistoryDate(string companyId, string date)
        {
            // Reads the zone id from the first row of the first table and resolves it as a system
            // time-zone id; an unknown id throws TimeZoneNotFoundException.
            TimeZoneInfo zone = TimeZoneInfo.FindSystemTimeZoneById(gps.GetCompanyTimeZone(Convert.ToInt32(companyId)).Tables[0].Rows[0]["Identifier"].ToString());
            // With no date, today is taken from the company's current wall clock. A given date is
            // parsed with the server's culture, and its time part is dropped.
            DateTime day = string.IsNullOrEmpty(date) ? TimeZoneInfo.ConvertTime(DateTime.Now, zone).Date : Convert.ToDateTime(date).Date;
            // Turns that company midnight into server-local time. Midnight for a company five
            // hours behind UTC becomes 05:00 on a server running on UTC.
            return TimeZoneInfo.ConvertTime(day, zone, TimeZoneInfo.Local);
        }

        /// <summary>
        /// Only Status tolerates DBNull, so a null Longitude, Latitude or CreatedDate throws
        /// InvalidCastException and the whole history call ends in its catch.
        /// </summary>
        static Gps ToGps(DataRow dr)
        {
            return new Gps()
            {
                UserId = dr["UserId_Fk"].ToString(),
                CompanyId = dr["CompanyId_Fk"].ToString(),
                Message = dr["Message"].ToString(),
                Longitude = Convert.ToDouble(dr["Longitude"]),
                Latitude = Convert.ToDouble(dr["Latitude"]),
                RecordType = dr["RecordType"].ToString(),
                PartyId = dr["PartyId_Fk"].ToString(),
                Status = dr["Status"] == DBNull.Value ? (bool?)null : Convert.ToBoolean(dr["Status"]),
                DriverName = dr["DriverName"].ToString(),
                CreatedDate = Convert.ToDateTime(dr["CreatedDate"])
            };
        }

        /// <summary>
        /// Builds one slot: the message text plus each point's coordinates and message, in the
        /// order given.
        /// </summary>
        static GpsMessage ToMessage(string message, IEnumerable<Gps> points)
        {
            return new GpsMessage()
            {
                Mesg = message,
                LatLong = points.Select(jj => new GpslatLang() { Longitude = jj.Longitude, Latitude = jj.Latitude, Message = jj.Message }).ToList()
            };
        }
    }
}

/*
 * Forwards driver GPS calls to one GpsBAl instance created with each service object: single
 * position reports, a list of positions, and two history queries for a date and status. Only the
 * single-position report has its own exception handling. The other methods let exceptions pass
 * through unchanged.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;
using ShuttleQEntities;
using ShuttleQDAL;

namespace DalsaNo.Services.gps
{
    public class GpsManage : IGpsManage
    {
        GpsDAL data = new GpsDAL();
        GpsBAl bal = new GpsBAl();

        public GpsResult GetDriverLatLog(string CompanyId, string DeviceType, string Key, string UserId, string Longitude, string Latitude, string PartyId, string Message, string RecordType, string DeviceToken)
        {
            // Any exception is replaced by a plain Exception carrying only the message, so callers
            // lose the original type, inner exception and stack trace.
            try
            {

                return bal.GetDriverLatLog(CompanyId, DeviceType, Key, UserId, Longitude, Latitude, PartyId, Message, RecordType, DeviceToken);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);

            }
        }
       
        public GpsResult GetDriverHistory(string ComapanyId, string DeviceType, string Key, string UserId, string Date,string Status)
        {
            return bal.GetDriverhistory(ComapanyId, DeviceType, Key, UserId, Date, Status);

        }
        /// <summary>
        /// Takes the same six arguments as GetDriverHistory but calls DriverHistory and returns
        /// GpsAndriodResult.
        /// </summary>
        public GpsAndriodResult DriverHistory(string CompanyId, string DeviceType, string Key, string UserId, string Date, string Status)
        {
            return bal.DriverHistory(CompanyId, DeviceType, Key, UserId, Date,Status);

        }
      
        /// <summary>
        /// The whole list of positions goes over in one call, along with the company, user and
        /// device token.
        /// </summary>
        public GpsListResult GetDriverLatLogList(List<GpsList> GpsList, string CompanyId, string DeviceType, string Key, string UserId, string DeviceToken)
        {
            return bal.GetDriverLatLogList(GpsList, CompanyId, DeviceType, Key, UserId, DeviceToken);
        }



    }
}

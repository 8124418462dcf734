/*
 * Holds the state of the partial GetAllAssignmentsBal class: helper objects created for each
 * instance, a message string, a static flag and a URL read from configuration.
 */
using System.Web;
using ShuttleQEntities;
using System.Web.Configuration;
using System.Data.SqlClient;

namespace DalsaNo
{
    public partial class GetAllAssignmentsBal
    {

        ShuttleQDAL.AllParities dal = new ShuttleQDAL.AllParities();
        ShuttleQDAL.GpsDAL gps = new ShuttleQDAL.GpsDAL();
        ShuttleQDAL.GetUserAccount Userdal = new ShuttleQDAL.GetUserAccount();
        ShuttleQDAL.GetUserAccount user = new ShuttleQDAL.GetUserAccount();
        PushNotification notification = new PushNotification();
        AndroidPushNotification Andriodnotification = new AndroidPushNotification();
        string assignedMessage = "";
        /// <summary>
        /// Static, so one value is shared by all instances.
        /// </summary>
        static bool assigned = true;

        /// <summary>
        /// Read on each construction; null if the key is missing.
        /// </summary>
        string FlightTrackingUrl = WebConfigurationManager.AppSettings["FlightTrackingUrl"];

        public GetAllAssignmentsBal()
        {

        }

    }
}

using System.Web;
using LorveNexEntities;
using System.Web.Configuration;
using System.Data.SqlClient;

namespace DalsaNo
{
    public partial class GetAllAssignmentsBal
    {

        LorveNexDAL.AllParities dal = new LorveNexDAL.AllParities();
        LorveNexDAL.GpsDAL gps = new LorveNexDAL.GpsDAL();
        LorveNexDAL.GetUserAccount Userdal = new LorveNexDAL.GetUserAccount();
        LorveNexDAL.GetUserAccount user = new LorveNexDAL.GetUserAccount();
        PushNotification notification = new PushNotification();
        AndroidPushNotification Andriodnotification = new AndroidPushNotification();
        string assignedMessage = "";
        /// <summary>
        /// Static, so this flag is shared by every instance and request in the application domain
        /// rather than kept per assignment run.
        /// </summary>
        static bool assigned = true;

        /// <summary>
        /// Read from appSettings each time an instance is created; null when the key is absent.
        /// </summary>
        string FlightTrackingUrl = WebConfigurationManager.AppSettings["FlightTrackingUrl"];

        public GetAllAssignmentsBal()
        {

        }

    }
}

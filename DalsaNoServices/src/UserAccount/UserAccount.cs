/*
 * Forwards login, logout, driver and vehicle lists, notifications, shift status and location calls
 * to one UserAccountBal instance created with each service object, returning whatever result it
 * produces. Every method passes its arguments on in its own parameter order, except UserLogin,
 * which swaps Key and DeviceType.
 */
using ShuttleQDAL;
using ShuttleQEntities;

namespace DalsaNo.Services.UserAccount
{
    public class UserAccount:IUserAccount
    {
        GetUserAccount data = new GetUserAccount();
        UserAccountBal bal = new UserAccountBal();

        /// <summary>
        /// Key goes before DeviceType in the forwarded call, the reverse of this method's
        /// parameters. Keep that order when editing, since both are strings and a swap would still
        /// compile.
        /// </summary>
        public UserAccountResult UserLogin(string UserName, string Password, string Longitude, string Latitude, string DeviceType, string Key, string DeviceToken)
        {
            return bal.GetLogin(UserName, Password, Longitude, Latitude, Key, DeviceType, DeviceToken);
        }
        //GetDrivers
        public DriversListResult GetDriversList(string CompanyId, string Status, string DeviceType, string Key, string UserId)
        {
            return bal.GetDriversList(CompanyId, Status, DeviceType, Key, UserId);
        }

        //GetNotifications
        public NotificationResult GetNotifications(string CompanyId, string UserId, string Key)
        {
            return bal.GetNotifications(CompanyId, UserId, Key);
        }
        //GetDriverVehicles
        public DriverVehicleDataResult GetDriverVehicleData(string CompanyId, string Status, string DeviceType, string Key, string UserId)
        {
            return bal.GetDriverVehicleData(CompanyId, Status, DeviceType, Key, UserId);
        }

        public ShiftInStatusResult UpdateShiftInStatus(string UserId, string CompanyId, string Status, string modstatus, string DeviceType, string Key)
        {
            return bal.UpdateShiftInStatus(UserId, CompanyId, Status, modstatus, DeviceType, Key);
        }

        //Update DriverVehicle
        public DriverVehicleResult UpdateDriverVehicle(string UserId, string CompanyId, string vehicleid, string DeviceType, string Key)
        {
            return bal.UpdateDriverVehicle(UserId, CompanyId, vehicleid, DeviceType, Key);
        }

        //DriverLogOut
        public ShiftInStatusResult UserLogOut(string UserId, string CompanyId, string Status, string Longitude, string Latitude, string ModifiedBy, string DeviceToken, string DeviceType, string Key)
        {
            // Forwards to DriverLogOut and returns the same ShiftInStatusResult type as
            // UpdateShiftInStatus.
            return bal.DriverLogOut(UserId, CompanyId, Status, Longitude, Latitude, ModifiedBy,DeviceToken, DeviceType, Key);
        }

        /// <summary>
        /// This method and AddSubLocation take no key or device type, unlike every other method in
        /// this class.
        /// </summary>
        public LocationCategoryResult GetLocationCategory(string CompanyId, string Status)
        {
            return bal.GetLocationCategory(CompanyId, Status);
        }

        public LocationResult AddSubLocation(Location Location)
        {
            return bal.AddSubLocation(Location);
        }
    }
}

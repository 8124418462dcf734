/*
 * Serves as a business layer between callers and the ShuttleQ data-access classes, turning their
 * DataSet results into entity and result objects for login, logout, shift and vehicle updates,
 * driver lists, notifications, driver vehicles and location categories. Almost every method
 * follows one shape: call a data-access method, read "respcode" and "description" from the first
 * row of a status table, and copy them into the response. Only when that code is "1" does it go on
 * to map detail rows. Login and logout also write a driver-history entry through
 * CreateDriverHistory, which goes to the GPS data layer. Any exception is passed to
 * ExceptionBAL.Exception and swallowed, so callers get back whatever the response held when the
 * failure happened.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Web.Configuration;
using ShuttleQDAL;
using ShuttleQEntities;

namespace DalsaNo
{
    /// <summary>
    /// Holds no per-call state beyond the three data-access objects below, so each public method
    /// can be called on its own in any order.
    /// </summary>
    public class UserAccountBal
    {
        /// <summary>
        /// Created once per instance and shared by every method. dal serves the user-account
        /// queries, all supplies from/to locations and company master data, and gps is reached only
        /// through CreateDriverHistory.
        /// </summary>
        GetUserAccount dal = new GetUserAccount(); AllParities all = new AllParities(); GpsDAL gps = new GpsDAL();
        /// <summary>
        /// Password is encrypted with EncrypttString before it reaches the data layer, so the clear
        /// text never goes to UserLogin. The user entity, with its rule access, payment types and
        /// tip options, is added to response.data only when the login status is "1".
        /// </summary>
        public UserAccountResult GetLogin(string UserName, string Password, string Longitude, string Latitude, string Key, string DeviceType, string DeviceToken)
        {
            // CurClassName, CurNameSpace and CurPageURL all receive this object's ToString(), by
            // default the type's full name. Only CurMethodName and CurClassName are passed to the
            // exception handler.
            string CurMethodName = MethodInfo.GetCurrentMethod().Name.Trim();
            string CurClassName = ToString();
            string CurNameSpace = ToString();
            string CurPageURL = ToString();
            string baseErrMsg = string.Empty;
            DataSet dsLogin = new DataSet();
            DataSet dsMenus = new DataSet();
            DataSet dsGetPaymetType = new DataSet();
            DataSet dsGetPaymetType1 = new DataSet();
            DataSet GetUserRuleAccess = new DataSet();
            int retCode = 0;

            List<ShuttleQEntities.UserAccount> users = new List<ShuttleQEntities.UserAccount>();
            UserAccountResult response = new UserAccountResult();
            List<UserRuleAccess> UserRuleslist = new List<UserRuleAccess>();
            List<Gratuiaty> GratuiatyList = new List<Gratuiaty>();
            List<PaymetTypes> PaymentTypelist = new List<PaymetTypes>();
            List<PartyMessages> partyMessages = new List<PartyMessages>();

            try
            {
                // The hashing flag is true, so the key is MD5-hashed before the string is
                // encrypted with TripleDES.
                string ecPassword = EncrypttString(Password, true);
                dsLogin = dal.UserLogin(UserName, ecPassword, DeviceType, Key, DeviceToken);
                // retCode holds 0 and is used as a row index, so every read here takes the first
                // row of table "Table". A login result with no rows throws here and ends in the
                // catch block with the response still empty.
                string respCode = dsLogin.Tables["Table"].Rows[retCode]["respcode"].ToString();
                string description = dsLogin.Tables["Table"].Rows[retCode]["description"].ToString();
                response.ResposeCode = respCode;
                response.Description = description;
                
                // Any code other than "1" returns at once with only ResposeCode and Description
                // filled in.
                if (respCode == "1")
                {
                    ShuttleQEntities.UserAccount user = new ShuttleQEntities.UserAccount()
                    {
                        CompanyId = Convert.ToInt32(dsLogin.Tables["Table"].Rows[retCode]["CompanyID"]),
                        FirstName = dsLogin.Tables["Table"].Rows[retCode]["FirstName"].ToString(),
                        MiddleName = dsLogin.Tables["Table"].Rows[retCode]["MiddleName"].ToString(),
                        LastName = dsLogin.Tables["Table"].Rows[retCode]["LastName"].ToString(),
                        Email = dsLogin.Tables["Table"].Rows[retCode]["Email"].ToString(),
                        UserName = dsLogin.Tables["Table"].Rows[retCode]["UserName"].ToString(),
                        UserId = Convert.ToInt32(dsLogin.Tables["Table"].Rows[retCode]["UserId_Pk"]),
                        RoleName = dsLogin.Tables["Table"].Rows[retCode]["RoleName"].ToString(),
                        RoleCode = dsLogin.Tables["Table"].Rows[retCode]["RoleCode"].ToString(),
                        RoleId = Convert.ToInt32(dsLogin.Tables["Table"].Rows[retCode]["RoleId_Pk"]),
                        CompanyName = dsLogin.Tables["Table"].Rows[retCode]["CompanyName"].ToString(),
                        CanBeDriver = Convert.ToInt32(dsLogin.Tables["Table"].Rows[retCode]["CanBeDriver"]),
                        ShiftIn = Convert.ToBoolean(dsLogin.Tables["Table"].Rows[retCode]["ShiftIn"]),
                        modIn = Convert.ToBoolean(dsLogin.Tables["Table"].Rows[retCode]["mod_yn"]),
                        Domain = dsLogin.Tables["Table"].Rows[retCode]["Domain"].ToString(),
                        TwilioNumber = dsLogin.Tables["Table"].Rows[retCode]["TwilioNumber"].ToString(),
                        Status = Convert.ToInt32(dsLogin.Tables["Table"].Rows[retCode]["UserStatus"]),
                        EmailComm = Convert.ToBoolean(dsLogin.Tables["Table"].Rows[retCode]["EmailComm"]),
                        Phone = dsLogin.Tables["Table"].Rows[retCode]["Phone"].ToString(),
                        CreatedBy = dsLogin.Tables["Table"].Rows[retCode]["CreatedBy"].ToString(),
                        CreatedDate = Convert.ToDateTime(dsLogin.Tables["Table"].Rows[retCode]["CreatedDate"]),
                        LocationSetupId = Convert.ToInt32((dsLogin.Tables["Table"].Rows[retCode]["LocationSetupId"].ToString() == "" ? "-1" : dsLogin.Tables["Table"].Rows[retCode]["LocationSetupId"]))
                    };

                    // Rule access is fetched by the user id just read from the login row, so it
                    // depends on the mapping above succeeding.
                    dsMenus = dal.GetUserRuleAccess(user.UserId);

                    foreach (DataRow dr in dsMenus.Tables["table"].Rows)
                    {
                        UserRuleAccess UserRules = new UserRuleAccess();
                        UserRules.RuleName = dr["Name"].ToString();
                        // Convert.ToBoolean on a string accepts only "True" or "False", ignoring
                        // case. A bit column's ToString() gives exactly those, but a value such as
                        // "1" would throw.
                        UserRules.Access = Convert.ToBoolean(dr["Access"].ToString());
                        UserRules.RuleId = Convert.ToInt32(dr["RuleId_Fk"]);
                        UserRuleslist.Add(UserRules);
                    }
                    user.UserRuleslist = UserRuleslist;

                    // Payment types are looked up by the CompanyID in the login row, read again
                    // from the row rather than taken from user.CompanyId.
                    dsGetPaymetType = dal.GetPaymetType(Convert.ToInt32(dsLogin.Tables["Table"].Rows[retCode]["CompanyID"]));

                    DataView dataView = dsGetPaymetType.Tables[0].DefaultView;
                    if (dataView != null)
                    {
                        // The filter keeps only rows whose Status is not 0. ToTable() copies just
                        // those rows into a new table, which is added to dsGetPaymetType1 for the
                        // loop below.
                        dataView.RowFilter = "Status<>0";
                        dsGetPaymetType1.Tables.Add(dataView.ToTable());
                    }

                    foreach (DataRow dr in dsGetPaymetType1.Tables["table"].Rows)
                    {
                        PaymetTypes PaymetTypes = new PaymetTypes();
                        PaymetTypes.Id = Convert.ToInt32(dr["Id"]);
                        PaymetTypes.Name = dr["Name"].ToString();
                        PaymentTypelist.Add(PaymetTypes);
                    }
                    // Payment types are returned in ascending order of Name, whatever order the
                    // data layer gave.
                    user.PaymentTypelist = PaymentTypelist.OrderBy(jj => jj.Name).ToList();

                    // The tip choices are fixed in code, not read from the database, and keep this
                    // order in the result: No Tip, 5%, 10%, 15%, Others.
                    List<string> Gratuiaty = new List<string> { "No Tip", "5%", "10%", "15%", "Others" };

                    foreach (var name in Gratuiaty)
                    {
                        Gratuiaty models = new Gratuiaty();
                        models.GratuiatyPercent = name.ToString();
                        GratuiatyList.Add(models);
                    }

                    user.GratuiatyList = GratuiatyList;
                    // The history entry uses party id "-1", so CreateDriverHistory makes exactly
                    // one GPS call. It runs before the user is added, so a failure here leaves
                    // ResposeCode "1" but no data.
                    CreateDriverHistory(user.UserId, "User LoggedIn", user.UserName, Convert.ToInt32(user.CompanyId), Key, "-1", Longitude, Latitude, DeviceToken);
                    users.Add(user);
                    response.data = users;
                }
            }
            catch (Exception ex)
            {
                // The error XML is built into a local only. The caller sees just the response as
                // it stood when the exception was thrown.
                ExceptionBAL.Exception(ex, CurMethodName, CurClassName);
                baseErrMsg = Helper.ErrorXml(ex.InnerException == null ? ex.Message : ex.Message + "--" + ex.InnerException?.ToString(), CurClassName);
            }
            return response;
        }
        /// <summary>
        /// Passes the location through to the data layer unchanged and reports the first status
        /// row. No location data comes back.
        /// </summary>
        public LocationResult AddSubLocation(Location location)
        {
            string CurMethodName = MethodInfo.GetCurrentMethod().Name.Trim();
            string CurClassName = ToString();
            string CurNameSpace = ToString();
            string CurPageURL = ToString();
            string baseErrMsg = string.Empty;
            DataSet ds = new DataSet();
            int retCode = 0;
            LocationResult response = new LocationResult();

            try
            {
                ds = dal.AddSubLocation(location);
                // Status comes from row 0 of the table named "table". DataSet table lookup ignores
                // case when only one table matches the name.
                string respCode = ds.Tables["table"].Rows[retCode]["respcode"].ToString(); string description = ds.Tables["table"].Rows[retCode]["description"].ToString();
                response.ResposeCode = respCode; response.Description = description;
			}
			catch (Exception ex)
            {
                ExceptionBAL.Exception(ex, CurMethodName, CurClassName);
                baseErrMsg = Helper.ErrorXml(ex.InnerException == null ? ex.Message : ex.Message + "--" + ex.InnerException?.ToString(), CurClassName);
            }
            return response;
        }
        /// <summary>
        /// The data layer runs first and its status is copied into the response. Only then is the
        /// logout recorded in driver history, with party id "-1".
        /// </summary>
        public ShiftInStatusResult DriverLogOut(string userId, string companyId, string status, string longitude, string latitude, string modifiedBy, string deviceTocken, string deviceType, string key)
        {
            string CurMethodName = MethodInfo.GetCurrentMethod().Name.Trim();
            string CurClassName = ToString();
            string CurNameSpace = ToString();
            string CurPageURL = ToString();
            string baseErrMsg = string.Empty;
            DataSet ds = new DataSet();
            int retCode = 0;
            ShiftInStatusResult response = new ShiftInStatusResult();

            try
            {
                ds = dal.DriverLogOut(userId, companyId, status, deviceTocken, deviceType, key);
                string respCode = ds.Tables["table"].Rows[retCode]["respcode"].ToString(); string description = ds.Tables["table"].Rows[retCode]["description"].ToString();
                response.ResposeCode = respCode; response.Description = description;
                // userId and companyId are parsed to int only here, after the logout has been
                // stored. A non-numeric id throws at this point and skips the history entry, but
                // the response keeps the status from the data layer.
                CreateDriverHistory(Convert.ToInt32(userId), "DriverLogout", modifiedBy, Convert.ToInt32(companyId), key, "-1", longitude, latitude, deviceTocken);


            }
            catch (Exception ex)
            {
                ExceptionBAL.Exception(ex, CurMethodName, CurClassName);
                baseErrMsg = Helper.ErrorXml(ex.InnerException == null ? ex.Message : ex.Message + "--" + ex.InnerException?.ToString(), CurClassName);
            }
            return response;
        }
        /// <summary>
        /// Straight pass-through of shift and moderator status strings to the data layer, returning
        /// only its status row.
        /// </summary>
        public ShiftInStatusResult UpdateShiftInStatus(string userId, string companyId, string status, string modstatus, string deviceType, string key)
        {
            string CurMethodName = MethodInfo.GetCurrentMethod().Name.Trim();
            string CurClassName = ToString();
            string CurNameSpace = ToString();
            string CurPageURL = ToString();
            string baseErrMsg = string.Empty;
            DataSet ds = new DataSet();
            int retCode = 0;
            ShiftInStatusResult response = new ShiftInStatusResult();

            try
            {
                ds = dal.UpdateShiftInStatus(userId, companyId, status, modstatus, deviceType, key);
                string respCode = ds.Tables["table"].Rows[retCode]["respcode"].ToString(); string description = ds.Tables["table"].Rows[retCode]["description"].ToString();
                response.ResposeCode = respCode; response.Description = description;

            }
            catch (Exception ex)
            {
                ExceptionBAL.Exception(ex, CurMethodName, CurClassName);
                baseErrMsg = Helper.ErrorXml(ex.InnerException == null ? ex.Message : ex.Message + "--" + ex.InnerException?.ToString(), CurClassName);
            }
            return response;
        }

        /// <summary>
        /// Assigns the given vehicle id to the user through UpdateDriverVehicleById and returns the
        /// first status row. No vehicle data is mapped back.
        /// </summary>
        public DriverVehicleResult UpdateDriverVehicle(string UserId,string CompanyId,string vehicleid, string DeviceType,string Key)
        {
            string CurMethodName = MethodInfo.GetCurrentMethod().Name.Trim();
            string CurClassName = ToString();
            string CurNameSpace = ToString();
            string CurPageURL = ToString();
            string baseErrMsg = string.Empty;
            DataSet ds = new DataSet();
            int retCode = 0;
            DriverVehicleResult response = new DriverVehicleResult();

            try
            {
                ds = dal.UpdateDriverVehicleById(UserId, CompanyId, vehicleid, DeviceType,Key);
                string respCode = ds.Tables["table"].Rows[retCode]["respcode"].ToString(); string description = ds.Tables["table"].Rows[retCode]["description"].ToString();
                response.ResposeCode = respCode; response.Description = description;

            }
            catch (Exception ex)
            {
                ExceptionBAL.Exception(ex, CurMethodName, CurClassName);
                baseErrMsg = Helper.ErrorXml(ex.InnerException == null ? ex.Message : ex.Message + "--" + ex.InnerException?.ToString(), CurClassName);
            }
            return response;
        }

        /// <summary>
        /// Builds a combined list of real drivers with three selector entries, other driver groups,
        /// from/to locations and the company's default quote time. All of it is returned in one
        /// Driverothers object.
        /// </summary>
        public DriversListResult GetDriversList(string companyId, string status, string deviceType, string key, string userid)
        {
            string CurMethodName = MethodInfo.GetCurrentMethod().Name.Trim();
            string CurClassName = ToString();
            string CurNameSpace = ToString();
            string CurPageURL = ToString();
            string baseErrMsg = string.Empty;
            DataSet ds = new DataSet(); DataSet OtherDrivers = new DataSet(), dt = new DataSet();
            int retCode = 0;
            List<ShuttleQEntities.Drivers> driversList = new List<ShuttleQEntities.Drivers>();
            DriversListResult response = new DriversListResult();
            Driverothers driverothers = new Driverothers();

            try
            {
                ds = dal.GetDriversList(companyId, status, key);

                // In this result the status row is in "Table1" and the driver rows are in "Table".
                string respCode = ds.Tables["Table1"].Rows[retCode]["respcode"].ToString();
                string description = ds.Tables["Table1"].Rows[retCode]["description"].ToString();
                response.ResposeCode = respCode;
                response.Description = description;
                if (respCode == "1")
                {
                    foreach (DataRow drs in ds.Tables["Table"].Rows)
                    {
                        ShuttleQEntities.Drivers Drivers = new ShuttleQEntities.Drivers();
                        Drivers.CompanyId = drs["CompanyId_Fk"].ToString();
                        Drivers.FirstName = drs["FirstName"].ToString();
                        Drivers.MiddleName = drs["MiddleName"].ToString();
                        Drivers.LastName = drs["LastName"].ToString();
                        Drivers.Email = drs["Email"].ToString();
                        Drivers.DriverName = drs["UserName"].ToString();
                        Drivers.UserId = drs["UserId_Pk"].ToString();
                        Drivers.RoleName = drs["Role"].ToString();
                        Drivers.RoleCode = drs["RoleCode"].ToString();
                        Drivers.RoleId = drs["RoleId_Fk"].ToString();
                        Drivers.CanBeDriver = Convert.ToInt32(drs["CanBeDriver"]);
                        Drivers.ShiftIn = Convert.ToBoolean(drs["ShiftIn"]);
                        Drivers.Status = drs["Status"].ToString();
                        Drivers.CreatedBy = drs["CreatedBy"].ToString();
                        Drivers.CreatedDate = Convert.ToDateTime(drs["CreatedDate"]);
                        Drivers.DeviceTocken = drs["DeviceToken"].ToString();
                        driversList.Add(Drivers);
                    }

                    // These three placeholder entries carry reserved UserIds: 0 for All Drivers,
                    // -2 for Any Available and -1 for Unassigned. They have no other fields set.
                    ShuttleQEntities.Drivers AllDriverList = new ShuttleQEntities.Drivers();
                    AllDriverList.DriverName = "All Drivers";
                    AllDriverList.LastName = "All Drivers";
                    AllDriverList.UserId = "0";
                    ShuttleQEntities.Drivers Unassignedname = new ShuttleQEntities.Drivers();
                    Unassignedname.DriverName = "Unassigned";
                    Unassignedname.LastName = "Unassigned";
                    Unassignedname.UserId = "-1";
                    ShuttleQEntities.Drivers AnyAvailableName = new ShuttleQEntities.Drivers();
                    AnyAvailableName.DriverName = "Any Available";
                    AnyAvailableName.LastName = "Any Available";
                    AnyAvailableName.UserId = "-2";
                    // The inserts run in sequence, so the list starts All Drivers, Any Available,
                    // Unassigned, followed by the real drivers in data-layer order.
                    driversList.Insert(0, AllDriverList);
                    driversList.Insert(1, AnyAvailableName);
                    driversList.Insert(2, Unassignedname);
                    driverothers.DriversList = driversList.ToList();
                    OtherDrivers = dal.OtherDriversList(companyId, status, key);
                    // When the other-drivers query returns rows, its first row's respcode and
                    // description replace the status set from the driver list. The final code
                    // therefore reflects this second query.
                    if (OtherDrivers.Tables[0].Rows.Count > 0)
                    {
                        string respCode1 = OtherDrivers.Tables["Table"].Rows[retCode]["respcode"].ToString();
                        string description1 = OtherDrivers.Tables["Table"].Rows[retCode]["description"].ToString();
                        response.ResposeCode = respCode1; response.Description = description1;
                        List<OtherDriverList> otherdriver = new List<OtherDriverList>();
                        foreach (DataRow otherdrivers in OtherDrivers.Tables["table"].Rows)
                        {
                            OtherDriverList otherDriverList = new OtherDriverList
                            {
                                Name = otherdrivers["Name"].ToString(),
                                CompanyId = otherdrivers["CompanyId_Fk"].ToString(),
                                Code = otherdrivers["Code"].ToString(),
                                Status = otherdrivers["Status"].ToString(),
                                UserId = "-3"
                            };
                            otherdriver.Add(otherDriverList);
                        }
                        driverothers.OtherDrivers = otherdriver;
                    }

                    DataSet dst = all.GetFromToLocations(Convert.ToInt32(companyId), deviceType,key);

                    // FromToLocations stays unset when there are no location rows. A null DataSet
                    // is also allowed here.
                    if (dst != null && dst.Tables[0].Rows.Count > 0)
                    {
                        List<FromToLocations> listl = new List<FromToLocations>();
                        foreach (DataRow dr in dst.Tables["table"].Rows)
                        {
                            FromToLocations FromTo = new FromToLocations();
                            FromTo.CatCode = dr["CatCode"].ToString();
                            FromTo.Code = dr["Code"].ToString();
                            FromTo.CompanyId_Fk = Convert.ToInt32((dr["CompanyId_Fk"].ToString()));
                            FromTo.CreatedBy = dr["CreatedBy"].ToString();
                            FromTo.IsAirline = Convert.ToBoolean(dr["IsAirline"]);
                            FromTo.IsDefault = Convert.ToBoolean(dr["IsDefault"]);
                            FromTo.Location = dr["Location"].ToString();
                            FromTo.LocationId_Pk = Convert.ToInt32((dr["LocationId_Pk"].ToString()));
                            FromTo.LPoint = dr["LPoint"].ToString();
                            FromTo.ModifiedBy = dr["ModifiedBy"].ToString();
                            FromTo.SubLocation = dr["SubLocation"].ToString();
                            FromTo.SubLocationCategory = dr["SubLocationCategory"].ToString();
                            FromTo.SubLocationId_Pk = Convert.ToInt32((dr["SubLocationId_Pk"].ToString()));
                            FromTo.SubLocDropoffNotes = dr["SubLocDropoffNotes"].ToString();
                            FromTo.SubLocNotes = dr["SubLocNotes"].ToString();
                            listl.Add(FromTo);
                        }
                        driverothers.FromToLocations = listl;
                    }

                    DataSet dtTime = all.GetCompanymaster(Convert.ToInt32(companyId));
                    // Reads DefaultQuoateTime from the first row of the company master.
                    // response.data is assigned only after this succeeds, so a failure here
                    // returns code "1" with no data.
                    driverothers.QuoateTime = dtTime.Tables["Table"].Rows[retCode]["DefaultQuoateTime"].ToString();
                    response.data = driverothers;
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
        /// Maps notification rows for the company and user into NotificationMessage objects. An
        /// empty first table is reported as code "117" without reading the status table.
        /// </summary>
        public NotificationResult GetNotifications(string CompanyId,string UserId,string Key)
		{
            string CurMethodName = MethodInfo.GetCurrentMethod().Name.Trim();
            string CurClassName = ToString();
            string CurNameSpace = ToString();
            string CurPageURL = ToString();
            string baseErrMsg = string.Empty;

            int retCode = 0;
            NotificationResult response = new NotificationResult();
            Notifications notifactions = new Notifications();
            List<NotificationMessage> notificationMessage = new List<NotificationMessage>();

            try
            {
                DataSet ds = dal.GetNotificationMessage(CompanyId, Convert.ToInt32(UserId),Key);
                // The row count of the first table, the message rows, decides the branch. The
                // status itself is read from "Table1" only when messages exist.
                if(ds.Tables[0].Rows.Count>0)
                {
                    string respCode = ds.Tables["Table1"].Rows[retCode]["respcode"].ToString();
                    string description = ds.Tables["Table1"].Rows[retCode]["description"].ToString();
                    response.ResposeCode = respCode;
                    response.Description = description;
                    if (respCode == "1")
                    {
                        foreach (DataRow dr in ds.Tables[0].Rows)
                        {

                            NotificationMessage message = new NotificationMessage()
                            {
                                CompanyId = Convert.ToInt32(dr["CompanyId_Fk"].ToString()),
                                ActionType = dr["ActionType"].ToString(),
                                CommunicationType = dr["CommunicationType"].ToString(),
                                CreatedDate = dr["CreatedDate"].ToString(),
                                DriverName = dr["DriverName"].ToString(),
                                From = dr["From"].ToString(),
                                Message = dr["Message"].ToString(),
                                MessageLength = dr["MessageLength"].ToString(),
                                PartyId = Convert.ToInt32(dr["PartyId_Pk"].ToString()),
                                PartyName = dr["Name"].ToString(),
                                Segment = dr["Segment"].ToString(),
                                SentUser = dr["CreatedBy"].ToString(),
                                Status = dr["Status"].ToString(),
                                To = dr["To"].ToString()
                            };
                            notificationMessage.Add(message);
                        }
                        notifactions.NotificationMessage = notificationMessage;
                        response.data = notifactions;
                    }
                }
                else
				{
                    response.ResposeCode = "117";
                    response.Description = "No records found";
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
        /// Returns the driver's own record and the vehicles from SelectedAndAvailableVehicleData.
        /// DriverSelectedVehicleId carries the chosen VehicleImageId_Fk as a string so callers can
        /// match it against the list.
        /// </summary>
        public DriverVehicleDataResult GetDriverVehicleData(string CompanyId, string Status, string DeviceType, string Key, string UserId)
        {
            string CurMethodName = MethodInfo.GetCurrentMethod().Name.Trim();
            string CurClassName = ToString();
            string CurNameSpace = ToString();
            string CurPageURL = ToString();
            string baseErrMsg = string.Empty;
            DriverVehicleDataResult response = new DriverVehicleDataResult();
            List<VehicleData> vehicleData = new List<VehicleData>();

            try
            {
                DataSet ds = dal.GetDriverDataById(CompanyId, Status, UserId, Key);
                // As in GetDriversList, "Table1" carries the status and "Table" the driver row.
                // Only row 0 of each is read.
                string respCode = ds.Tables["Table1"].Rows[0]["respcode"].ToString();
                string description = ds.Tables["Table1"].Rows[0]["description"].ToString();
                response.ResposeCode = respCode;
                response.Description = description;
                if (respCode == "1")
                {
                    ShuttleQEntities.UserAccount user = new ShuttleQEntities.UserAccount()
                    {
                        CompanyId = Convert.ToInt32(ds.Tables["Table"].Rows[0]["CompanyId_Fk"]),
                        FirstName = ds.Tables["Table"].Rows[0]["FirstName"].ToString(),
                        MiddleName = ds.Tables["Table"].Rows[0]["MiddleName"].ToString(),
                        LastName = ds.Tables["Table"].Rows[0]["LastName"].ToString(),
                        Email = ds.Tables["Table"].Rows[0]["Email"].ToString(),
                        UserName = ds.Tables["Table"].Rows[0]["UserName"].ToString(),
                        UserId = Convert.ToInt32(ds.Tables["Table"].Rows[0]["UserId_Pk"]),
                        CanBeDriver = Convert.ToInt32(ds.Tables["Table"].Rows[0]["CanBeDriver"]),
                        ShiftIn = Convert.ToBoolean(ds.Tables["Table"].Rows[0]["ShiftIn"]),
                        modIn = Convert.ToBoolean(ds.Tables["Table"].Rows[0]["mod_yn"]),
                        Phone = ds.Tables["Table"].Rows[0]["Phone"].ToString(),
                        CreatedBy = ds.Tables["Table"].Rows[0]["CreatedBy"].ToString(),
                        DriverSelectedVehicleId = ds.Tables["Table"].Rows[0]["VehicleImageId_Fk"].ToString()
                    };
                    response.DriverData = user;
                    // The base path comes from the appSettings entry "VehicleIamgePath". A missing
                    // entry returns null, and concatenating null leaves just the file name.
                    string VehicleImageBasePath = WebConfigurationManager.AppSettings["VehicleIamgePath"];
                    DataSet ds1 = dal.SelectedAndAvailableVehicleData(Convert.ToInt32(CompanyId), Convert.ToInt32(UserId));
                    if (ds1.Tables["table"].Rows.Count > 0)
                    {
                        foreach (DataRow dr in ds1.Tables["table"].Rows)
                        {
                            VehicleData data = new VehicleData()
                            {
                                CompanyId = Convert.ToInt32(dr["CompanyId"]),
                                Driver_Vehicle_Mstr_Pk = Convert.ToInt32(dr["Driver_Vehicle_Mstr_Pk"]),
                                MakeName = dr["MakeName"].ToString(),
                                Model = dr["Model"].ToString(),
                                VehicleImagePath = VehicleImageBasePath + dr["VehicleImage"].ToString()
                            };
                            vehicleData.Add(data);
                        }
                    }
                    // VehicleData is always set on this branch, as an empty list when the vehicle
                    // query returns no rows.
                    response.VehicleData = vehicleData;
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
        /// Writes one GPS history record per party id in the comma-separated partyIds, passing the
        /// same message, coordinates and device token each time with the fixed text "New Record".
        /// For an empty string it writes nothing.
        /// </summary>
        public void CreateDriverHistory(int UserId, string message, string modifiedBy, int companyId, string key, string partyIds, string longitude, string latitude,string DeviceToken)
        {
            if (partyIds != "")
            {
                // A trailing comma is removed before splitting, so "12,15," gives 12 and 15 and
                // two calls, while "-1" gives one call. Parsing is lazy and happens inside the
                // foreach, so a non-numeric part throws partway through, after earlier ids have
                // already been written.
                IEnumerable<int> partyIdList = partyIds.TrimEnd(',').Split(',').Select(val => int.Parse(val));
                foreach (var PartyId in partyIdList)
                {
                    gps.GetDriverLatLog(companyId.ToString(), key, UserId.ToString(), longitude, latitude, PartyId.ToString(), message, "New Record", DeviceToken);
                }
            }
        }
        /// <summary>
        /// Encrypts the UTF-8 bytes of strEncrypt with TripleDES in ECB mode and returns Base64.
        /// There is no IV, so the same input and key always give the same output string.
        /// </summary>
        public string EncrypttString(string strEncrypt, bool useHashing)
        {
            byte[] keyArray;
            byte[] toEncryptArray = Encoding.UTF8.GetBytes(strEncrypt);
            System.Configuration.AppSettingsReader settingsReader = new System.Configuration.AppSettingsReader();
            // The literal is used only as the name of an appSettings entry.
            // AppSettingsReader.GetValue returns that entry's value as the key material and throws
            // if the entry is missing.
            string key = "s/Gj9hIXVhZMh1L37TkBqw=="; key = (string)settingsReader.GetValue(key, key.GetType());
            if (useHashing)
            {
                MD5CryptoServiceProvider hashMD5 = new MD5CryptoServiceProvider();
                // MD5 gives 16 bytes, which TripleDES accepts as a two-part key whatever the
                // length of the configured string.
                keyArray = hashMD5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(key));
                hashMD5.Clear();
            }
            else
                keyArray = System.Text.Encoding.UTF8.GetBytes(key);

            TripleDESCryptoServiceProvider desCryptoServiceProvider = new TripleDESCryptoServiceProvider();
            // PKCS7 always pads to whole 8-byte blocks. A 5-byte input becomes 8 bytes of
            // ciphertext (12 Base64 characters), and an 8-byte input gets a full extra block,
            // giving 16 bytes (24 characters).
            desCryptoServiceProvider.Key = keyArray; desCryptoServiceProvider.Mode = CipherMode.ECB; desCryptoServiceProvider.Padding = PaddingMode.PKCS7;
            ICryptoTransform ICryptoTransform = desCryptoServiceProvider.CreateEncryptor();
            byte[] resultArray = ICryptoTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
            desCryptoServiceProvider.Clear();
            return Convert.ToBase64String(resultArray, 0, resultArray.Length);
        }
        /// <summary>
        /// Loads all location categories for the company and status but returns only those whose
        /// Code is "OTH".
        /// </summary>
        public LocationCategoryResult GetLocationCategory(string companyId, string status)
        {
            string CurMethodName = MethodInfo.GetCurrentMethod().Name.Trim();
            string CurClassName = ToString();
            string CurNameSpace = ToString();
            string CurPageURL = ToString();
            string baseErrMsg = string.Empty;
            DataSet ds = new DataSet();
            int retCode = 0;

            LocationCategoryResult response = new LocationCategoryResult();
            List<LocationCategory> locatiionCategory = new List<LocationCategory>();
            DataSet dt = new DataSet();
            try
            {
                // Both arguments are parsed to int first, so a non-numeric companyId or status
                // throws before any query and the response stays empty.
                dt = dal.GetLocationCategory(Convert.ToInt32(companyId), Convert.ToInt32(status));
                if (dt != null && dt.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Tables["table"].Rows)
                    {
                        LocationCategory category = new LocationCategory();
                        category.Code = dr["Code"].ToString();
                        category.CompanyId_Fk = Convert.ToInt32((dr["CompanyId_Fk"].ToString()));
                        category.CreatedBy = dr["CreatedBy"].ToString();
                        category.Name = dr["Name"].ToString();
                        category.LocationId_Pk = Convert.ToInt32((dr["LocationId_Pk"].ToString()));
                        locatiionCategory.Add(category);
                    }
                    // The code is "1" whenever any category row exists, even if none has Code
                    // "OTH", in which case data is an empty list.
                    response.ResposeCode = "1";
                    response.Description = "Sucess";
                    response.data = locatiionCategory.Where(jj => jj.Code == "OTH").ToList();
                }
                else
                {
                    // "101" / "NodataFound" is this method's own no-rows status. GetNotifications
                    // uses "117" for the same situation.
                    response.ResposeCode = "101";
                    response.Description = "NodataFound";
                }
                    
            }
            catch (Exception ex)
            {
                ExceptionBAL.Exception(ex, CurMethodName, CurClassName);
                baseErrMsg = Helper.ErrorXml(ex.InnerException == null ? ex.Message : ex.Message + "--" + ex.InnerException?.ToString(), CurClassName);
            }
            return response;
        }
    }
}

/*
 * Defines the user record returned by account calls. It holds role, company, contact,
 * communication preference and login flags, plus lists of rule access entries, payment types and
 * gratuity percentages, and UserAccountResult wraps a list of these records with the usual
 * ResposeCode and Description. VehicleData describes a driver vehicle. Most scalar members are
 * Nullable, so a value never set serializes as null rather than as 0 or false.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace ShuttleQEntities
{
    [DataContract]
    public class UserAccount
    {
        /// <summary>
        /// Order = 1 places UserId after all members that have no Order, which the serializer
        /// writes first in alphabetical order, so UserId is the last element of a UserAccount
        /// rather than the first.
        /// </summary>
        [DataMember(Order = 1)]
        public int UserId { get; set; }
        [DataMember]
        public Nullable<int> RoleId { get; set; }
        [DataMember]
        public Nullable<int> CompanyId { get; set; }
        [DataMember]
        public string FirstName { get; set; }
        [DataMember]
        public string MiddleName { get; set; }
        [DataMember]
        public string LastName { get; set; }
        [DataMember]
        public string Phone { get; set; }
        [DataMember]
        public string Email { get; set; }
        [DataMember]
        public string Photo { get; set; }
        [DataMember]
        public string Address { get; set; }
        [DataMember]
        public string UserName { get; set; }
        [DataMember]
        public string Password { get; set; }
        [DataMember]
        public Nullable<int> Status { get; set; }
        [DataMember]
        public string CreatedBy { get; set; }
        /// <summary>
        /// These are real DateTime values, unlike the string dates in the other entities, so they
        /// are written in the serializer's own date format.
        /// </summary>
        [DataMember]
        public Nullable<DateTime> CreatedDate { get; set; }
        [DataMember]
        public string ModifiedBy { get; set; }
        [DataMember]
        public Nullable<DateTime> ModifiedDate { get; set; }
        [DataMember]
        public string FreeSMSEmail { get; set; }
        [DataMember]
        public string SMSProvider { get; set; }
        /// <summary>
        /// CanBeDriver and WorkingRole are nullable ints, not bools, so null, 0 and other values
        /// are distinct states.
        /// </summary>
        [DataMember]
        public Nullable<int> CanBeDriver { get; set; }
        [DataMember]
        public Nullable<int> WorkingRole { get; set; }
        [DataMember]
        public Nullable<int> LocationSetupId { get; set; }
        [DataMember]
        public Nullable<bool> SMS { get; set; }
        [DataMember]
        public Nullable<bool> Text { get; set; }
        [DataMember]
        public Nullable<bool> EmailComm { get; set; }

        [DataMember]
        public Nullable<int> LocationId { get; set; }
        [DataMember]
        public Nullable<bool> IsLoggedIn { get; set; }
        [DataMember]
        public string notes { get; set; }
        [DataMember]
        public string ssortaxid { get; set; }
        [DataMember]
        public string landphone { get; set; }
        [DataMember]
        public string WebUrl { get; set; }

        [DataMember]
        public Nullable<bool> LoginPermit { get; set; }

        [DataMember]
        public string SecondaryEmail { get; set; }
        [DataMember]
        public Nullable<bool> ShiftIn { get; set; }
        [DataMember]
        public Nullable<bool> modIn { get; set; }

        [DataMember]
        public Nullable<bool> Gps { get; set; }

        [DataMember]
        public string RoleName { get; set; }
        [DataMember]
        public string RoleCode { get; set; }
        [DataMember]
        public string CompanyName { get; set; }
        [DataMember]
        public string Domain { get; set; }
        [DataMember]
        public string TwilioNumber { get; set; }
        /// <summary>
        /// These lists have no default value, so a user whose rules, payment types or gratuities
        /// were not filled carries null rather than an empty list.
        /// </summary>
        [DataMember]
        public List<UserRuleAccess> UserRuleslist { get; set; }
        [DataMember]
        public List<PaymetTypes> PaymentTypelist { get; set; }
        [DataMember]
        public List<Gratuiaty> GratuiatyList { get; set; }
        [DataMember]
        public string DriverSelectedVehicleId { get; set; }
    }
    [DataContract]
    public class VehicleData
    {
        [DataMember]
        public int Driver_Vehicle_Mstr_Pk { get; set; }
        [DataMember]
        public string MakeName { get; set; }
        [DataMember]
        public string Model { get; set; }
        [DataMember]
        public string VehicleImagePath { get; set; }
        [DataMember]
        public int CompanyId { get; set; }
    }

    [DataContract]
    public class Gratuiaty
    {
        /// <summary>
        /// The percentage is held as a string, so any parsing into a number is left to the caller.
        /// </summary>
        [DataMember]
        public string GratuiatyPercent { get; set; }
    }

    [DataContract]
    public class UserAccountResult
    {
        [DataMember]
        public string ResposeCode { get; set; }
        [DataMember]
        public string Description { get; set; }
        /// <summary>
        /// Holds a list, so callers read users from data by index, and data is null when unset.
        /// </summary>
        [DataMember]
        public List<UserAccount> data { get; set; }
        

    }

    [DataContract]
    public class UserRuleAccess
    {
        [DataMember]
        public string RuleName { get; set; }
        /// <summary>
        /// Access is a plain bool, so an entry that leaves it out reads as false.
        /// </summary>
        [DataMember]
        public bool Access { get; set; }
        [DataMember]
        public int RuleId { get; set; }
    }

}
